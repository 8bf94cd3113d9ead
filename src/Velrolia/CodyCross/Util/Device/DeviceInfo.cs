using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Velrolia.CodyCross.Util.Device
{
    /// <summary>
    /// Facts about the app and the device, for the services and analytics.
    /// </summary>
    public static class DeviceInfo
    {
        private const string VERSION_CODE_KEY = "versionCode=";
        private const string IDENTIFIER_FOR_VENDOR_KEY = "IdentifierForVendor";
        /// <summary>
        /// What Android reports when the player limits ad tracking; this build reads no ad id.
        /// </summary>
        private const string NO_ADVERTISING_ID = "00000000-0000-0000-0000-000000000000";

        private static int VersionCode = -1;

        /// <summary>
        /// The Android version code, read once from the versionCode line of BuildSettings.txt,
        /// which ships beside the game.
        /// </summary>
        public static int GetVersionCode()
        {
            if (VersionCode < 0)
            {
                string line = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "BuildSettings.txt"))
                    .First(l => l.StartsWith(VERSION_CODE_KEY));
                VersionCode = int.Parse(line.Substring(VERSION_CODE_KEY.Length));
            }
            return VersionCode;
        }

        /// <summary>
        /// From the current culture, e.g. "pt-BR"; with none set it is en_US, and a culture
        /// without a country counts as US.
        /// </summary>
        public static LocaleWrapper GetLocale()
        {
            string[] parts = CultureInfo.CurrentCulture.Name.Split('-');
            string language = parts[0].Length > 0 ? parts[0] : "en";
            string country = parts.Length > 1 ? parts[parts.Length - 1] : "US";
            return new LocaleWrapper(language, country);
        }

        /// <summary>
        /// The Android API level, e.g. "28", from the "API-28" part of the system description.
        /// </summary>
        public static string GetOSVersion()
        {
            return Regex.Match(SystemInfo.operatingSystem, @"API-(\d+)").Groups[1].Value;
        }

        public static string GetDeviceModel()
        {
            return SystemInfo.deviceModel;
        }

        public static string GetDeviceModelDetail()
        {
            return SystemInfo.deviceName;
        }

        public static string GetDeviceType()
        {
            return Device.IsTablet ? "tablet" : "phone";
        }

        /// <summary>
        /// A random id made on the first call and kept in PlayerPrefs, so it stays the same until
        /// the app's data is cleared.
        /// </summary>
        public static string GetIdentifierForVendor()
        {
            if (!PlayerPrefs.HasKey(IDENTIFIER_FOR_VENDOR_KEY))
            {
                PlayerPrefs.SetString(IDENTIFIER_FOR_VENDOR_KEY, Guid.NewGuid().ToString());
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString(IDENTIFIER_FOR_VENDOR_KEY);
        }

        public static void GetIdfa(Action<string> callback)
        {
            callback(NO_ADVERTISING_ID);
        }
    }
}
