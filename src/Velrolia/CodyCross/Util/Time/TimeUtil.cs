using System;

namespace Velrolia.CodyCross.Util.Time
{
    public static class TimeUtil
    {
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static int GetTimeSinceEpoch()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
