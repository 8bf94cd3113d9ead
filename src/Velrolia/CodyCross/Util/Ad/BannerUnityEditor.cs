/*
 * A banner for the editor that draws nothing and reports a successful load, or a no-fill failure,
 * through a task scheduled on ThreadManager. The constructor adds "fake-" to the Server and Value
 * of the AdUnit object passed in, so the caller's object changes too. PretendNoFill is set to
 * false and never changed here, so loads report success.
 */
using System;
using System.Timers;
using UnityEngine;
using TinyIoC;

namespace Velrolia.CodyCross.Util.Ad
{
	internal class BannerUnityEditor : Banner
	{
        private bool Loading { get; set; }
        private bool Ready { get; set; }
        private bool PretendNoFill { get; set; }

        public BannerUnityEditor(AdUnit adUnit, IBannerListener listener)
            : base(adUnit, listener)
        {
            adUnit.Server = "fake-" + adUnit.Server;
            adUnit.Value = "fake-" + adUnit.Value;
            this.PretendNoFill = false;
            this.Load();
        }

        /// <summary>
        /// The timeout timer starts before the task is scheduled. If it fires first, TimedOut makes
        /// the scheduled callback return without notifying the listener.
        /// </summary>
        internal override void Load()
        {
            Loading = true;
            this.StartTimeoutTimer();

            Velrolia.CodyCross.Controller.ThreadManager.ScheduleTask("BannerUnityEditor.Load", () => {
                if (this.PretendNoFill)
                {
                    this.OnAdFailedToLoad();
                }
                else
                {
                    this.OnAdLoaded();
                }
            });
        }

        public override bool IsLoading()
        {
            return Loading;
        }

        public override bool IsReady()
        {
            if (this.Used)
            {
                return false;
            }

            return Ready;
        }

        public override void Show()
        {

        }

        public override void Hide()
        {

        }

        public override void Destroy()
        {

        }

        #region AdMob Events

        /// <summary>
        /// Reports a failure without destroying anything, since Destroy does nothing here.
        /// </summary>
        internal override void DidTimeout(System.Object source, ElapsedEventArgs args)
        {
            TimedOut = true;
            Loading = false;
            CancelTimeoutTimer();
            this.Listener.OnAdFailedToLoad(this, this.RefreshStage);
        }

        /// <summary>
        /// RefreshStage is set to true before the listener is called, so even the first load
        /// reports true, unlike BannerAdMob.
        /// </summary>
        private void OnAdLoaded()
        {
            if (this.TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            this.Ready = true;
            this.Used = true;
            this.RefreshStage = true;
            this.Listener.OnAdLoaded(this, this.RefreshStage);
        }

        private void OnAdFailedToLoad()
        {
            if (this.TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            this.Listener.OnAdFailedToLoad(this, this.RefreshStage);
        }

        #endregion
    }
}
