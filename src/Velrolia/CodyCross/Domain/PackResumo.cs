/*
 * Summary of a pack for listings, holding display fields, a phase count and a lock flag, filled
 * either from MiniJSON here or by Pack.GeneratePackResumo.
 */
namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    public class PackResumo
    {
        public PackResumo()
        {
            this.Id = Guid.Empty;
            this.Nome = string.Empty;
            this.NomeCurto = string.Empty;
            this.New = false;
            this.BadgeUrl = string.Empty;
            this.IconeUrl = string.Empty;
            this.IconeGrandeUrl = string.Empty;
            this.FasesCount = 0;
            this.Travado = false;
        }

        public PackResumo(Dictionary<string, object> json) : this()
        {
            this.Id = json["Id"].AsGuid();
            this.Nome = json["Nome"].AsString();
            this.NomeCurto = json["NomeCurto"].AsString();
            // As in Pack, the JSON key "Novo" feeds the New property.
            this.New = json["Novo"].AsBoolean();
            this.BadgeUrl = json["BadgeUrl"].AsString();
            this.IconeUrl = json["IconeUrl"].AsString();
            this.IconeGrandeUrl = json["IconeGrandeUrl"].AsString();
            // FasesCount arrives as a plain number; no list of phases is kept.
            this.FasesCount = json["FasesCount"].AsInt();
            // Travado is the only optional key: when it is absent, the && short-circuits and the
            // flag stays false, while every other key must exist or the indexer throws.
            this.Travado = json.ContainsKey("Travado") && json["Travado"].AsBoolean();
        }

        public Guid Id { get; set; }
        public string Nome { get; set; }
        public string NomeCurto { get; set; }
        public bool New { get; set; }
        public string BadgeUrl { get; set; }
        public string IconeUrl { get; set; }
        public string IconeGrandeUrl { get; set; }
        public int FasesCount { get; set; }
        public bool Travado { get; set; }
    }
}
