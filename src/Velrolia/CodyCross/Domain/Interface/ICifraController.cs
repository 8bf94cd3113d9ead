namespace Velrolia.CodyCross.Domain.Interface
{
    /// <summary>
    /// The view of a Cifra; the Cifra asks it to redraw after a change.
    /// </summary>
    public interface ICifraController
    {
        void UpdateUI();
    }
}
