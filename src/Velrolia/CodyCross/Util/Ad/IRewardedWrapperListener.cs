namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Rewarded-video events passed on by RewardedWrapper, plus OnAllFailed once every network
    /// failed.
    /// </summary>
    public interface IRewardedWrapperListener
    {
        void OnAdLoaded(Rewarded rewarded);
        void OnAdFailedToLoad(Rewarded rewarded);
        void OnAllFailed();
        void OnAdOpened(Rewarded rewarded);
        void OnAdFailedToShow(Rewarded rewarded, string error);
        void OnAdStarted(Rewarded rewarded);
        void OnAdClosed(Rewarded rewarded);
        void OnAdLeftApplication(Rewarded rewarded);
        void OnAdRewarded(Rewarded rewarded, string type, double amount);
    }
}
