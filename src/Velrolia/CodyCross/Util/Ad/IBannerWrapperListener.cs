namespace Velrolia.CodyCross.Util.Ad
{
    /// <summary>
    /// Banner events passed on by BannerWrapper, plus OnAllFailed once every network failed.
    /// </summary>
    public interface IBannerWrapperListener : IBannerListener
    {
        void OnAllFailed(bool refresh);
    }
}
