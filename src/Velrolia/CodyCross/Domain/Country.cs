/*
 * Country record read from JSON and stored in LiteDB keyed by CountryCode. Current is never read
 * from the JSON and starts false.
 */
using System.Collections.Generic;
using Velrolia.MiniJSON;
using LiteDB;

namespace Velrolia.CodyCross.Domain
{
    public class Country
    {
        public Country()
        {
            CountryCode = string.Empty;
            Name = string.Empty;
            Current = false;
        }

        public Country(Dictionary<string, object> json) : this()
        {
            // Prefers the "Code" key and falls back to "CountryCode"; if neither is present the
            // indexer throws.
            CountryCode = json.ContainsKey("Code") ? json["Code"].AsString() : json["CountryCode"].AsString();
            Name = json["Name"].AsString();
            Current = false;
        }

        /// <summary>
        /// The code is the LiteDB key, so two countries with the same code map to the same stored
        /// document.
        /// </summary>
        [BsonId]
        public string CountryCode { get; set; }

        public string Name { get; set; }

        public bool Current { get; set; }

        public override string ToString()
        {
            return "[Country: " + Name + "; Code: " + CountryCode + "]";
        }
    }
}
