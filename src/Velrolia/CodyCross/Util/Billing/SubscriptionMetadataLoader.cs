/*
 * Fetches subscription pricing and period details from a native Android billing plugin and turns
 * them into SubscriptionMetadata objects keyed by product id. SubscriptionMetadataLoader is a
 * lazily created singleton that owns an AndroidStore. Callers set ProductIds, hook
 * OnProductsFetchedCallback or OnSetupFailedCallback, and then call FetchProducts. The Java side
 * answers through an AndroidJavaProxy that forwards to the loader, which parses the JSON, rebuilds
 * its dictionary and passes it on. UnityStore emits the same JSON shape from one fixed fake
 * product. SubscriptionMetadata turns ISO 8601 style period strings into an amount and localized
 * unit names.
 */
using System;
using UnityEngine;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Util.Localizable;
using System.Linq;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Util.Billing
{
    /// <summary>
    /// Plain forwarder that passes both callbacks on to another ISubscriptionMetadataCallback.
    /// </summary>
    internal class UnitySubscriptionMetadataCallback : ISubscriptionMetadataCallback
    {
        private ISubscriptionMetadataCallback forwardTo;

        public UnitySubscriptionMetadataCallback(ISubscriptionMetadataCallback forwardTo)
        {
            this.forwardTo = forwardTo;
        }

        public void OnSetupFailed(string json)
        {
            forwardTo.OnSetupFailed(json);
        }

        public void OnProductsFetched(string json)
        {
            forwardTo.OnProductsFetched(json);
        }
    }

    /// <summary>
    /// AndroidJavaProxy implementing the named Java interface. When the plugin calls OnSetupFailed
    /// or OnProductsFetched, Unity invokes the C# methods of the same name, which forward to the
    /// loader.
    /// </summary>
    internal class AndroidSubscriptionMetadataCallback : AndroidJavaProxy, ISubscriptionMetadataCallback
    {
        private ISubscriptionMetadataCallback forwardTo;

        public AndroidSubscriptionMetadataCallback(ISubscriptionMetadataCallback forwardTo)
            : base("com.velrolia.cody.plugins.billing.IProductListCallback")
        {
            this.forwardTo = forwardTo;
        }

        public void OnSetupFailed(string json)
        {
            forwardTo.OnSetupFailed(json);
        }

        public void OnProductsFetched(string json)
        {
            forwardTo.OnProductsFetched(json);
        }
    }

    internal class SubscriptionMetadataLoader : ISubscriptionMetadataCallback
    {
        /// <summary>
        /// Receives the rebuilt dictionary after each fetch. It must be set before the reply
        /// arrives, or the result is not delivered.
        /// </summary>
        public Action<Dictionary<string, SubscriptionMetadata>> OnProductsFetchedCallback;
        public Action<string> OnSetupFailedCallback;

        private static SubscriptionMetadataLoader _instance;
        private IStore Store;
        /// <summary>
        /// Null until the first OnProductsFetched, and replaced wholesale on every fetch.
        /// </summary>
        private Dictionary<string, SubscriptionMetadata> MetadataDict;

        public List<string> ProductIds { get; private set; }

        /// <summary>
        /// Always builds the Android proxy and an AndroidStore; UnityStore is not chosen here.
        /// </summary>
        public SubscriptionMetadataLoader()
        {
                ISubscriptionMetadataCallback callback = new AndroidSubscriptionMetadataCallback(this);
                Store = GetStore(callback);
        }

        /// <summary>
        /// Creates the singleton, and with it the native store, on the first call only.
        /// </summary>
        public static SubscriptionMetadataLoader Instance()
        {
            if (_instance == null)
            {
                _instance = new SubscriptionMetadataLoader();
            }

            return _instance;
        }

        public void SetProductIds(List<string> prodIds)
        {
            ProductIds = prodIds;
        }

        /// <summary>
        /// Sends whatever ProductIds holds, so SetProductIds must come first. Results arrive later
        /// through OnProductsFetched or OnSetupFailed.
        /// </summary>
        public void FetchProducts()
        {
            Store.FetchProducts(ProductIds);
        }

        private static IStore GetStore(ISubscriptionMetadataCallback callback)
        {
                return new AndroidStore(callback);
        }

        public void OnSetupFailed(string json)
        {
            if (OnSetupFailedCallback != null)
            {
                OnSetupFailedCallback(json);
            }
        }

        public void OnProductsFetched(string json)
        {
            // The json is an array of strings, and each string is itself a JSON object. For
            // example, ["{\"productId\":\"a\",...}"] yields one SubscriptionMetadata for a.
            var productList = Json.Deserialize(json).AsList().Select(jsonObj => new SubscriptionMetadata(Json.DeserializeObject(jsonObj.AsString()))).ToList();
            MetadataDict = new Dictionary<string, SubscriptionMetadata>();
            // Dictionary.Add throws on a duplicate productId, so two entries with the same id
            // abort this callback before the listener is told.
            productList.ForEach(metadata => MetadataDict.Add(metadata.productId, metadata));

            if (OnProductsFetchedCallback != null)
            {
                OnProductsFetchedCallback(MetadataDict);
            }
        }

        /// <summary>
        /// Returns null before the first fetch or for an id the store did not return.
        /// </summary>
        public SubscriptionMetadata GetProduct(string id)
        {
            if ((MetadataDict != null) && (MetadataDict.ContainsKey(id)))
            {
                return MetadataDict[id];
            }
            return null;
        }
    }

    internal class AndroidStore : IStore
    {
        private AndroidJavaObject nativeStore;

        public AndroidStore(ISubscriptionMetadataCallback callback)
        {
            // Obtains the plugin object through its static instance method, passing the proxy that
            // the plugin calls back on.
            using (var unityPlayerClass = new AndroidJavaClass("com.velrolia.cody.plugins.billing.GooglePlayPurchasing"))
            {
                AndroidJavaObject store = unityPlayerClass.CallStatic<AndroidJavaObject>("instance", callback);
                nativeStore = (AndroidJavaObject)store;
            }
        }

        public void FetchProducts(List<string> productIds)
        {
            // The ids cross to Java as one JSON array string, such as ["x","y"].
            string jsonStr = Json.Serialize(productIds);
            nativeStore.Call("FetchProducts", jsonStr);
        }
    }

    internal class UnityStore : IStore
    {
        private ISubscriptionMetadataCallback Callback;

        public UnityStore(ISubscriptionMetadataCallback callback)
        {
            Callback = callback;
        }

        public void FetchProducts(List<string> productIds)
        {
            // One fake dictionary serves every id. productId is overwritten and the dictionary is
            // serialized right away, so each string keeps its own id.
            var mockProdDict = new Dictionary<string, object>();
            mockProdDict["type"] = "subs";
            mockProdDict["price"] = "$9.99";
            mockProdDict["price_amount_micros"] = 9990000;
            mockProdDict["price_currency_code"] = "USD";
            mockProdDict["title"] = "(FAKE) CodyCross Premium - Monthly Promo (CodyCross: Crossword Puzzles)";
            mockProdDict["description"] = "(FAKE) CodyCross - Special Packs Premium Monthly Promo";
            mockProdDict["subscriptionPeriod"] = "P1M";
            mockProdDict["freeTrialPeriod"] = "P7D";
            mockProdDict["introductoryPrice"] = "$3.99";
            mockProdDict["introductoryPriceAmountMicros"] = 3990000;
            mockProdDict["introductoryPricePeriod"] = "P1M";
            mockProdDict["introductoryPriceCycles"] = 3;

            var mockMetadata = new List<string>();
            productIds.ForEach(productId => {
                mockProdDict["productId"] = productId;
                mockMetadata.Add(Json.Serialize(mockProdDict));
            });

            // An array of serialized strings, the same nested shape OnProductsFetched parses. The
            // callback runs synchronously, inside FetchProducts.
            Callback.OnProductsFetched(Json.Serialize(mockMetadata));
        }
    }

    public class SubscriptionMetadata
    {
        public struct Period
        {
            public int Amount;
            public string TimeUnitNameSingular;
            public string TimeUnitName;
            public string Raw;
        }

        public string productId;
        public string type;
        public string price;
        public int price_amount_micros;
        public string price_currency_code;
        public string title;
        public string description;
        public string subscriptionPeriod;
        public string freeTrialPeriod;
        public string introductoryPrice;
        public int introductoryPriceAmountMicros;
        public string introductoryPricePeriod;
        public int introductoryPriceCycles;

        /// <summary>
        /// productId through description must be present, or the Dictionary indexer throws
        /// KeyNotFoundException. The period and introductory fields are optional and fall back to
        /// null or 0.
        /// </summary>
        public SubscriptionMetadata(Dictionary<string, object> dict)
        {
            productId = dict["productId"].AsString();
            type = dict["type"].AsString();
            price = dict["price"].AsString();
            price_amount_micros = dict["price_amount_micros"].AsInt();
            price_currency_code = dict["price_currency_code"].AsString();
            title = dict["title"].AsString();
            description = dict["description"].AsString();
            subscriptionPeriod = dict.ContainsKey("subscriptionPeriod") ? dict["subscriptionPeriod"].AsString() : null;
            freeTrialPeriod = dict.ContainsKey("freeTrialPeriod") ? dict["freeTrialPeriod"].AsString() : null;
            introductoryPrice = dict.ContainsKey("introductoryPrice") ? dict["introductoryPrice"].AsString() : null;
            introductoryPriceAmountMicros = dict.ContainsKey("introductoryPriceAmountMicros") ? dict["introductoryPriceAmountMicros"].AsInt() : 0;
            introductoryPricePeriod = dict.ContainsKey("introductoryPricePeriod") ? dict["introductoryPricePeriod"].AsString() : null;
            introductoryPriceCycles = dict.ContainsKey("introductoryPriceCycles") ? dict["introductoryPriceCycles"].AsInt() : 0;
        }

        public Period GetSubscriptionBillingPeriod()
        {
            return StringToPeriod(subscriptionPeriod);
        }

        public Period GetIntroductoryPriceBillingPeriod()
        {
            return StringToPeriod(introductoryPricePeriod);
        }

        /// <summary>
        /// For "P7D" the unit is 'D' and the amount is 7. That gives the key x_day, so TimeUnitName
        /// is the translation of x_days and TimeUnitNameSingular that of x_day.
        /// </summary>
        private Period StringToPeriod(string periodStr)
        {
            //Sample string: "P2W", "P1Y", "P7D"
            //"P{N}{U}", where N is the scalar (integer) and U is the unit of time measurement (W/M/Y/D)

            if (periodStr == null || periodStr.Length < 2 || periodStr[0] != 'P')
            {
                // A null string, one shorter than two characters, or one not starting with P gives
                // a default Period: Amount 0 and all strings null.
                return new Period();
            }

            //last character is unit
            char unitChar = periodStr[periodStr.Length - 1];
            // Takes everything between P and the unit letter. A compound duration such as "P1Y2M"
            // gives "1Y2", which fails to parse, so it yields amount 0 with unit M.
            string amountStr = periodStr.Substring(1, periodStr.Length - 2);
            int amount = 0;
            if (!int.TryParse(amountStr, out amount))
            {
                amount = 0;
            }

            string periodKey = "unknown";
            if (unitChar == 'M')
            {
                periodKey = "x_month";
            }
            else if (unitChar == 'W')
            {
                periodKey = "x_week";
            }
            else if (unitChar == 'D')
            {
                periodKey = "x_day";
            }
            else if (unitChar == 'Y')
            {
                periodKey = "x_year";
            }
            
            // An amount of 1 uses the singular key, and anything else, including 0, uses the
            // plural. So "P2W" looks up x_weeks and "P1M" looks up x_month, while an unrecognized
            // unit letter gives unknown or unknowns.
            var localKey = (amount == 1) ? periodKey : periodKey + "s";
            string unitName = Localizable.Localizable.GetTranslation(localKey);
            return new Period { Raw = periodStr, Amount = amount, TimeUnitName = unitName, TimeUnitNameSingular = Localizable.Localizable.GetTranslation(periodKey) };
        }
    }
}
