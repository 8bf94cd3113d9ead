/*
 * Singleton settings record, with Id 1, parsed from a JSON dictionary. PowerupPrice,
 * FacebookAppInviteCoinsReward, MapPackNagShowDelayInHours and HardModeEnabledCountries are
 * required keys. The subscription fields and InternetCheckUrl fall back to false, zero or an empty
 * string when absent. Each element of HardModeEnabledCountries becomes a nested config holding a
 * language Guid and two lists of strings.
 */
using System.Collections.Generic;
using Velrolia.MiniJSON;
using System;
using System.Linq;

namespace Velrolia.CodyCross.Domain
{
    public class GlobalSettings
    {
        public GlobalSettings()
        {
            Id = 1;
            // PowerupPrice defaults to 1, not 0, when no JSON is given.
            PowerupPrice = 1;
            FacebookAppInviteCoinsReward = 0;
            MapPackNagShowDelayInHours = 0;
            SubscriptionModalFirstPuzzle = false;
            // The three subscription token amounts and InternetCheckUrl are not assigned here, so
            // on this path they stay 0 and null. The JSON constructor sets InternetCheckUrl to an
            // empty string instead.
            HardModeEnabledCountries = new List<HardModeEnabledCountriesConfig>();
        }

        public GlobalSettings(Dictionary<string, object> json) : this()
        {
            PowerupPrice = json["PowerupPrice"].AsInt();
            FacebookAppInviteCoinsReward = json["FacebookAppInviteCoinsReward"].AsInt();
            MapPackNagShowDelayInHours = json["MapPackNagShowDelayInHours"].AsInt();
            // && short-circuits, so a missing key gives false without the indexer being reached.
            SubscriptionModalFirstPuzzle = json.ContainsKey("SubscriptionModalFirstPuzzle") && json["SubscriptionModalFirstPuzzle"].AsBoolean();
            SubscriptionWeeklyTokenAmount = json.ContainsKey("SubscriptionWeeklyTokenAmount") ? json["SubscriptionWeeklyTokenAmount"].AsInt() : 0;
            SubscriptionMonthlyTokenAmount = json.ContainsKey("SubscriptionMonthlyTokenAmount") ? json["SubscriptionMonthlyTokenAmount"].AsInt() : 0;
            SubscriptionAnnualTokenAmount = json.ContainsKey("SubscriptionAnnualTokenAmount") ? json["SubscriptionAnnualTokenAmount"].AsInt() : 0;
            InternetCheckUrl = json.ContainsKey("InternetCheckUrl") ? json["InternetCheckUrl"].AsString() : string.Empty;

            // Required key; an empty list leaves HardModeEnabledCountries empty.
            var hardModeCountriesConfigJson = json["HardModeEnabledCountries"].AsList();

            foreach (var elem in hardModeCountriesConfigJson)
            {
                // Appends to the list created by the parameterless constructor, keeping the JSON
                // order.
                HardModeEnabledCountries.Add(new HardModeEnabledCountriesConfig(elem.AsDictionary()));
            }
        }

        public int Id { get; set; }

        public int PowerupPrice { get; set; }

        public int FacebookAppInviteCoinsReward { get; set; }

        public int MapPackNagShowDelayInHours { get; set; }

        public bool SubscriptionModalFirstPuzzle { get; set; }

        public int SubscriptionWeeklyTokenAmount { get; set; }

        public int SubscriptionMonthlyTokenAmount { get; set; }

        public int SubscriptionAnnualTokenAmount { get; set; }

        public string InternetCheckUrl { get; set; }

        public List<HardModeEnabledCountriesConfig> HardModeEnabledCountries { get; set; }

        /// <summary>
        /// One language's settings: a language Guid and the strings listed as enabled and as
        /// disabled.
        /// </summary>
        public class HardModeEnabledCountriesConfig
        {
            public HardModeEnabledCountriesConfig()
            {
                Language = Guid.Empty;
                Enabled = new List<string>();
                Disabled = new List<string>();
            }

            public HardModeEnabledCountriesConfig(Dictionary<string, object> json) : this()
            {
                Language = json["Language"].AsGuid();
                // Both list keys are required, and each element is converted with AsString.
                Enabled = json["CountriesEnabled"].AsList().Select(c => c.AsString()).ToList();
                Disabled = json["CountriesDisabled"].AsList().Select(c => c.AsString()).ToList();
            }

            public Guid Language { get; set; }

            public List<string> Enabled { get; set; }

            public List<string> Disabled { get; set; }
        }
    }
}
