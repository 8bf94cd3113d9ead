/*
 * Singleton record, with Id 1, holding an append-only list of Guids. Duplicates are kept and the
 * list stays in insertion order.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using System.Linq;

namespace Velrolia.CodyCross.Domain
{
    public class HistoricoDeIdentificadores
    {
        public HistoricoDeIdentificadores()
        {
            Id = 1;
            Identificadores = new List<Guid>();
        }

        public int Id { get; set; }

        public List<Guid> Identificadores { get; set; }

        public void AdicionarIdentificador(Guid id)
        {
            Identificadores.Add(id);
        }

        /// <summary>
        /// Joins the Guids with commas inside brackets, with no trailing comma. Two ids give
        /// "[id1,id2]", and an empty list gives "[]".
        /// </summary>
        public override string ToString()
        {
            var ret = "[";
            for (int i = 0; i < Identificadores.Count(); i++)
            {
                ret += Identificadores[i];
                if (i != (Identificadores.Count() - 1))
                {
                    ret += ",";
                }
            }

            ret += "]";
            return ret;
        }
    }
}
