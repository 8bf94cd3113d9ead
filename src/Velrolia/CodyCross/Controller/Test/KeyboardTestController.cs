/*
 * In Start, registers this object with the assigned KeyboardController as its key-click handler;
 * OnKeyBoardKeyClick receives the clicked key string and does nothing with it.
 */
using UnityEngine;
using Velrolia.CodyCross.Controller.Keyboard;

namespace Velrolia.CodyCross.Controller.Test
{
    public class KeyboardTestController : MonoBehaviour, IKeyboardKeyClickHandler {

        [SerializeField] private KeyboardController KeyboardController;

	    // Use this for initialization
	    void Start () {
	        KeyboardController.Setup(this);
	    }


        public void OnKeyBoardKeyClick(string key)
        {
            
        }
    }
	
}
