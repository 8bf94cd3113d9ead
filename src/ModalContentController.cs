/*
 * Abstract base for modal content components, exposing the alert modal that hosts them.
 */
using UnityEngine;

public abstract class ModalContentController : MonoBehaviour
{
    public Velrolia.CodyCross.Controller.Modal.AlertModalController Modal;

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
