/*
 * Runs the interstitial waterfall as a single shared object. Load rebuilds the impression list
 * from the ad config, and CreateInterstitial walks the ad units of the current impression in order
 * until Interstitial.Create returns an instance. Each failure callback moves on to the next unit,
 * and running out of units reports OnAllFailed. The impression index is kept in
 * UserDefaultsService, advances by one per show and returns to zero when the day changes. SDK
 * callbacks pass through ThreadManager.RunOnMainThread, are logged to analytics and are forwarded
 * to the optional IInterstitialWrapperListener.
 */
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using System;
using System.Collections.Generic;
using System.Linq;

using Debug = UnityEngine.Debug;


namespace Velrolia.CodyCross.Util.Ad
{
    public class InterstitialWrapper : IInterstitialListener
    {
        private static InterstitialWrapper _instance;

        private InterstitialWrapper()
        {
            Impressions = new List<Impression>();
            CurrentInterstitial = null;
            CurrentAdUnitIndex = 0;
            StartLoadTime = 0;
        }

        /// <summary>
        /// The instance is created lazily on first access; the private constructor leaves no other
        /// way to get one.
        /// </summary>
        public static InterstitialWrapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InterstitialWrapper();
                }
                return _instance;
            }
        }

        private IInterstitialWrapperListener Listener { get; set; }

        /// <summary>
        /// Holds one Impression per configured impression, each with its ad units in config order.
        /// The list is replaced on every Load that gets past the ready and loading checks.
        /// </summary>
        private List<Impression> Impressions { get; set; }

        public Interstitial CurrentInterstitial { get; private set; }

        /// <summary>
        /// Position of the next ad unit to try in the current impression. CreateInterstitial
        /// increments it after each attempt, so after a failure it already points at the following
        /// unit.
        /// </summary>
        private int CurrentAdUnitIndex { get; set; }

        private double StartLoadTime { get; set; }

        public void SetListener(IInterstitialWrapperListener listener)
        {
            Listener = listener;
        }

        /// <summary>
        /// Does nothing while an ad is ready or loading, so repeated calls from Show or OnAdClosed
        /// don't start overlapping requests.
        /// </summary>
        public void Load()
        {
            if (IsReady()) return;
            if (IsLoading()) return;

            AdConfig config = ConfigService.GetAdConfig();

            List<List<AdConfig.AdUnitConfig>> jsonImpressions = config.Interstitial.Impressions;

            Impressions = new List<Impression>();
            for (int impressionIndex = 0; impressionIndex < jsonImpressions.Count; impressionIndex++)
            {
                List<AdUnit> adUnits = new List<AdUnit>();
                for (int adUnitIndex = 0; adUnitIndex < jsonImpressions[impressionIndex].Count; adUnitIndex++)
                {
                    AdConfig.AdUnitConfig jsonAdUnit = jsonImpressions[impressionIndex][adUnitIndex];
                    adUnits.Add(new AdUnit(impressionIndex, adUnitIndex, jsonAdUnit.Server, jsonAdUnit.Value, jsonAdUnit.Timeout, jsonAdUnit.Settings));
                }
                Impressions.Add(new Impression(adUnits));
            }

            if (Impressions != null && Impressions.Count > 0)
            {
                // Every load starts the waterfall from the first unit of the impression.
                CurrentAdUnitIndex = 0;
                // The stored date is compared as a dd/MM/yyyy string. On the first load of a new
                // day the impression index goes back to 0, so the first configured impression is
                // used again.
                if (!Today().Equals(GetLastDate()))
                {
                    UpdateLastDate();
                    SetImpressionIndex(0);
                }
                
                CreateInterstitial();
            }
        }

        /// <summary>
        /// Example with units [admob A, other B, admob C] and index 0: A is created and the index
        /// becomes 1. If A fails, B yields null and the index becomes 2, then C is created and the
        /// index becomes 3. If C fails too, 3 is not below 3, so InterAllFailed is sent with count
        /// 3 and the loop stops with no current interstitial.
        /// </summary>
        private void CreateInterstitial()
        {
            CurrentInterstitial = null;
            while (CurrentInterstitial == null)
            {
                if (CurrentAdUnitIndex < CurrentImpression().AdUnits.Count())
                {
                    AdUnit adUnit = CurrentImpression().AdUnits[CurrentAdUnitIndex];
                    // Creating the instance starts its load immediately, so the request and
                    // timeout timer are already running when this returns.
                    CurrentInterstitial = Interstitial.Create(adUnit, this);

                    if (CurrentInterstitial != null)
                    {
                        AnalyticsService.InterRequest(adUnit.Tier, adUnit.Impression, adUnit.Server, adUnit.Value);
                    }
                    StartLoadTime = new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;

                    CurrentAdUnitIndex++;
                }
                else
                {
                    // All failed
                    int adUnitsCount = CurrentImpression().AdUnits.Count();
                    AnalyticsService.InterAllFailed(adUnitsCount);
                    if (Listener != null)
                    {
                        Listener.OnAllFailed();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns false and triggers a new Load when nothing is ready to show, so a later call can
        /// succeed. Returns true only after handing the show to the ad.
        /// </summary>
        public bool Show()
        {
            AnalyticsService.InterShowCount();

            if (CurrentInterstitial == null)
            {
                AnalyticsService.InterShowFailedNull();
                Load();
                return false;
            }
            
            if (!CurrentInterstitial.IsReady())
            {
                AnalyticsService.InterShowNotReady(
                    CurrentInterstitial.AdUnit.Tier,
                    CurrentInterstitial.AdUnit.Impression, 
                    CurrentInterstitial.AdUnit.Server,
                    CurrentInterstitial.AdUnit.Value,
                    CurrentInterstitial.AdUnit.MediationAdapterClassName
                );
                Load();
                return false;
            }

            AnalyticsService.InterShow(
                CurrentInterstitial.AdUnit.Tier,
                CurrentInterstitial.AdUnit.Impression,
                CurrentInterstitial.AdUnit.Server,
                CurrentInterstitial.AdUnit.Value,
                CurrentInterstitial.AdUnit.MediationAdapterClassName
            );
            CurrentInterstitial.Show();
            
            // The impression index advances as soon as the ad is shown, so the next Load uses the
            // next impression's ad units.
            SetImpressionIndex(GetImpressionIndex() + 1);
            return true;
        }

        public bool IsReady()
        {
            if (CurrentInterstitial == null) return false;
            return CurrentInterstitial.IsReady();
        }

        private bool IsLoading()
        {
            if (CurrentInterstitial == null) return false;
            return CurrentInterstitial.IsLoading();
        }

        private Impression CurrentImpression()
        {
            int index = GetImpressionIndex();
            // Indexes past the end are clamped to the last impression: with 3 impressions and a
            // stored index of 5, impression 2 is used for the rest of the day.
            return Impressions[index >= Impressions.Count() ? Impressions.Count() - 1 : index];
        }

        private int GetImpressionIndex()
        {
            return UserDefaultsService.GetInterstitialDailyImpressionIndex(); 
        }

        private void SetImpressionIndex(int index)
        {
            UserDefaultsService.SetInterstitialDailyImpressionIndex(index);
        }

        private string GetLastDate()
        {
            return UserDefaultsService.GetInterstitialLastDate();
        }

        private void UpdateLastDate()
        {
            UserDefaultsService.SetInterstitialLastDate(Today());
        }

        /// <summary>
        /// This date drives the daily reset; it uses local time, so the reset happens at local
        /// midnight.
        /// </summary>
        private string Today()
        {
            return DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void OnAdLoaded(Interstitial interstitial)
        {
            ThreadManager.RunOnMainThread(nameof(InterstitialWrapper) + ".OnAdLoaded", () =>
            {
                // Events from an instance that is no longer current are dropped, such as a late
                // result from a unit the waterfall has already moved past.
                if (!interstitial.Equals(CurrentInterstitial))
                {
                    return;
                }

                AnalyticsService.CrashlyticsLog("[Interstitial_Wrapper] onAdLoaded received from: " + interstitial.AdUnit);
                AnalyticsService.InterRequestSuccess(
                    CurrentInterstitial.AdUnit.Tier,
                    CurrentInterstitial.AdUnit.Impression,
                    CurrentInterstitial.AdUnit.Server,
                    CurrentInterstitial.AdUnit.Value,
                    CurrentInterstitial.AdUnit.MediationAdapterClassName
                );
                if (Listener != null)
                {
                    Listener.OnAdLoaded(interstitial);
                }
            });
        }

        public void OnAdFailedToLoad(Interstitial interstitial)
        {
            ThreadManager.RunOnMainThread(nameof(InterstitialWrapper) + ".OnAdFailedToLoad", () =>
            {
                if (!interstitial.Equals(CurrentInterstitial))
                {
                    return;
                }

                // A timeout and an SDK failure are logged as separate analytics events, but both
                // continue the waterfall.
                if (interstitial.TimedOut)
                {
                    AnalyticsService.CrashlyticsLog("[Interstitial_Wrapper] onAdFailedToLoad timed out received from: " + interstitial.AdUnit);
                    AnalyticsService.InterRequestTimedOut(
                        CurrentInterstitial.AdUnit.Tier,
                        CurrentInterstitial.AdUnit.Impression,
                        CurrentInterstitial.AdUnit.Server,
                        CurrentInterstitial.AdUnit.Value,
                        CurrentInterstitial.AdUnit.MediationAdapterClassName
                    );
                }
                else
                {
                    AnalyticsService.CrashlyticsLog("[Interstitial_Wrapper] onAdFailedToLoad received from: " + interstitial.AdUnit);
                    AnalyticsService.InterRequestFailed(
                        CurrentInterstitial.AdUnit.Tier,
                        CurrentInterstitial.AdUnit.Impression,
                        CurrentInterstitial.AdUnit.Server,
                        CurrentInterstitial.AdUnit.Value,
                        CurrentInterstitial.AdUnit.MediationAdapterClassName
                    );
                }
                
                if (Listener != null)
                {
                    Listener.OnAdFailedToLoad(interstitial);
                }

                // Moves on to the next ad unit of the same impression.
                CreateInterstitial();
            });
        }

        public void OnAdOpened(Interstitial interstitial)
        {
            ThreadManager.RunOnMainThread(nameof(InterstitialWrapper) + ".OnAdOpened", () =>
            {
                AnalyticsService.CrashlyticsLog("[Interstitial_Wrapper] onAdOpened received from: " + interstitial.AdUnit);
                AnalyticsService.InterShowSdk(
                    CurrentInterstitial.AdUnit.Tier,
                    CurrentInterstitial.AdUnit.Impression,
                    CurrentInterstitial.AdUnit.Server,
                    CurrentInterstitial.AdUnit.Value,
                    CurrentInterstitial.AdUnit.MediationAdapterClassName
                );
                if (Listener != null)
                {
                    Listener.OnAdOpened(CurrentInterstitial);
                }
            });
        }

        public void OnAdClosed(Interstitial interstitial)
        {
            ThreadManager.RunOnMainThread(nameof(InterstitialWrapper) + ".OnAdClosed", () =>
            {
            AnalyticsService.CrashlyticsLog("[Interstitial_Wrapper] onAdClosed received from: " + interstitial.AdUnit);
                AnalyticsService.InterClosed(
                    CurrentInterstitial.AdUnit.Tier,
                    CurrentInterstitial.AdUnit.Impression,
                    CurrentInterstitial.AdUnit.Server,
                    CurrentInterstitial.AdUnit.Value,
                    CurrentInterstitial.AdUnit.MediationAdapterClassName
                );
                if (Listener != null)
                {
                    Listener.OnAdClosed(interstitial);
                }

                // After a close the shown ad is marked Used, so IsReady is false and Load builds a
                // fresh waterfall for the next impression.
                Load();
            });
        }

        public void OnAdLeftApplication(Interstitial interstitial)
        {
            ThreadManager.RunOnMainThread(nameof(InterstitialWrapper) + ".OnAdLeftApplication", () =>
            {
                AnalyticsService.CrashlyticsLog("[Interstitial_Wrapper] onAdLeftApplication received from: " + interstitial.AdUnit);
                // Leaving the application is reported to analytics as a click.
                AnalyticsService.InterClicked(
                    CurrentInterstitial.AdUnit.Tier,
                    CurrentInterstitial.AdUnit.Impression,
                    CurrentInterstitial.AdUnit.Server,
                    CurrentInterstitial.AdUnit.Value,
                    CurrentInterstitial.AdUnit.MediationAdapterClassName
                );
                if (Listener != null)
                {
                    Listener.OnAdLeftApplication(interstitial);
                }
            });
        }
    }
}
