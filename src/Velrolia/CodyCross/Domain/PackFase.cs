/*
 * One puzzle slot inside a pack: which puzzle it holds, its position and whether it is free.
 */
namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using LiteDB;    
    using UnityEngine.Assertions;
    using MiniJSON;
    
    

    public class PackFase
    {
        public PackFase()
        {
            this.Puzzle = Guid.Empty;
            // Indice starts at -1 so an unparsed slot has no valid position.
            this.Indice = -1;
            this.Free = false;
        }

        public PackFase(Dictionary<string, object> json) : this()
        {
            this.Puzzle = json["Puzzle"].AsGuid();
            // Convert.ToInt32 accepts whatever boxed number MiniJSON yields; doubles are rounded
            // and out-of-range values throw OverflowException.
            this.Indice = Convert.ToInt32(json["Indice"]);
            this.Free = json["Free"].AsBoolean();
        }

        public Guid Puzzle { get; set; }
        public int Indice { get; set; }
        public bool Free { get; set; }

        public void AlterarPuzzle(Puzzle p)
        {
            this.Puzzle = p.Id;
        }
    }
}
