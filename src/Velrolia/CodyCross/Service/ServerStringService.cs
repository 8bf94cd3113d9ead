/*
 * Reads localized strings from a local ServerString store and refreshes that store from the
 * server. Each lookup opens its own Session and picks the translation for the current language
 * locale. A missing key is reported to analytics and comes back as the key in brackets, so a
 * lookup never returns null. UpdateServerStrings posts to the list action, replaces every stored
 * string in one transaction, and records the update time and app version code. CheckServerStrings
 * treats the local copy as usable only if that stored version code matches and at least one row
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Time;

namespace Velrolia.CodyCross.Service
{
    public class ServerStringService : BaseService
    {
        static string CONTROLLER = "Texto";
        static string ACTION_LIST = CONTROLLER + "/List";

        /// <summary>
        /// 4 * 60 * 60 gives 14400 seconds. It is only checked when an update is neither forced nor
        /// given a callback.
        /// </summary>
        static int REUPDATE_DELAY_SECONDS = 4 * 60 * 60; //4 hours

        public ServerStringService()
        {
        }

        public static string GetString(string key)
        {
            string locale = LanguageService.GetLanguage().Locale;
            ServerString serverString = null;
            using (var session = new Session())
            {
                var serverStringRepository = new ServerStringRepository(session);
                serverString = serverStringRepository.GetServerString(key);
            }
            string returnValue;
            if (serverString == null)
            {
                AnalyticsService.CrashlyticsCrash("Missing string from serverstring: " + key, "Unable to get string");
                returnValue = "[" + key + "]";
            }
            else
            {
                // No fallback locale is tried here.
                returnValue = serverString.TranslatedValues[locale];
            }
            return returnValue;
        }

        public static List<string> GetStringListForPrefix(string prefix)
        {
            string locale = LanguageService.GetLanguage().Locale;
            List<string> returnValues = new List<string>();
            using (var session = new Session())
            {
                var serverStringRepository = new ServerStringRepository(session);
                ServerString serverString;
                int index = 0;
                // Keys are probed as prefix0, prefix1 and so on, and the loop stops at the first
                // missing index. With keys tip0, tip1 and tip3 stored, only the first two are
                // returned.
                do
                {
                    serverString = serverStringRepository.GetServerString(prefix + index);
                    if (serverString != null)
                    {
                        returnValues.Add(serverString.TranslatedValues[locale]);
                    }
                    index++;
                }
                while (serverString != null);
            }
            // returnValues is never null here. An empty list means not even index 0 existed, so
            // the result becomes a one-item list such as "[tip]".
            if (returnValues == null || returnValues.Count <= 0)
            {
                AnalyticsService.CrashlyticsCrash("Missing strings with prefix from serverstring: " + prefix, "Unable to get strings");
                returnValues = new List<string>() { "[" + prefix + "]" };
            }
            return returnValues;
        }

        public static void DeleteAllServerStrings()
        {
            DeleteAll<ServerString>();
        }

        public static void UpdateServerStrings(Action<bool> callback = null, bool forceUpdate = true)
        {
            // Only a call that is not forced and has no callback is throttled. Passing a callback
            // always reaches the server.
            if (!forceUpdate && callback == null)
            {
                int timeSinceLastUpdate = UserDefaultsService.GetTimeSinceLastServerStringUpdate(REUPDATE_DELAY_SECONDS);
                if (timeSinceLastUpdate < REUPDATE_DELAY_SECONDS)
                {
                    return;
                }
            }

            Post(ACTION_LIST, null, (response) =>
            {
                if (response != null && response.Ok)
                {
                    // Records are parsed before the session opens, so a parse failure throws
                    // before any stored rows are deleted.
                    List<ServerString> serverString = ParseRecords(response).Select(x => new ServerString(x)).ToList();
                    using (var session = new Session())
                    {
                        using (var transaction = session.BeginTransaction())
                        {
                            // Delete and save share one transaction, so the table is replaced as a
                            // whole and keys the server no longer sends disappear locally.
                            session.DeleteAll<ServerString>();
                            session.SaveAll(serverString);
                            transaction.Commit();
                        }
                    }

                    // The time and version are stored only on success, so a failed post leaves
                    // both the throttle and CheckServerStrings unchanged.
                    UserDefaultsService.SetLastServerStringUpdateTime(TimeUtil.GetTimeSinceEpoch());
                    UserDefaultsService.SetLastUpdateVersionForServerString(DeviceInfo.GetVersionCode());

                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            });
        }

        /// <summary>
        /// Checks whether the server strings were already downloaded
        /// </summary>
        /// <returns>Returns true if the server strings were already downloaded</returns>
        public static bool CheckServerStrings()
        {
            // After an app update the version codes differ, so this returns false even if rows
            // exist, and callers refetch.
            if (UserDefaultsService.GetLastUpdateVersionForServerString() != DeviceInfo.GetVersionCode())
            {
                return false;
            }
            var strings = 0;
            using (var session = new Session())
            {
                var serverStringRepository = new ServerStringRepository(session);
                strings = serverStringRepository.Count();
            }
            return strings > 0;
        }

        public static void FixServerStrings(Action<bool> callback)
        {
            // forceUpdate keeps its default of true and a callback is passed, so this call is
            // never throttled.
            UpdateServerStrings(callback);
        }
    }
}
