/*
 * Simulates an interstitial without an ad SDK. Loading, showing and closing each run as tasks
 * handed to ThreadManager.ScheduleTask, so listener calls arrive later rather than inside Load or
 * Show. The timeout timer runs as it does for a real ad, and PretendNoFill chooses between a
 * simulated fill and a simulated no-fill.
 */
using Velrolia.CodyCross.Controller;
using System.Timers;


namespace Velrolia.CodyCross.Util.Ad
{
    public class InterstitialUnityEditor : Interstitial
    {

        public InterstitialUnityEditor(AdUnit adUnit, IInterstitialListener listener) : base(adUnit, listener)
        {
            // This prefixes the server and value with "fake-" on the AdUnit object itself, so
            // anything reading this AdUnit afterwards sees the prefixed values; for example,
            // "admob" becomes "fake-admob".
            adUnit.Server = "fake-" + adUnit.Server;
            adUnit.Value = "fake-" + adUnit.Value;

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

            ThreadManager.ScheduleTask(nameof(InterstitialUnityEditor) + ".Load", () =>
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

        /// <summary>
        /// Ready is set only by a simulated successful load, and Used blocks a second show.
        /// </summary>
        public override bool IsReady()
        {
            if (Used) return false;
            return Ready;
        }

        public override void Show()
        {
            Used = true;
            ThreadManager.ScheduleTask(nameof(InterstitialUnityEditor) + ".Show", () =>
            {
                OnAdOpened();
            });
        }

        internal override void DidTimeout(object source, ElapsedEventArgs args)
        {
            TimedOut = true;
            Loading = false;
            CancelTimeoutTimer();
            Listener.OnAdFailedToLoad(this);
        }

        private void OnAdLoaded()
        {
            if (TimedOut) return;
            CancelTimeoutTimer();
            Loading = false;
            Ready = true;
            Listener.OnAdLoaded(this);
        }

        private void OnAdFailedToLoad()
        {
            if (TimedOut) return;
            CancelTimeoutTimer();
            Loading = false;
            Listener.OnAdFailedToLoad(this);
        }

        /// <summary>
        /// Opening schedules the close right away, which completes the simulated show cycle;
        /// InterstitialWrapper then loads again from its close callback.
        /// </summary>
        private void OnAdOpened()
        {
            Listener.OnAdOpened(this);
            ThreadManager.ScheduleTask(nameof(InterstitialUnityEditor) + ".OnAdOpened", () =>
            {
                OnAdClosed();
            });
        }

        private void OnAdClosed()
        {
            Listener.OnAdClosed(this);
        }
    }
}
