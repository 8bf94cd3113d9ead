/*
 * Full puzzle pack parsed from MiniJSON: display fields, an ordered PackFase list and a local
 * LastInteractionTime that the JSON never supplies. Two methods stamp or clear that time, and
 * GeneratePackResumo builds the lighter PackResumo form from the same data.
 */
using Velrolia.CodyCross.Util.Time;

namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LiteDB;
    using MiniJSON;

    public class Pack
    {
        public Pack()
        {
            this.Id = Guid.Empty;
            this.Nome = string.Empty;
            this.NomeCurto = string.Empty;
            this.New = false;
            this.BadgeUrl = string.Empty;
            this.IconeUrl = string.Empty;
            this.IconeGrandeUrl = string.Empty;

            this.Fases = new List<PackFase>();

            // Zero means no interaction has been recorded; ResetLastInteractionTime returns to
            // this state.
            LastInteractionTime = 0;
        }

        public Pack(Dictionary<string, object> json) : this()
        {
            this.Id = json["Id"].AsGuid();
            this.Nome = json["Nome"].AsString();
            this.NomeCurto = json["NomeCurto"].AsString();
            // The JSON key is "Novo" while the property is New.
            this.New = json["Novo"].AsBoolean();
            this.BadgeUrl = json["BadgeUrl"].AsString();
            this.IconeUrl = json["IconeUrl"].AsString();
            this.IconeGrandeUrl = json["IconeGrandeUrl"].AsString();

            this.Fases = new List<PackFase>();

            // Phases keep the JSON order; each entry is parsed by PackFase.
            foreach (object item in json["Fases"].AsList())
            {
                var fase = new PackFase(item.AsDictionary());
                this.Fases.Add(fase);
            }

            LastInteractionTime = 0;
        }

        public Guid Id { get; set; }
        public string Nome { get; set; }
        public string NomeCurto { get; set; }
        public bool New { get; set; }
        public string BadgeUrl { get; set; }
        public string IconeUrl { get; set; }
        public string IconeGrandeUrl { get; set; }
        public int LastInteractionTime { get; set; }

        public List<PackFase> Fases { get; set; }

        public void UpdateLastInteractionTime()
        {
            // Overwrites any earlier stamp with the current TimeUtil.GetTimeSinceEpoch value.
            LastInteractionTime = TimeUtil.GetTimeSinceEpoch();
        }

        public void ResetLastInteractionTime()
        {
            LastInteractionTime = 0;
        }
        
        public PackResumo GeneratePackResumo()
        {
            // FasesCount is computed from the loaded Fases list rather than read from JSON,
            // Travado stays at its default false because Pack has no such field, and the phases
            // themselves are not carried over.
            PackResumo packResumo = new PackResumo
            {
                Id = Id,
                Nome = Nome,
                NomeCurto = NomeCurto,
                New = New,
                BadgeUrl = BadgeUrl,
                IconeUrl = IconeUrl,
                IconeGrandeUrl = IconeGrandeUrl,
                FasesCount = Fases.Count,
            };
            return packResumo;
        }
    }
}
