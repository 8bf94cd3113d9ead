/*
 * A named, badged collection of pack summaries for one language, parsed from MiniJSON with each
 * entry of the "Packs" list turned into a PackResumo.
 */
namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    [Serializable]
    public class PackCollection
    {
        public PackCollection()
        {
            // A default-built collection gets a fresh random Id while its other fields are empty;
            // the JSON constructor replaces it with the server Id.
            this.Id = Guid.NewGuid();
            this.Language = Guid.Empty;
            this.Nome = string.Empty;
            this.BadgeUrl = string.Empty;
            this.PackResumos = new List<PackResumo>();
        }

        public PackCollection(Dictionary<string, object> json) : this()
        {
            this.Id = json["Id"].AsGuid();
            this.Language = json["Language"].AsGuid();
            this.Nome = json["Nome"].AsString();
            this.BadgeUrl = json["BadgeUrl"].AsString();

            // Summaries are appended in JSON order.
            foreach (object item in json["Packs"].AsList())
            {
                var packResumo = new PackResumo(item.AsDictionary());
                this.PackResumos.Add(packResumo);
            }
        }

        public Guid Id { get; set; }
        public Guid Language { get; set; }
        public string Nome { get; set; }
        public string BadgeUrl { get; set; }

        public List<PackResumo> PackResumos { get; set; }
    }
}
