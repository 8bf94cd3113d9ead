/*
 * Singleton record, with Id 1, holding one flag read from the required "Show" key; it is false
 * when built without JSON.
 */
using System.Collections.Generic;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Domain
{
    public class GdprConsent
    {
        public GdprConsent()
        {
            Id = 1;
            Show = false;
        }

        public GdprConsent(Dictionary<string, object> json) : this()
        {
            Show = json["Show"].AsBoolean();
        }

        public int Id { get; set; }

        public bool Show { get; set; }
    }
}
