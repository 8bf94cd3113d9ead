/*
 * Runs the same load, timeout and forward cycle as the legacy wrapper, but on a RewardedAd object
 * that this instance creates for its own ad unit id. Each Load builds a fresh request. The SDK's
 * earned-reward event is mapped to the listener's reward callback, and show failures are reported
 * with the SDK message. The adapter name is recorded only when a load result arrives.
 */
using System;
using GoogleMobileAds.Api;

namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Rewarded video backed by the AdMob RewardedAd API, one instance per ad unit
    /// </summary>
    public class RewardedAdMobNewApi : Rewarded
    {
        public RewardedAdMobNewApi(AdUnit adUnit, IRewardedListener listener) : base(adUnit, listener)
        {
            // Owned by this instance, so detaching handlers only affects this ad object.
            RewardedAd = new GoogleMobileAds.Api.RewardedAd(adUnit.Value);

            RewardedAd.OnAdLoaded += OnAdLoaded;
            RewardedAd.OnAdFailedToLoad += OnAdFailedToLoad;
            RewardedAd.OnAdOpening += OnAdOpening;
            RewardedAd.OnAdFailedToShow += OnAdFailedToShow;
            RewardedAd.OnUserEarnedReward += OnAdRewarded;
            RewardedAd.OnAdClosed += OnAdClosed;

            Load();
        }

        private GoogleMobileAds.Api.RewardedAd RewardedAd { get; set; }

        private bool Loading { get; set; }

        internal override void Load()
        {
            Loading = true;
            // The timer starts before the request is sent; DidTimeout and the load handlers settle
            // the race through TimedOut.
            StartTimeoutTimer();
            AdRequest request = new AdRequest.Builder().Build();
            RewardedAd.LoadAd(request);
        }

        public override void Show()
        {
            // Marking the instance used makes IsReady false even though the SDK object stays
            // loaded.
            Used = true;
            RewardedAd.Show();
        }

        internal override void DidTimeout(object source, System.Timers.ElapsedEventArgs args)
        {
            // Late load callbacks are dropped once TimedOut is set. The timeout reaches the
            // listener as a load failure.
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

            return RewardedAd.IsLoaded();
        }

        public void RemoveEventsHandler()
        {
            RewardedAd.OnAdLoaded -= OnAdLoaded;
            RewardedAd.OnAdFailedToLoad -= OnAdFailedToLoad;
            RewardedAd.OnAdOpening -= OnAdOpening;
            RewardedAd.OnAdFailedToShow -= OnAdFailedToShow;
            RewardedAd.OnUserEarnedReward -= OnAdRewarded;
            RewardedAd.OnAdClosed -= OnAdClosed;
        }

        public void OnAdLoaded(object sender, EventArgs args)
        {
            // A result after a timeout is ignored because the failure has already been reported.
            if (TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdLoaded(this);
        }

        public void OnAdFailedToLoad(object sender, AdErrorEventArgs args)
        {
            if (TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            // Detaching ends this instance's event flow before the listener moves on to another ad
            // unit.
            RemoveEventsHandler();
            this.AdUnit.SetMediationAdapterClassName(RewardedAd.MediationAdapterClassName());
            Listener.OnAdFailedToLoad(this);
        }

        public void OnAdOpening(object sender, EventArgs args)
        {
            Listener.OnAdOpened(this);
        }

        public void OnAdFailedToShow(object sender, AdErrorEventArgs args)
        {
            // A failed show ends this instance. Its handlers are detached, and the SDK error
            // message goes to the listener.
            RemoveEventsHandler();
            Listener.OnAdFailedToShow(this, args.Message);
        }

        public void OnAdClosed(object sender, EventArgs args)
        {
            // After close the instance receives no further events.
            RemoveEventsHandler();
            Listener.OnAdClosed(this);
        }

        public void OnAdRewarded(object sender, Reward args)
        {
            // The earned-reward event is forwarded as the listener's reward callback with type and
            // amount.
            Listener.OnAdRewarded(this, args.Type, args.Amount);
        }
    }
}
