/*
 * Group of levels read from JSON. Numero and Indice are required integers, and each entry of the
 * required "Fases" list becomes a Fase.
 */
using Velrolia.MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace Velrolia.CodyCross.Domain
{
    public class GrupoDeFases
    {
        public GrupoDeFases()
        {
            Numero = 0;
            Indice = 0;
            Fases = new List<Fase>();
        }

        public GrupoDeFases(Dictionary<string, object> json) : this()
        {
            Numero = json["Numero"].AsInt();
            Indice = json["Indice"].AsInt();

            // Fases are appended in JSON order to the list made by the parameterless constructor.
            foreach (var fase in json["Fases"].AsList())
            {
                Fases.Add(new Fase(fase.AsDictionary()));
            }
        }

        public int Numero { get; set; }

        public int Indice { get; set; }

        public List<Fase> Fases { get; set; }
    }
}
