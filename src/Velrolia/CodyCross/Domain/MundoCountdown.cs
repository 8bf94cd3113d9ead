/*
 * Records, per language, when new worlds unlock; LiteDB keys it by LanguageId, so a collection
 * holds one record per language.
 */
namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;
    using UnityEngine;

    public class MundoCountdown
    {
        public MundoCountdown()
        {
            this.LanguageId = Guid.Empty;
            this.UnlockDate = DateTime.Now;
            this.NovosMundos = false;
            this.CurrentVersion = string.Empty;
        }

        public MundoCountdown(Dictionary<string, object> json, string appVersion) : this()
        {
            this.LanguageId = json["Language"].AsGuid();
            // Relative seconds from the server become an absolute local time: 3600 gives an
            // UnlockDate one hour after parsing, and a negative value lands in the past.
            this.UnlockDate = DateTime.Now.AddSeconds(json["Seconds"].AsInt());
            this.NovosMundos = json["NovosMundos"].AsBoolean();
            this.CurrentVersion = appVersion;
        }

        [BsonId]
        public Guid LanguageId { get; set; }

        public DateTime UnlockDate { get; set; }

        public bool NovosMundos { get; set; }
        public string CurrentVersion { get; set; }
    }
}
