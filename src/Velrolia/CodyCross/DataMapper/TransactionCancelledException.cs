using System;

namespace Velrolia.CodyCross.DataMapper
{
    /// <summary>
    /// Caught and rethrown around a Commit in PuzzleService; nothing throws it here.
    /// </summary>
    public class TransactionCancelledException : Exception
    {
    }
}
