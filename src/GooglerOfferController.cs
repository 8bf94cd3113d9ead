/*
 * Forwards the offer panel's close and watch button clicks to the holder controller passed to
 * Init, which must run before any click.
 */
using UnityEngine;

public class GooglerOfferController : MonoBehaviour
{
    private GooglerOfferHolderController Controller { get; set; }

    private void OnDestroy()
    {
        Controller = null;
    }

    public void Init(GooglerOfferHolderController controller)
    {
        Controller = controller;
    }

    public void OnCloseClick()
    {
        Controller.OnCloseClick();
    }
    
    public void OnWatchClick()
    {
        Controller.OnWatchClick();
    }
}
