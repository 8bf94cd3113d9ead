namespace Velrolia.CodyCross.Controller.Puzzle
{
    /// <summary>
    /// Told when the player presses and releases a power-up.
    /// </summary>
    public interface IPowerupEventHandler
    {
        void OnPowerupPointerDown();
        void OnPowerupPointerUp();
    }
}
