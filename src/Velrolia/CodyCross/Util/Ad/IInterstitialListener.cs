/*
 * Callbacks one interstitial ad network raises, each naming its Interstitial, from loading through
 * opening, closing or leaving the app.
 */
namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Events of one interstitial network.
    /// </summary>
    public interface IInterstitialListener
    {
        void OnAdLoaded(Interstitial interstitial);
        void OnAdFailedToLoad(Interstitial interstitial);
        void OnAdOpened(Interstitial interstitial);
        void OnAdClosed(Interstitial interstitial);
        void OnAdLeftApplication(Interstitial interstitial);
    }
}
