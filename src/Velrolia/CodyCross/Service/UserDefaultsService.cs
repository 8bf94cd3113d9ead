using Facebook.Unity;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Time;
using System;
using System.Globalization;
using UnityEngine;
using Device = Velrolia.CodyCross.Domain.Device;

namespace Velrolia.CodyCross.Service
{
    class UserDefaultsService
    {
        public const int MINUTE = 60;
        public const int HOUR = MINUTE * 60;
        public const int DAY = HOUR * 24;

        public const string FIRST_RUN = "first_run";
        public const string BOOT_COMPLETED_ONCE = "boot_completed_once";

        public enum MapModals
        {
            FACEBOOKSPECIALS,
            PUZZLEFEEDBACK,
            SUBSCRIPTION,
            RATEMYAPP,
            SUBSCRIPTION_FREE_TRIAL_ONLY
        }

        private const string LAST_DATE_PLAYED = "last_date_played";
        private const string LAST_OPENED_VERSION = "last_opened_version";
        private const string DID_LOGIN_ONCE = "did_login_once";
        private const string DEVICE_ID = "device_id";
        private const string FACEBOOK_AT = "facebook_at";
        public const string TOKENS_BELOW_10 = "tokens_below_10";
        public const string ZERO_TOKENS = "zero_tokens";
        public const string POWERUP_USED = "powerup_used";
        private const string DAILY_REWARDED_VIDEOS_USED = "daily_rewarded_videos_used";
        private const string DAILY_PUZZLECOMPLETE_REWARDED_VIDEOS_WATCHED = "daily_puzzlecomplete_rewarded_videos_watched";
        private const string LAST_PUZZLE_FINISHED = "last_puzzle_finished";
        private const string TOKENS_USED__LAST_PUZZLE = "tokens_used__last_puzzle";
        private const string TOKENS_USED__PENULTIMATE_PUZZLE = "tokens_used__penultimate_puzzle";
        
        private const string SHOWN_MAP_MODAL_FACEBOOKSPECIALS = "shown_map_modal_facebookspecials";
        private const string SHOWN_MAP_MODAL_PUZZLEFEEDBACK = "shown_map_modal_puzzlefeedback";
        private const string SHOWN_MAP_MODAL_SUBSCRIPTION = "shown_map_modal_subscription";
        private const string SHOWN_MAP_MODAL_RATEMYAPP = "shown_map_modal_ratemyapp";
        private const string SHOWN_MAP_MODAL_SUBSCRIPTION_FREE_TRIAL_ONLY = "shown_map_modal_subscription_free_trial_only";
        
        private const string RATE_PROMPT_REMIND_LATER = "rate_prompt_remind_later";
        private const string RATE_PROMPT_NEVER_SHOW = "rate_prompt_never_show";

        private const string INTERSTITIAL_DAILY_IMPRESSION_INDEX = "interstitial_daily_impression_index";
        private const string INTERSTITIAL_LAST_DATE = "interstitial_last_date";
        private const string REWARDED_DAILY_IMPRESSION_INDEX = "rewarded_daily_impression_index";
        private const string REWARDED_LAST_DATE = "rewarded_last_date";
        private const string BANNER_DAILY_IMPRESSION_INDEX = "banner_daily_impression_index";
        private const string BANNER_LAST_DATE = "banner_last_date";

        private const string SUBSCRIPTION_SHOULD_SHOW_MODAL_AFTER_TRIAL = "show_subscribe_after_trial";
        private const string SUBSCRIPTION_ORDER_ID = "subscription_order_id";
        private const string SUBSCRIPTION_WEEKLY_TRIAL_USED = "subscription_weekly_trial_used";

        private const string PAID_CONTENT_OFFER_SHOWN_DATE = "paid_content_offer_shown_date";

        // Server updates
        private const string LAST_UPDATE_VERSION__SERVER_STRING = "last_update_version__server_string";
        private const string LAST_UPDATE_TIME__SERVER_STRING = "last_update_time__server_string";
        
        private const string LAST_UPDATE_VERSION__GROUPAB_UPDATE = "last_update_version__groupab_update";
        private const string LAST_UPDATE_TIME__GROUPAB_UPDATE = "last_update_time__groupab_update";
        private const string LAST_UPDATE_TIME__FACEBOOK_FRIENDS_REFRESH = "last_update_time__facebook_friends_refresh";
        private const string LAST_UPDATE_TIME__COUNTRIES_REFRESH = "last_update_time__countries_refresh";
        private const string LAST_UPDATE_VERSION__PROMO = "last_update_version__promo";
        private const string LAST_UPDATE_VERSION__GDPR = "last_update_version__gdpr";
        private const string LAST_UPDATE_VERSION__HOME_TEMATICA = "last_update_version__home_tematica";
        private const string LAST_UPDATE_VERSION__MUNDOS_RESUMOS = "last_update_version__mundos_resumos";
        private const string LAST_SEEN_TIME__MAP_PACKS_NAG = "last_seen_time__map_packs_nag";
        private const string LAST_TIME__DELETE_PUZZLES_WITHOUT_FASE = "last_time__delete_puzzles_without_fase";

        // Player Preferences
        private const string PLAYER_IS_PACK_BUYER = "player_is_pack_buyer";

        // ALL SCREENS GOOGLER
        private const string MAP__HAS_SEEN_FIRST_ADS_SUBSCRIPTION_MODAL = "map__has_seen_first_ads_subscription_modal";

        private const string HOME__PLAYER_CLICKED_STORYMODE_BUTTON_COUNT = "home__player_clicked_storymode_button_count";
        private const string HOME__PLAYER_CLICKED_PACKS_BUTTON_COUNT = "home__player_clicked_packs_button_count";
        private const string PLAYER_HAS_ENTERED_PACK_COLLECTION_SCREEN = "player_has_entered_pack_collection_screen";
        private const string INVITE_REFERRER = "invite_referrer";

        // GOOGLER
        private const string GOOGLER_STATE = "googler_state";
        private const string LAST_PUZZLE_BEFORE_MINIMIZE = "last_puzzle_before_minimize";
        private const string GOOGLER_TIMER = "googler_timer";
        private const string MODAL_GDPR_SHOWN = "modal_gdpr_shown";
        private const string GOOGLER_OFFER_SHOWN = "googler_offer_shown_{0}_{1}_{2}";
        private const string GOOGLER_OFFER_SHOWN_IN_PACK_PUZZLE = "googler_offer_shown_{0}_{1}_{2}";
        private const string GOOGLER_OFFER_DISMISSED = "googler offer dismissed";
        private const string GOOGLER_OFFER_DISMISSED_DATE = "googler offer dismissed_date";
        private const string NUMBER_OF_TIMES_GOOGLER_SKIPPED_BUTTON_AFTER_ZERO_COINS_KEY = "number_of_times_googler_skipped_button_after_zero_coins_key";

        private const string NUMBER_OF_TIMES_DDR_SKIPPED = "NUMBER_OF_TIMES_DDR_SKIPPED";
        private const string DATE_DDR_REACHED_THRESHOLD_SKIPS = "DATE_DDR_REACHED_THRESHOLD_SKIPS";

        private const string NUMBER_OF_VIDEOS_WATCHED_FOR_PLCMT_FREE_TOKENS = "NUMBER_OF_VIDEOS_WATCHED_FOR_PLCMT_FREE_TOKENS";
        private const string LAST_DAY_WATCHED_PLCMT_FREE_TOKENS = "LAST_DAY_WATCHED_PLCMT_FREE_TOKENS";
        private const string TIME_COOLDOWN_WILL_FINISH_FOR_PLCMT_FREE_TOKENS = "TIME_COOLDOWN_WILL_FINISH_FOR_PLCMT_FREE_TOKENS";
        private const string SEES_MAP_BADGE_AS_PLAY = "SEE_MAP_BADGE_AS_PLAY";
        private const string PROGRESS_WHEN_BADGE_WAS_FIRST_SHOWN = "PUZZLE_WHEN_BADGE_WAS_FIRST_SHOWN";
        private const string NUMBER_OF_PUZZLE_COMPLETED_WHILE_NOT_USING_PLCMT_FREE_TOKENS = "NUMBER_OF_PUZZLE_COMPLETED_WHILE_NOT_USING_PLCMT_FREE_TOKENS";
        private const string IS_OVER_TOKENS_THRESHOLD_FOR_NOT_USING_PLCMT_FREE_TOKENS = "IS_OVER_TOKENS_THRESHOLD_FOR_NOT_USING_PLCMT_FREE_TOKENS";
        private const string FREE_CONTENT_COMPLETE = "free_content_complete_{0}";
        private const string INVITE_FRIENDS_MODAL_VIEWED_DATE = "invite_friends_modal_viewed_date";

        // Hard Mode
        private const string USER_SET_HARD_MODE = "user_set_hard_mode";


        #region PlayerPrefs convenience methods

        private static void Save(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        private static void Save(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        private static void Save(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
        }

        private static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }

        private static void SetLong(string key, long value)
        {
            string keyHigh = key + "_high_int";
            string keyLow = key + "_low_int";

            int valueHigh = (int)(value >> 32);
            int valueLow = (int)(value & 0xFFFFFFFFL);

            PlayerPrefs.SetInt(keyHigh, valueHigh);
            PlayerPrefs.SetInt(keyLow, valueLow);
        }

        private static long GetLong(string key, long defaultValue = 0L)
        {
            string keyHigh = key + "_high_int";
            string keyLow = key + "_low_int";

            bool hasHighKey = PlayerPrefs.HasKey(keyHigh);
            bool hasLowKey = PlayerPrefs.HasKey(keyLow);
            if (hasHighKey && hasLowKey)
            {
                int valueHigh = PlayerPrefs.GetInt(keyHigh);
                int valueLow = PlayerPrefs.GetInt(keyLow);

                long value = ((long)valueHigh) << 32 | (valueLow & 0xFFFFFFFFL);

                return value;
            }

            return defaultValue;
        }

        #endregion

        #region Device User Methods

        public static string GetDeviceId()
        {
            return PlayerPrefs.GetString(DEVICE_ID, string.Empty);
        }

        public static void SetDeviceId(string guid)
        {
            Save(DEVICE_ID, guid.ToString());
        }

        public static string GetFacebookAt()
        {
            if (PlayerPrefs.HasKey(FACEBOOK_AT))
                return PlayerPrefs.GetString(FACEBOOK_AT);

            return null;
        }

        public static void SetFacebookAt(string id)
        {
            Save(FACEBOOK_AT, id);
        }

        public static bool DidLoginOnce()
        {
            return PlayerPrefs.HasKey(DID_LOGIN_ONCE);
        }

        public static void SetLoginOnce()
        {
            Save(DID_LOGIN_ONCE, 1);
        }

        #endregion

        #region Boot and First Run Flags

        /// <summary>
        /// Returns true if we know for sure that this is the first execution of the app.
        /// </summary>
        public static bool IsFirstRun()
        {
            return PlayerPrefs.GetInt(FIRST_RUN) == 1;
        }

        /// <summary>
        /// Sets up the First Run flag. This will be cleared once we know that the user has booted up at least once.
        /// </summary>
        public static void SetFirstRun()
        {
            if (PlayerPrefs.GetInt(FIRST_RUN, 1) == 1)
            {
                Save(FIRST_RUN, !GetBootCompletedOnce() ? 1 : 0);
            }
            else if (PlayerPrefs.GetInt(FIRST_RUN) == 0)
            {
                // Just making sure.
                Save(FIRST_RUN, 0);
            }
        }

        public static void SetBootCompletedOnce()
        {
            Save(BOOT_COMPLETED_ONCE, 1);
        }
        
        private static bool GetBootCompletedOnce()
        {
            return PlayerPrefs.GetInt(BOOT_COMPLETED_ONCE, 0) == 1;
        }

        #endregion

        internal static int GetLastVersionOpened()
        {
            return PlayerPrefs.GetInt(LAST_OPENED_VERSION, 0);
        }

        internal static void SetLastVersionOpened()
        {
            Save(LAST_OPENED_VERSION, DeviceInfo.GetVersionCode());
        }

        #region Powerup & Tokens

        public static void SetTokensBelow10(bool value)
        {
            if (value)
            {
                Save(TOKENS_BELOW_10, 1);
            }
            else
            {
                Save(TOKENS_BELOW_10, 0);
            }
        }

        public static bool GetTokensBelow10()
        {
            if (!PlayerPrefs.HasKey(TOKENS_BELOW_10))
            {
                return false;
            }
            return PlayerPrefs.GetInt(TOKENS_BELOW_10) == 1;
        }

        public static void SetZeroTokens(bool value)
        {
            if (value)
            {
                Save(ZERO_TOKENS, 1);
            }
            else
            {
                Save(ZERO_TOKENS, 0);
            }
        }

        public static bool GetZeroTokens()
        {
            if (!PlayerPrefs.HasKey(ZERO_TOKENS))
            {
                return false;
            }
            return PlayerPrefs.GetInt(ZERO_TOKENS) == 1;
        }

        public static void SetPowerUpUsed()
        {
            Save(POWERUP_USED, 1);
        }

        public static bool GetPowerUpUsed()
        {
            if (!PlayerPrefs.HasKey(POWERUP_USED))
            {
                return false;
            }
            return PlayerPrefs.GetInt(POWERUP_USED) == 1;
        }

        public static void SetPowerUpsUsedInLastPuzzle(int powerupsUsed)
        {
            int tokensUsedInLastPuzzle = PlayerPrefs.GetInt(TOKENS_USED__LAST_PUZZLE, 0);
            Save(TOKENS_USED__PENULTIMATE_PUZZLE, tokensUsedInLastPuzzle);
            Save(TOKENS_USED__LAST_PUZZLE, powerupsUsed);
        }

        public static bool HasUsedAtLeastPowerupsOnLast2Games(int limit)
        {
            int lastPuzzleTokensUsed = PlayerPrefs.GetInt(TOKENS_USED__LAST_PUZZLE, 0);
            int penultimatePuzzleTokenUsed = PlayerPrefs.GetInt(TOKENS_USED__PENULTIMATE_PUZZLE, 0);

            return lastPuzzleTokensUsed >= limit && penultimatePuzzleTokenUsed >= limit;
        }

        #endregion

        private static string GetKeyForMapModal(MapModals modal)
        {
            string key = string.Empty;
            switch (modal)
            {
                case MapModals.FACEBOOKSPECIALS:
                    key = SHOWN_MAP_MODAL_FACEBOOKSPECIALS;
                    break;
                case MapModals.PUZZLEFEEDBACK:
                    key = SHOWN_MAP_MODAL_PUZZLEFEEDBACK;
                    break;
                case MapModals.SUBSCRIPTION:
                    key = SHOWN_MAP_MODAL_SUBSCRIPTION;
                    break;
                case MapModals.RATEMYAPP:
                    key = SHOWN_MAP_MODAL_RATEMYAPP;
                    break;
                case MapModals.SUBSCRIPTION_FREE_TRIAL_ONLY:
                    key = SHOWN_MAP_MODAL_SUBSCRIPTION_FREE_TRIAL_ONLY;
                    break;
            }

            return key;
        }

        public static void RememberModalWasShown(MapModals modal, int puzzlesCompleted)
        {
            string key = GetKeyForMapModal(modal);

            if (!key.Equals(string.Empty))
            {
                Save(key + "_" + puzzlesCompleted, 1);
            }
        }

        public static bool ShouldShowModal(MapModals modal, int puzzlesCompleted)
        {
            string key = GetKeyForMapModal(modal);

            if (!key.Equals(string.Empty))
            {
                return PlayerPrefs.GetInt(key + "_" + puzzlesCompleted, 0) == 0;
            }

            return true;
        }

        public static void SetLastPuzzleFinished(int world, int group, int level)
        {
            int index = (world - 1) * 100 + group * 5 + level + 1;
            Save(LAST_PUZZLE_FINISHED, index);
        }

        public static void ClearLastPuzzleFinished()
        {
            Save(LAST_PUZZLE_FINISHED, -1);
        }

        public static int GetLastPuzzleFinished()
        {
            return PlayerPrefs.GetInt(LAST_PUZZLE_FINISHED, 0);
        }
        public static void WatchRewardedAdForTokens()
        {
            int currentCount = PlayerPrefs.GetInt(DAILY_PUZZLECOMPLETE_REWARDED_VIDEOS_WATCHED, 0);
            currentCount++;
            Save(DAILY_PUZZLECOMPLETE_REWARDED_VIDEOS_WATCHED, currentCount);
        }
        public static int GetRewardedAdsWatched()
        {
            return PlayerPrefs.GetInt(DAILY_PUZZLECOMPLETE_REWARDED_VIDEOS_WATCHED, 0);
        }


        public static void UseDailyRewardedVideo()
        {
            int currentCount = PlayerPrefs.GetInt(DAILY_REWARDED_VIDEOS_USED, 0);
            currentCount++;
            Save(DAILY_REWARDED_VIDEOS_USED, currentCount);
        }

        public static int GetDailyRewardedVideosUsed()
        {
            return PlayerPrefs.GetInt(DAILY_REWARDED_VIDEOS_USED, 0);
        }

        public static string GetLastPlayedDate()
        {
            return PlayerPrefs.GetString(LAST_DATE_PLAYED, DateTime.Now.ToString("dd/MM/yyyy"));
        }

        public static bool GetRatePromptRemindLater()
        {
            return PlayerPrefs.HasKey(RATE_PROMPT_REMIND_LATER);
        }

        public static void SetRatePromptRemindLater()
        {
            Save(RATE_PROMPT_REMIND_LATER, 1);
        }

        public static bool GetRatePromptNeverShow()
        {
            return PlayerPrefs.HasKey(RATE_PROMPT_NEVER_SHOW);
        }

        public static void SetRatePromptToNeverShow()
        {
            Save(RATE_PROMPT_NEVER_SHOW, 1);
        }

        public static void UpdateLastPlayedDate()
        {
            Save(LAST_DATE_PLAYED, DateTime.Now.ToString("dd/MM/yyyy"));
        }

        public static int GetInterstitialDailyImpressionIndex()
        {
            return PlayerPrefs.GetInt(INTERSTITIAL_DAILY_IMPRESSION_INDEX);
        }

        public static void SetInterstitialDailyImpressionIndex(int index)
        {
            Save(INTERSTITIAL_DAILY_IMPRESSION_INDEX, index);
        }

        public static string GetInterstitialLastDate()
        {
            return PlayerPrefs.GetString(INTERSTITIAL_LAST_DATE);
        }

        public static void SetInterstitialLastDate(string date)
        {
            Save(INTERSTITIAL_LAST_DATE, date);
        }

        public static int GetRewardedDailyImpressionIndex()
        {
            return PlayerPrefs.GetInt(REWARDED_DAILY_IMPRESSION_INDEX);
        }

        public static void SetRewardedDailyImpressionIndex(int index)
        {
            Save(REWARDED_DAILY_IMPRESSION_INDEX, index);
        }

        public static string GetRewardedLastDate()
        {
            return PlayerPrefs.GetString(REWARDED_LAST_DATE);
        }

        public static void SetRewardedLastDate(string date)
        {
            Save(REWARDED_LAST_DATE, date);
        }

        public static int GetBannerDailyImpressionIndex()
        {
            return PlayerPrefs.GetInt(BANNER_DAILY_IMPRESSION_INDEX);
        }

        public static void SetBannerDailyImpressionIndex(int index)
        {
            Save(BANNER_DAILY_IMPRESSION_INDEX, index);
        }

        public static string GetBannerLastDate()
        {
            return PlayerPrefs.GetString(BANNER_LAST_DATE);
        }

        public static void SetBannerLastDate(string date)
        {
            Save(BANNER_LAST_DATE, date);
        }

        public static void ResetDailyKeys()
        {
            string now = DateTime.Now.AddHours(-4).ToString("dd/MM/yyyy");
            if (now.Equals(GetLastPlayedDate()))
            {
                return;
            }

            string[] keys = { DAILY_REWARDED_VIDEOS_USED,
                DAILY_PUZZLECOMPLETE_REWARDED_VIDEOS_WATCHED};
            foreach (var key in keys)
            {
                PlayerPrefs.DeleteKey(key);
            }
            PlayerPrefs.Save();
        }

        public static bool ShouldShowSubscribeModalAfterTrialPuzzle()
        {
            bool shouldShow = PlayerPrefs.GetInt(SUBSCRIPTION_SHOULD_SHOW_MODAL_AFTER_TRIAL, 0) == 1;
            Save(SUBSCRIPTION_SHOULD_SHOW_MODAL_AFTER_TRIAL, (shouldShow) ? 0 : 1);
            return true;
        }

        public static void SetPaidContentOfferShown()
        {
            Save(PAID_CONTENT_OFFER_SHOWN_DATE, DateTime.Now.ToString("O"));
        }

        public static bool ShouldShowPaidContentOffer()
        {
            string paidContentOfferShownDate = PlayerPrefs.GetString(PAID_CONTENT_OFFER_SHOWN_DATE);

            if (string.IsNullOrEmpty(paidContentOfferShownDate))
            {
                return true;
            }

            DateTime parsedDate =  DateTime.ParseExact(paidContentOfferShownDate, "O", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);;
            return (DateTime.Now - parsedDate).Days >= 1;
        }

        #region Server Updates

        public static void SetLastUpdateVersionForHomeTematica()
        {
            Save(LAST_UPDATE_VERSION__HOME_TEMATICA, DeviceInfo.GetVersionCode());
        }

        public static int GetLastUpdateVersionForHomeTematica()
        {
            return PlayerPrefs.GetInt(LAST_UPDATE_VERSION__HOME_TEMATICA, 0);
        }

        public static void SetLastUpdateVersionForGdpr()
        {
            Save(LAST_UPDATE_VERSION__GDPR, DeviceInfo.GetVersionCode());
        }

        public static int GetLastUpdateVersionForGdpr()
        {
            return PlayerPrefs.GetInt(LAST_UPDATE_VERSION__GDPR, 0);
        }

        public static void SetLastUpdateVersionForPromo()
        {
            Save(LAST_UPDATE_VERSION__PROMO, DeviceInfo.GetVersionCode());
        }

        public static int GetLastUpdateVersionForPromo()
        {
            return PlayerPrefs.GetInt(LAST_UPDATE_VERSION__PROMO, 0);
        }

        public static void SetLastUpdateVersionForServerString(int versionCode)
        {
            Save(LAST_UPDATE_VERSION__SERVER_STRING, versionCode);
        }

        public static int GetLastUpdateVersionForServerString()
        {
            return PlayerPrefs.GetInt(LAST_UPDATE_VERSION__SERVER_STRING, 0);
        }

        public static int GetTimeSinceLastServerStringUpdate(int valueIfNeverUpdated)
        {
            int value;
            int lastUpdate = PlayerPrefs.GetInt(LAST_UPDATE_TIME__SERVER_STRING, -1);

            if (lastUpdate == -1)
            {
                value = valueIfNeverUpdated;
            }
            else
            {
                value = TimeUtil.GetTimeSinceEpoch() - lastUpdate;
            }
            return value;
        }

        public static void SetLastServerStringUpdateTime(int time)
        {
            Save(LAST_UPDATE_TIME__SERVER_STRING, time);
        }

        public static int GetLastUpdateVersionForGroupAB()
        {
            return PlayerPrefs.GetInt(LAST_UPDATE_VERSION__GROUPAB_UPDATE, 0);
        }

        public static void SetLastUpdateVersionForGroupAB(int versionCode)
        {
            Save(LAST_UPDATE_VERSION__GROUPAB_UPDATE, versionCode);
        }

        public static int GetTimeSinceLastGroupABUpdate(int valueIfNeverUpdated)
        {
            int value;
            int lastUpdate = PlayerPrefs.GetInt(LAST_UPDATE_TIME__GROUPAB_UPDATE, -1);

            if (lastUpdate == -1)
            {
                value = valueIfNeverUpdated;
            }
            else
            {
                value = TimeUtil.GetTimeSinceEpoch() - lastUpdate;
            }
            return value;
        }

        public static void SetLastGroupABUpdateTime(int time)
        {
            Save(LAST_UPDATE_TIME__GROUPAB_UPDATE, time);
        }

        public static void SetLastUpdateVersionForMundosResumos()
        {
            Save(LAST_UPDATE_VERSION__MUNDOS_RESUMOS, DeviceInfo.GetVersionCode());
        }

        public static int GetLastUpdateVersionForMundosResumos()
        {
            return PlayerPrefs.GetInt(LAST_UPDATE_VERSION__MUNDOS_RESUMOS, 0);
        }

        private static bool HasEnoughTimePassedSinceLastCall(string key, int timeToWaitInSeconds)
        {
            int now = TimeUtil.GetTimeSinceEpoch();
            int lastSampleTime = PlayerPrefs.GetInt(key, -1);

            return (now > (lastSampleTime + timeToWaitInSeconds));
        }

        private static void SetLastCallTime(string key)
        {
            Save(key, TimeUtil.GetTimeSinceEpoch());
        }

        public static bool ShouldUpdateFacebookFriends()
        {
            return HasEnoughTimePassedSinceLastCall(LAST_UPDATE_TIME__FACEBOOK_FRIENDS_REFRESH, 5 * MINUTE);
        }

        public static void SetUpdateTimeForFacebookFriends()
        {
            SetLastCallTime(LAST_UPDATE_TIME__FACEBOOK_FRIENDS_REFRESH);
        }
        public static bool ShouldDeletePuzzlesWithoutFase()
        {
            return HasEnoughTimePassedSinceLastCall(LAST_TIME__DELETE_PUZZLES_WITHOUT_FASE, DAY);
        }

        public static void SetTimeForDeletePuzzlesWithoutFase()
        {
            SetLastCallTime(LAST_TIME__DELETE_PUZZLES_WITHOUT_FASE);
        }

        public static bool ShouldUpdateCountries()
        {
            return HasEnoughTimePassedSinceLastCall(LAST_UPDATE_TIME__COUNTRIES_REFRESH, DAY);
        }

        public static void SetTimeForUpdateCountries()
        {
            SetLastCallTime(LAST_UPDATE_TIME__COUNTRIES_REFRESH);
        }

        public static void SetMinTimeForUpdateCountries()
        {
            Save(LAST_UPDATE_TIME__COUNTRIES_REFRESH, -1);
        }

        #endregion

        #region Player Preferences

        internal static void SetPlayerIsPackBuyer()
        {
            Save(PLAYER_IS_PACK_BUYER, 1);
        }

        internal static bool GetPlayerIsPackBuyer()
        {
            return PlayerPrefs.GetInt(PLAYER_IS_PACK_BUYER, 0) == 1;
        }

        internal static bool GetSubscriptionWeeklyTrialUsed()
        {
            return PlayerPrefs.GetInt(SUBSCRIPTION_WEEKLY_TRIAL_USED, 0) == 1;
        }

        internal static void SetSubscriptionWeeklyTrialUsed(bool newValue = true)
        {
            Save(SUBSCRIPTION_WEEKLY_TRIAL_USED, newValue ? 1 : 0);
        }

        public static void RecordSubscriptionOrderId(string orderId)
        {
            Save(SUBSCRIPTION_ORDER_ID, orderId);
        }

        public static string GetSubscriptionOrderId()
        {
            return PlayerPrefs.GetString(SUBSCRIPTION_ORDER_ID);
        }

        public static void SetPackNagSeen()
        {
            Save(LAST_SEEN_TIME__MAP_PACKS_NAG, TimeUtil.GetTimeSinceEpoch());
        }

        public static int GetHoursSinceLastPackNagShow()
        {
            int now = TimeUtil.GetTimeSinceEpoch();
            int lastSeenTime = PlayerPrefs.GetInt(LAST_SEEN_TIME__MAP_PACKS_NAG, 0);

            return (now - lastSeenTime) / HOUR;
        }

        public static void SetPlayerEnteredPackCollectionScreen()
        {
            Save(PLAYER_HAS_ENTERED_PACK_COLLECTION_SCREEN, 1);
        }

        public static bool HasPlayerEnteredPackCollectionScreen()
        {
            return PlayerPrefs.GetInt(PLAYER_HAS_ENTERED_PACK_COLLECTION_SCREEN, 0) == 1;
        }

        #endregion

        #region GOOGLER

        // All screens
        public static void SeeFirstAdSubscriptionModalOnMap()
        {
            Save(MAP__HAS_SEEN_FIRST_ADS_SUBSCRIPTION_MODAL, 1);
        }

        public static bool HasSeenFirstAdSubscriptionModalOnMap()
        {
            return PlayerPrefs.GetInt(MAP__HAS_SEEN_FIRST_ADS_SUBSCRIPTION_MODAL, 0) == 1;
        }

        public static void PressedStoryModeButtonOnHome()
        {
            Save(HOME__PLAYER_CLICKED_STORYMODE_BUTTON_COUNT, PlayerPrefs.GetInt(HOME__PLAYER_CLICKED_STORYMODE_BUTTON_COUNT, 0) + 1);
        }

        public static bool HasPressedStoryModeButton()
        {
            return PlayerPrefs.GetInt(HOME__PLAYER_CLICKED_STORYMODE_BUTTON_COUNT, 0) > 0;
        }

        public static void PressedPuzzlePacksButtonOnHome()
        {
            Save(HOME__PLAYER_CLICKED_PACKS_BUTTON_COUNT, PlayerPrefs.GetInt(HOME__PLAYER_CLICKED_PACKS_BUTTON_COUNT, 0) + 1);
        }

        public static bool HasPressedPuzzlePacksButton()
        {
            return PlayerPrefs.GetInt(HOME__PLAYER_CLICKED_PACKS_BUTTON_COUNT, 0) > 0;
        }

        public static string GetInviteReferrer()
        {
            return PlayerPrefs.GetString(INVITE_REFERRER, string.Empty);
        }

        public static void ClearInviteReferrer()
        {
            DeleteKey(INVITE_REFERRER);
        }

        //Googler Puzzle Cases
        public static int GetGooglerState()
        {
            return PlayerPrefs.GetInt(GOOGLER_STATE, 0);
        }

        public static void SetGooglerState(int googlerState)
        {
            PlayerPrefs.SetInt(GOOGLER_STATE, googlerState);
        }

        public static long GetGooglerTimer()
        {
            return GetLong(GOOGLER_TIMER, -1);
        }

        public static void SetGooglerTimer(long timer)
        {
            SetLong(GOOGLER_TIMER, timer);
        }

        public static string GetLastPuzzleBeforeMinimize()
        {
            return PlayerPrefs.GetString(LAST_PUZZLE_BEFORE_MINIMIZE, string.Empty);
        }

        public static void SetLastPuzzleBeforeMinimize(string puzzleId)
        {
            PlayerPrefs.SetString(LAST_PUZZLE_BEFORE_MINIMIZE, puzzleId);
        }

        public static bool GetModalGdprShown()
        {
            return PlayerPrefs.GetInt(MODAL_GDPR_SHOWN, 0) == 1;
        }

        public static void SetModalGdprShown()
        {
            Save(MODAL_GDPR_SHOWN, 1);
        }

        public static bool GetGooglerOfferShown(int numeroMundo, int numeroGrupo, int numeroFase)
        {
            string key = string.Format(GOOGLER_OFFER_SHOWN, numeroMundo, numeroGrupo, numeroFase);
            return PlayerPrefs.GetInt(key) == 1;
        }

        public static void SetGooglerOfferShown(int numeroMundo, int numeroGrupo, int numeroFase)
        {
            string key = string.Format(GOOGLER_OFFER_SHOWN, numeroMundo, numeroGrupo, numeroFase);
            Save(key, 1);
        }

        public static bool GetGooglerOfferShownInPackPuzzle(Guid packId, int numeroFase)
        {
            string locale = LanguageService.GetLanguage().Locale;
            string key = string.Format(GOOGLER_OFFER_SHOWN_IN_PACK_PUZZLE, locale, packId, numeroFase);
            return PlayerPrefs.GetInt(key) == 1;
        }

        public static void SetGooglerOfferShownInPackPuzzle(Guid packId, int numeroFase)
        {
            string locale = LanguageService.GetLanguage().Locale;
            string key = string.Format(GOOGLER_OFFER_SHOWN_IN_PACK_PUZZLE, locale, packId, numeroFase);
            Save(key, 1);
        }

        public static int GetGooglerOfferDismissed()
        {
            return PlayerPrefs.GetInt(GOOGLER_OFFER_DISMISSED);
        }

        public static DateTime GetGooglerOfferDismissedDate()
        {
            string parsedDate = PlayerPrefs.GetString(GOOGLER_OFFER_DISMISSED_DATE);
            return DateTime.ParseExact(parsedDate, "O", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static void SetGooglerOfferDismissed()
        {
            Save(GOOGLER_OFFER_DISMISSED,
            PlayerPrefs.GetInt(GOOGLER_OFFER_DISMISSED, 0) + 1);

            Save(GOOGLER_OFFER_DISMISSED_DATE, DateTime.Now.ToString("O"));
        }

        public static void ResetGooglerOfferDismissed()
        {
            Save(GOOGLER_OFFER_DISMISSED, 0);
        }

        public static int GetNumberOfTimesGooglerSkippedButtonAfterZeroCoins()
        {
            return PlayerPrefs.GetInt(NUMBER_OF_TIMES_GOOGLER_SKIPPED_BUTTON_AFTER_ZERO_COINS_KEY, 0);
        }

        public static void IncrementNumberOfTimesGooglerSkippedButtonAfterZeroCoins()
        {
            int currentValue = GetNumberOfTimesGooglerSkippedButtonAfterZeroCoins();
            currentValue++;
            Save(NUMBER_OF_TIMES_GOOGLER_SKIPPED_BUTTON_AFTER_ZERO_COINS_KEY, currentValue);
        }

        public static void ResetNumberOfTimesGooglerSkippedButtonAfterZeroCoins()
        {
            Save(NUMBER_OF_TIMES_GOOGLER_SKIPPED_BUTTON_AFTER_ZERO_COINS_KEY, 0);
        }

        public static void ResetNumberOfTimesDoubleDailyRewardSkipped()
        {
            Save(NUMBER_OF_TIMES_DDR_SKIPPED, 0);
        }

        public static int GetNumberOfTimesDoubleDailyRewardSkipped()
        {
            return PlayerPrefs.GetInt(NUMBER_OF_TIMES_DDR_SKIPPED, 0);
        }

        public static void IncrementNumberOfTimesDoubleDailyRewardSkipped()
        {
            Save(NUMBER_OF_TIMES_DDR_SKIPPED,
                PlayerPrefs.GetInt(NUMBER_OF_TIMES_DDR_SKIPPED, 0) + 1);
        }

        public static void SetDateDoubleDailyRewardReachedThresholdSkips()
        {
            Save(DATE_DDR_REACHED_THRESHOLD_SKIPS, DateTime.Now.ToString("O"));
        }

        public static DateTime GetDateDoubleDailyRewardReachThresholdSkips()
        {
            string parsedDate = PlayerPrefs.GetString(DATE_DDR_REACHED_THRESHOLD_SKIPS);
            return DateTime.ParseExact(parsedDate, "O", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static void ResetDateDoubleDailyRewardReachedThresholdSkips()
        {
            DeleteKey(DATE_DDR_REACHED_THRESHOLD_SKIPS);
        }

        #endregion
        #region UNUSED

        public static void SetLastDayWatchedPlcmtFreeTokens()
        {
            Save(LAST_DAY_WATCHED_PLCMT_FREE_TOKENS, DateTime.Now.ToString("d"));
        }

        public static string GetLastDayWatchedPlcmtFreeTokens()
        {
            return PlayerPrefs.GetString(LAST_DAY_WATCHED_PLCMT_FREE_TOKENS, string.Empty);
        }

        public static int GetNumberOfVideosWatchedForPlcmtFreeTokens()
        {
            return PlayerPrefs.GetInt(NUMBER_OF_VIDEOS_WATCHED_FOR_PLCMT_FREE_TOKENS, 0);
        }

        public static void IncrementNumberOfVideosWatchedForPlcmtFreeTokens()
        {
            int currentValue = GetNumberOfVideosWatchedForPlcmtFreeTokens();
            Save(NUMBER_OF_VIDEOS_WATCHED_FOR_PLCMT_FREE_TOKENS, currentValue + 1);
        }

        public static void ResetNumberOfVideosWatchedForPlcmtFreeTokens()
        {
            Save(NUMBER_OF_VIDEOS_WATCHED_FOR_PLCMT_FREE_TOKENS, 0);
        }

        public static void SetTimeCooldownWillFinishForPlcmtFreeTokens(DateTime value)
        {
            Save(TIME_COOLDOWN_WILL_FINISH_FOR_PLCMT_FREE_TOKENS, value.ToString());
        }

        public static DateTime GetTimeCooldownWillFinishForPlcmtFreeTokens()
        {
            string parsedDateTime = PlayerPrefs
                    .GetString(TIME_COOLDOWN_WILL_FINISH_FOR_PLCMT_FREE_TOKENS, DateTime.MinValue.ToString());
            return DateTime.Parse(parsedDateTime);
        }

        public static void SetIsOverTokensThresholdForNotUsingPlcmtFreeTokens(bool value)
        {
            if (value)
            {
                Save(IS_OVER_TOKENS_THRESHOLD_FOR_NOT_USING_PLCMT_FREE_TOKENS, 1);
            }
            else
            {
                DeleteKey(IS_OVER_TOKENS_THRESHOLD_FOR_NOT_USING_PLCMT_FREE_TOKENS);
            }
        }

        public static bool GetIsOverTokensThresholdForNotUsingPlcmtFreeTokens()
        {
            return PlayerPrefs.HasKey(IS_OVER_TOKENS_THRESHOLD_FOR_NOT_USING_PLCMT_FREE_TOKENS)
                && PlayerPrefs.GetInt(IS_OVER_TOKENS_THRESHOLD_FOR_NOT_USING_PLCMT_FREE_TOKENS) == 1;
        }

        public static int GetNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens()
        {
            return PlayerPrefs.GetInt(NUMBER_OF_PUZZLE_COMPLETED_WHILE_NOT_USING_PLCMT_FREE_TOKENS, 0);
        }

        public static void IncrementNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens()
        {
            int currentValue = GetNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens();
            Save(NUMBER_OF_PUZZLE_COMPLETED_WHILE_NOT_USING_PLCMT_FREE_TOKENS, currentValue + 1);
        }

        public static void ResetNumberOfPuzzlesCompletedWhileNotUsingPlcmtFreeTokens()
        {
            DeleteKey(NUMBER_OF_PUZZLE_COMPLETED_WHILE_NOT_USING_PLCMT_FREE_TOKENS);
        }

        #endregion
        
        #region Map Badge

        public static bool GetSeesMapBadgeAsPlay()
        {
            return PlayerPrefs.GetInt(SEES_MAP_BADGE_AS_PLAY, 0) == 1;
        }

        public static void SetSeesMapBadgeAsPlay()
        {
            Save(SEES_MAP_BADGE_AS_PLAY, 1);
        }

        public static int GetProgressWhenBadgeWasFirstShown()
        {
            return PlayerPrefs.GetInt(PROGRESS_WHEN_BADGE_WAS_FIRST_SHOWN, -1);
        }

        public static void SetProgressWhenBadgeWasFirstShown(int puzzleProgress)
        {
            Save(PROGRESS_WHEN_BADGE_WAS_FIRST_SHOWN, puzzleProgress);
        }

        #endregion

        #region Fix Start App

        public static bool CheckValues()
        {
            if (string.IsNullOrEmpty(GetDeviceId()))
            {
                return false;
            }

#if !UNITY_EDITOR
            if (GetFacebookAt() == null)
            {
                return false;
            }
#endif
            return true;
        }

        public static void FixValues(Action<bool> callback)
        {
            Device device = PlayerService.GetDevice();

            SetDeviceId(device.Id.ToString());

#if !UNITY_EDITOR
            SetFacebookAt(AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : string.Empty);
#endif

            callback(true);
        }


        #endregion
        
        #region Restore Subscription

        public static bool CheckLastVersion()
        {
            int version = GetLastVersionOpened();
            return version == DeviceInfo.GetVersionCode();
        }
        public static void FixLastVersion(Action<bool> callback)
        {
            int version = GetLastVersionOpened();
            if (!PlayerService.GetPlayer().IsFreeTrialAvailable())
            {
                SetSubscriptionWeeklyTrialUsed();
            }

            // verifica lastOpen version: se match, acho desnecessario restaurar subscricoes
            // porque aquilo que tá no save não mudou

            if (version != 0) // only restaures if player has played at least once
            {
                GameManager.Instance.GetBillingUtil().RestoreSubscriptions(success =>
                {
                    if (success)
                    {
                        SetLastVersionOpened();
                    }

                    callback(success);
                });
            }
            else
            {
                SetLastVersionOpened();
                callback(true);
            }
        }

        public static bool IsDifferentVersionFromLastSuccessfulAppBoot()
        {
            int version = GetLastVersionOpened();
            return version != DeviceInfo.GetVersionCode();
        }

        #endregion

        #region Free Content Complete
        public static int GetFreeContentComplete(string lang)
        {
            string key = string.Format(FREE_CONTENT_COMPLETE, lang);

            return PlayerPrefs.GetInt(key, -1);
        }

        public static void SetFreeContentComplete(int mundo, string lang)
        {
            string key = string.Format(FREE_CONTENT_COMPLETE, lang);

            Save(key, mundo);
        }
        #endregion
        #region Invite Friend Modal
        public static string GetLastDateInviteFriendsModalWasViewed()
        {
            return PlayerPrefs.GetString(INVITE_FRIENDS_MODAL_VIEWED_DATE, "-1");
        }

        public static void SetLastDateInviteFriendsModalWasViewed(string date)
        {
            Save(INVITE_FRIENDS_MODAL_VIEWED_DATE, date);
        }
        #endregion
        #region Hard Mode

        public static void SetUserSetHardMode()
        {
            Save(USER_SET_HARD_MODE, 1);
        }

        public static bool GetUserSetHardMode()
        {
            return PlayerPrefs.HasKey(USER_SET_HARD_MODE);
        }
        #endregion
    }
}
