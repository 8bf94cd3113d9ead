/*
 * Singleton record, with Id 1, holding an append-only list of strings in insertion order.
 * Duplicates are kept.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using System.Linq;

namespace Velrolia.CodyCross.Domain
{
    public class HistoricoDeVersoes
    {
        public HistoricoDeVersoes()
        {
            Id = 1;
            Versoes = new List<string>();
        }

        public int Id { get; set; }

        public List<string> Versoes { get; set; }

        public void AdicionarVersao(string versao)
        {
            Versoes.Add(versao);
        }

        /// <summary>
        /// Joins the entries with commas inside brackets, with no trailing comma. Entries "a" and
        /// "b" give "[a,b]", and an empty list gives "[]".
        /// </summary>
        public override string ToString()
        {            
            var ret = "[";
            for(int i = 0; i < Versoes.Count(); i++)
            {
                ret += Versoes[i];
                if (i != (Versoes.Count() - 1))
                {
                    ret += ",";
                }
            }

            ret += "]";
            return ret;
        }
    }
}
