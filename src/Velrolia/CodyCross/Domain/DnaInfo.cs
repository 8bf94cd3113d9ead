/*
 * Per-puzzle counters stored in LiteDB under the puzzle's Guid. They hold how many times
 * GooglerCount and TokensSpent were incremented, plus a pack flag, a puzzle number and a token
 * balance passed to the constructor.
 */
using System;
using LiteDB;

namespace Velrolia.CodyCross.Domain
{
    public class DnaInfo
    {
        public DnaInfo()
        {
            // A fresh Guid, so an instance built this way matches no puzzle until PuzzleId is
            // overwritten, as the other constructors do.
            PuzzleId = Guid.NewGuid();
            GooglerCount = 0;
            TokensSpent = 0;
            PackPuzzle = false;
            NumeroPuzzle = 0;
            SaldoDeTokens = 0;
        }

        public DnaInfo(Guid puzzleId) : this()
        {
            PuzzleId = puzzleId;
        }

        public DnaInfo(Guid puzzleId, bool packPuzzle, int numeroDoPuzzle, int saldoDeTokens) : this()
        {      
            PuzzleId = puzzleId;
            PackPuzzle = packPuzzle;
            NumeroPuzzle = numeroDoPuzzle;  
            SaldoDeTokens = saldoDeTokens;
        }

        /// <summary>
        /// The puzzle Guid is the LiteDB key, so there is one record per puzzle.
        /// </summary>
        [BsonId]
        public Guid PuzzleId { get; set; }

        public int GooglerCount { get; set; }

        public int TokensSpent { get; set; }

        public bool PackPuzzle { get; set; }

        public int NumeroPuzzle { get; set; }

        public int SaldoDeTokens { get; set; }

        public void IncrementGooglerCount()
        {
            GooglerCount += 1;
        }

        public void IncrementTokensSpentCount()
        {
            TokensSpent += 1;
        }
    }
}
