/*
 * Shows a weekly, monthly and annual subscription offer. Show fills the labels according to
 * whether a free trial is available, logs an analytics event, and then requests products from
 * billing. If none come back, it restarts billing and draws the products later in
 * OnBillingInitialized. DrawProducts matches store products against the three ids chosen by the
 * A/B group and writes their localized prices. A purchase shows an overlay that the verified or
 * failed callback hides, and a verified purchase logs the plan and closes the modal.
 */
using System;
using DG.Tweening;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Billing;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.Purchasing;
using Product = UnityEngine.Purchasing.Product;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal.Subscription
{
    public class ModalSubscriptionContentEndController : ModalSubscriptionController , IBillingListener
    {
        [SerializeField] private FaqPageController FaqPageController;
        [SerializeField] private Text WeeklyProductTitle;
        [SerializeField] private Text WeeklyProductBtnLbl;
        [SerializeField] private Text WeeklyProductDescription;

        [SerializeField] private Text MonthlyProductBtnLbl;
        [SerializeField] private Text MonthlyProductDescription;

        [SerializeField] private Text AnnualProductBtnLbl;
        [SerializeField] private Text AnnualProductDescription;

        [SerializeField] private Text FooterLbl;

        /// <summary>
        /// Set in Show from the number of worlds and passed to every analytics call here. It is -1
        /// until then.
        /// </summary>
        private int World = -1;
        /// <summary>
        /// Read once in Show, and DrawProducts checks it before putting a price on the weekly
        /// button.
        /// </summary>
        private bool TrialAvailable;

        private BillingUtil billing;

        //Product Weekly
        private string SubscriptionWeeklyProductId;
        //Prodcut Monthly
        private string SubscriptionMonthlyProductId;
        //Prodcut Annually
        private string SubscriptionAnnuallyProductId;

        private UnityEngine.Purchasing.Product SubscriptionWeeklyProduct;
        private UnityEngine.Purchasing.Product SubscriptionMonthlyProduct;
        private UnityEngine.Purchasing.Product SubscriptionAnnuallyProduct;

        public override void Show()
        {
            World = LanguageService.GetNumberOfWorlds();
            TrialAvailable = PlayerService.GetPlayer().IsFreeTrialAvailable();

            // With a trial, the weekly button keeps its trial text and each plan shows its token
            // reward. Without one, the descriptions are hidden and the weekly price is filled in
            // later by DrawProducts.
            if (TrialAvailable)
            {
                WeeklyProductTitle.text = Localizable.GetTranslation("modal_subscription_button_1_trial");
                WeeklyProductBtnLbl.text = Localizable.GetTranslation("modal_subscription_button_1_trial_time");

                GlobalSettings globalSettings = ConfigService.GetGlobalSettings();
                WeeklyProductDescription.text = string.Format(Localizable.GetTranslation("win_free_tokens"), globalSettings.SubscriptionWeeklyTokenAmount);
                MonthlyProductDescription.text = string.Format(Localizable.GetTranslation("win_free_tokens"), globalSettings.SubscriptionMonthlyTokenAmount);
                AnnualProductDescription.text = string.Format(Localizable.GetTranslation("win_free_tokens"), globalSettings.SubscriptionAnnualTokenAmount);
            }
            else
            {
                WeeklyProductTitle.text = Localizable.GetTranslation("modal_subscription_button_1");
                WeeklyProductBtnLbl.text = Localizable.GetTranslation("modal_subscription_button_1");
                WeeklyProductDescription.gameObject.SetActive(false);
                MonthlyProductDescription.gameObject.SetActive(false);
                AnnualProductDescription.gameObject.SetActive(false);
            }
            // The footer is shown only when the server returns a non-empty string.
            string footerLblText = ServerStringService.GetString("modal_content_end_more_free_puzzles");

            if (!string.IsNullOrEmpty(footerLblText))
            {
                FooterLbl.text = footerLblText;
                FooterLbl.gameObject.SetActive(true);
            }
            else
            {
                FooterLbl.gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().DOFade(1, 0.5f);

            AnalyticsService.ModalWorldComplete(World);
            base.Show();

            // The product ids are chosen in this call, so the purchase buttons depend on Show
            // having run.
            RequestProductInfo();
        }

        /// <summary>
        /// With no products, every label keeps its current text.
        /// </summary>
        private void DrawProducts(ProductCollection prodCollection)
        {
            if (prodCollection == null)
            {
                return;
            }

            Product[] availableProducts = prodCollection.all;

            // Products are matched on storeSpecificId, and others are ignored. A plan with no
            // match keeps the field's earlier value.
            foreach (Product prod in availableProducts)
            {
                if (prod.definition.storeSpecificId.Equals(SubscriptionWeeklyProductId))
                {
                    SubscriptionWeeklyProduct = prod;
                }
                else if (prod.definition.storeSpecificId.Equals(SubscriptionMonthlyProductId))
                {
                    SubscriptionMonthlyProduct = prod;
                }
                else if (prod.definition.storeSpecificId.Equals(SubscriptionAnnuallyProductId))
                {
                    SubscriptionAnnuallyProduct = prod;
                }
            }

            if (!TrialAvailable && SubscriptionWeeklyProduct != null)
            {
                WeeklyProductBtnLbl.text = string.Format(Localizable.GetTranslation("modal_subscription_button_1_price"), SubscriptionWeeklyProduct.metadata.localizedPriceString);
            }
            // Monthly and annual prices are written only when both products were found; otherwise
            // both labels keep their text.
            if (SubscriptionMonthlyProduct != null && SubscriptionAnnuallyProduct != null)
            {
                MonthlyProductBtnLbl.text = string.Format(Localizable.GetTranslation("modal_subscription_button_2_price"), SubscriptionMonthlyProduct.metadata.localizedPriceString);
                AnnualProductBtnLbl.text = string.Format(Localizable.GetTranslation("modal_subscription_button_3_price"), SubscriptionAnnuallyProduct.metadata.localizedPriceString);
            }
        }

        #region Button Onclick

        public void OnClickClose()
        {
            OnBack();
        }

        public void OnClickFaq()
        {
            FaqPageController.LoadFaq(transform);
        }

        /// <summary>
        /// An open FAQ page is closed first, and the modal closes only when no FAQ is showing.
        /// </summary>
        public override void OnBack()
        {
            if (FaqPageController.gameObject.activeSelf)
            {
                FaqPageController.HideFaq();
            }
            else
            {
                Hide();
            }
        }

        public void OnClickWeekly()
        {
            BuyProduct(SubscriptionWeeklyProductId);
        }

        public void OnClickMonthly()
        {
            BuyProduct(SubscriptionMonthlyProductId);
        }

        public void OnClickAnnual()
        {
            BuyProduct(SubscriptionAnnuallyProductId);
        }

        #endregion

        #region IAP

        void RequestProductInfo()
        {
            // The A/B group picks between two sets of store ids. DrawProducts and
            // OnPurchaseVerified compare against the set chosen here.
            if (GrupoABService.UseUSSubscriptionPrices())
            {
                SubscriptionWeeklyProductId = BillingUtil.kSubscriptionWeeklyA;
                SubscriptionMonthlyProductId = BillingUtil.kSubscriptionMonthlyA;
                SubscriptionAnnuallyProductId = BillingUtil.kSubscriptionAnnualA;
            }
            else
            {
                SubscriptionWeeklyProductId = BillingUtil.kSubscriptionWeeklyB;
                SubscriptionMonthlyProductId = BillingUtil.kSubscriptionMonthlyB;
                SubscriptionAnnuallyProductId = BillingUtil.kSubscriptionAnnualB;
            }

            billing = GameManager.Instance.GetBillingUtil();
            ProductCollection products = billing.RequestProducts();

            // With no product collection, billing is restarted with this object as listener, and
            // OnBillingInitialized then draws the products.
            if (products == null)
            {
                billing.Restart(this);
            }
            else
            {
                DrawProducts(products);
            }
        }

        void BuyProduct(string productId)
        {
            // The overlay stays up until a purchase callback hides it, or is hidden right away
            // when no product is returned.
            OverlayController.Instance.Show(nameof(ModalSubscriptionContentEndController));

            Product product = billing.BuyProductID(productId, this);

            if (product == null)
            {
                OverlayController.Instance.Hide(nameof(ModalSubscriptionContentEndController)); 
                // The retry action calls BuyProduct again with the same id, which shows the
                // overlay again.
                AlertModalManager.Instance.ShowNoInternetModal(() => { }, () => { BuyProduct(productId); }, 7026);
            }
        }

        public void OnBillingInitialized()
        {
            DrawProducts(billing.RequestProducts());
        }

        public void OnBillingInitializedError(InitializationFailureReason error)
        {

        }

        /// <summary>
        /// The bought id is compared with the three current ids to log the matching event, with the
        /// weekly plan logged as a trial. The flag is then stored, the top bar tokens are
        /// refreshed, and the modal is hidden.
        /// </summary>
        public void OnPurchaseVerified(Product product, bool comprouAlgo)
        {
            OverlayController.Instance.Hide(nameof(ModalSubscriptionContentEndController));

            if (product.definition.storeSpecificId.Equals(SubscriptionWeeklyProductId))
            {
                AnalyticsService.ModalWorldCompleteTrial(World);
            }
            else if (product.definition.storeSpecificId.Equals(SubscriptionMonthlyProductId))
            {
                AnalyticsService.ModalWorldCompleteMonthly(World);
            }
            else if (product.definition.storeSpecificId.Equals(SubscriptionAnnuallyProductId))
            {
                AnalyticsService.ModalWorldCompleteAnnual(World);
            }

            // Stores the flag in the inherited field of the same name before Hide runs.
            this.comprouAlgo = comprouAlgo;
            GameManager.Instance.UpdateMenuTopTokens();
            Hide();
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            OverlayController.Instance.Hide(nameof(ModalSubscriptionContentEndController));
        }

        /// <summary>
        /// Unregisters from billing so later callbacks don't reach this object. billing is null if
        /// products were never requested.
        /// </summary>
        void OnDestroy()
        {
            if (billing != null)
            {
                billing.RemoveCallbackListener(this);
            }
        }

        #endregion
    }
}
