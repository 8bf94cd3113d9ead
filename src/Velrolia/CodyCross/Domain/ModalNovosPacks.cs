/*
 * Singleton record, with Id 1, holding a version number, a language Guid and a list of packs read
 * from JSON, each pack having a name and an icon string. Nova is not read from the JSON; it starts
 * false and changes only through Alterar.
 */
using System;
using System.Collections.Generic;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Domain
{
    public class ModalNovosPacks
    {
        public ModalNovosPacks()
        {
            Id = 1;
            Versao = 0;
            Language = Guid.Empty;
            Nova = false;
            Packs = new List<ModalNovosPacksPack>();
        }

        public ModalNovosPacks(Dictionary<string, object> json) : this()
        {
            Versao = json["Versao"].AsInt();
            Language = json["Language"].AsGuid();

            // Required key; packs are appended in JSON order.
            foreach(var pack in json["Packs"].AsList())
            {
                Packs.Add(new ModalNovosPacksPack(pack.AsDictionary()));
            }            
        }

        public int Id { get; set; }

        public int Versao { get; set; }

        public Guid Language { get; set; }

        public bool Nova { get; set; }

        public List<ModalNovosPacksPack> Packs { get; set; }

        public void Alterar(bool nova)
        {
            Nova = nova;
        }
    }

    /// <summary>
    /// One pack entry with two required string keys, "Nome" and "Icone", both empty when built
    /// without JSON.
    /// </summary>
    public class ModalNovosPacksPack
    {
        public ModalNovosPacksPack()
        {
            Nome = string.Empty;
            Icone = string.Empty;
        }

        public ModalNovosPacksPack(Dictionary<string, object> json) : this()
        {
            Nome = json["Nome"].AsString();
            Icone = json["Icone"].AsString();
        }

        public string Nome { get; set; }

        public string Icone { get; set; }
    }
}
