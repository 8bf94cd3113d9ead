using Velrolia.CodyCross.Service;
using UnityEngine.Purchasing;

namespace Velrolia.CodyCross.Controller.Modal.Subscription
{
    /// <summary>
    /// The one-time offer of a promo subscription; Prepare sets its product before Show.
    /// </summary>
    public class ModalSubscriptionPromoController : ModalSubscriptionController
    {
        /// <summary>
        /// Where the offer was opened; analytics reports it by number.
        /// </summary>
        public enum PromoSource
        {
            MAP,
            PACKS
        }

        private string ProductId;
        private PromoSource Source;

        public void Prepare(string productId, PromoSource source)
        {
            ProductId = productId;
            Source = source;
        }

        public override void Show()
        {
            AnalyticsService.ModalOnetimeOffer();
            base.Show();
        }

        public void OnClickSubscribe()
        {
            BuyProduct(ProductId);
        }

        public override void OnPurchaseVerified(Product product, bool comprouAlgo)
        {
            AnalyticsService.ModalOnetimeOfferSubscribed((int)Source);
            base.OnPurchaseVerified(product, comprouAlgo);
        }
    }
}
