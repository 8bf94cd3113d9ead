using UnityEngine;

namespace Velrolia.CodyCross.Util.Device
{
    /// <summary>
    /// The kind of device, worked out in Setup from the screen; until then, and on a screen that
    /// reports no density, it counts as a phone.
    /// </summary>
    public static class Device
    {
        private const float TABLET_MIN_DIAGONAL_INCHES = 6.5f;
        private const float WIDE_MAX_ASPECT_RATIO = 1.5f;
        private const int LOW_MEMORY_MAX_MB = 1024;
        private const int LOW_QUALITY_MAPS_MAX_SHORT_SIDE = 720;

        public static bool IsTablet { get; private set; }

        /// <summary>
        /// A screen no longer than 3:2, such as a 4:3 tablet.
        /// </summary>
        public static bool IsWide { get; private set; }

        public static void Setup()
        {
            float shortSide = Mathf.Min(Screen.width, Screen.height);
            float longSide = Mathf.Max(Screen.width, Screen.height);
            IsTablet = Screen.dpi > 0 && Mathf.Sqrt(shortSide * shortSide + longSide * longSide) / Screen.dpi >= TABLET_MIN_DIAGONAL_INCHES;
            IsWide = longSide <= shortSide * WIDE_MAX_ASPECT_RATIO;
        }

        public static bool IsLowMemory()
        {
            return SystemInfo.systemMemorySize <= LOW_MEMORY_MAX_MB;
        }

        /// <summary>
        /// Low-memory devices and small screens get the half-size ("@1x") map art.
        /// </summary>
        public static bool ShouldUseLowQualityMaps()
        {
            return IsLowMemory() || Mathf.Min(Screen.width, Screen.height) < LOW_QUALITY_MAPS_MAX_SHORT_SIDE;
        }
    }
}
