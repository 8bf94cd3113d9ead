/*
 * Holds one ad placement's configuration. Server picks the ad network, Value is the unit id passed
 * to the ad view, Timeout is in seconds, and Settings holds extra key/value pairs.
 * MediationAdapterClassName starts empty and is set only through SetMediationAdapterClassName.
 */
using System.Collections.Generic;

namespace Velrolia.CodyCross.Util.Ad
{
    public class AdUnit
    {
        public int Impression { get; set; }
        public int Tier { get; set; }
        public string Server { get; set; }
        public string Value { get; set; }
        public int Timeout { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public string MediationAdapterClassName { get; private set; }

        public AdUnit(int impression, int tier, string server, string value, int timeout, Dictionary<string, string> settings)
        {
            this.Impression = impression;
            this.Tier = tier;
            this.Server = server;
            this.Value = value;
            this.Timeout = timeout;
            this.Settings = settings;
            this.MediationAdapterClassName = string.Empty;
        }

        /// <summary>
        /// Settings must not be null, since the loop enumerates it. Example: impression 1, tier 2,
        /// server "admob", value "x", timeout 5, settings {a:b}, no adapter name gives "[1 - 2]
        /// (admob)x, timeout: 5 settings: {a:b,}", keeping the trailing comma.
        /// </summary>
        public override string ToString()
        {
            string settings = "{";
            foreach (KeyValuePair<string, string> entry in this.Settings)
            {
                settings += string.Format("{0}:{1},", entry.Key, entry.Value);
            }

            settings += "}";

            return string.Format("[{0} - {1}] ({2}{3}){4}, timeout: {5} settings: {6}", this.Impression, this.Tier, this.Server, string.IsNullOrEmpty(this.MediationAdapterClassName) ? string.Empty : "/" + this.MediationAdapterClassName, this.Value, this.Timeout, settings);
        }

        /// <summary>
        /// A null or empty name is ignored, so an earlier adapter name is kept.
        /// </summary>
        public void SetMediationAdapterClassName(string className)
        {
            if (!string.IsNullOrEmpty(className))
            {
                this.MediationAdapterClassName = className;
            }
        }
    }
}
