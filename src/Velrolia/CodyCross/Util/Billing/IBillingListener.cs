using UnityEngine.Purchasing;

namespace Velrolia.CodyCross.Util.Billing
{
    /// <summary>
    /// Results that BillingUtil reports to the screen that started a store action. A purchase is
    /// verified only after the game server accepted it; comprouAlgo tells whether it gave the
    /// player something.
    /// </summary>
    public interface IBillingListener
    {
        void OnBillingInitialized();
        void OnBillingInitializedError(InitializationFailureReason error);
        void OnPurchaseVerified(Product product, bool comprouAlgo);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }
}
