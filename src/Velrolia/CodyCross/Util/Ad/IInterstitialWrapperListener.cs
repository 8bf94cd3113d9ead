namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Interstitial events passed on by InterstitialWrapper, plus OnAllFailed once every network
    /// failed.
    /// </summary>
    public interface IInterstitialWrapperListener
    {
        void OnAdLoaded(Interstitial interstitial);
        void OnAdFailedToLoad(Interstitial interstitial);
        void OnAllFailed();
        void OnAdOpened(Interstitial interstitial);
        void OnAdClosed(Interstitial interstitial);
        void OnAdLeftApplication(Interstitial interstitial);
    }
}
