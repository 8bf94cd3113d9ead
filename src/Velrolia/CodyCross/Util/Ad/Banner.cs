/*
 * Base for banner ads that adds a listener, a RefreshStage flag and hide/destroy operations.
 * Create returns a BannerAdMob only when the Server is "admob" and null for any other server, so
 * callers must check the result.
 */
using System;
using System.Timers;

namespace Velrolia.CodyCross.Util.Ad
{
    public abstract class Banner : Advertise
    {
        internal IBannerListener Listener { get; set; }
        internal bool RefreshStage { get; set;}

        public Banner(AdUnit adUnit, IBannerListener listener)
        {
            this.AdUnit = adUnit;
            this.Listener = listener;
            this.Used = false;
            this.TimedOut = false;
        }

        public static Banner Create(AdUnit adUnit, int bannerYPosition, IBannerListener listener)
        {
            if (adUnit.Server.Equals("admob"))
            {
                return new BannerAdMob(adUnit, bannerYPosition, listener);
            }

            return null;
        }

        public abstract void Hide();
        public abstract void Destroy();
    }
}
