// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api, .Mediation): requests load (OnAdLoaded on
// the next frame), Show opens then closes, a rewarded video gives its reward ("coins", 1) before it
// closes. Events come through the frame loop (Engine.Post) with the ad object as sender.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top }

    public sealed class AdSize
    {
        AdSize(int width) { Width = width; }
        public int Width { get; }
        public static readonly AdSize Banner = new AdSize(320);
        public static readonly AdSize IABBanner = new AdSize(468);
    }

    public sealed class AdRequest
    {
        public sealed class Builder { public AdRequest Build() => new AdRequest(); }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }
    public class AdErrorEventArgs : EventArgs { public string Message { get; set; } }
    public class Reward : EventArgs { public string Type { get; set; } public double Amount { get; set; } }

    public static class MobileAds
    {
        /// <summary>
        /// Does nothing in this stub; the SDK's Initialize starts up the SDK for the given app id.
        /// </summary>
        public static void Initialize(string appId) { }
        internal const string Adapter = "StandInAdapter";
        internal static Reward Coins => new Reward { Type = "coins", Amount = 1 };
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public BannerView(string adUnitId, AdSize adSize, int x, int y) { }
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        /// <summary>
        /// The request is ignored, the ad always loads on the next frame and OnAdFailedToLoad is
        /// never raised; the SDK fetches an ad over the network and can fail.
        /// </summary>
        public void LoadAd(AdRequest request) => Engine.Post(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));
        public void Show() { }
        public void Hide() { }
        public void Destroy() { }
        /// <summary>
        /// Gives a fixed name for every ad; the SDK gives the class name of the mediation adapter
        /// that served the loaded ad.
        /// </summary>
        public string MediationAdapterClassName() => MobileAds.Adapter;
    }

    public class InterstitialAd
    {
        bool loaded;
        public InterstitialAd(string adUnitId) { }
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public void LoadAd(AdRequest request) => Engine.Post(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        public bool IsLoaded() => loaded;
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Engine.Post(() => { OnAdOpening?.Invoke(this, EventArgs.Empty); OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }
        public string MediationAdapterClassName() => MobileAds.Adapter;
    }

    public class RewardBasedVideoAd
    {
        bool loaded;
        static RewardBasedVideoAd() => Engine.OnReset += () => Instance = new RewardBasedVideoAd();
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdCompleted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) => Engine.Post(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        public bool IsLoaded() => loaded;
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Engine.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                // The reward is always coins, 1, whatever the ad unit; the SDK reports the reward
                // type and amount set up for the ad unit.
                OnAdRewarded?.Invoke(this, MobileAds.Coins);
                OnAdCompleted?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
        public string MediationAdapterClassName() => MobileAds.Adapter;
    }

    public class RewardedAd
    {
        bool loaded;
        public RewardedAd(string adUnitId) { }
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad, OnAdFailedToShow;
        public event EventHandler<Reward> OnUserEarnedReward;
        public void LoadAd(AdRequest request) => Engine.Post(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        public bool IsLoaded() => loaded;
        public void Show()
        {
            bool was = loaded;
            loaded = false;
            Engine.Post(() =>
            {
                if (!was) { OnAdFailedToShow?.Invoke(this, new AdErrorEventArgs { Message = "Ad not loaded" }); return; }
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnUserEarnedReward?.Invoke(this, MobileAds.Coins);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
        public string MediationAdapterClassName() => MobileAds.Adapter;
    }
}

// Mediation adapters' consent settings: nothing to pass on here.
namespace GoogleMobileAds.Api.Mediation.AppLovin { public static class AppLovin { public static void SetHasUserConsent(bool hasUserConsent) { } } }
namespace GoogleMobileAds.Api.Mediation.InMobi { public static class InMobi { public static void UpdateGDPRConsent(System.Collections.Generic.Dictionary<string, string> consentObject) { } } }
namespace GoogleMobileAds.Api.Mediation.IronSource { public static class IronSource { public static void SetConsent(bool consent) { } } }
namespace GoogleMobileAds.Api.Mediation.Tapjoy { public static class Tapjoy { public static void SetUserConsent(string consent) { } } }
namespace GoogleMobileAds.Api.Mediation.UnityAds { public static class UnityAds { public static void SetGDPRConsentMetaData(bool consent) { } } }
namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public enum VungleConsent { ACCEPTED, DENIED }
    public static class Vungle { public static void UpdateConsentStatus(VungleConsent consentStatus) { } }
}
