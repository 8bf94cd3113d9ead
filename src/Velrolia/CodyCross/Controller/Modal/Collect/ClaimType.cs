namespace Velrolia.CodyCross.Controller.Modal.Collect
{
    /// <summary>
    /// What a reward shown in the collect modal is for.
    /// </summary>
    public enum ClaimType
    {
        APP_INVITE,
        APP_INVITE_JOINED,
        DAILY_REWARD,
        FACEBOOK_LOGIN,
        FACEBOOK_SHARE,
        REWARDED_AD,
        REWARDED_AD_FREE_TOKEN
    }
}
