/*
 * Holds one game world parsed from a MiniJSON dictionary: identity and sharing fields plus an
 * ordered list of phase groups, each built by handing its nested dictionary to GrupoDeFases. The
 * parameterless constructor fills defaults, and the JSON constructor chains to it before
 * overwriting every field.
 */
namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using MiniJSON;

    [Serializable]
    public class Mundo
    {
        public Mundo()
        {
            this.Id = Guid.Empty;
            this.Language = Guid.Empty;
            this.Numero = 0;
            this.Nome = string.Empty;
            this.Versao = 0;
            this.ShareUrl = string.Empty;
            this.ShareThumbUrl = string.Empty;
            this.ShareMessage = string.Empty;

            this.GruposDeFases = new List<GrupoDeFases>();
        }

        /// <summary>
        /// Every key read here must be present, or the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public Mundo(Dictionary<string, object> json) : this()
        {
            this.Id = json["Id"].AsGuid();
            this.Language = json["Language"].AsGuid();
            this.Numero = json["Numero"].AsInt();
            this.Nome = json["Nome"].AsString();
            this.Versao = json["Versao"].AsInt();
            this.ShareUrl = json["ShareUrl"].AsString();
            this.ShareThumbUrl = json["ShareThumbUrl"].AsString();
            this.ShareMessage = json["ShareMessage"].AsString();

            // Groups are appended in the order the JSON list gives them, so a group's list
            // position matches its JSON position.
            foreach (object item in json["GruposDeFases"].AsList())
            {
                var grupoDeFases = new GrupoDeFases(item.AsDictionary());
                this.GruposDeFases.Add(grupoDeFases);
            }
        }

        public Guid Id { get; set; }
        public Guid Language { get; set; }
        public int Numero { get; set; }
        public string Nome { get; set; }
        public int Versao { get; set; }
        public string ShareUrl { get; set; }
        public string ShareThumbUrl { get; set; }
        public string ShareMessage { get; set; }

        public List<GrupoDeFases> GruposDeFases { get; set; }
    }
}
