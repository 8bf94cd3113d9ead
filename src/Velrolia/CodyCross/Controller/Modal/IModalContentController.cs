namespace Velrolia.CodyCross.Controller.Modal
{
    /// <summary>
    /// The content of a modal template, told when the template unloads it.
    /// </summary>
    public interface IModalContentController
    {
        void Unload();
    }
}
