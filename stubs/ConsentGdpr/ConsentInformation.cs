// Stand-in for the consent service's client (Velrolia.ConsentGdpr.Plugins): the location is unknown, so
// it counts as in the EEA, and a consent info update answers (next frame) with an unknown status and no error.
using System;
using UnityEngine;

namespace Velrolia.ConsentGdpr.Plugins
{
    public enum ConsentStatus { Unknown, NonPersonalized, Personalized }

    public sealed class ConsentInformation
    {
        public static ConsentInformation Instance { get; } = new ConsentInformation();
        public bool IsRequestLocationInEeaOrUnknown() => true;
        public void RequestConsentInfoUpdate(string[] publisherIds, Action<ConsentStatus, string> callback)
            => Engine.Post(() => callback(ConsentStatus.Unknown, null));
    }
}
