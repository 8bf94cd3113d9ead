/*
 * A store product with platform-specific store ids, display text and an ad-free time, parsed from
 * MiniJSON with all keys required.
 */
namespace Velrolia.CodyCross.Domain
{
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    public class Product
    {
        public Product()
        {
            this.Identificador = string.Empty;
            this.AppleProductId = string.Empty;
            this.AndroidProductId = string.Empty;
            this.Nome = string.Empty;
            this.Descricao = string.Empty;
            // AdFreeTime defaults to 0, and the JSON value replaces it unchanged.
            this.AdFreeTime = 0;
        }

        public Product(Dictionary<string, object> json) : this()
        {
            this.Identificador = json["Identificador"].AsString();
            this.AppleProductId = json["AppleProductId"].AsString();
            this.AndroidProductId = json["AndroidProductId"].AsString();
            this.Nome = json["Nome"].AsString();
            this.Descricao = json["Descricao"].AsString();
            this.AdFreeTime = json["AdFreeTime"].AsInt();
        }

        /// <summary>
        /// Identificador is the LiteDB document key, so two products with the same Identificador
        /// map to one stored document.
        /// </summary>
        [BsonId]
        public string Identificador { get; set; }

        public string AppleProductId { get; set; }
        public string AndroidProductId { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public int AdFreeTime { get; set; }
    }
}
