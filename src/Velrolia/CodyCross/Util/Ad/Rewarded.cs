/*
 * Base for rewarded ads, parallel to Interstitial. It stores the unit and listener and clears Used
 * and TimedOut; Create returns the AdMob implementation only for server "admob", and null
 * otherwise.
 */
using Velrolia.CodyCross.Util.Ad;


namespace Velrolia.CodyCross.Util.Ad
{
    public abstract class Rewarded : Advertise
    {
        public Rewarded(AdUnit adUnit, IRewardedListener listener)
        {
            AdUnit = adUnit;
            Listener = listener;
            Used = false;
            TimedOut = false;
        }

        internal IRewardedListener Listener { get; set; }

        public static Rewarded Create(AdUnit adUnit, IRewardedListener listener)
        {
            if (adUnit.Server.Equals("admob"))
            {
                return new RewardedAdMobNewApi(adUnit, listener);
            }
            return null;
        }
    }
}
