namespace Velrolia.CodyCross.Controller.Loading
{
    /// <summary>
    /// Owner names passed to OverlayController.Show and Hide.
    /// </summary>
    public static class OverlayRef
    {
        public const string Invisible = "Invisible";
    }
}
