/*
 * Drives a limited-offer button. Init fills the discount label, starts the countdown to the
 * promo's end date, and keeps the promo, source, parent transform and purchase listener. OnClick
 * loads the promo subscription modal, places it under the stored holder, and prepares it with the
 * promo's product id and source.
 */
using Velrolia.CodyCross.Controller.Modal.Subscription;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class PromoButtonController : MonoBehaviour
    {
        [SerializeField]
        private Text DiscountValueLbl;

        [SerializeField]
        private PromoTimerController PromoTimer;

        private Transform ModalHolder;
        private IModalSubscriptionPurchaseListener Listener;
        private Velrolia.CodyCross.Domain.Promo Promo;
        private ModalSubscriptionPromoController.PromoSource Source;

        public void Init(Velrolia.CodyCross.Domain.Promo promo, ModalSubscriptionPromoController.PromoSource source, Transform modalHolder, IModalSubscriptionPurchaseListener listener)
        {
            Promo = promo;
            Source = source;
            int discountAmount = Service.PromoService.GetPromoDiscountAmount();
            // The translated format string receives the discount amount as text in its first
            // placeholder.
            DiscountValueLbl.text = string.Format(Localizable.GetTranslation("button_limited_offer_line_2"), discountAmount.ToString());

            PromoTimer.StartTimer(Service.PromoService.GetPromoEndDate(promo.ProductId));

            ModalHolder = modalHolder;
            Listener = listener;
        }

        public void OnClick()
        {
            // Init must have run before a click, since the callback reads Promo, Source and
            // ModalHolder.
            ModalSubscriptionController.Load(this, ModalSubscriptionController.ModalSubscriptionType.PROMO, (modalPromo) =>
            {
                modalPromo.transform.SetParent(ModalHolder, false);
                ModalSubscriptionPromoController modalSubscriptionPromoController = modalPromo as ModalSubscriptionPromoController;

                modalSubscriptionPromoController.Prepare(Promo.ProductId, Source);
                modalSubscriptionPromoController.Show();
            }, Listener);
        }

        void OnDestroy()
        {
            ModalHolder = null;
            Listener = null;
        }
    }
}
