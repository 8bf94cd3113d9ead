/*
 * Base for interstitial ads. The constructor stores the ad unit and listener and clears the Used
 * and TimedOut flags, and Create picks a concrete subclass from the unit's server name.
 */
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Ad;


namespace Velrolia.CodyCross.Util.Ad
{
    public abstract class Interstitial : Advertise
    {
        public Interstitial(AdUnit adUnit, IInterstitialListener listener)
        {
            AdUnit = adUnit;
            Listener = listener;
            Used = false;
            TimedOut = false;
        }

        internal IInterstitialListener Listener { get; set; }

        /// <summary>
        /// Only the exact server string "admob" yields an instance; any other value returns null,
        /// which InterstitialWrapper treats as a unit to skip.
        /// </summary>
        public static Interstitial Create(AdUnit adUnit, IInterstitialListener listener)
        {
            if (adUnit.Server.Equals("admob"))
            {
                return new InterstitialAdMob(adUnit, listener);
            }
            
            return null;
        }
    }
}
