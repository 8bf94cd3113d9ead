/*
 * Base type for an ad. It holds the ad's unit, flags for use and timeout, and an optional timeout
 * timer whose Elapsed event calls the subclass's DidTimeout.
 */
using System;
using System.Timers;

namespace Velrolia.CodyCross.Util.Ad
{
    public abstract class Advertise
    {
        public AdUnit AdUnit { get; internal set; }
		internal bool Used { get; set; }
        public bool TimedOut { get; internal set; }
        internal Timer TimeoutTimer { get; set; }

        internal abstract void Load();
        public abstract void Show();
        public abstract bool IsReady();
        public abstract bool IsLoading();
        internal abstract void DidTimeout(System.Object source, ElapsedEventArgs args);

        /// <summary>
        /// A Timeout of zero or less means no timer. A Timeout of 5 gives a 5000 ms interval.
        /// System.Timers raises Elapsed on a thread-pool thread and repeats until stopped.
        /// </summary>
        internal void StartTimeoutTimer()
        {
            if (this.AdUnit.Timeout <= 0)
            {
                return;
            }

            this.TimeoutTimer = new Timer();
            this.TimeoutTimer.Elapsed += new ElapsedEventHandler(DidTimeout);
            this.TimeoutTimer.Interval = this.AdUnit.Timeout * 1000;
            this.TimeoutTimer.Start();
        }

        /// <summary>
        /// Does nothing if no timer was started; the timer is stopped, not disposed.
        /// </summary>
        internal void CancelTimeoutTimer()
        {
            if (this.TimeoutTimer != null)
            {
                this.TimeoutTimer.Stop();
            }
        }
    }
}
