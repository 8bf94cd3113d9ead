/*
 * Callbacks one rewarded-video network raises, each naming its Rewarded, from loading through
 * showing to closing.
 */
namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Events of one rewarded-video network.
    /// </summary>
    public interface IRewardedListener
    {
        void OnAdLoaded(Rewarded rewarded);
        void OnAdFailedToLoad(Rewarded rewarded);
        void OnAdOpened(Rewarded rewarded);
        void OnAdFailedToShow(Rewarded rewarded, string error);
        void OnAdStarted(Rewarded rewarded);
        void OnAdCompleted(Rewarded rewarded);
        void OnAdClosed(Rewarded rewarded);
        void OnAdLeftApplication(Rewarded rewarded);
        /// <summary>
        /// Carries the reward's type and amount as the network reports them.
        /// </summary>
        void OnAdRewarded(Rewarded rewarded, string type, double amount);
    }
}
