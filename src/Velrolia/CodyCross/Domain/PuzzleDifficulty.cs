namespace Velrolia.CodyCross.Domain
{
    /// <summary>
    /// Cast from the server's Dificuldade int and sent back as an int. UNKNOWN is the default: a
    /// device that has none yet asks the server for it.
    /// </summary>
    public enum PuzzleDifficulty
    {
        UNKNOWN = 0,
        EASY = 1,
        REGULAR = 2,
        HARD = 3
    }
}
