namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Banner events passed on by BannerWrapper, plus OnAllFailed once every network failed.
    /// </summary>
    public interface IBannerWrapperListener
    {
        void OnAdLoaded(Banner banner, bool refresh);
        void OnAdFailedToLoad(Banner banner, bool refresh);
        void OnAllFailed(bool refresh);
        void OnAdClicked(Banner banner);
        void OnReturnToApp(Banner banner);
        void OnAdLeavingApplication(Banner banner);
    }
}
