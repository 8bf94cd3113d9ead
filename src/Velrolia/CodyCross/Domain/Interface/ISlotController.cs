namespace Velrolia.CodyCross.Domain.Interface
{
    /// <summary>
    /// The view of a Slot; the Slot asks it to redraw after a change.
    /// </summary>
    public interface ISlotController
    {
        void UpdateUI();
    }
}
