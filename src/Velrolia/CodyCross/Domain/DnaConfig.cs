/*
 * Singleton settings record, with Id fixed at 1, holding two integers read from the "Gl" object of
 * a JSON dictionary. Both default to zero when the object is built without JSON.
 */
using Velrolia.MiniJSON;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain
{
    public class DnaConfig
    {
        public DnaConfig()
        {
            Id = 1;
            TempoMaximoNoBackground = 0;
            TempoMaximoParaAcertarCifra = 0;
        }

        public DnaConfig(Dictionary<string, object> json) : this()
        {
            // Both values sit under the required "Gl" key, and a missing inner key throws.
            TempoMaximoNoBackground = json["Gl"].AsDictionary()["TempoMaximoNoBackground"].AsInt();
            TempoMaximoParaAcertarCifra = json["Gl"].AsDictionary()["TempoMaximoParaAcertarCifra"].AsInt();
        }

        public int Id { get; set; }

        public int TempoMaximoNoBackground { get; set; }

        public int TempoMaximoParaAcertarCifra { get; set; }
    }
}
