namespace Velrolia.CodyCross.Controller.Modal.Subscription
{
    /// <summary>
    /// Told when a subscription modal closes after a purchase the game server verified.
    /// </summary>
    public interface IModalSubscriptionPurchaseListener
    {
        void OnModalSubscriptionPurchase(ModalSubscriptionController.ModalSubscriptionType type);
    }
}
