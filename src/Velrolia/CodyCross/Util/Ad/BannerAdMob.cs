/*
 * Wraps a GoogleMobileAds BannerView. The constructor picks the size and position, subscribes
 * handlers, and starts loading at once. The handlers update the Loading, Ready and Used flags,
 * record the mediation adapter name, and pass each event to the IBannerListener. They also pass
 * RefreshStage, which is false until a load has succeeded.
 */
using System;
using System.Timers;
using System.Runtime.CompilerServices;
using UnityEngine;
using GoogleMobileAds.Api;
using TinyIoC;

namespace Velrolia.CodyCross.Util.Ad
{
	public class BannerAdMob : Banner
	{
        private bool Loading { get; set; }
        private bool Ready { get; set; }
        private GoogleMobileAds.Api.BannerView BannerView;

        public BannerAdMob(AdUnit adUnit, int bannerYPosition, IBannerListener listener)
            : base(adUnit, listener)
        {
            // Tablets get the IABBanner size; every other device gets the standard Banner size.
            AdSize size = AdSize.Banner;
            if (Velrolia.CodyCross.Util.Device.Device.IsTablet)
            {
                size = AdSize.IABBanner;
            }
            
            // Int32.MinValue means no custom Y, so the banner is anchored to the top. Otherwise it
            // is centered in dp: 1080 px at 480 dpi is 1080 / 3 = 360 dp, so a 320 dp banner gets
            // posX 20. A banner wider than the screen is clamped to 0.
            if (bannerYPosition > Int32.MinValue)
            {
                int screenWidthInDp =(int) Math.Round((Screen.width / (Screen.dpi / 160.0f)),0);
                int posX = ((int)Math.Round((screenWidthInDp-size.Width)/2.0f,0));

                posX = posX < 0 ? 0 : posX;

                this.BannerView = new BannerView(this.AdUnit.Value, size, posX, bannerYPosition);
            }
            else
            {
                this.BannerView = new BannerView(this.AdUnit.Value, size, AdPosition.Top);
            }

            // RemoveEventsHandler unsubscribes with newly built delegates. This works because
            // delegates with the same target and method compare equal.
            this.BannerView.OnAdLoaded += new EventHandler<EventArgs>(this.HandleOnAdLoaded);
            this.BannerView.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(this.HandleOnAdFailedToLoad);
            this.BannerView.OnAdOpening += new EventHandler<EventArgs>(this.HandleOnAdOpened);
            this.BannerView.OnAdClosed += new EventHandler<EventArgs>(this.HandleOnAdClosed);
            this.BannerView.OnAdLeavingApplication += new EventHandler<EventArgs>(this.HandleOnAdLeavingApplication);
            
            // Load does not start the timeout timer.
            Load();
        }

        internal override void Load()
        {
            Loading = true;
            
            this.BannerView.LoadAd(new AdRequest.Builder().Build());
        }

        public override bool IsLoading()
        {
            return Loading;
        }

        /// <summary>
        /// Used is set together with Ready in HandleOnAdLoaded, so after a load this returns false.
        /// </summary>
        public override bool IsReady()
        {
            if (Used)
            {
                return false;
            }

            return Ready;
        }

        public override void Show()
        {
            this.BannerView.Show();
        }

        public override void Hide()
        {
            this.BannerView.Hide();
        }

        /// <summary>
        /// Handlers are removed first so the listener gets no callbacks during teardown; the view
        /// cannot be used afterward.
        /// </summary>
        public override void Destroy()
        {           
            RemoveEventsHandler();
            this.BannerView.Hide();
            this.BannerView.Destroy();
        }

        /// <summary>
        /// TimedOut is set first so a late load or failure callback returns early. The repeating
        /// timer is then stopped before the view is destroyed and the failure is reported.
        /// </summary>
        internal override void DidTimeout(System.Object source, ElapsedEventArgs args)
        {
            TimedOut = true;
            Loading = false;
            CancelTimeoutTimer();
            this.Destroy();
            this.Listener.OnAdFailedToLoad(this, this.RefreshStage);
        }

        public void RemoveEventsHandler()
        {
            this.BannerView.OnAdLoaded -= new System.EventHandler<System.EventArgs>(this.HandleOnAdLoaded);
            this.BannerView.OnAdFailedToLoad -= new System.EventHandler<AdFailedToLoadEventArgs>(this.HandleOnAdFailedToLoad);
            this.BannerView.OnAdOpening -= new System.EventHandler<System.EventArgs>(this.HandleOnAdOpened);
            this.BannerView.OnAdClosed -= new System.EventHandler<System.EventArgs>(this.HandleOnAdClosed);
            this.BannerView.OnAdLeavingApplication -= new System.EventHandler<EventArgs>(this.HandleOnAdLeavingApplication);
        }

        /// <summary>
        /// The listener gets RefreshStage before it is set to true, so the first successful load
        /// reports false and later ones report true.
        /// </summary>
        public void HandleOnAdLoaded(object sender, EventArgs args)
        {
            if (this.TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Ready = true;
            Used = true;
            Loading = false;
            this.AdUnit.SetMediationAdapterClassName(this.BannerView.MediationAdapterClassName());
            this.Listener.OnAdLoaded(this, this.RefreshStage);
            this.RefreshStage = true;
        }

        /// <summary>
        /// Unsubscribing means this view sends no further events after a failure. RefreshStage is
        /// left unchanged.
        /// </summary>
        public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            if (this.TimedOut)
            {
                return;
            }

            CancelTimeoutTimer();
            Loading = false;
            RemoveEventsHandler();
            this.AdUnit.SetMediationAdapterClassName(this.BannerView.MediationAdapterClassName());
            this.Listener.OnAdFailedToLoad(this, this.RefreshStage);
        }

        /// <summary>
        /// The view opening is reported to the listener as a click.
        /// </summary>
        public void HandleOnAdOpened(object sender, EventArgs args)
        {
            this.Listener.OnAdClicked(this);
        }

        public void HandleOnAdClosed(object sender, EventArgs args)
        {
            this.Listener.OnReturnToApp(this);
        }

        public void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            this.Listener.OnAdLeavingApplication(this);
        }
    }
}
