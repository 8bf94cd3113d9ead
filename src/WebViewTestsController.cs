/*
 * On start, has the assigned FaqPageController load the FAQ with this object's transform.
 */
using UnityEngine;
using Velrolia.CodyCross.Controller.Modal;

public class WebViewTestsController : MonoBehaviour
{
    public FaqPageController FaqPageController;

	void Start ()
    {
        FaqPageController.LoadFaq(transform);
    }
	
}
