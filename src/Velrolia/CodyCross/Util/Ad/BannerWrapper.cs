/*
 * Keeps one banner ad alive at a time. It runs a waterfall over ad units read from the ad config:
 * the outer config list gives impressions, and each inner list gives ad units that are tried in
 * order until one loads or all have failed. The impression in use is picked by a per-day index
 * stored in UserDefaultsService. That index is reset to zero when the stored date is not today,
 * and it advances after each successful load. Banner callbacks arrive through IBannerListener and
 * run on the main thread; they are logged to analytics and passed on to an optional listener, and
 * a failed load moves on to the next ad unit.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller;

namespace Velrolia.CodyCross.Util.Ad
{

    /// <summary>
    /// Singleton reached through Instance, since the constructor is private; it registers itself as
    /// the listener of every banner it creates.
    /// </summary>
    class BannerWrapper : IBannerListener
    {
        /* *********** */
        // Constructors
        /* *********** */
        #region Constructors
        private BannerWrapper()
        {
            Impressions = new List<Util.Ad.Impression>();
            CurrentBanner = null;
            CurrentAdUnitIndex = 0;
            StartLoadTime = 0F;
            // int.MinValue means no position was given; Load only replaces it with a larger value,
            // so a position passed once is kept by later Load calls made without one.
            CurrentBannerYPosition = int.MinValue;
            // False until the first banner loads, then true, so later loads and failures are
            // reported as the refresh stage; Destroy and the all-failed path set it back to false.
            BannerRefreshStage = false;
        }
        #endregion

        /* *************** */
        // Member variables
        /* *************** */
        #region Member variables
        private static BannerWrapper _instance = null;

        private int CurrentBannerYPosition;
        #endregion

        /* ********** */
        // Properties
        /* ********** */
        #region Properties
        public static BannerWrapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BannerWrapper();
                }

                return _instance;
            }
        }
        private IBannerWrapperListener Listener { get; set; }
        private List<Impression> Impressions { get; set; }

        public Banner CurrentBanner { get; private set; }
        /// <summary>
        /// Index of the next ad unit to try inside the current impression; it always points one
        /// past the unit tried last.
        /// </summary>
        private int CurrentAdUnitIndex { get; set; }
        /// <summary>
        /// Milliseconds counted from tick zero, taken at the last load attempt.
        /// </summary>
        private double StartLoadTime { get; set; }
        private bool BannerRefreshStage { get; set; }
        #endregion

        /* ************** */
        // Public methods
        /* ************** */
        #region Load

        public void SetListener(IBannerWrapperListener listener)
        {
            Listener = listener;
        }

        /// <summary>
        /// Returns at once while a banner is ready or still loading, so repeated calls do nothing
        /// until that banner is gone or has failed.
        /// </summary>
        public void Load(int bannerYPosition = int.MinValue)
        {
            // Ignore if a banner is already ready
            if (IsReady())
            {
                return;
            }

            // Ignore if already loading
            if (IsLoading())
            {
                return;
            }

            AdConfig _configAd = ConfigService.GetAdConfig();
            // Impressions is rebuilt from config on every Load that gets this far, so config
            // changes are seen on the next load cycle.
            List<List<AdConfig.AdUnitConfig>> impressionsConfigList = _configAd.Banner.Impressions;
            Impressions = new List<Impression>();
            for (int i = 0; i < impressionsConfigList.Count; i++)
            {
                List<AdUnit> adUnits = new List<AdUnit>();
                for (int j = 0; j < impressionsConfigList[i].Count; j++)
                {
                    AdConfig.AdUnitConfig conf = impressionsConfigList[i][j];
                    // The outer position i and inner position j are stored in each AdUnit and
                    // later sent to analytics as its tier and impression values.
                    adUnits.Add(new AdUnit(i, j, conf.Server, conf.Value, conf.Timeout, conf.Settings));
                }
                Impressions.Add(new Impression(adUnits));
            }

            // An empty config leaves CurrentBanner as it was and creates nothing.
            if (Impressions == null || Impressions.Count <= 0)
            {
                return;
            }

            // Each new Load starts the waterfall again from the first ad unit.
            CurrentAdUnitIndex = 0;

            // Dates are compared as "dd/MM/yyyy" strings; on the first Load of a new day the date
            // is saved and the impression index goes back to 0, so an index of 3 left from
            // yesterday becomes 0 today.
            if (!Today().Equals(GetLastDate()))
            {
                UpdateLastDate();
                SetImpressionIndex(0);
            }

            if (bannerYPosition > int.MinValue)
            {
                CurrentBannerYPosition = bannerYPosition;
            }

            CreateBanner();
        }

        /// <summary>
        /// Destroys any previous banner, then tries ad units from CurrentAdUnitIndex onward until
        /// Banner.Create returns one or the impression runs out of units.
        /// </summary>
        private void CreateBanner()
        {
            if (CurrentBanner != null)
            {
                CurrentBanner.Destroy();
            }

            CurrentBanner = null;
            while (CurrentBanner == null)
            {
                // If the index is the same as the size, we should return and send an event.
                if (CurrentAdUnitIndex >= CurrentImpression().AdUnits.Count())
                {
                    // With 3 units and the index at 3, this reports a size of 3 together with the
                    // current refresh stage, then resets the stage so the next Load counts as a
                    // first load.
                    int size = CurrentImpression().AdUnits.Count();
                    AnalyticsService.BannerAllFailed(size, BannerRefreshStage);

                    if (Listener != null)
                    {
                        Listener.OnAllFailed(BannerRefreshStage);
                    }
                    BannerRefreshStage = false;
                    break;
                }
                AdUnit adUnit = CurrentImpression().AdUnits[CurrentAdUnitIndex];
                CurrentBanner = Banner.Create(adUnit, CurrentBannerYPosition, this);
                if (CurrentBanner != null)
                {
                    // Only initial requests are logged here, with refresh set to false; refresh
                    // requests are logged in the callbacks.
                    AnalyticsService.BannerRequest(adUnit.Tier, adUnit.Impression, adUnit.Server, adUnit.Value, false);
                }
                // The index moves on even when Create returned null, so a null result skips to the
                // next unit, and a later failure callback continues after the unit that just
                // failed.
                StartLoadTime = new System.TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;
                CurrentAdUnitIndex++;
            }
        }

        /// <summary>
        /// Display this instance.
        /// </summary>
        public bool Display()
        {
            if (CurrentBanner == null)
            {
                return false;
            }

            CurrentBanner.Show();
            return true;
        }
        public bool Hide()
        {

            if (CurrentBanner == null)
            {
                return false;
            }

            CurrentBanner.Hide();
            return true;
        }

        /// <summary>
        /// Clears the refresh stage even when there is no banner to destroy.
        /// </summary>
        public bool Destroy()
        {
            BannerRefreshStage = false;
            if (CurrentBanner == null)
            {
                return false;
            }

            CurrentBanner.Destroy();
            CurrentBanner = null;
            return true;
        }
        #endregion

        #region Ready

        public bool IsReady()
        {
            if (CurrentBanner == null)
            {
                return false;
            }

            return CurrentBanner.IsReady();
        }
        private bool IsLoading()
        {
            if (CurrentBanner == null)
            {
                return false;
            }
            return CurrentBanner.IsLoading();
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// The stored index is capped at the last impression: with 2 impressions and a stored index
        /// of 5, impression 1 is used. Once a day's successes pass the end of the list, the last
        /// impression is reused for the rest of that day.
        /// </summary>
        private Impression CurrentImpression()
        {
            int impressionIndex = GetImpressionIndex();
            return Impressions[impressionIndex >= Impressions.Count() ? Impressions.Count() - 1 : impressionIndex];
        }

        private int GetImpressionIndex()
        {
            return UserDefaultsService.GetBannerDailyImpressionIndex();
        }

        private void SetImpressionIndex(int index)
        {
            UserDefaultsService.SetBannerDailyImpressionIndex(index);
        }

        private string GetLastDate()
        {
            return UserDefaultsService.GetBannerLastDate();
        }

        private void UpdateLastDate()
        {
            UserDefaultsService.SetBannerLastDate(Today());
        }

        private string Today()
        {
            // Only used as a day-level key for equality, never parsed back.
            return DateTime.Now.ToString("dd/MM/yyyy");
        }
        #endregion

        #region Implement IBannerListener Methods
        public void OnAdLoaded(Banner banner, bool refresh)
        {
            // The callback may come from another thread, so the work is queued onto the main
            // thread.
            ThreadManager.RunOnMainThread("BannerWrapper.OnAdLoaded", () =>
            {
                // Events from a banner that has already been replaced or destroyed are dropped.
                if (! banner.Equals(CurrentBanner))
                {
                    return;
                }
                
                AnalyticsService.CrashlyticsLog("[BannerWrapper] onAdLoaded received from: " + banner.AdUnit
                                               + ". refresh: " + refresh);

                // A success moves the daily index on, so the next Load on the same day uses the
                // next impression (capped as in CurrentImpression).
                SetImpressionIndex(GetImpressionIndex() + 1);

                // A refresh is a request CreateBanner never logged, so it is logged here before
                // its result.
                if (refresh)
                {
                    AnalyticsService.BannerRequest(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                    banner.AdUnit.Value, refresh);
                }

                // With no listener set, the success is recorded as late and not forwarded.
                if (Listener != null)
                {
                    AnalyticsService.BannerRequestSuccess(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                                       banner.AdUnit.Value, banner.AdUnit.MediationAdapterClassName, refresh);
                    // The listener gets the stage as it was before this load; the flag is set to
                    // true only afterwards.
                    Listener.OnAdLoaded(banner, BannerRefreshStage);
                }
                else
                {
                    AnalyticsService.BannerRequestSuccessLate(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                                           banner.AdUnit.Value, banner.AdUnit.MediationAdapterClassName, refresh);
                }
                BannerRefreshStage = true;
            });
        }

        public void OnAdFailedToLoad(Banner banner, bool refresh)
        {
            ThreadManager.RunOnMainThread("BannerWrapper.OnAdFailedToLoad", () =>
            {
                if (! banner.Equals(CurrentBanner))
                {
                    return;
                }
                
                if (refresh)
                {
                    AnalyticsService.BannerRequest(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                                       banner.AdUnit.Value, refresh);
                }

                // TimedOut decides whether the failure is logged as a timeout or as an ordinary
                // failure.
                if (banner.TimedOut)
                {
                    AnalyticsService.CrashlyticsLog("[BannerWrapper] onAdFailedToLoad timed out received from: " + banner.AdUnit);
                    AnalyticsService.BannerRequestTimedOut(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                                        banner.AdUnit.Value, banner.AdUnit.MediationAdapterClassName, refresh);
                }
                else
                {
                    AnalyticsService.CrashlyticsLog("[BannerWrapper] onAdFailedToLoad received from: " + banner.AdUnit);
                    AnalyticsService.BannerRequestFailed(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                                       banner.AdUnit.Value, banner.AdUnit.MediationAdapterClassName, refresh);
                }

                if (Listener != null)
                {
                    Listener.OnAdFailedToLoad(banner, BannerRefreshStage);

                }
                // Moves the waterfall on: the failed banner is destroyed and the next unit is
                // tried, or all-failed is reported if none remain.
                CreateBanner();
            });
        }

        /// <summary>
        /// Unlike the load callbacks, this one and the two below do not check for a stale banner,
        /// so they are logged and forwarded for any banner.
        /// </summary>
        public void OnAdClicked(Banner banner)
        {
            ThreadManager.RunOnMainThread("BannerWrapper.OnAdClicked", () =>
            {
                AnalyticsService.CrashlyticsLog("[BannerWrapper] OnAdClicked received from: " + banner.AdUnit);
                AnalyticsService.BannerClicked(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                             banner.AdUnit.Value, banner.AdUnit.MediationAdapterClassName);
                if (Listener != null)
                {
                    Listener.OnAdClicked(banner);
                }
            });
        }

        public void OnReturnToApp(Banner banner)
        {
            ThreadManager.RunOnMainThread("BannerWrapper.OnReturnToApp", () =>
            {
                AnalyticsService.CrashlyticsLog("[BannerWrapper] OnReturnToApp received from: " + banner.AdUnit);
                AnalyticsService.BannerReturnToApp(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                                 banner.AdUnit.Value, banner.AdUnit.MediationAdapterClassName);
                if (Listener != null)
                {
                    Listener.OnReturnToApp(banner);
                }
            });
        }

        public void OnAdLeavingApplication(Banner banner)
        {
            ThreadManager.RunOnMainThread("BannerWrapper.OnAdLeavingApplication", () =>
            {
                AnalyticsService.CrashlyticsLog("[BannerWrapper] OnAdLeavingApplication received from: " + banner.AdUnit);
                AnalyticsService.BannerLeavingApp(banner.AdUnit.Tier, banner.AdUnit.Impression, banner.AdUnit.Server,
                                                banner.AdUnit.Value, banner.AdUnit.MediationAdapterClassName);
                if (Listener != null)
                {
                    Listener.OnAdLeavingApplication(banner);
                }
            });
        }

        #endregion
    }
}
