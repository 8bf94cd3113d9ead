/*
 * Content of the out-of-tokens modal: it shows a free badge when the ad service allows one, and
 * its button closes the modal, logs analytics and opens the shop.
 */
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Modal;
using UnityEngine;

public class ModalOutOfTokensContentController : ModalContentController
{
    [SerializeField] private GameObject ImgFree;

    void Start()
    {
        ImgFree.SetActive(AdService.Instance.CanShowBadgeModalOutOfTokensForPlacementFreeTokens());
    }

    void Update()
    {
    }

    public void OnMoreTokensButtonClick()
    {
        Modal.Hide();
		AnalyticsService.StatePlcmtFreeTokensBtnOrigin = AnalyticsService.FreeTokensBtnOrigin.MODAL_OOT;
        // Reports whether the free badge was visible at the moment of the click.
        AnalyticsService.ModalOutOfTokensClick(ImgFree.activeSelf);
        AnalyticsService.GameplayStore();
		ModalMenuManager.Instance.LoadShop();
    }
}
