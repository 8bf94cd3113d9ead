/*
 * In Start, initialises the assigned puzzle pack controller with fresh default scene data, so the
 * modal can be shown without a real scene load.
 */
using UnityEngine;
using Velrolia.CodyCross.Controller.PuzzlePack;

namespace Velrolia.CodyCross.Controller.Test
{
    public class PackInternoModalTestController : MonoBehaviour {

        public PuzzlePackSceneController puzzlePackModal;
    	
        void Start()
        {
            puzzlePackModal.Init(new PuzzlePackSceneData());
        }
	}
}
