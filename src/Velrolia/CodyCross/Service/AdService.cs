/*
 * Decides whether each ad placement may be offered, shows rewarded, interstitial and banner ads
 * through the wrapper singletons, and claims ad rewards from the server. Initialize pushes consent
 * to the mediation adapters, starts the SDK and loads the ad types some placement allows. The
 * CanShow and CanSee gates combine the remote AdConfig, the player DNA, the A/B group and counters
 * kept in UserDefaultsService. A Show call records CurrentAdType, CurrentPlacement and the
 * caller's handler before asking a wrapper, and the wrapper's callbacks come back through the
 * listener methods, which forward to that handler and clear it on close. Failed claims can be
 * stored locally and replayed one by one by ClaimScheduledAdRewards, and readiness polls retry on
 * one-second timers that hop back to the main thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
using System.Timers;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Util.Network;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Util.Ad;
using GoogleMobileAds.Api;
using Velrolia.CodyCross.Service.Model;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Util.Hash;

namespace Velrolia.CodyCross.Service
{
    /// <summary>
    /// Implements all three wrapper listener interfaces so every load, show and close callback
    /// arrives at this one object; each Show method registers it again on its wrapper just before
    /// use.
    /// </summary>
    public class AdService : BaseService, IInterstitialWrapperListener, IRewardedWrapperListener, IBannerWrapperListener
    {
        /// <summary>
        /// Server action paths are built from the controller name, so ACTION_CLAIM is "Ad/Claim"
        /// and ACTION_SHOULD_SHOW_REWARDED is "Ad/ShouldShowRewarded".
        /// </summary>
        private static readonly String CONTROLLER = "Ad";
        private static readonly String ACTION_CLAIM = CONTROLLER + "/Claim";
        private static readonly String ACTION_CLAIM_DDR = CONTROLLER + "/ClaimDdr";
        private static readonly String ACTION_CLAIM_FT = CONTROLLER + "/ClaimFt";
        private static readonly String ACTION_SHOULD_SHOW_REWARDED = CONTROLLER + "/ShouldShowRewarded";

        /* Pseudo Singleton */
        private static AdService _instance;
        /// <summary>
        /// Created on first read and reused afterwards, so the event subscribers, the current
        /// handler and the current placement live on one shared object; there is no locking around
        /// the null check.
        /// </summary>
        public static AdService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AdService();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private so callers go through Instance; both handlers start null, so callbacks that
        /// arrive before any Show call are logged but reach no one.
        /// </summary>
        private AdService()
        {
            AdServiceEventHandler = null;
            AdServiceBannerEventHandler = null;
        }

        /// <summary>
        /// Static time of the last successful puzzle-complete or back-from-puzzle ad;
        /// DateTime.MinValue means none yet, so the first interstitial passes the Tde gap at once.
        /// With Tde 120 and a show at 10:00:00, the next back-from-puzzle interstitial is blocked
        /// until 10:02:00.
        /// </summary>
        private static DateTime LastTimeAdShowedForInterstitialRule = DateTime.MinValue;
        /// <summary>
        /// Guards the scheduled-claim chain so only one runs at a time; set when the chain starts
        /// and cleared when the queue is empty or a claim fails.
        /// </summary>
        private static bool ClaimingScheduledAdRewards = false;

        /// <summary>
        /// Per-cycle flags for free-tokens analytics: the appeared-count event is sent once, the
        /// appeared event only after it, and both are cleared on ad close or on a reported failure.
        /// </summary>
        private bool FreeTokensPlacementEventAppearedCountSent;
        private bool FreeTokensPlacementEventAppearedSent;

        /// <summary>
        /// Placement values select which analytics branch runs in the Track methods; only
        /// FREE_TOKENS has events in most of them.
        /// </summary>
        public enum AdPlacement
        {
            PUZZLE_START,
            PUZZLE_COMPLETE,
            BACK_FROM_PUZZLE,
            DOUBLE_DAILY_REWARD,
            FREE_TOKENS,
            PUZZLE_BANNER,
        }

        public enum AdType
        {
            INTERSTITIAL,
            REWARDED,
            BANNER,
        }

        /// <summary>
        /// Carried by OnRewardedAdAvailabilityChanged; Available is true when a rewarded ad
        /// finishes loading and false when one closes.
        /// </summary>
        public class RewardedAdAvailabilityChangedEventArgs : EventArgs
        {
            public bool Available { get; set; }
        }
        public event EventHandler<RewardedAdAvailabilityChangedEventArgs> OnRewardedAdAvailabilityChanged;

        /// <summary>
        /// CurrentAdType chooses which wrapper GetCurrentAdvertise reads, and CurrentPlacement
        /// chooses the analytics sent on rewarded close and reward; both are set by the Show
        /// methods before the wrapper is called.
        /// </summary>
        private AdType CurrentAdType { get; set; }
        private AdPlacement CurrentPlacement { get; set; }

        /// <summary>
        /// Returns through the callback only: a missing player gives false with no request. The
        /// hash is the MD5 of a fixed prefix, the amount, the player token and a fixed suffix, so
        /// for 50 coins the hashed text is prefix + "50" + token + suffix; the form carries token,
        /// coins and that hash.
        /// </summary>
        public static void ClaimAdReward(int amount, Action<bool> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(false);
                return;
            }

            String hash = "HASH_SALT_PREFIX" + amount + "" + player.Token + "HASH_SALT_SUFFIX";
            hash = Util.Hash.MD5Helper.CalculateMD5Hash(hash);

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("token", player.Token);
            wwwForm.AddField("coins", amount);
            wwwForm.AddField("hsh", hash);

            // A null response or one not Ok yields false with no retry here; retrying happens only
            // through ScheduleClaimAdReward and ClaimScheduledAdRewards.
            Post(ACTION_CLAIM, wwwForm, delegate (Response response)
            {
                if (response != null && response.Ok)
                {
                    // The first returned record becomes the refreshed player state before
                    // analytics and the success callback run, so callers see updated coins when
                    // they get true.
                    PlayerRefresh refresh = new PlayerRefresh(ParseRecord(response, 0));
                    PlayerService.RefreshPlayer(refresh, false);
                    AnalyticsService.AdRewardedClaimed();
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }

        /// <summary>
        /// Same request shape as ClaimAdReward but the hash covers only the token and no coin
        /// amount is sent; the scheduled DDR claim type is routed here.
        /// </summary>
        public static void ClaimDdr(Action<bool> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(false);
                return;
            }

            String hash = "HASH_SALT_PREFIX" + player.Token + "HASH_SALT_SUFFIX";
            hash = MD5Helper.CalculateMD5Hash(hash);

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("token", player.Token);
            wwwForm.AddField("hsh", hash);

            Post(ACTION_CLAIM_DDR, wwwForm, delegate (Response response)
            {
                if (response != null && response.Ok)
                {
                    PlayerRefresh refresh = new PlayerRefresh(ParseRecord(response, 0));
                    PlayerService.RefreshPlayer(refresh, false);
                    AnalyticsService.AdRewardedClaimedDdr();
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }

        /// <summary>
        /// Mirrors ClaimDdr against the ClaimFt action but sends no analytics event on success; the
        /// scheduled FREE_TOKENS claim type is routed here.
        /// </summary>
        public static void ClaimFt(Action<bool> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(false);
                return;
            }

            String hash = "HASH_SALT_PREFIX" + player.Token + "HASH_SALT_SUFFIX";
            hash = MD5Helper.CalculateMD5Hash(hash);

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("token", player.Token);
            wwwForm.AddField("hsh", hash);

            Post(ACTION_CLAIM_FT, wwwForm, delegate (Response response)
            {
                if (response != null && response.Ok)
                {
                    PlayerRefresh refresh = new PlayerRefresh(ParseRecord(response, 0));
                    PlayerService.RefreshPlayer(refresh, false);

                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }

        /// <summary>
        /// Sends only the token, with no hash, and reads the first record as a boolean; a missing
        /// player or a failed response both give false.
        /// </summary>
        public static void ShouldShowReward(Action<bool> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(false);
                return;
            }

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("token", player.Token);

            Post(ACTION_SHOULD_SHOW_REWARDED, wwwForm, delegate (Response response)
            {
                if (response != null && response.Ok)
                {
                    callback(response.Records[0].AsBoolean());
                }
                else
                {
                    callback(false);
                }
            });
        }

        /// <summary>
        /// Stores a pending claim in local storage for a later ClaimScheduledAdRewards run; the
        /// using block disposes the session once the record is saved.
        /// </summary>
        public static void ScheduleClaimAdReward(ScheduledClaimAdReward.ClaimRewardType type, int numberOfCoins)
        {
            using (Session session = new Session())
            {
                session.Save(new ScheduledClaimAdReward(type, numberOfCoins));
            }
        }

        /// <summary>
        /// A call made while a chain is already running returns at once, so a claim started
        /// elsewhere is not sent twice in parallel.
        /// </summary>
        public static void ClaimScheduledAdRewards()
        {
            if (ClaimingScheduledAdRewards)
            {
                return;
            }

            ClaimingScheduledAdRewards = true;
            ClaimScheduledAdRewardsPrivate();
        }

        /// <summary>
        /// Processes one stored claim per pass: it reads the first record and deletes it in the
        /// same session before any network call. A success recurses to the next record until the
        /// store is empty, which clears the guard; a failure saves the claim again as a new record,
        /// stops the chain and clears the guard so a later call can retry.
        /// </summary>
        private static void ClaimScheduledAdRewardsPrivate()
        {
            ScheduledClaimAdReward claimSAR = null;

            using (Session session = new Session())
            {
                var repository = new ScheduledClaimAdRewardRepository(session);
                claimSAR = repository.FindFirst();

                if (claimSAR != null)
                {
                    repository.Delete(claimSAR.Id);
                }
            }

            if (claimSAR == null)
            {
                ClaimingScheduledAdRewards = false;
                return;
            }

            // Each attempt, success and failure is logged with the claim type so the three events
            // can be matched per type.
            AnalyticsService.CrashlyticsCustomEvent("schdl_claim_ad_rwd_try", new Dictionary<String, Object>() { { "claim_type", claimSAR.Type.ToString() }, });

            Action<bool> callback = delegate (bool success) {
                if (success)
                {
                    AnalyticsService.CrashlyticsCustomEvent("schdl_claim_ad_rwd_success", new Dictionary<String, Object>() { { "claim_type", claimSAR.Type.ToString() }, });

                    ClaimScheduledAdRewardsPrivate();
                }
                else
                {
                    AnalyticsService.CrashlyticsCustomEvent("schdl_claim_ad_rwd_fail", new Dictionary<String, Object>() { { "claim_type", claimSAR.Type.ToString() }, });
                    ScheduleClaimAdReward(claimSAR.Type, claimSAR.NumberOfCoins);

                    ClaimingScheduledAdRewards = false;
                }
            };

            // PUZZLE_FINISH and GOOGLER claims both go to ClaimAdReward with the stored coin
            // count, DDR goes to ClaimDdr and FREE_TOKENS to ClaimFt.
            if (claimSAR.Type == ScheduledClaimAdReward.ClaimRewardType.PUZZLE_FINISH || claimSAR.Type == ScheduledClaimAdReward.ClaimRewardType.GOOGLER)
            {
                ClaimAdReward(claimSAR.NumberOfCoins, callback);
            }
            else if (claimSAR.Type == ScheduledClaimAdReward.ClaimRewardType.DDR)
            {
                ClaimDdr(callback);
            }
            else if (claimSAR.Type == ScheduledClaimAdReward.ClaimRewardType.FREE_TOKENS)
            {
                ClaimFt(callback);
            }
        }

        /// <summary>
        /// Returns early while the GDPR prompt still has to be shown, so no SDK starts before
        /// consent. Consent is pushed and the SDK started only if at least one ad type is allowed;
        /// rewarded and interstitial are then loaded, while the banner flag only counts toward
        /// starting the SDK because banners load in ShowBanner. The free-tokens no-fill path calls
        /// this again to reload.
        /// </summary>
        public void Initialize()
        {
            if (GdprService.ShouldShowGdpr())
            {
                return;
            }

            bool canInitRewarded = CanInitializeRewarded();
            bool canInitInterstitial = CanInitializeInterstitial();
            bool canInitBanner = CanInitializeBanner();

            if (canInitRewarded || canInitInterstitial || canInitBanner)
            {
                UpdateGdprNetworksConsent();
                MobileAds.Initialize("ADMOB_APP_ID_PLACEHOLDER");
            }

            if (canInitRewarded)
            {
                InitializeRewarded();
            }

            if (canInitInterstitial)
            {
                InitializeInterstitial();
            }
        }

        private void InitializeInterstitial()
        {
            // The listener is set before Load so the load result callbacks reach this service.
            InterstitialWrapper.Instance.SetListener(this);
            InterstitialWrapper.Instance.Load();
        }

        private void InitializeRewarded()
        {
            RewardedWrapper.Instance.SetListener(this);
            RewardedWrapper.Instance.Load();
        }

        private void SetLogForSdks()
        {
        }

        /// <summary>
        /// Consent is taken as true once the GDPR prompt no longer needs showing; each mediation
        /// adapter then receives it in its own form: a bool, "1"/"0", an ACCEPTED/DENIED value, or
        /// a dictionary that also carries whether the user is in the EEA or the location is
        /// unknown.
        /// </summary>
        public void UpdateGdprNetworksConsent()
        {
            bool consent = !GdprService.ShouldShowGdpr();
            bool locationInEEAOrUnknown = GdprService.LocationInEEAOrUnknown;

            GoogleMobileAds.Api.Mediation.AppLovin.AppLovin.SetHasUserConsent(consent);

            // Values are strings, so consent becomes "true"/"false" and the EEA flag becomes
            // "1"/"0".
            Dictionary<String, String> gdprParams = new Dictionary<String, String>()
            {
                { "gdpr_consent_available", consent ? "true" : "false" },
                { "gdpr", locationInEEAOrUnknown ? "1" : "0" },
            };
            GoogleMobileAds.Api.Mediation.InMobi.InMobi.UpdateGDPRConsent(gdprParams);

            GoogleMobileAds.Api.Mediation.IronSource.IronSource.SetConsent(consent);

            GoogleMobileAds.Api.Mediation.Tapjoy.Tapjoy.SetUserConsent(consent ? "1" : "0");

            GoogleMobileAds.Api.Mediation.UnityAds.UnityAds.SetGDPRConsentMetaData(consent);

            GoogleMobileAds.Api.Mediation.Vungle.Vungle.UpdateConsentStatus(consent ? GoogleMobileAds.Api.Mediation.Vungle.VungleConsent.ACCEPTED : GoogleMobileAds.Api.Mediation.Vungle.VungleConsent.DENIED);
        }

        /// <summary>
        /// Rewarded ads load if any of the four rewarded placements could be seen; all four share
        /// the single rewarded wrapper.
        /// </summary>
        private bool CanInitializeRewarded()
        {
            return CanSeePlacementPuzzleStart() || CanSeePlacementPuzzleComplete() || CanSeePlacementDoubleDailyRwd() || CanSeePlacementFreeTokens();
        }

        private bool CanInitializeInterstitial()
        {
            return CanSeePlacementBackFromPuzzle();
        }

        private bool CanInitializeBanner()
        {
            return CanSeePlacementPuzzleBanner();
        }

        private bool CanSeeAds()
        {
            return true;
        }

        /// <summary>
        /// Needs a player and an A/B group, then DNA with VeInter set, not IsAssinante, and buyer
        /// status NOT_BUYER or OLD_BUYER. UNKNOWN buyers pass only when GrupoABEarlyInt is 2 and
        /// local progress for the current language has reached puzzle 7: puzzle 6 gives false,
        /// puzzle 7 gives true.
        /// </summary>
        public bool CanSeeInterstitials()
        {
            Player player = PlayerService.GetPlayer();
            PlayerGrupoAB grupoAB = GrupoABService.Get();
            if (player == null || grupoAB == null)
            {
                return false;
            }

            PlayerDna playerDna = DnaService.Get();
            int grupoABEarlyInt = grupoAB.GrupoABEarlyInt;
            Language language = LanguageService.GetLanguage();
            Progresso progresso = PlayerService.CarregarProgressoLocal(language.Id);
            int numeroDoPuzzle = progresso.NumeroDoPuzzle;

            return
                CanSeeAds()
                && playerDna != null
                && player != null
                && playerDna.VeInter
                && !playerDna.IsAssinante()
                && (
                    playerDna.BuyerStatus == PlayerDna.BuyerMode.NOT_BUYER
                    || playerDna.BuyerStatus == PlayerDna.BuyerMode.OLD_BUYER
                    || (playerDna.BuyerStatus == PlayerDna.BuyerMode.UNKNOWN && grupoABEarlyInt == 2 && numeroDoPuzzle >= 7)
                   );
        }

        private bool CanSeeRewarded()
        {
            return CanSeeAds();
        }

        /// <summary>
        /// Unlike the interstitial rule there is no VeInter check and all three listed buyer
        /// statuses pass, including UNKNOWN without progress conditions; the A/B group must also
        /// allow banners.
        /// </summary>
        private bool CanSeeBanner()
        {
            Player player = PlayerService.GetPlayer();
            PlayerGrupoAB grupoAB = GrupoABService.Get();
            if (player == null || grupoAB == null)
            {
                return false;
            }

            PlayerDna playerDna = DnaService.Get();

            return 
                CanSeeAds() 
                && playerDna != null 
                && player != null 
                && !playerDna.IsAssinante()
                && GrupoABService.CanSeeBanner()
                && (
                    playerDna.BuyerStatus == PlayerDna.BuyerMode.NOT_BUYER
                    || playerDna.BuyerStatus == PlayerDna.BuyerMode.OLD_BUYER
                    || playerDna.BuyerStatus == PlayerDna.BuyerMode.UNKNOWN
                  );
        }

        /// <summary>
        /// Needs the config and DNA, the placement's Active flag, the DNA Googler flag, and a
        /// NOT_BUYER or OLD_BUYER status.
        /// </summary>
        private bool CanSeePlacementPuzzleStart()
        {
            AdConfig config = ConfigService.GetAdConfig();
            PlayerDna playerDna = DnaService.Get();
            if (config == null)
            {
                return false;
            }

            if (playerDna == null)
            {
                return false;
            }

            AdConfig.PlacementPuzzleStartAdConfig puzzleStart = config.PuzzleStart;
            PlayerDna.BuyerMode buyerStatus = playerDna.BuyerStatus;
            return CanSeeRewarded() && puzzleStart.Active && playerDna.Googler && (buyerStatus == PlayerDna.BuyerMode.NOT_BUYER || buyerStatus == PlayerDna.BuyerMode.OLD_BUYER);
        }

        /// <summary>
        /// The Active flag is read from the Googler or NotGoogler sub-config according to the DNA
        /// Googler flag; VeRwd lets any buyer status through.
        /// </summary>
        private bool CanSeePlacementPuzzleComplete()
        {
            AdConfig config = ConfigService.GetAdConfig();
            PlayerDna playerDna = DnaService.Get();
            if (config == null)
            {
                return false; 
            }

            if (playerDna == null)
            {
                return false;
            }

            AdConfig.PlacementPuzzleCompleteAdConfig puzzleComplete = config.PuzzleComplete;
            bool placementActive = playerDna.Googler ? puzzleComplete.Googler.Active : puzzleComplete.NotGoogler.Active;
            PlayerDna.BuyerMode buyerStatus = playerDna.BuyerStatus;
            return CanSeeRewarded() && placementActive && (buyerStatus == PlayerDna.BuyerMode.NOT_BUYER || buyerStatus == PlayerDna.BuyerMode.OLD_BUYER || playerDna.VeRwd);
        }

        /// <summary>
        /// Needs the config and a player, the placement Active, a player that is not a subscriber,
        /// and an A/B group that allows the double daily reward.
        /// </summary>
        private bool CanSeePlacementDoubleDailyRwd()
        {
            AdConfig config = ConfigService.GetAdConfig();
            if (config == null)
            {
                return false;
            }

            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                return false;
            }

            return CanSeeRewarded() && config.DoubleDailyReward.Active && !player.IsSubscriber() && GrupoABService.CanSeeDoubleDailyReward();
        }

        /// <summary>
        /// Visible when Active and either the DNA VePlcmtFreeTokens flag is set or coins are at
        /// most MaxDeTokensParaVer; with a maximum of 20, a player with 20 coins passes and one
        /// with 21 fails unless the flag is set.
        /// </summary>
        private bool CanSeePlacementFreeTokens()
        {
            AdConfig config = ConfigService.GetAdConfig();
            if (config == null)
            {
                return false;
            }

            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                return false;
            }

            PlayerDna playerDna = DnaService.Get();
            if (playerDna == null)
            {
                return false;
            }

            return CanSeeRewarded() && config.FreeTokens.Active && (DnaService.Get().VePlcmtFreeTokens || player.Coins <= config.FreeTokens.MaxDeTokensParaVer);
        }

        /// <summary>
        /// Only interstitial eligibility and the Active flag are checked here; the Tde time gap is
        /// applied later in CanShowPlacementBackFromPuzzle.
        /// </summary>
        private bool CanSeePlacementBackFromPuzzle()
        {
            AdConfig config = ConfigService.GetAdConfig();
            if (config == null)
            {
                return false;
            }

            AdConfig.PlacementBackFromPuzzleAdConfig placement = config.BackFromPuzzle;
            return CanSeeInterstitials() && placement.Active;
        }

        private bool CanSeePlacementPuzzleBanner()
        {
            AdConfig config = ConfigService.GetAdConfig();
            if (config == null)
            {
                return false;
            }

            AdConfig.PlacementPuzzleBannerAdConfig placement = config.PuzzleBanner;
            return CanSeeBanner() && placement.Active;
        }

        /// <summary>
        /// Readiness is just the wrapper's state, so the four rewarded placements below are always
        /// ready or not ready together.
        /// </summary>
        private bool IsRewardedReady()
        {
            return RewardedWrapper.Instance.IsReady();
        }

        private bool IsInterstitialReady()
        {
            return InterstitialWrapper.Instance.IsReady();
        }

        public bool IsAdReadyForPlacementPuzzleComplete()
        {
            return IsRewardedReady();
        }

        public bool IsAdReadyForPlacementDoubleDailyReward()
        {
            return IsRewardedReady();
        }

        public bool IsAdReadyForPlacementPuzzleStart()
        {
            return IsRewardedReady();
        }

        public bool IsAdReadyForPlacementFreeTokens()
        {
            return IsRewardedReady();
        }

        /// <summary>
        /// Implemented by the screen that hosts the puzzle banner; it is told whether the requested
        /// banner loaded or every source failed.
        /// </summary>
        public interface IAdServiceBannerEventHandler
        {
            void OnBannerLoaded();
            void OnBannerFailedToLoad();
        }
        /// <summary>
        /// Set by ShowBanner and cleared by DestroyAdForPlacementPuzzleBanner; when it is null, a
        /// load callback is logged as arriving too late instead of being forwarded.
        /// </summary>
        private IAdServiceBannerEventHandler AdServiceBannerEventHandler { get; set; }

        /// <summary>
        /// CurrentAdType is set to BANNER before tracking, so GetCurrentAdvertise returns null and
        /// any partner name resolves to empty. The handler and listener are set before Load so the
        /// load result reaches the caller.
        /// </summary>
        private void ShowBanner(IAdServiceBannerEventHandler handler, AdPlacement plcmt, int bannerYPosition)
        {
            CurrentAdType = AdType.BANNER;
            CurrentPlacement = plcmt;
            TrackAdShowForPlacement(plcmt);
            AdServiceBannerEventHandler = handler;
            BannerWrapper.Instance.SetListener(this);
            BannerWrapper.Instance.Load(bannerYPosition);
        }

        private bool DisplayBanner(AdPlacement plcmt)
        {
            return BannerWrapper.Instance.Display();
        }

        private bool HideBanner(AdPlacement plcmt)
        {
            return BannerWrapper.Instance.Hide();
        }

        private void DestroyBanner(AdPlacement plcmt)
        {
            BannerWrapper.Instance.Destroy();
        }

        /// <summary>
        /// Implemented by screens that show a rewarded or interstitial ad; OnAdRewarded is only
        /// raised from the rewarded path, while open and close come from both.
        /// </summary>
        public interface IAdServiceEventHandler
        {
            void OnAdOpening(AdUnit adunit);
            void OnAdRewarded(AdUnit adunit);
            void OnAdClosed(AdUnit adunit);
        }
        private IAdServiceEventHandler AdServiceEventHandler { get; set; }

        /// <summary>
        /// CurrentAdType must be set before TrackAdShowForPlacement so GetCurrentAdvertise reads
        /// the rewarded wrapper for the partner name, and the handler must be set before Show so
        /// the open callback reaches it. Returns whatever the wrapper's Show reports.
        /// </summary>
        private bool ShowRewarded(IAdServiceEventHandler handler, AdPlacement plcmt)
        {
            CurrentAdType = AdType.REWARDED;
            CurrentPlacement = plcmt;
            TrackAdShowForPlacement(plcmt);
            AdServiceEventHandler = handler;
            RewardedWrapper.Instance.SetListener(this);
            return RewardedWrapper.Instance.Show();
        }

        /// <summary>
        /// Same ordering as ShowRewarded, but against the interstitial wrapper.
        /// </summary>
        private bool ShowInterstitial(IAdServiceEventHandler handler, AdPlacement plcmt)
        {
            CurrentAdType = AdType.INTERSTITIAL;
            CurrentPlacement = plcmt;
            TrackAdShowForPlacement(plcmt);
            AdServiceEventHandler = handler;
            InterstitialWrapper.Instance.SetListener(this);
            return InterstitialWrapper.Instance.Show();
        }

        /// <summary>
        /// The default Int32.MinValue is passed straight to BannerWrapper.Load, which decides how
        /// to place the banner.
        /// </summary>
        public void ShowAdForPlacementPuzzleBanner(IAdServiceBannerEventHandler handler, int bannerYPosition = Int32.MinValue)
        {
            ShowBanner(handler, AdPlacement.PUZZLE_BANNER, bannerYPosition);
        }

        public void DisplayAdForPlacementPuzzleBanner()
        {
            DisplayBanner(AdPlacement.PUZZLE_BANNER);
        }

        public void HideAdForPlacementPuzzleBanner()
        {
            HideBanner(AdPlacement.PUZZLE_BANNER);
        }

        /// <summary>
        /// Dropping the handler after destroying means a banner load callback that still arrives is
        /// logged as too late and not forwarded.
        /// </summary>
        public void DestroyAdForPlacementPuzzleBanner()
        {
            DestroyBanner(AdPlacement.PUZZLE_BANNER);
            AdServiceBannerEventHandler = null;
        }

        /// <summary>
        /// A successful rewarded show here also stamps the interstitial timer, so a
        /// back-from-puzzle interstitial cannot follow within Tde seconds.
        /// </summary>
        public bool ShowAdForPlacementPuzzleComplete(IAdServiceEventHandler handler)
        {
            if (ShowRewarded(handler, AdPlacement.PUZZLE_COMPLETE))
            {
                UpdateLastTimeAdShowedForInterstitialRule();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The dismissal counters used by CanShowPlacementPuzzleStart are reset before the show,
        /// whether or not the show succeeds.
        /// </summary>
        public bool ShowAdForPlacementPuzzleStart(IAdServiceEventHandler handler)
        {
            UserDefaultsService.ResetGooglerOfferDismissed();
            UserDefaultsService.ResetNumberOfTimesGooglerSkippedButtonAfterZeroCoins();
            return ShowRewarded(handler, AdPlacement.PUZZLE_START);
        }

        /// <summary>
        /// Analytics get the A/B DDRwd group and the loaded ad's adapter class name, or an empty
        /// string when no ad unit is loaded; the skip counters are reset before the show, so the
        /// skip cooldown starts fresh.
        /// </summary>
        public bool ShowAdForPlacementDoubleDailyRwd(IAdServiceEventHandler handler)
        {
            AdUnit currentAd = RewardedWrapper.Instance.GetAdUnit();
            AnalyticsService.DblRewardShow(GrupoABService.Get().DDRwd, currentAd != null ? currentAd.MediationAdapterClassName : String.Empty);
            UserDefaultsService.ResetNumberOfTimesDoubleDailyRewardSkipped();
            UserDefaultsService.ResetDateDoubleDailyRewardReachedThresholdSkips();
            return ShowRewarded(handler, AdPlacement.DOUBLE_DAILY_REWARD);
        }

        /// <summary>
        /// Bookkeeping runs before any show attempt: the daily video count goes up, the not-using
        /// puzzle counter is reset, today is stamped and the cooldown is set from the already
        /// incremented count. A ready ad is shown at once; otherwise ads are re-initialized and
        /// readiness is polled once a second for up to TempoDeEsperaCasoNoFill tries. With 5, tries
        /// run at about 0, 1, 2, 3 and 4 seconds before giving up.
        /// </summary>
        public void ShowAdForPlacementFreeTokens(IAdServiceEventHandler handler, Action<bool> callback)
        {
            UserDefaultsService.IncrementNumberOfVideosWatchedForPlcmtFreeTokens();
            UserDefaultsService.ResetNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens();
            UserDefaultsService.SetLastDayWatchedPlcmtFreeTokens();
            SetTimeCooldownWillFinishForPlacementFreeTokens();

            if (IsAdReadyForPlacementFreeTokens())
            {
                callback(ShowRewarded(handler, AdPlacement.FREE_TOKENS));
            }
            else
            {
                // initialize the ads again so a new ad can be loaded and shown
                Initialize();

                CheckPlacementFreeTokensAvailabilityRoutine(1, ConfigService.GetAdConfig().FreeTokens.TempoDeEsperaCasoNoFill, delegate (bool success, int tryNumber) {
                    if (success)
                    {
                        TrackAdOfferAppearedForPlacement(AdPlacement.FREE_TOKENS);
                        AnalyticsService.AdPlcmtFreeTokensVideoAfterLoading(tryNumber);
                        callback(ShowRewarded(handler, AdPlacement.FREE_TOKENS));
                    }
                    else
                    {
                        TrackAdFailedForPlacement(AdPlacement.FREE_TOKENS);
                        callback(false);
                    }
                });
            }
        }

        /// <summary>
        /// Recursive poll: a try at or beyond maxTries is the last, so a maxTries of 1 or less
        /// means one check with no waiting. The callback gets the try number that succeeded or the
        /// last one tried.
        /// </summary>
        private void CheckPlacementFreeTokensAvailabilityRoutine(int tryNumber, int maxTries, Action<bool, int> callback)
        {
            bool isLastTry = tryNumber >= maxTries;

            if (IsAdReadyForPlacementFreeTokens())
            {
                callback(true, tryNumber);
            }
            else
            {
                if (isLastTry)
                {
                    callback(false, tryNumber);
                }
                else
                {
                    // A one-shot System.Timers timer fires on a pool thread, so the next try is
                    // moved to the main thread through ThreadManager before it touches ad state.
                    Timer timedFunc = new Timer(1000D);
                    timedFunc.AutoReset = false;
                    timedFunc.Elapsed += new ElapsedEventHandler(delegate (object s, ElapsedEventArgs e) {
                        ThreadManager.RunOnMainThread("AdService.CheckPlacementFreeTokensAvailabilityRoutine", delegate {
                            timedFunc.Stop();
                            CheckPlacementFreeTokensAvailabilityRoutine(tryNumber + 1, maxTries, callback);
                        });
                    });
                    timedFunc.Start();
                }
            }
        }

        /// <summary>
        /// Eligibility and the Tde gap are checked first; the show-count event is sent before the
        /// attempt, then either the show event plus a new timestamp or a not-ready failure that
        /// records whether the device had internet.
        /// </summary>
        public bool ShowAdForPlacementBackFromPuzzle(IAdServiceEventHandler handler)
        {
            if (!CanShowPlacementBackFromPuzzle())
            {
                return false;
            }

            AnalyticsService.InterPuzzleAdShowCount();
            if (ShowInterstitial(handler, AdPlacement.BACK_FROM_PUZZLE))
            {
                AnalyticsService.InterPuzzleAdShow();
                UpdateLastTimeAdShowedForInterstitialRule();
                return true;
            }
            else
            {
                AnalyticsService.InterPuzzleAdFailNotRdy(InternetService.Instance.HasInternet());
                return false;
            }
        }

        /// <summary>
        /// Returns the coin reward to offer after a puzzle, or 0 for no offer. Random.Range(1, 101)
        /// yields 1 to 100, so a roll at most X passes X percent of the time. With no power-ups
        /// spent, only a balance below MinDeSaldoPvaSemGastarPwp can win, with chance
        /// CpvCasoMinDeSaldo and the fixed reward RwdCasoMinDeSaldo. After the reward is known, the
        /// ad must be ready and the device online, each failure logged.
        /// </summary>
        public int CanShowPlacementPuzzleComplete(int powerUpSpent)
        {
            if (!CanSeePlacementPuzzleComplete())
            {
                return 0;
            }

            Player player = PlayerService.GetPlayer();
            bool googler = DnaService.Get().Googler;
            AdConfig config = ConfigService.GetAdConfig();
            AdConfig.PuzzleCompleteAdValuesConfig placement = googler ? config.PuzzleComplete.Googler : config.PuzzleComplete.NotGoogler;
            int coins = player.Coins;
            int reward = 0;

            var playerDna = DnaService.Get();
            if (powerUpSpent <= 0)
            {
                if (coins < placement.MinDeSaldoPvaSemGastarPwp)
                {
                    if (UnityEngine.Random.Range(1, 101) <= placement.CpvCasoMinDeSaldo)
                    {
                        reward = placement.RwdCasoMinDeSaldo;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
                
            }
            else
            {
                int adsWatched = UserDefaultsService.GetRewardedAdsWatched();
                // Players who have watched at least NdrVistosParaAtingirThr rewarded ads use the
                // CpvAcmDoThr chance, others CpvAbxDoThr; a value of 100 skips the roll.
                bool isAdsWatchedInThreshold = adsWatched >= placement.NdrVistosParaAtingirThr;
                bool isOfferPermittedToAppear;

                if (isAdsWatchedInThreshold)
                {
                    isOfferPermittedToAppear = placement.CpvAcmDoThr == 100 || (UnityEngine.Random.Range(1, 101) <= placement.CpvAcmDoThr);
                }
                else
                {
                    isOfferPermittedToAppear = placement.CpvAbxDoThr == 100 || (UnityEngine.Random.Range(1, 101) <= placement.CpvAbxDoThr);
                }

                if (!isOfferPermittedToAppear)
                {
                    return 0;
                }

                // Valor Ganho = Número Aleatório entre VAR_VAL_MIN_GANHO e VAR_VAL_MAX_GANHO
                int valorGanho = UnityEngine.Random.Range(placement.VarValMinGanho, placement.VarValMaxGanho);

                // RWD = (Valor Ganho * (PWP+1))/100
                reward = (int)((float)(valorGanho * (powerUpSpent + 1)) / 100f);

                // The integer Random.Range excludes VarValMaxGanho. Example: valorGanho 150 with 3
                // power-ups gives 150 * 4 / 100 = 6, which a MinRwd of 10 raises to 10; since the
                // maximum is applied last, MaxRwd wins if it is below MinRwd.
                if (reward < placement.MinRwd)
                {
                    reward = placement.MinRwd;
                }
                if (reward > placement.MaxRwd)
                {
                    reward = placement.MaxRwd;
                }
            }

            // Guards the fixed minimum-balance reward and a clamped reward that ended at zero or
            // below, so no offer is made for nothing.
            if (reward <= 0)
            {
                return 0;
            }

            AnalyticsService.ModalYouWonAdShowCount();
            if (!IsAdReadyForPlacementPuzzleComplete())
            {
                AnalyticsService.ModalYouWonAdFailNotRdy(InternetService.Instance.HasInternet());
                return 0;
            }

            if (!InternetService.Instance.HasInternet())
            {
                AnalyticsService.ModalYouWonAdFailNoNet();
                return 0;
            }

            return reward;
        }

        /// <summary>
        /// Pack puzzles and jogadaGuiada puzzles never get a banner; the first show-count event is
        /// sent only once those gates pass and before the internet check, so offline attempts are
        /// counted and then logged as failures.
        /// </summary>
        public bool CanCreatePlacementPuzzleBanner(bool packPuzzle, bool jogadaGuiada)
        {
            if (!CanSeePlacementPuzzleBanner())
            {
                return false;
            }

            if (packPuzzle)
            {
                return false;
            }

            if (jogadaGuiada)
            {
                return false;
            }

            AnalyticsService.PlcmtPuzzleBannerShowCount(false);
            if (!InternetService.Instance.HasInternet())
            {
                AnalyticsService.PlcmtPuzzleBannerFailNoNet();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the player-level banner eligibility is re-checked before redisplaying; puzzle kind
        /// and internet were checked at creation.
        /// </summary>
        public bool CanDisplayPlacementPuzzleBanner()
        {
            return CanSeeBanner();
        }

        /// <summary>
        /// Once dismissals reach NrDeVezesParaSkipar, the offer is held back for
        /// NrDeDiasQueNaoMostra whole days from the dismissal date while the player has coins. With
        /// 3 skips and 7 days, on day 3 a player with 5 coins gets false, a player with 0 coins
        /// goes on, and on day 7 the dismissal counter is reset. After that come the Cpv roll, the
        /// finished-puzzle check for non-pack puzzles and the per-puzzle already-shown check.
        /// </summary>
        public bool CanShowPlacementPuzzleStart(PuzzleController puzzleController)
        {
            if (!CanSeePlacementPuzzleStart())
            {
                return false;
            }

            Language language = LanguageService.GetLanguage();
            if (language == null)
            {
                return false;
            }

            Progresso progresso = PlayerService.CarregarProgressoLocal(language.Id);

            AdConfig.PlacementPuzzleStartAdConfig config = ConfigService.GetAdConfig().PuzzleStart;
            if (UserDefaultsService.GetGooglerOfferDismissed() >= config.NrDeVezesParaSkipar)
            {
                // TimeSpan.Days truncates, so 6 days and 23 hours counts as 6 and is still inside
                // a 7-day window.
                int daysSinceThreshold = (DateTime.Now - UserDefaultsService.GetGooglerOfferDismissedDate()).Days;
                if (daysSinceThreshold < config.NrDeDiasQueNaoMostra)
                {
                    Player player = PlayerService.GetPlayer();
                    if (player.Coins > 0)
                    {
                        AnalyticsService.GameplayOpenGooglerSkippingAds();
                        return false;
                    }

                    int skippedCountAfterCoinEqualZero = UserDefaultsService.GetNumberOfTimesGooglerSkippedButtonAfterZeroCoins();
                    // With zero coins, once NrDeVezesParaMostrarCasoZeroCoinsAposSkip skips have
                    // been counted, the offer waits until CooldownCasoZeroCoinsAposSkip days have
                    // passed, counted from the same dismissal date, and then the zero-coins
                    // counter starts again.
                    if (skippedCountAfterCoinEqualZero >= config.NrDeVezesParaMostrarCasoZeroCoinsAposSkip)
                    {
                        if (daysSinceThreshold < config.CooldownCasoZeroCoinsAposSkip)
                        {
                            return false;
                        }
                        else
                        {
                            UserDefaultsService.ResetNumberOfTimesGooglerSkippedButtonAfterZeroCoins();
                        }
                    }
                }
                else
                {
                    UserDefaultsService.ResetGooglerOfferDismissed();
                }
            }

            // The roll happens after the dismissal counters may already have been reset above, so
            // a failed roll does not undo those resets.
            int random = UnityEngine.Random.Range(1, 101);
            if (random > config.Cpv)
            {
                return false;
            }

            // A non-pack puzzle that local progress already marks finished gets no offer; pack
            // puzzles skip this check.
            if (!puzzleController.PackPuzzle && progresso.FaseFinalizada(puzzleController.Mundo.Numero, puzzleController.IndiceDoGrupo, puzzleController.IndiceDaFase))
            {
                return false;
            }

            bool offerShown;
            if (puzzleController.PackPuzzle)
            {
                // Pack puzzles are tracked by pack id and puzzle index, others by world number,
                // group index and puzzle index, so each puzzle shows the offer at most once.
                offerShown = UserDefaultsService.GetGooglerOfferShownInPackPuzzle(puzzleController.Pack.Id, puzzleController.IndiceDaFase);
            }
            else
            {
                offerShown = UserDefaultsService.GetGooglerOfferShown(puzzleController.Mundo.Numero, puzzleController.IndiceDoGrupo, puzzleController.IndiceDaFase);
            }
            if (offerShown)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The threshold test reads the dismissal count before SetGooglerOfferDismissed records
        /// this skip, so the zero-coins skip counter only grows for skips made after the threshold
        /// was already reached.
        /// </summary>
        public void SkippedPlacementPuzzleStart()
        {
            AdConfig.PlacementPuzzleStartAdConfig config = ConfigService.GetAdConfig().PuzzleStart;
            if (UserDefaultsService.GetGooglerOfferDismissed() >= config.NrDeVezesParaSkipar)
            {
                UserDefaultsService.IncrementNumberOfTimesGooglerSkippedButtonAfterZeroCoins();
            }

            UserDefaultsService.SetGooglerOfferDismissed();
        }

        /// <summary>
        /// Answers through the callback: ineligible players get false at once, and players with at
        /// least NrDeVezesParaSkipar skips get false until NrDeDiasQueNaoMostra whole days have
        /// passed since the threshold date. Otherwise the appeared-count event is sent and
        /// readiness is polled for up to NrDeTentativas tries.
        /// </summary>
        public void CanShowPlacementDoubleDailyRwd(Action<bool> callback)
        {
            if (!CanSeePlacementDoubleDailyRwd())
            {
                callback(false);
                return;
            }

            AdConfig.PlacementDoubleDailyRewardAdConfig config = ConfigService.GetAdConfig().DoubleDailyReward;
            if (UserDefaultsService.GetNumberOfTimesDoubleDailyRewardSkipped() >= config.NrDeVezesParaSkipar)
            {
                if ((DateTime.Now - UserDefaultsService.GetDateDoubleDailyRewardReachThresholdSkips()).Days < config.NrDeDiasQueNaoMostra)
                {
                    callback(false);
                    return;
                }
            }
            int grupoDDR = GrupoABService.Get().DDRwd;
            AnalyticsService.DblRewardAppearedCount(grupoDDR);
            CheckDdrAvailability(1, config.NrDeTentativas, callback);
        }

        /// <summary>
        /// Each try checks both readiness and internet; failure events are sent only on the last
        /// try and both can be sent together. With three tries, a ready ad on try 2 sends the
        /// appeared event and gives true; an ad never ready gives false after about two seconds of
        /// waiting.
        /// </summary>
        private void CheckDdrAvailability(int tryNumber, int maxTries, Action<bool> callback)
        {
            int grupoDDR = GrupoABService.Get().DDRwd;
            bool canShowAd = true;
            bool isLastTry = tryNumber >= maxTries;

            if (!IsAdReadyForPlacementDoubleDailyReward())
            {
                if (isLastTry)
                {
                    AnalyticsService.DblRewardFailNotRdy(grupoDDR);
                }
                canShowAd = false;
            }

            if (!InternetService.Instance.HasInternet())
            {
                if (isLastTry)
                {
                    AnalyticsService.DblRewardFailNoNet(grupoDDR);
                }
                canShowAd = false;
            }

            if (canShowAd)
            {
                AdUnit currentAd = RewardedWrapper.Instance.GetAdUnit();
                AnalyticsService.DblRewardAppeared(grupoDDR, currentAd != null ? currentAd.MediationAdapterClassName : String.Empty);
            }

            // Waits one second on a one-shot timer and continues on the main thread, as in the
            // free-tokens poll.
            if (!canShowAd && !isLastTry)
            {
                Timer timedFunc = new Timer(1000D);
                timedFunc.AutoReset = false;
                timedFunc.Elapsed += new ElapsedEventHandler(delegate (object s, ElapsedEventArgs e) {
                    ThreadManager.RunOnMainThread("AdService.CheckDdrAvailability", delegate {
                        timedFunc.Stop();
                        CheckDdrAvailability(tryNumber + 1, maxTries, callback);
                    });
                });
                timedFunc.Start();
            }
            else
            {
                callback(canShowAd);
            }
        }

        /// <summary>
        /// The skip count goes up first and is then re-read, so the skip that reaches
        /// NrDeVezesParaSkipar stamps the date; every later skip at or over the threshold stamps it
        /// again, moving the day window to the latest skip.
        /// </summary>
        public void SkippedPlacementDoubleDailyReward()
        {
            AdConfig config = ConfigService.GetAdConfig();
            if (config == null)
            {
                return;
            }

            AnalyticsService.DblRewardSkip(GrupoABService.Get().DDRwd);
            UserDefaultsService.IncrementNumberOfTimesDoubleDailyRewardSkipped();
            int skipped = UserDefaultsService.GetNumberOfTimesDoubleDailyRewardSkipped();
            if (skipped >= config.DoubleDailyReward.NrDeVezesParaSkipar)
            {
                UserDefaultsService.SetDateDoubleDailyRewardReachedThresholdSkips();
            }
        }

        /// <summary>
        /// Clearing both flags starts a new analytics cycle, so the next offer appearance is
        /// reported again.
        /// </summary>
        private void ResetFreeTokensPlacementEventCycle()
        {
            FreeTokensPlacementEventAppearedCountSent = false;
            FreeTokensPlacementEventAppearedSent = false;
        }

        /// <summary>
        /// Only FREE_TOKENS reports anything: the appeared-count event goes out once per cycle even
        /// if several badges or buttons check eligibility.
        /// </summary>
        private void TrackAdOfferAppearedCountForPlacement(AdPlacement plcmt)
        {
            switch (plcmt)
            {
                case AdPlacement.PUZZLE_START:
                    break;
                case AdPlacement.PUZZLE_COMPLETE:
                    break;
                case AdPlacement.BACK_FROM_PUZZLE:
                    break;
                case AdPlacement.DOUBLE_DAILY_REWARD:
                    break;
                case AdPlacement.FREE_TOKENS:
                    if (!FreeTokensPlacementEventAppearedCountSent)
                    {
                        FreeTokensPlacementEventAppearedCountSent = true;
                        AnalyticsService.MapShopAppearedCount();
                    }
                    break;
                case AdPlacement.PUZZLE_BANNER:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The appeared event needs the count event of the same cycle and goes out at most once, so
        /// each cycle reports count then appeared.
        /// </summary>
        private void TrackAdOfferAppearedForPlacement(AdPlacement plcmt)
        {
            switch (plcmt)
            {
                case AdPlacement.PUZZLE_START:
                    break;
                case AdPlacement.PUZZLE_COMPLETE:
                    break;
                case AdPlacement.BACK_FROM_PUZZLE:
                    break;
                case AdPlacement.DOUBLE_DAILY_REWARD:
                    break;
                case AdPlacement.FREE_TOKENS:
                    if (FreeTokensPlacementEventAppearedCountSent && !FreeTokensPlacementEventAppearedSent)
                    {
                        FreeTokensPlacementEventAppearedSent = true;
                        AnalyticsService.MapShopAppeared();
                    }
                    break;
                case AdPlacement.PUZZLE_BANNER:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A failure is reported only for a cycle whose count event was sent, and it resets the
        /// cycle so the next appearance is counted afresh.
        /// </summary>
        private void TrackAdFailedForPlacement(AdPlacement plcmt)
        {
            switch (plcmt)
            {
                case AdPlacement.PUZZLE_START:
                    break;
                case AdPlacement.PUZZLE_COMPLETE:
                    break;
                case AdPlacement.BACK_FROM_PUZZLE:
                    break;
                case AdPlacement.DOUBLE_DAILY_REWARD:
                    break;
                case AdPlacement.FREE_TOKENS:
                    if (FreeTokensPlacementEventAppearedCountSent)
                    {
                        AnalyticsService.MapShopFailed();
                        ResetFreeTokensPlacementEventCycle();
                    }
                    break;
                case AdPlacement.PUZZLE_BANNER:
                    break;
            }
        }

        /// <summary>
        /// The partner name comes from the ad unit of the current rewarded or interstitial ad, and
        /// is empty for banners or when nothing is loaded.
        /// </summary>
        private void TrackAdShowForPlacement(AdPlacement plcmt)
        {
            Advertise ad = GetCurrentAdvertise();
            String partnerName = ad != null ? ad.AdUnit.MediationAdapterClassName : String.Empty;

            switch (plcmt)
            {
                case AdPlacement.PUZZLE_START:
                    break;
                case AdPlacement.PUZZLE_COMPLETE:
                    break;
                case AdPlacement.BACK_FROM_PUZZLE:
                    break;
                case AdPlacement.DOUBLE_DAILY_REWARD:
                    break;
                case AdPlacement.FREE_TOKENS:
                    AnalyticsService.MapShopShow(partnerName);
                    break;
                case AdPlacement.PUZZLE_BANNER:
                    break;
            }
        }

        /// <summary>
        /// The cycle is reset for every placement, not only free tokens, because the flags are
        /// shared.
        /// </summary>
        private void TrackAdCloseForPlacement(AdPlacement plcmt)
        {
            Advertise ad = GetCurrentAdvertise();
            String partnerName = ad != null ? ad.AdUnit.MediationAdapterClassName : String.Empty;

            ResetFreeTokensPlacementEventCycle();
            switch (plcmt)
            {
                case AdPlacement.PUZZLE_START:
                    break;
                case AdPlacement.PUZZLE_COMPLETE:
                    break;
                case AdPlacement.BACK_FROM_PUZZLE:
                    break;
                case AdPlacement.DOUBLE_DAILY_REWARD:
                    break;
                case AdPlacement.FREE_TOKENS:
                    AnalyticsService.MapShopCloseVideo(partnerName);
                    break;
                case AdPlacement.PUZZLE_BANNER:
                    break;
            }
        }

        private void TrackAdWatchedForPlacement(AdPlacement plcmt)
        {
            Advertise ad = GetCurrentAdvertise();
            String partnerName = ad != null ? ad.AdUnit.MediationAdapterClassName : String.Empty;

            switch (plcmt)
            {
                case AdPlacement.PUZZLE_START:
                    break;
                case AdPlacement.PUZZLE_COMPLETE:
                    break;
                case AdPlacement.BACK_FROM_PUZZLE:
                    break;
                case AdPlacement.DOUBLE_DAILY_REWARD:
                    break;
                case AdPlacement.FREE_TOKENS:
                    AnalyticsService.MapShopWatchedVideo(partnerName);
                    break;
                case AdPlacement.PUZZLE_BANNER:
                    break;
            }
        }

        /// <summary>
        /// BANNER, and any other value, returns null because banners are not exposed as an
        /// Advertise here.
        /// </summary>
        private Advertise GetCurrentAdvertise()
        {
            switch (CurrentAdType)
            {
                case AdType.INTERSTITIAL: return InterstitialWrapper.Instance.CurrentInterstitial;
                case AdType.REWARDED: return RewardedWrapper.Instance.CurrentRewarded;
            }
            return null;
        }

        public void OnAdLoaded(Interstitial interstitial)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Interstitial Loaded");
        }

        public void OnAdFailedToLoad(Interstitial interstitial)
        {
        }

        public void OnAllFailed()
        {
        }

        /// <summary>
        /// Forwarded only if a Show call left a handler; the handler is kept until close.
        /// </summary>
        public void OnAdOpened(Interstitial interstitial)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Interstitial Opened");
            if (AdServiceEventHandler != null)
            {
                AdServiceEventHandler.OnAdOpening(interstitial.AdUnit);
            }
        }

        /// <summary>
        /// Clearing the handler after forwarding keeps a later ad's callbacks from reaching the
        /// screen that showed this one.
        /// </summary>
        public void OnAdClosed(Interstitial interstitial)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Interstitial Closed");
            if (AdServiceEventHandler != null)
            {
                AdServiceEventHandler.OnAdClosed(interstitial.AdUnit);
            }
            AdServiceEventHandler = null;
        }

        public void OnAdLeftApplication(Interstitial interstitial)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Interstitial Left Application");
        }

        /// <summary>
        /// Subscribers of OnRewardedAdAvailabilityChanged learn that every rewarded placement can
        /// now be offered.
        /// </summary>
        public void OnAdLoaded(Rewarded rewarded)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Rewarded Loaded");
            SendEventOnRewardedAdAvailabilityChanged(true);
        }

        public void OnAdFailedToLoad(Rewarded rewarded)
        {
        }

        public void OnAdOpened(Rewarded rewarded)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Rewarded Opened");
            if (AdServiceEventHandler != null)
            {
                AdServiceEventHandler.OnAdOpening(rewarded.AdUnit);
            }
        }

        /// <summary>
        /// The caller gets OnAdClosed so it can resume, but the handler is kept and no availability
        /// event or close analytics are sent.
        /// </summary>
        public void OnAdFailedToShow(Rewarded rewarded, String error)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On rewarded failed to show");
            if (AdServiceEventHandler != null)
            {
                AdServiceEventHandler.OnAdClosed(rewarded.AdUnit);
            }
        }

        public void OnAdStarted(Rewarded rewarded)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Rewarded Started");
        }

        /// <summary>
        /// Close analytics use the placement recorded at show time; availability then flips to
        /// false because the shown ad has been used, before the handler is told and cleared.
        /// </summary>
        public void OnAdClosed(Rewarded rewarded)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Rewarded Closed");
            TrackAdCloseForPlacement(CurrentPlacement);

            SendEventOnRewardedAdAvailabilityChanged(false);
            if (AdServiceEventHandler != null)
            {
                AdServiceEventHandler.OnAdClosed(rewarded.AdUnit);
            }
            AdServiceEventHandler = null;
        }

        public void OnAdLeftApplication(Rewarded rewarded)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Rewarded Left Application");
        }

        /// <summary>
        /// The reward type and amount from the SDK are only logged; the handler alone decides what
        /// the player gets, usually through a claim call.
        /// </summary>
        public void OnAdRewarded(Rewarded rewarded, String type, double amount)
        {
            AnalyticsService.CrashlyticsLog("[AdService] On Rewarded Rewarded, type: " + type + "amount: " + amount);
            TrackAdWatchedForPlacement(CurrentPlacement);
            if (AdServiceEventHandler != null)
            {
                AdServiceEventHandler.OnAdRewarded(rewarded.AdUnit);
            }
        }

        /// <summary>
        /// The first load was already counted in CanCreatePlacementPuzzleBanner with refresh false,
        /// so only refresh loads add a count here. A load after the handler was cleared is logged
        /// as too late.
        /// </summary>
        public void OnAdLoaded(Banner banner, bool refresh)
        {
            if (refresh)
            {
                AnalyticsService.PlcmtPuzzleBannerShowCount(refresh);
            }
            if (AdServiceBannerEventHandler != null)
            {
                AnalyticsService.PlcmtPuzzleBannerShow(banner.AdUnit.MediationAdapterClassName, refresh);
                AdServiceBannerEventHandler.OnBannerLoaded();
            }
            else
            {
                AnalyticsService.PlcmtPuzzleBannerFailTooLate(banner.AdUnit.MediationAdapterClassName, refresh);
            }
        }

        public void OnAdFailedToLoad(Banner banner, bool refresh)
        {
        }

        /// <summary>
        /// Mirrors the counting in OnAdLoaded, then logs a no-fill and tells the handler, if any,
        /// that nothing loaded.
        /// </summary>
        public void OnAllFailed(bool refresh)
        {
            if (refresh)
            {
                AnalyticsService.PlcmtPuzzleBannerShowCount(refresh);
            }
            AnalyticsService.PlcmtPuzzleBannerFailNoFill(refresh);
            if (AdServiceBannerEventHandler != null)
            {
                AdServiceBannerEventHandler.OnBannerFailedToLoad();
            }
        }

        public void OnAdClicked(Banner banner)
        {
        }

        public void OnReturnToApp(Banner banner)
        {
        }

        public void OnAdLeavingApplication(Banner banner)
        {
        }

        /// <summary>
        /// Ineligible players get (false, false, DateTime.MinValue). A reached daily limit or an
        /// active cooldown gives (true, true, cooldown end). Otherwise the appearance is tracked,
        /// the appeared event only when an ad is ready, and (true, false, DateTime.MinValue) is
        /// returned even if no ad is ready yet.
        /// </summary>
        public CanShowButtonForPlcmtFreeTokensResult CanShowButtonForPlacementFreeTokens()
        {
            if (!CanSeePlacementFreeTokens())
            {
                return new CanShowButtonForPlcmtFreeTokensResult(false, false, DateTime.MinValue);
            }

            if (!CheckViewLimitForPlacementFreeTokens())
            {
                return new CanShowButtonForPlcmtFreeTokensResult(true, true, GetCoolDownDateForPlacementFreeTokens());
            }

            if (!CheckCoolDownForPlacementFreeTokens())
            {
                return new CanShowButtonForPlcmtFreeTokensResult(true, true, GetCoolDownDateForPlacementFreeTokens());
            }

            TrackAdOfferAppearedCountForPlacement(AdPlacement.FREE_TOKENS);
            if (IsAdReadyForPlacementFreeTokens())
            {
                TrackAdOfferAppearedForPlacement(AdPlacement.FREE_TOKENS);
            }

            return new CanShowButtonForPlcmtFreeTokensResult(true, false, DateTime.MinValue);
        }

        /// <summary>
        /// Gates run from cheapest to the side-effecting ones; the appearance count is tracked
        /// before the readiness test, so an unready ad still opens an analytics cycle that a later
        /// failure can close.
        /// </summary>
        public bool CanShowBadgeModalOutOfTokensForPlacementFreeTokens()
        {
            if (!CanSeePlacementFreeTokens())
            {
                return false;
            }

            AdConfig.PlacementFreeTokensAdConfig config = ConfigService.GetAdConfig().FreeTokens;
            if (!config.BadgeModalOutOfTokensActive)
            {
                return false;
            }

            if (!CheckViewLimitForPlacementFreeTokens())
            {
                return false;
            }

            if (!CheckCoolDownForPlacementFreeTokens())
            {
                return false;
            }

            if (!CheckHideBadgeWhenNotUsedRule())
            {
                return false;
            }


            TrackAdOfferAppearedCountForPlacement(AdPlacement.FREE_TOKENS);
            if (!IsAdReadyForPlacementFreeTokens())
            {
                return false;
            }

            TrackAdOfferAppearedForPlacement(AdPlacement.FREE_TOKENS);
            return true;
        }

        /// <summary>
        /// Same gates as the modal badge; the first true result also stores the current puzzle
        /// number when the stored value is still the -1 default, so that value is recorded only
        /// once.
        /// </summary>
        public bool CanShowBadgeMenuTopForPlacementFreeTokens()
        {
            if (!CanSeePlacementFreeTokens())
            {
                return false;
            }

            AdConfig.PlacementFreeTokensAdConfig config = ConfigService.GetAdConfig().FreeTokens;
            if (!config.BadgeMenuTopActive)
            {
                return false;
            }

            if (!CheckViewLimitForPlacementFreeTokens())
            {
                return false;
            }

            if (!CheckCoolDownForPlacementFreeTokens())
            {
                return false;
            }

            if (!CheckHideBadgeWhenNotUsedRule())
            {
                return false;
            }

            TrackAdOfferAppearedCountForPlacement(AdPlacement.FREE_TOKENS);
            if (!IsAdReadyForPlacementFreeTokens())
            {
                return false;
            }

            TrackAdOfferAppearedForPlacement(AdPlacement.FREE_TOKENS);

            Progresso progresso;
            if (UserDefaultsService.GetProgressWhenBadgeWasFirstShown() == -1)
            {
                progresso = PlayerService.CarregarProgressoLocal(LanguageService.GetLanguage().Id);
                UserDefaultsService.SetProgressWhenBadgeWasFirstShown(progresso.NumeroDoPuzzle);
            }

            return true;
        }

        /// <summary>
        /// Adds a minimum puzzle number for the in-game badge; with PuzzleMinParaVerBadgeNoGameplay
        /// 10, puzzle 9 gives false. It does not store the first-shown progress.
        /// </summary>
        public bool CanShowBadgeMenuTopGameplayForPlacementFreeTokens()
        {
            if (!CanSeePlacementFreeTokens())
            {
                return false;
            }

            AdConfig.PlacementFreeTokensAdConfig config = ConfigService.GetAdConfig().FreeTokens;
            if (!config.BadgeMenuTopActive)
            {
                return false;
            }

            Language language = LanguageService.GetLanguage();
            Progresso progresso = PlayerService.CarregarProgressoLocal(language.Id);
            if (progresso.NumeroDoPuzzle < config.PuzzleMinParaVerBadgeNoGameplay)
            {
                return false;
            }

            if (!CheckViewLimitForPlacementFreeTokens())
            {
                return false;
            }

            if (!CheckCoolDownForPlacementFreeTokens())
            {
                return false;
            }

            if (!CheckHideBadgeWhenNotUsedRule())
            {
                return false;
            }

            TrackAdOfferAppearedCountForPlacement(AdPlacement.FREE_TOKENS);
            if (!IsAdReadyForPlacementFreeTokens())
            {
                return false;
            }

            TrackAdOfferAppearedForPlacement(AdPlacement.FREE_TOKENS);
            return true;
        }

        /// <summary>
        /// Has a side effect: when the stored last day differs from today's short date string, the
        /// daily count is reset first. With a limit of 5, four videos today gives true and five
        /// gives false.
        /// </summary>
        public bool CheckViewLimitForPlacementFreeTokens()
        {
            AdConfig.PlacementFreeTokensAdConfig config = ConfigService.GetAdConfig().FreeTokens;
            if (!UserDefaultsService.GetLastDayWatchedPlcmtFreeTokens().Equals(DateTime.Now.ToString("d")))
            {
                UserDefaultsService.ResetNumberOfVideosWatchedForPlcmtFreeTokens();
            }

            int videosWatched = UserDefaultsService.GetNumberOfVideosWatchedForPlcmtFreeTokens();
            return videosWatched < config.LimiteDeVideosDiario;
        }

        /// <summary>
        /// The cooldown has passed once now is at or after the stored end time.
        /// </summary>
        private bool CheckCoolDownForPlacementFreeTokens()
        {
            return DateTime.Now >= GetCoolDownDateForPlacementFreeTokens();
        }

        /// <summary>
        /// At or below MinDeTokensParaEsconderBadge coins the badge is always allowed, and the
        /// first such call after being over it restarts the puzzle counter. Above it, the badge
        /// shows while completed puzzles without a free-tokens video stay at or below
        /// NumeroDePuzzlesSemUsarParaEsconderBadge: with limits 10 and 3, a player with 50 coins
        /// and 4 such puzzles gets false, and dropping to 8 coins resets the counter and gives
        /// true.
        /// </summary>
        private bool CheckHideBadgeWhenNotUsedRule()
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                return false;
            }

            AdConfig config = ConfigService.GetAdConfig();
            if (config == null)
            {
                return false;
            }

            if (player.Coins <= config.FreeTokens.MinDeTokensParaEsconderBadge)
            {
                if (UserDefaultsService.GetIsOverTokensThresholdForNotUsingPlcmtFreeTokens())
                {
                    UserDefaultsService.ResetNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens();
                    UserDefaultsService.SetIsOverTokensThresholdForNotUsingPlcmtFreeTokens(false);
                }
                return true;
            }

            UserDefaultsService.SetIsOverTokensThresholdForNotUsingPlcmtFreeTokens(true);
            int count = UserDefaultsService.GetNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens();
            return count <= config.FreeTokens.NumeroDePuzzlesSemUsarParaEsconderBadge;
        }

        private DateTime GetCoolDownDateForPlacementFreeTokens()
        {
            return UserDefaultsService.GetTimeCooldownWillFinishForPlcmtFreeTokens();
        }

        /// <summary>
        /// The cooldown length in seconds comes from the config for the current coins and the video
        /// count already incremented by the caller. When this view used up the daily limit and the
        /// cooldown would end today, the end moves to next midnight: at 22:00 with 600 seconds,
        /// 22:10 becomes 00:00 the next day, while at 23:55 the end of 00:05 is kept.
        /// </summary>
        private void SetTimeCooldownWillFinishForPlacementFreeTokens()
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                return;
            }

            AdConfig config = ConfigService.GetAdConfig();
            if (config == null)
            {
                return;
            }

            int videosWatched = UserDefaultsService.GetNumberOfVideosWatchedForPlcmtFreeTokens();

            int cd = ConfigService.GetAdConfig().FreeTokens.GetCooldownToUse(player.Coins, videosWatched);

            DateTime now = DateTime.Now;
            DateTime wd = now.AddSeconds(cd);

            if (!CheckViewLimitForPlacementFreeTokens())
            {
                if (now.ToShortDateString().Equals(wd.ToShortDateString()))
                {
                    DateTime tomorrow = now.AddDays(1);
                    wd = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0);
                }
            }

            UserDefaultsService.SetTimeCooldownWillFinishForPlcmtFreeTokens(wd);
        }

        /// <summary>
        /// Feeds CheckHideBadgeWhenNotUsedRule; the counter is reset when a free-tokens video is
        /// started or coins fall back to the badge threshold.
        /// </summary>
        public void PuzzleFinished()
        {
            UserDefaultsService.IncrementNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens();
        }

        /// <summary>
        /// The interstitial is held back while LastTimeAdShowedForInterstitialRule plus Tde seconds
        /// is still in the future, so an earlier rewarded puzzle-complete ad also delays it.
        /// </summary>
        private bool CanShowPlacementBackFromPuzzle()
        {
            if (!CanSeePlacementBackFromPuzzle())
            {
                return false;
            }

            AdConfig.PlacementBackFromPuzzleAdConfig config = ConfigService.GetAdConfig().BackFromPuzzle;
            if (LastTimeAdShowedForInterstitialRule.AddSeconds(config.Tde) > DateTime.Now)
            {
                return false;
            }

            return true;
        }

        private void UpdateLastTimeAdShowedForInterstitialRule()
        {
            LastTimeAdShowedForInterstitialRule = DateTime.Now;
        }

        /// <summary>
        /// Raised only when there are subscribers; they run synchronously inside the wrapper
        /// callback that triggered the change.
        /// </summary>
        private void SendEventOnRewardedAdAvailabilityChanged(bool available)
        {
            if (OnRewardedAdAvailabilityChanged != null)
            {
                OnRewardedAdAvailabilityChanged(this, new RewardedAdAvailabilityChangedEventArgs
                {
                    Available = available
                });
            }
        }
    }
}
