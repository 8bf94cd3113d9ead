/*
 * Wraps a Google Mobile Ads interstitial and turns its SDK events into IInterstitialListener
 * calls. Constructing one subscribes five event handlers and starts a load at once, with a timeout
 * timer racing the SDK. Whichever finishes first decides the outcome, because the TimedOut flag
 * turns later load events into no-ops. Failure, timeout and close detach the handlers, so a
 * finished instance stops calling back.
 */
using Velrolia.CodyCross.Controller;
using GoogleMobileAds.Api;
using System;
using System.Timers;


namespace Velrolia.CodyCross.Util.Ad
{
    public class InterstitialAdMob : Interstitial
    {
        public InterstitialAdMob(AdUnit adUnit, IInterstitialListener listener) : base(adUnit, listener)
        {
            InterstitialAd = new InterstitialAd(adUnit.Value);

            AdRequest.Builder builder = new AdRequest.Builder();
            Request = builder.Build();

            // The handlers are attached before Load, so they are in place before the request
            // starts.
            InterstitialAd.OnAdLoaded += OnAdLoaded;
            InterstitialAd.OnAdFailedToLoad += OnAdFailedToLoad;
            InterstitialAd.OnAdOpening += OnAdOpening;
            InterstitialAd.OnAdClosed += OnAdClosed;
            InterstitialAd.OnAdLeavingApplication += OnAdLeavingApplication;

            Load();
        }

        private InterstitialAd InterstitialAd { get; set; }
        private AdRequest Request { get; set; }

        private bool Loading { get; set; }

        internal override void Load()
        {
            Loading = true;

            InterstitialAd.LoadAd(Request);
            StartTimeoutTimer();
        }

        public override void Show()
        {
            Used = true;
            InterstitialAd.Show();
        }

        /// <summary>
        /// Timer callback with the System.Timers elapsed signature. It marks the instance as timed
        /// out so any later SDK load event is ignored, then reports the failure itself.
        /// </summary>
        internal override void DidTimeout(object sender, ElapsedEventArgs args)
        {
            TimedOut = true;
            Loading = false;
            CancelTimeoutTimer();
            RemoveEventsHandler();
            Listener.OnAdFailedToLoad(this);
        }

        public override bool IsLoading()
        {
            return Loading;
        }

        /// <summary>
        /// A shown ad never counts as ready again, even though the SDK object may still report
        /// itself loaded.
        /// </summary>
        public override bool IsReady()
        {
            if (Used) return false;
            return InterstitialAd.IsLoaded();
        }

        public void RemoveEventsHandler()
        {
            InterstitialAd.OnAdLoaded -= OnAdLoaded;
            InterstitialAd.OnAdFailedToLoad -= OnAdFailedToLoad;
            InterstitialAd.OnAdOpening -= OnAdOpening;
            InterstitialAd.OnAdClosed -= OnAdClosed;
            InterstitialAd.OnAdLeavingApplication -= OnAdLeavingApplication;
        }

        /// <summary>
        /// The handlers stay attached after a load because the opening, closed and leaving events
        /// arrive later.
        /// </summary>
        public void OnAdLoaded(object sender, EventArgs args)
        {
            if (TimedOut) return;
            CancelTimeoutTimer();
            Loading = false;
            // The adapter name is refreshed before each listener call, so the wrapper's analytics
            // read the network that served this event.
            AdUnit.SetMediationAdapterClassName(InterstitialAd.MediationAdapterClassName());
            Listener.OnAdLoaded(this);
        }

        public void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            if (TimedOut) return;
            CancelTimeoutTimer();
            Loading = false;
            RemoveEventsHandler();
            AdUnit.SetMediationAdapterClassName(InterstitialAd.MediationAdapterClassName());
            Listener.OnAdFailedToLoad(this);
        }

        public void OnAdOpening(object sender, EventArgs args)
        {
            AdUnit.SetMediationAdapterClassName(InterstitialAd.MediationAdapterClassName());
            Listener.OnAdOpened(this);
        }

        public void OnAdClosed(object sender, EventArgs args)
        {
            RemoveEventsHandler();
            AdUnit.SetMediationAdapterClassName(InterstitialAd.MediationAdapterClassName());
            Listener.OnAdClosed(this);
        }

        public void OnAdLeavingApplication(object sender, EventArgs args)
        {
            AdUnit.SetMediationAdapterClassName(InterstitialAd.MediationAdapterClassName());
            Listener.OnAdLeftApplication(this);
        }
    }
}
