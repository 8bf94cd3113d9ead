/*
 * Wraps Unity IAP for token packs and subscriptions. PrepareBilling attaches this component and
 * registers every product, and Unity then calls OnInitialized or OnInitializeFailed. Purchases
 * flow from BuyProductID through ProcessPurchase to PlayerService for server verification. Each
 * purchase stays pending in the store until the server reply reaches OnPurchaseAcknowledgement,
 * which confirms it, records subscription order ids from the Google Play receipt and reports to
 * the one IBillingListener in callbackListener. The store references are static, so all instances
 * share one initialization state. RestoreSubscriptions resends owned subscriptions to the server
 * and defers itself until OnInitialized when billing is not ready.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Velrolia.CodyCross.Service;
using System.Collections.Generic;
using Velrolia.CodyCross.Util;
using Velrolia.CodyCross.Controller;
using Velrolia.MiniJSON;
using System.Linq;

namespace Velrolia.CodyCross.Util.Billing
{
    public class BillingUtil : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Static, so it is shared by every instance. IsInitialized needs both references non-null,
        /// and Restart nulls both.
        /// </summary>
        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        // Product identifiers for all products capable of being purchased: 
        // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
        // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
        // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)
        #region PRODUCT LIST
        public static string kTokensPack1 = "codycross.tokens.pack.1";
        public static string kTokensPack2 = "codycross.tokens.pack.2";
        public static string kTokensPack3 = "codycross.tokens.pack.3";
        public static string kTokensPack4 = "codycross.tokens.pack.4";
        public static string kTokensPack5 = "codycross.tokens.pack.5";

        public static string kSubscriptionPrefix = "codycross.subscription";

        public static string kSubscriptionAnnualA = "codycross.subscription.annual.a";
        public static string kSubscriptionAnnualB = "codycross.subscription.annual.b";

        public static string kSubscriptionMonthlyA = "codycross.subscription.monthly.a";
        public static string kSubscriptionMonthlyB = "codycross.subscription.monthly.b";

        public static string kSubscriptionWeeklyA = "codycross.subscription.weekly.a";
        public static string kSubscriptionWeeklyB = "codycross.subscription.weekly.b";

        public static string kSubscriptionPromo1 = "codycross.subscription.monthly.promo1";
        #endregion

        /// <summary>
        /// Stays at MinValue until OnInitialized stamps it, so RequestProducts returns null before
        /// the first initialization.
        /// </summary>
        DateTime LastProductRequestDate = DateTime.MinValue;
        /// <summary>
        /// Age limit used by RequestProducts, measured from the last OnInitialized.
        /// </summary>
        readonly int ProductsInfoExpirationTime = 1440; //in minutes = 24-hour refresh time

        /// <summary>
        /// One counter for the whole component, counting server re-sends of a failing
        /// acknowledgement. It is reset to 0 on success or when the retries run out.
        /// </summary>
        int retryCount = 0;
        const int numberOfRetries = 3; //extra 3 retries, 4 attempts total
        /// <summary>
        /// Set when RestoreSubscriptions is called before initialization. OnInitialized then runs
        /// the restore once, without a callback.
        /// </summary>
        private bool ScheduleCheckSubscription = false;

        /// <summary>
        /// The single receiver of init, purchase and failure callbacks. Each BuyProductID or
        /// Restart replaces it.
        /// </summary>
        IBillingListener callbackListener;

        /// <summary>
        /// Parses a Unity IAP receipt in the Google Play layout. The outer JSON's Payload is itself
        /// a JSON string, whose json entry holds the purchase data and whose signature entry holds
        /// its signature.
        /// </summary>
        private class GoogleReceipt{
            public PurchaseData Purchase;
            public string InAppPurchaseData;
            public string InAppDataSignature;

            public GoogleReceipt(string receiptData){
                var map = Json.Deserialize(receiptData).AsDictionary();
                var wrapper = Json.Deserialize(map["Payload"].AsString()).AsDictionary();
                InAppPurchaseData = wrapper["json"].AsString();
                InAppDataSignature = wrapper["signature"].AsString();

                var purchaseMap = Json.Deserialize(InAppPurchaseData).AsDictionary();
                // Purchase is a struct field, so these assignments write into the field itself.
                Purchase.AutoRenewing = purchaseMap["autoRenewing"].AsBoolean();
                Purchase.OrderId = purchaseMap["orderId"].AsString();
                Purchase.PackageName = purchaseMap["packageName"].AsString();
                Purchase.ProductId = purchaseMap["productId"].AsString();
                Purchase.PurchaseTime = purchaseMap["purchaseTime"].AsInt64();
                Purchase.PurchaseState = purchaseMap["purchaseState"].AsInt();
                Purchase.PurchaseToken = purchaseMap["purchaseToken"].AsString();
            }
            public struct PurchaseData{
                public bool AutoRenewing;
                public string OrderId;
                public string PackageName;
                public string ProductId;
                public long PurchaseTime;
                public int PurchaseState;
                public string PurchaseToken;
            }
        }

        /// <summary>
        /// Registers the five token packs as consumables and the seven subscription ids as
        /// subscriptions, then starts asynchronous initialization. The result arrives in
        /// OnInitialized or OnInitializeFailed. It does nothing if the static controller is already
        /// set.
        /// </summary>
        void Init()
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(kTokensPack1, ProductType.Consumable);
            builder.AddProduct(kTokensPack2, ProductType.Consumable);
            builder.AddProduct(kTokensPack3, ProductType.Consumable);
            builder.AddProduct(kTokensPack4, ProductType.Consumable);
            builder.AddProduct(kTokensPack5, ProductType.Consumable);
            builder.AddProduct(kSubscriptionAnnualA, ProductType.Subscription);
            builder.AddProduct(kSubscriptionAnnualB, ProductType.Subscription);
            builder.AddProduct(kSubscriptionMonthlyA, ProductType.Subscription);
            builder.AddProduct(kSubscriptionMonthlyB, ProductType.Subscription);
            builder.AddProduct(kSubscriptionWeeklyA, ProductType.Subscription);
            builder.AddProduct(kSubscriptionWeeklyB, ProductType.Subscription);
            builder.AddProduct(kSubscriptionPromo1, ProductType.Subscription);
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Attaches and initializes at most one BillingUtil per GameObject. An existing component
        /// is left as is.
        /// </summary>
        public static void PrepareBilling(GameObject gameManager)
        {
            if (gameManager.GetComponent<BillingUtil>() == null){
                gameManager.AddComponent<BillingUtil>().Init();
            }
        }

        /// <summary>
        /// Forces a fresh initialization: nulling both static references makes IsInitialized false,
        /// so Init builds the configuration again. The listener is stored first so that it receives
        /// OnBillingInitialized or the error.
        /// </summary>
        public void Restart(IBillingListener listener){
            callbackListener = listener;
            m_StoreController = null;
            m_StoreExtensionProvider = null;
            Init();
        }

        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// When billing is not ready, returns null after restarting billing, and the caller must
        /// buy again after OnBillingInitialized. Otherwise it returns the product looked up by id.
        /// An unknown id or an unavailable product returns that lookup result without starting a
        /// purchase.
        /// </summary>
        public Product BuyProductID(string productId, IBillingListener listener, System.Guid? packId = null)
        {
            if (IsInitialized())
            {
                callbackListener = listener;
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    GameManager.Instance.SetSkipNextBackFromBackgroundAPICalls();
                    m_StoreController.InitiatePurchase(product);
                }

                return product;
            }
            else
            {
                Restart(listener);
            }

            return null;
        }

        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... stop restoring. Consider either waiting longer, or retrying initialization.
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
            }
        }

        /// <summary>
        /// Asks the server to reverify every subscription that has a store receipt.
        /// restoreSubscriptionsCallback is invoked at most once per call.
        /// </summary>
        public void RestoreSubscriptions(Action<bool> restoreSubscriptionsCallback = null, bool userInitiated = false)
        {
            if (!IsInitialized())
            {
                // try it again once billing is initialized
                ScheduleCheckSubscription = true;

                if (restoreSubscriptionsCallback != null)
                {
                    // Reports success before anything is checked. The real check runs later from
                    // OnInitialized, which passes no callback.
                    restoreSubscriptionsCallback(true);
                }

                return;
            }
            else
            {
                ScheduleCheckSubscription = false;
            }

            // Keeps only subscriptions that carry a receipt. Where is lazy, so Count() and the
            // foreach below each run the filter.
            IEnumerable<Product> subList = m_StoreController.products.all.Where(x => x.hasReceipt && x.definition.type == ProductType.Subscription);

            if (subList.Count() > 0)
            {
                // Captured by every lambda below, so the caller's callback fires once, with the
                // success flag of whichever server reply arrives first. Later replies still run
                // their restore handlers.
                bool restoreSubscriptionsCallbackCalled = false;

                // verify with our server the time the user is paying
                foreach (var subscription in subList)
                {
                    // User-initiated restores also log analytics and restart the game on success.
                    // Silent restores only record the order id and confirm.
                    if (userInitiated)
                    {
                        PlayerService.Purchase(subscription, new System.Action<Product, bool, bool>((retorno_subscription, retorno_sucesso, retorno_comprouAlgo) => {
                            OnSubscriptionRestoredByUser(retorno_subscription, retorno_sucesso, retorno_comprouAlgo);

                            if (restoreSubscriptionsCallback != null && !restoreSubscriptionsCallbackCalled)
                            {
                                restoreSubscriptionsCallbackCalled = true;
                                restoreSubscriptionsCallback(retorno_sucesso);
                            }
                        }));
                    }
                    else
                    {
                        PlayerService.Purchase(subscription, new System.Action<Product, bool, bool>((retorno_subscription, retorno_sucesso, retorno_comprouAlgo) => {
                            OnSubscriptionRestored(retorno_subscription, retorno_sucesso, retorno_comprouAlgo);

                            if (restoreSubscriptionsCallback != null && !restoreSubscriptionsCallbackCalled)
                            {
                                restoreSubscriptionsCallbackCalled = true;
                                restoreSubscriptionsCallback(retorno_sucesso);
                            }
                        }));
                    }
                }
            }
            else
            {
                // no subscription, remove all vip stats
                PlayerService.SetUltimoRefreshEraAssinante();

                // With no subscription receipts, the PlayerService reset above runs and the caller
                // is told success.
                if (restoreSubscriptionsCallback != null)
                {
                    restoreSubscriptionsCallback(true);
                }
            }
        }

        /// <summary>
        /// Returns the product collection only while it is at most 1440 minutes old. If
        /// OnInitialized stamped time T, products are returned until T plus 24 hours and null
        /// afterwards, until billing initializes again. It also returns null before any
        /// initialization.
        /// </summary>
        public ProductCollection RequestProducts()
        {

            if (LastProductRequestDate.AddMinutes(ProductsInfoExpirationTime).CompareTo(DateTime.Now) < 0)
            {
                return null;
            }

            return m_StoreController.products;
        }

        /// <summary>
        /// The references must be stored before the deferred RestoreSubscriptions runs, because
        /// that method returns early while IsInitialized is false.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            // update last request for products
            LastProductRequestDate = DateTime.Now;

            if (ScheduleCheckSubscription)
            {
                RestoreSubscriptions(null, false);
            }

            if (callbackListener != null)
            {
                callbackListener.OnBillingInitialized();
            }
        }

        /// <summary>
        /// The static references stay null, so the next BuyProductID restarts billing.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            if (callbackListener != null)
            {
                callbackListener.OnBillingInitializedError(error);
            }
        }

        /// <summary>
        /// Returning Pending leaves the transaction unconfirmed in Unity IAP. ConsumeProduct calls
        /// ConfirmPendingPurchase only after the server accepts it.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // A product has been purchased by this user.
            AnalyticsService.CrashlyticsLog("[PURCHASE] Purchased: ", args.purchasedProduct);

            PlayerService.Purchase(args.purchasedProduct, this.OnPurchaseAcknowledgement);

            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Handles the server's verdict. On success it confirms the transaction, records
        /// subscription order ids when something was bought, and notifies the listener. On failure
        /// it resends to the server until the retries are used up.
        /// </summary>
        private void OnPurchaseAcknowledgement(Product product, bool success, bool comprouAlgo)
        {
            if (success)
            {
                retryCount = 0;
                ConsumeProduct(product);

                if (comprouAlgo)
                {
                    string str = product.definition.id;
                    
                    // Only subscription ids carry this prefix, so token packs never reach the
                    // receipt parse. GoogleReceipt expects the Google Play receipt layout.
                    if (str.StartsWith("codycross.subscription."))
                    {
                        GoogleReceipt googleReceipt = new GoogleReceipt (product.receipt);
                        UserDefaultsService.RecordSubscriptionOrderId(googleReceipt.Purchase.OrderId);
                    }
                }
                else
                {
                    AnalyticsService.CrashlyticsLog("[PURCHASE] comprouAlgo = false");
                }

                if (callbackListener != null)
                {
                    callbackListener.OnPurchaseVerified(product, comprouAlgo);
                }
            }
            else
            {
                // Traced: after the first failure retryCount goes from 0 to 1 and the purchase is
                // resent, and failures at 1 and 2 resend again. A failure at 3 gives up, so there
                // are 4 server attempts in all, then the count resets and the listener gets
                // Unknown. The transaction stays pending in the store.
                if (retryCount < numberOfRetries)
                {
                    retryCount++;
                    PlayerService.Purchase(product, this.OnPurchaseAcknowledgement);
                }
                else
                {
                    //ja tentamos muito, server nao responde
                    //devemos desarmar a compra
                    retryCount = 0;

                    if (callbackListener != null)
                    {
                        callbackListener.OnPurchaseFailed(product, PurchaseFailureReason.Unknown);
                    }
                }
            }
        }

        /// <summary>
        /// Reply handler for restores the user asked for. Failures are ignored. On success it
        /// records the order id, confirms the transaction and restarts GameManager.
        /// </summary>
        private void OnSubscriptionRestoredByUser(Product subscription, bool success, bool comprouAlgo)
        {
            if (success)
            {
                AnalyticsService.StoreRestorePurchase();

                GoogleReceipt googleReceipt = new GoogleReceipt (subscription.receipt);
                UserDefaultsService.RecordSubscriptionOrderId(googleReceipt.Purchase.OrderId);

                ConsumeProduct(subscription);
                // restart to show changes
                GameManager.Instance.Restart();
            }
        }

        /// <summary>
        /// Silent counterpart of OnSubscriptionRestoredByUser, with no analytics and no restart.
        /// </summary>
        private void OnSubscriptionRestored(Product subscription, bool success, bool comprouAlgo)
        {
            if (success)
            {
                GoogleReceipt googleReceipt = new GoogleReceipt (subscription.receipt);
                UserDefaultsService.RecordSubscriptionOrderId(googleReceipt.Purchase.OrderId);

                ConsumeProduct(subscription);
            }
        }

        /// <summary>
        /// Store-side failure, such as a cancelled purchase or an unavailable product. It is
        /// forwarded unchanged to the current listener.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail.Consider sharing 
            // this reason with the user to guide their troubleshooting actions.

            if (callbackListener != null)
            {
                callbackListener.OnPurchaseFailed(product, failureReason);
            }
        }

        #region HACK
        /// <summary>
        /// Confirms the pending transaction so that Unity IAP treats it as completed. Requires
        /// OnInitialized to have run.
        /// </summary>
        private void ConsumeProduct(Product product)
        {
            m_StoreController.ConfirmPendingPurchase(product);
            AnalyticsService.CrashlyticsLog("[PURCHASE] consumed product: ", product);
        }

        /// <summary>
        /// Confirms a pending purchase with no server involvement. Needs m_StoreController set by
        /// OnInitialized.
        /// </summary>
        public void ForceLocalConsumeProd(string prodId){
            m_StoreController.ConfirmPendingPurchase(m_StoreController.products.WithID(prodId));
        }

        /// <summary>
        /// Resends a purchase through the same acknowledgement path, so a success confirms it and
        /// notifies the listener.
        /// </summary>
        public void TellServerAboutPurchase(string prodId){
            PlayerService.Purchase(m_StoreController.products.WithID(prodId), this.OnPurchaseAcknowledgement);
        }
        #endregion

        public void PrintProductInfo(){
            ProductCollection prodCol = RequestProducts();

            // RequestProducts yields null before initialization or once the product info is over
            // 24 hours old.
            if (prodCol == null){
                return;
            }

            foreach (Product p in prodCol.all){
            }
        }

        /// <summary>
        /// Clears the listener only when it is the one given, so a screen detaching cannot drop a
        /// newer listener.
        /// </summary>
        public void RemoveCallbackListener(IBillingListener listener)
        {
            if (callbackListener != null && callbackListener == listener)
            {
                callbackListener = null;
            }
        }
    }
}
