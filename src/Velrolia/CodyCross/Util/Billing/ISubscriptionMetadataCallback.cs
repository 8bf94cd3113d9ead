namespace Velrolia.CodyCross.Util.Billing
{
    /// <summary>
    /// Answers of an IStore, as JSON text.
    /// </summary>
    public interface ISubscriptionMetadataCallback
    {
        void OnSetupFailed(string json);
        void OnProductsFetched(string json);
    }
}
