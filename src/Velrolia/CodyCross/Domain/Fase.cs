/*
 * Level entry that points to a puzzle by Guid and holds its position. Indice defaults to -1 when
 * the object is built without JSON.
 */
using Velrolia.MiniJSON;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain
{
    public class Fase
    {
        public Fase()
        {
            Puzzle = Guid.Empty;
            Indice = -1;
        }

        public Fase(Dictionary<string, object> json) : this()
        {
            Puzzle = json["Puzzle"].AsGuid();
            // Convert.ToInt32 accepts any IConvertible value, so a long or double from the parser
            // converts; a double is rounded to the nearest integer.
            Indice = Convert.ToInt32(json["Indice"]);
        }

        public Guid Puzzle { get; set; }

        public int Indice { get; set; }

        /// <summary>
        /// Keeps only the puzzle's Id, not the Puzzle object.
        /// </summary>
        public void AlterarPuzzle(Puzzle p)
        {
            this.Puzzle = p.Id;
        }
    }
}
