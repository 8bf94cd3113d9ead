/*
 * Simulates a rewarded ad in the editor without any SDK. It marks the ad unit as fake and loads
 * through a task scheduled on ThreadManager. Showing schedules the open event, then reward and
 * close in a later task. The same base timeout and TimedOut race as the SDK classes applies, so a
 * slow scheduled load can still end as a timeout failure.
 */
using Velrolia.CodyCross.Controller;

namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Fake rewarded video used inside the editor, it loads, plays and rewards without any network
    /// </summary>
    internal class RewardedUnityEditor : Rewarded
    {
        public RewardedUnityEditor(AdUnit adUnit, IRewardedListener listener) : base(adUnit, listener)
        {
            // The passed AdUnit is changed in place, so the prefix appears in analytics. Building
            // another editor ad on the same AdUnit object adds one more prefix.
            adUnit.Server = "fake-" + adUnit.Server;
            adUnit.Value = "fake-" + adUnit.Value;
            // While false, the scheduled load reports success. With true it goes through
            // OnAdFailedToLoad instead.
            PretendNoFill = false;
            Load();
        }

        private bool Loading { get; set; }

        private bool Ready { get; set; }

        private bool PretendNoFill { get; set; }

        internal override void Load()
        {
            Loading = true;
            StartTimeoutTimer();
            ThreadManager.ScheduleTask("RewardedUnityEditor.Load", () =>
            {
                if (PretendNoFill)
                {
                    OnAdFailedToLoad();
                }
                else
                {
                    OnAdLoaded();
                }
            });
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

            // Ready stays true after showing; only the Used check makes a shown instance report
            // not ready.
            return Ready;
        }

        public override void Show()
        {
            Used = true;
            ThreadManager.ScheduleTask("RewardedUnityEditor.Show", () =>
            {
                OnAdOpened();
            });
        }

        internal override void DidTimeout(object source, System.Timers.ElapsedEventArgs args)
        {
            TimedOut = true;
            Loading = false;
            CancelTimeoutTimer();
            // There are no SDK handlers to detach here. TimedOut alone turns the scheduled load
            // result into a no-op.
            Listener.OnAdFailedToLoad(this);
        }

        private void OnAdLoaded()
        {
            if (TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            // Ready is set only on a successful load.
            Ready = true;
            Listener.OnAdLoaded(this);
        }

        private void OnAdFailedToLoad()
        {
            if (TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            Listener.OnAdFailedToLoad(this);
        }

        private void OnAdOpened()
        {
            Listener.OnAdOpened(this);
            // Reward and close run in a later task, after the listener has handled the open. The
            // reward always comes before the close, with type fake-coins and amount 2.
            ThreadManager.ScheduleTask("RewardedUnityEditor.OnAdOpened", () =>
            {
                OnAdRewarded();
                OnAdClosed();
            });
        }

        private void OnAdRewarded()
        {
            Listener.OnAdRewarded(this, "fake-coins", 2d);
        }

        private void OnAdClosed()
        {
            Listener.OnAdClosed(this);
        }
    }
}
