using System.Collections.Generic;

namespace Velrolia.CodyCross.Util.Billing
{
    /// <summary>
    /// A store that fetches the metadata of subscription products and answers through an
    /// ISubscriptionMetadataCallback.
    /// </summary>
    public interface IStore
    {
        void FetchProducts(List<string> productIds);
    }
}
