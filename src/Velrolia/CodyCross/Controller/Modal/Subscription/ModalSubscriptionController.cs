using System;
using System.Collections;
using DG.Tweening;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Billing;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Velrolia.CodyCross.Controller.Modal.Subscription
{
    /// <summary>
    /// Subscription offer, loaded from its prefab by Load. It sells the weekly, monthly and annual
    /// plans through BillingUtil and grants nothing itself: only a purchase that the game server
    /// verified closes it with comprouAlgo set, and the listener is then told.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class ModalSubscriptionController : BackableMonoBehaviour, IBillingListener
    {
        public enum ModalSubscriptionType
        {
            DEFAULT,
            PROMO,
            NO_ADS,
            PACKS,
            CONTENT_FINISHED
        }

        protected ModalSubscriptionType Type;
        private IModalSubscriptionPurchaseListener Listener;
        private BillingUtil billing;

        protected bool comprouAlgo;

        public override ContextPriority Priority { get { return ContextPriority.MODAL; } }

        /// <summary>
        /// Loads the modal's prefab in a coroutine on owner and hands the new, not yet shown, modal
        /// to onLoaded. PROMO and CONTENT_FINISHED have their own prefabs; the other types share
        /// the default one.
        /// </summary>
        public static void Load(MonoBehaviour owner, ModalSubscriptionType type, Action<ModalSubscriptionController> onLoaded, IModalSubscriptionPurchaseListener listener)
        {
            owner.StartCoroutine(LoadCoroutine(type, onLoaded, listener));
        }

        private static IEnumerator LoadCoroutine(ModalSubscriptionType type, Action<ModalSubscriptionController> onLoaded, IModalSubscriptionPurchaseListener listener)
        {
            string prefab = type == ModalSubscriptionType.PROMO ? ResourcesHash.Prefab.ModalSubscriptionPromo
                : type == ModalSubscriptionType.CONTENT_FINISHED ? ResourcesHash.Prefab.ModalSubscriptionContentEnd
                : ResourcesHash.Prefab.ModalSubscriptionDefault;
            ResourceRequest request = Resources.LoadAsync(prefab);
            yield return request;

            ModalSubscriptionController modal = Instantiate(request.asset as GameObject).GetComponent<ModalSubscriptionController>();
            modal.Type = type;
            modal.Listener = listener;
            onLoaded(modal);
        }

        /// <summary>
        /// Subscribers see no offer, and the offer exists only where paid packs are sold. The
        /// no-ads offer also needs interstitials that the player would otherwise see.
        /// </summary>
        public static bool CanSeeModal(ModalSubscriptionType type)
        {
            if (!LanguageService.PacksPagosDisponiveisComGrupoAB() || PlayerService.GetPlayer().IsSubscriber())
            {
                return false;
            }
            return type != ModalSubscriptionType.NO_ADS || AdService.Instance.CanSeeInterstitials();
        }

        public override void Show()
        {
            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            base.Show();
        }

        /// <summary>
        /// After a purchase (comprouAlgo) the listener is told at once; the modal then fades out
        /// and is destroyed.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            if (comprouAlgo && Listener != null)
            {
                Listener.OnModalSubscriptionPurchase(Type);
            }

            GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() => Destroy(gameObject));
        }

        public void OnClickClose()
        {
            OnBack();
        }

        public void OnClickWeekly()
        {
            BuyProduct(GrupoABService.UseUSSubscriptionPrices() ? BillingUtil.kSubscriptionWeeklyA : BillingUtil.kSubscriptionWeeklyB);
        }

        public void OnClickMonthly()
        {
            BuyProduct(GrupoABService.UseUSSubscriptionPrices() ? BillingUtil.kSubscriptionMonthlyA : BillingUtil.kSubscriptionMonthlyB);
        }

        public void OnClickAnnual()
        {
            BuyProduct(GrupoABService.UseUSSubscriptionPrices() ? BillingUtil.kSubscriptionAnnualA : BillingUtil.kSubscriptionAnnualB);
        }

        /// <summary>
        /// The overlay stays up until the purchase is verified or fails. When billing is not ready
        /// the purchase does not start, and the no-internet modal offers a retry.
        /// </summary>
        protected void BuyProduct(string productId)
        {
            OverlayController.Instance.Show(nameof(ModalSubscriptionController));
            billing = GameManager.Instance.GetBillingUtil();

            if (billing.BuyProductID(productId, this) == null)
            {
                OverlayController.Instance.Hide(nameof(ModalSubscriptionController));
                AlertModalManager.Instance.ShowNoInternetModal(() => { }, () => { BuyProduct(productId); }, 7026);
            }
        }

        public void OnBillingInitialized()
        {
        }

        public void OnBillingInitializedError(InitializationFailureReason error)
        {
        }

        public virtual void OnPurchaseVerified(Product product, bool comprouAlgo)
        {
            OverlayController.Instance.Hide(nameof(ModalSubscriptionController));

            if (Type == ModalSubscriptionType.NO_ADS)
            {
                AnalyticsService.ModalSubsNoads();
            }
            else if (Type == ModalSubscriptionType.PACKS)
            {
                AnalyticsService.ModalSubsPacks();
            }

            this.comprouAlgo = comprouAlgo;
            GameManager.Instance.UpdateMenuTopTokens();
            Hide();
        }

        /// <summary>
        /// The modal stays open so the player can try again.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            OverlayController.Instance.Hide(nameof(ModalSubscriptionController));
        }

        private void OnDestroy()
        {
            if (billing != null)
            {
                billing.RemoveCallbackListener(this);
            }
        }
    }
}
