/*
 * Drives rewarded ads through a per-day list of impressions taken from config, where each
 * impression is an ordered list of ad-unit tiers. Load rebuilds that list and starts at the first
 * tier of the current impression. CreateRewarded moves to the next tier each time a load fails.
 * Show advances a daily impression counter kept in user defaults, and the counter resets when the
 * date changes. Every ad callback is moved to the main thread, logged to analytics and forwarded
 * to the optional listener. Close, complete and show failure each start a new Load.
 */
using System;
using System.Collections.Generic;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Loads rewarded videos walking through the configured ad units of the current daily impression,
    /// falling back to the next unit when one fails, and reports every event to analytics
    /// </summary>
    public class RewardedWrapper : IRewardedListener
    {
        /// <summary>
        /// Shared instance, created on first access to Instance.
        /// </summary>
        private static RewardedWrapper _instance;

        private RewardedWrapper()
        {
            Impressions = new List<Impression>();
            CurrentRewarded = null;
            CurrentAdUnitIndex = 0;
            StartLoadTime = 0d;
        }

        public static RewardedWrapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RewardedWrapper();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Optional. Every forward checks it for null, so events arriving before SetListener are
        /// only logged.
        /// </summary>
        private IRewardedWrapperListener Listener { get; set; }

        private List<Impression> Impressions { get; set; }

        /// <summary>
        /// The ad being loaded or shown. CreateRewarded sets it to null first, and it stays null
        /// once all tiers have failed.
        /// </summary>
        public Rewarded CurrentRewarded { get; private set; }

        /// <summary>
        /// Next tier to try within the current impression. It is advanced right after each creation
        /// attempt, so it points one past the tier of CurrentRewarded.
        /// </summary>
        private int CurrentAdUnitIndex { get; set; }

        /// <summary>
        /// Milliseconds derived from DateTime ticks at the last creation attempt.
        /// </summary>
        private double StartLoadTime { get; set; }

        public void SetListener(IRewardedWrapperListener listener)
        {
            Listener = listener;
        }

        public void Load()
        {
            // Returns early while an ad is ready or loading, so repeated calls neither start a
            // second request nor restart the tier walk.
            if (IsReady())
            {
                return;
            }

            if (IsLoading())
            {
                return;
            }

            AdConfig adConfig = ConfigService.GetAdConfig();
            // Each inner list is one impression slot of the day; its entries are tiers tried in
            // order. Tier and impression indices are stored on each AdUnit for analytics.
            List<List<AdConfig.AdUnitConfig>> impressionConfigs = adConfig.Rewarded.Impressions;

            Impressions = new List<Impression>();
            for (int impressionIndex = 0; impressionIndex < impressionConfigs.Count; impressionIndex++)
            {
                List<AdUnit> adUnits = new List<AdUnit>();
                for (int tierIndex = 0; tierIndex < impressionConfigs[impressionIndex].Count; tierIndex++)
                {
                    AdConfig.AdUnitConfig unitConfig = impressionConfigs[impressionIndex][tierIndex];
                    adUnits.Add(new AdUnit(impressionIndex, tierIndex, unitConfig.Server, unitConfig.Value, unitConfig.Timeout, unitConfig.Settings));
                }

                Impressions.Add(new Impression(adUnits));
            }

            // With no impressions configured, nothing is requested and CurrentRewarded keeps its
            // old value.
            if (Impressions == null || Impressions.Count <= 0)
            {
                return;
            }

            CurrentAdUnitIndex = 0;

            // Compares local dates as dd/MM/yyyy strings. On a new day the stored date is updated
            // and the impression counter goes back to 0.
            if (!Today().Equals(GetLastDate()))
            {
                UpdateLastDate();
                SetImpressionIndex(0);
            }

            CreateRewarded();
        }

        private void CreateRewarded()
        {
            CurrentRewarded = null;

            // Loops until a factory call returns an ad or the tiers run out. A null from
            // Rewarded.Create skips that tier without a request event.
            while (CurrentRewarded == null)
            {
                // Example: with 3 tiers, an index of 3 means every tier was tried. The all-failed
                // event is reported with count 3 and CurrentRewarded stays null.
                if (CurrentAdUnitIndex >= CurrentImpression().AdUnits.Count)
                {
                    int adUnitCount = CurrentImpression().AdUnits.Count;
                    AnalyticsService.RwdAllFailed(adUnitCount);

                    if (Listener != null)
                    {
                        Listener.OnAllFailed();
                    }

                    break;
                }

                AdUnit adUnit = CurrentImpression().AdUnits[CurrentAdUnitIndex];
                CurrentRewarded = Rewarded.Create(adUnit, this);

                if (CurrentRewarded != null)
                {
                    AnalyticsService.RwdRequest(adUnit.Tier, adUnit.Impression, adUnit.Server, adUnit.Value);
                }

                StartLoadTime = new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;
                CurrentAdUnitIndex++;
            }
        }

        public bool Show()
        {
            // Every call is counted. If the ad is missing or not ready, a Load is triggered and
            // false tells the caller nothing was shown.
            AnalyticsService.RwdShowCount();

            if (CurrentRewarded == null)
            {
                AnalyticsService.RwdShowFailedNull();
                Load();
                return false;
            }

            if (!CurrentRewarded.IsReady())
            {
                AnalyticsService.RwdShowNotReady(CurrentRewarded.AdUnit.Tier, CurrentRewarded.AdUnit.Impression, CurrentRewarded.AdUnit.Server, CurrentRewarded.AdUnit.Value, CurrentRewarded.AdUnit.MediationAdapterClassName);
                Load();
                return false;
            }

            AnalyticsService.RwdShow(CurrentRewarded.AdUnit.Tier, CurrentRewarded.AdUnit.Impression, CurrentRewarded.AdUnit.Server, CurrentRewarded.AdUnit.Value, CurrentRewarded.AdUnit.MediationAdapterClassName);
            CurrentRewarded.Show();
            // The daily counter advances as soon as a show is requested, before any SDK result, so
            // the next Load uses the next impression's tiers.
            SetImpressionIndex(GetImpressionIndex() + 1);
            return true;
        }

        public bool IsReady()
        {
            if (CurrentRewarded == null)
            {
                return false;
            }

            return CurrentRewarded.IsReady();
        }

        private bool IsLoading()
        {
            if (CurrentRewarded == null)
            {
                return false;
            }

            return CurrentRewarded.IsLoading();
        }

        private Impression CurrentImpression()
        {
            int impressionIndex = GetImpressionIndex();
            int impressionCount = Impressions.Count;
            // Indices past the last impression reuse the last one. With 3 impressions, an index of
            // 5 picks Impressions[2].
            return Impressions[impressionIndex >= impressionCount ? impressionCount - 1 : impressionIndex];
        }

        private int GetImpressionIndex()
        {
            return UserDefaultsService.GetRewardedDailyImpressionIndex();
        }

        private void SetImpressionIndex(int index)
        {
            UserDefaultsService.SetRewardedDailyImpressionIndex(index);
        }

        private string GetLastDate()
        {
            return UserDefaultsService.GetRewardedLastDate();
        }

        private void UpdateLastDate()
        {
            UserDefaultsService.SetRewardedLastDate(Today());
        }

        private string Today()
        {
            return DateTime.Now.ToString("dd/MM/yyyy");
        }

        public AdUnit GetAdUnit()
        {
            if (CurrentRewarded != null && CurrentRewarded.AdUnit != null)
            {
                return CurrentRewarded.AdUnit;
            }

            return null;
        }

        public void OnAdLoaded(Rewarded rewarded)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdLoaded", () =>
            {
                // Results from an instance other than the current one, such as one already
                // replaced, are ignored.
                if (!rewarded.Equals(CurrentRewarded))
                {
                    return;
                }

                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] onAdLoaded received from: " + rewarded.AdUnit);
                AnalyticsService.RwdRequestSuccess(CurrentRewarded.AdUnit.Tier, CurrentRewarded.AdUnit.Impression, CurrentRewarded.AdUnit.Server, CurrentRewarded.AdUnit.Value, CurrentRewarded.AdUnit.MediationAdapterClassName);

                if (Listener != null)
                {
                    Listener.OnAdLoaded(rewarded);
                }
            });
        }

        public void OnAdFailedToLoad(Rewarded rewarded)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdFailedToLoad", () =>
            {
                if (!rewarded.Equals(CurrentRewarded))
                {
                    return;
                }

                // Distinguishes a local timeout from an SDK failure in analytics. Both cases then
                // fall through to trying the next tier.
                if (rewarded.TimedOut)
                {
                    AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] onAdFailedToLoad timed out received from: " + rewarded.AdUnit);
                    AnalyticsService.RwdRequestTimedOut(CurrentRewarded.AdUnit.Tier, CurrentRewarded.AdUnit.Impression, CurrentRewarded.AdUnit.Server, CurrentRewarded.AdUnit.Value, CurrentRewarded.AdUnit.MediationAdapterClassName);
                }
                else
                {
                    AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] onAdFailedToLoad received from: " + rewarded.AdUnit);
                    AnalyticsService.RwdRequestFailed(CurrentRewarded.AdUnit.Tier, CurrentRewarded.AdUnit.Impression, CurrentRewarded.AdUnit.Server, CurrentRewarded.AdUnit.Value, CurrentRewarded.AdUnit.MediationAdapterClassName);
                }

                if (Listener != null)
                {
                    Listener.OnAdFailedToLoad(rewarded);
                }

                // CurrentAdUnitIndex already points past the failed tier, so this tries the next
                // one.
                CreateRewarded();
            });
        }

        public void OnAdOpened(Rewarded rewarded)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdOpened", () =>
            {
                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] onAdOpened received from: " + rewarded.AdUnit);
                // Analytics and the forward here use CurrentRewarded rather than the reporting
                // instance.
                AnalyticsService.RwdShowSdk(CurrentRewarded.AdUnit.Tier, CurrentRewarded.AdUnit.Impression, CurrentRewarded.AdUnit.Server, CurrentRewarded.AdUnit.Value, CurrentRewarded.AdUnit.MediationAdapterClassName);

                if (Listener != null)
                {
                    Listener.OnAdOpened(CurrentRewarded);
                }
            });
        }

        public void OnAdStarted(Rewarded rewarded)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdStarted", () =>
            {
                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] OnAdStarted received from: " + rewarded.AdUnit);
                AnalyticsService.RwdStartedPlaying(rewarded.AdUnit.Tier, rewarded.AdUnit.Impression, rewarded.AdUnit.Server, rewarded.AdUnit.Value, rewarded.AdUnit.MediationAdapterClassName);

                if (Listener != null)
                {
                    Listener.OnAdStarted(CurrentRewarded);
                }
            });
        }

        public void OnAdFailedToShow(Rewarded rewarded, string error)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdFailedToShow", () =>
            {
                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] OnAdFailedToShow received from: " + rewarded.AdUnit + ", error: " + error);
                AnalyticsService.RwdShowSdkFailed(rewarded.AdUnit.Tier, rewarded.AdUnit.Impression, rewarded.AdUnit.Server, rewarded.AdUnit.Value, rewarded.AdUnit.MediationAdapterClassName);

                if (Listener != null)
                {
                    Listener.OnAdFailedToShow(CurrentRewarded, error);
                }

                // The shown instance is marked used, so it is neither ready nor loading. This Load
                // therefore builds a fresh ad from tier 0 of the now advanced impression.
                Load();
            });
        }

        public void OnAdCompleted(Rewarded rewarded)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdCompleted", () =>
            {
                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] OnAdCompleted received from: " + rewarded.AdUnit);
                AnalyticsService.RwdDidCompletePlaying(CurrentRewarded.AdUnit.Tier, CurrentRewarded.AdUnit.Impression, CurrentRewarded.AdUnit.Server, CurrentRewarded.AdUnit.Value, CurrentRewarded.AdUnit.MediationAdapterClassName);
                // OnAdClosed also calls Load. Whichever arrives second returns early because the
                // new ad is already loading or ready.
                Load();
            });
        }

        public void OnAdClosed(Rewarded rewarded)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdClosed", () =>
            {
                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] onAdClosed received from: " + rewarded.AdUnit);
                AnalyticsService.RwdClosed(rewarded.AdUnit.Tier, rewarded.AdUnit.Impression, rewarded.AdUnit.Server, rewarded.AdUnit.Value, rewarded.AdUnit.MediationAdapterClassName);

                if (Listener != null)
                {
                    Listener.OnAdClosed(rewarded);
                }

                // Starts loading the next ad once the current one is closed.
                Load();
            });
        }

        public void OnAdLeftApplication(Rewarded rewarded)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdLeftApplication", () =>
            {
                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] onAdLeftApplication received from: " + rewarded.AdUnit);
                // Leaving the application is recorded as a click.
                AnalyticsService.RwdClicked(rewarded.AdUnit.Tier, rewarded.AdUnit.Impression, rewarded.AdUnit.Server, rewarded.AdUnit.Value, rewarded.AdUnit.MediationAdapterClassName);

                if (Listener != null)
                {
                    Listener.OnAdLeftApplication(rewarded);
                }
            });
        }

        public void OnAdRewarded(Rewarded rewarded, string type, double amount)
        {
            ThreadManager.RunOnMainThread("RewardedWrapper.OnAdRewarded", () =>
            {
                AnalyticsService.CrashlyticsLog("[Rewarded_Wrapper] OnAdRewarded received from: " + rewarded.AdUnit + ", type: " + type + ", amount: " + amount);
                AnalyticsService.RwdRewarded(rewarded.AdUnit.Tier, rewarded.AdUnit.Impression, rewarded.AdUnit.Server, rewarded.AdUnit.Value, rewarded.AdUnit.MediationAdapterClassName);

                if (Listener != null)
                {
                    // The reward type and amount are passed through unchanged.
                    Listener.OnAdRewarded(rewarded, type, amount);
                }
            });
        }
    }
}
