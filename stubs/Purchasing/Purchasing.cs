// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension): initialisation succeeds with a product for
// each AddProduct, the player owns nothing and every purchase fails, unless a test sets
// StandInStore.ApproveNextPurchase. Results arrive through the frame loop (Engine.Post).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public sealed class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public sealed class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public sealed class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here; in Unity IAP it is false for a product the store does not offer.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
    }

    public sealed class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public sealed class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Initialisation never fails and OnInitializeFailed is never called; Unity IAP fetches
            // the products from the store and can fail.
            var store = new StandInStore(listener, builder.products.Select(d => new Product { definition = d, metadata = StandInStore.Price(d.id) }).ToArray());
            Engine.Post(() => listener.OnInitialized(store, store));
        }
    }

    // The store itself. Test hook: a test sets ApproveNextPurchase = true before buying; the next
    // InitiatePurchase then succeeds (ProcessPurchase with a Google Play shaped receipt) and clears it.
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool ApproveNextPurchase;
        static int orders;
        readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            bool approve = ApproveNextPurchase;
            ApproveNextPurchase = false;
            if (!approve)
            {
                Debug.Log("[Purchasing] " + product.definition.id + ": payment declined");
                Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            string order = "GPA.0000-0000-0000-" + (++orders).ToString("D5");
            string data = Json(new Dictionary<string, object> {
                { "orderId", order }, { "packageName", "stand.in.store" }, { "productId", product.definition.id },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 },
                { "purchaseToken", "token-" + order }, { "autoRenewing", product.definition.type == ProductType.Subscription } });
            string payload = Json(new Dictionary<string, object> { { "json", data }, { "signature", "stand-in-signature" } });
            product.receipt = Json(new Dictionary<string, object> { { "Store", "GooglePlay" }, { "TransactionID", order }, { "Payload", payload } });
            // The result of ProcessPurchase is ignored; in Unity IAP, returning Pending keeps the
            // purchase pending until ConfirmPendingPurchase.
            Engine.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        // A consumed consumable leaves no receipt; a subscription keeps its receipt.
        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null && product.definition.type == ProductType.Consumable) product.receipt = null;
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
        /// <summary>
        /// Reports success on the next frame without replaying anything; Unity IAP asks the App
        /// Store and sends each restored purchase through ProcessPurchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => Engine.Post(() => callback(true));

        internal static ProductMetadata Price(string id)
        {
            // Prices are made up from the product id here; Unity IAP reads localised prices and
            // currency from the store.
            decimal price = id.Contains("weekly") ? 1.99m : id.Contains("monthly") ? 4.99m : id.Contains("annual") ? 29.99m
                : new[] { 0.99m, 2.99m, 4.99m, 9.99m, 19.99m }[Math.Max(0, Math.Min(4, (id.Last() - '1')))];
            return new ProductMetadata { localizedPrice = price, isoCurrencyCode = "USD", localizedPriceString = "$" + price.ToString(CultureInfo.InvariantCulture) };
        }

        static string Json(Dictionary<string, object> d) => System.Text.Json.JsonSerializer.Serialize(d);
    }
}
