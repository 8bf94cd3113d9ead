/*
 * Wraps the SDK's shared RewardBasedVideoAd singleton as one rewarded ad attempt for a single ad
 * unit. The constructor builds one request, attaches handlers and starts loading at once. The base
 * class's timeout timer races the SDK load callbacks, and the TimedOut flag decides which result
 * counts. Each SDK event records the mediation adapter name on the ad unit and is forwarded to the
 * listener. Handlers are detached on load failure, timeout and close.
 */
using System;
using GoogleMobileAds.Api;

namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Rewarded video backed by the legacy AdMob RewardBasedVideoAd singleton
    /// </summary>
    public class RewardedAdMob : Rewarded
    {
        public RewardedAdMob(AdUnit adUnit, IRewardedListener listener) : base(adUnit, listener)
        {
            // The singleton is shared by every instance of this class, so each instance must
            // detach its handlers through RemoveEventsHandler or it keeps receiving events for
            // later loads.
            RewardedAd = RewardBasedVideoAd.Instance;
            AdRequest.Builder builder = new AdRequest.Builder();
            // Built once and reused by every Load on this instance.
            Request = builder.Build();

            RewardedAd.OnAdLoaded += OnAdLoaded;
            RewardedAd.OnAdFailedToLoad += OnAdFailedToLoad;
            RewardedAd.OnAdOpening += OnAdOpening;
            RewardedAd.OnAdStarted += OnAdStarted;
            RewardedAd.OnAdRewarded += OnAdRewarded;
            RewardedAd.OnAdCompleted += OnAdCompleted;
            RewardedAd.OnAdClosed += OnAdClosed;
            RewardedAd.OnAdLeavingApplication += OnAdLeavingApplication;

            // Handlers are attached before this call so that an early result is not missed.
            Load();
        }

        private RewardBasedVideoAd RewardedAd { get; set; }

        private AdRequest Request { get; set; }

        private bool Loading { get; set; }

        internal override void Load()
        {
            Loading = true;
            RewardedAd.LoadAd(Request, this.AdUnit.Value);
            // The timer races the SDK callbacks. Whichever path runs first sets the outcome:
            // DidTimeout sets TimedOut, and the load handlers then return without doing anything.
            StartTimeoutTimer();
        }

        public override void Show()
        {
            // Marked used before showing, so IsReady returns false from here on and this instance
            // is never offered twice.
            Used = true;
            RewardedAd.Show();
        }

        internal override void DidTimeout(object source, System.Timers.ElapsedEventArgs arg)
        {
            // TimedOut is set first so a load result arriving later is dropped. The timeout is
            // then reported to the listener as an ordinary load failure.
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

        public override bool IsReady()
        {
            if (Used)
            {
                return false;
            }

            // Readiness is asked of the shared singleton, not tracked per instance.
            return RewardedAd.IsLoaded();
        }

        public void RemoveEventsHandler()
        {
            RewardedAd.OnAdLoaded -= OnAdLoaded;
            RewardedAd.OnAdFailedToLoad -= OnAdFailedToLoad;
            RewardedAd.OnAdOpening -= OnAdOpening;
            RewardedAd.OnAdStarted -= OnAdStarted;
            RewardedAd.OnAdClosed -= OnAdClosed;
            RewardedAd.OnAdCompleted -= OnAdCompleted;
            RewardedAd.OnAdLeavingApplication -= OnAdLeavingApplication;
            RewardedAd.OnAdRewarded -= OnAdRewarded;
        }

        public void OnAdLoaded(object sender, EventArgs args)
        {
            // A result after a timeout is ignored because the listener has already been told the
            // load failed.
            if (TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            // The adapter name is refreshed on each event, so the listener can read which
            // mediation network served this ad.
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdLoaded(this);
        }

        public void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            if (TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            // Detached before notifying, so this spent instance hears nothing more from the
            // singleton.
            RemoveEventsHandler();
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdFailedToLoad(this);
        }

        public void OnAdOpening(object sender, EventArgs args)
        {
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdOpened(this);
        }

        public void OnAdStarted(object sender, EventArgs args)
        {
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdStarted(this);
        }

        public void OnAdCompleted(object sender, EventArgs args)
        {
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdCompleted(this);
        }

        public void OnAdClosed(object sender, EventArgs args)
        {
            // After close this instance is spent. Detaching keeps its handlers from firing for the
            // next ad loaded on the singleton.
            RemoveEventsHandler();
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdClosed(this);
        }

        public void OnAdLeavingApplication(object sender, EventArgs args)
        {
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdLeftApplication(this);
        }

        public void OnAdRewarded(object sender, Reward args)
        {
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            // The reward type and amount from the SDK are passed on unchanged.
            Listener.OnAdRewarded(this, args.Type, args.Amount);
        }
    }
}
