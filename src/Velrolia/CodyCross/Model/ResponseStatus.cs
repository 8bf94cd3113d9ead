namespace Velrolia.CodyCross.Model
{
    /// <summary>
    /// The server's status code, cast from the envelope's int; no code reads a named value.
    /// </summary>
    public enum ResponseStatus
    {
    }
}
