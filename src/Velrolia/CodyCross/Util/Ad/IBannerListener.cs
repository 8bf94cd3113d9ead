namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Events of one banner network; refresh tells whether the load was a refresh of a shown banner.
    /// </summary>
    public interface IBannerListener
    {
        void OnAdLoaded(Banner banner, bool refresh);
        void OnAdFailedToLoad(Banner banner, bool refresh);
        void OnAdClicked(Banner banner);
        void OnReturnToApp(Banner banner);
        void OnAdLeavingApplication(Banner banner);
    }
}
