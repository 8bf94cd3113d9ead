/*
 * An empty MonoBehaviour; attaching it adds a component with no behavior.
 */
using Velrolia.CodyCross.Controller.Map;
using UnityEngine;
using UnityEngine.UI;

public class ParticleRunner : MonoBehaviour
{
    
}
