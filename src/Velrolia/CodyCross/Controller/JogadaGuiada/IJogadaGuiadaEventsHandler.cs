namespace Velrolia.CodyCross.Controller.JogadaGuiada
{
    /// <summary>
    /// Told when the guided first play ends.
    /// </summary>
    public interface IJogadaGuiadaEventsHandler
    {
        void OnCompleteTourFinish();
    }
}
