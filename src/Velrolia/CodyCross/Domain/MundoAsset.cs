/*
 * Describes a downloadable world asset by world number, version and URL, stored in LiteDB with
 * Numero as the document key.
 */
namespace Velrolia.CodyCross.Domain
{
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    public class MundoAsset
    {
        public MundoAsset()
        {
            Numero = 0;
            // A default-built asset reports version 2, not 0, until JSON overwrites it.
            this.Versao = 2;
            this.Url = string.Empty;
        }

        public MundoAsset(Dictionary<string, object> json) : this()
        {
            this.Numero = json["Numero"].AsInt();
            this.Versao = json["Versao"].AsInt();
            this.Url = json["Url"].AsString();
        }

        [BsonId]
        public int Numero { get; set; }

        public int Versao { get; set; }
        public string Url { get; set; }
    }
}
