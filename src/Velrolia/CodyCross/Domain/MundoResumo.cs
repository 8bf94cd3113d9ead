/*
 * Lightweight summary of a world, with the same identity, number, name and version fields as Mundo
 * but no share data or phase groups, parsed from a MiniJSON dictionary whose keys must all be
 * present.
 */
namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using MiniJSON;

    public class MundoResumo
    {
        /// <summary>
        /// Empty GUIDs and zero numbers mark a summary that was never filled from JSON.
        /// </summary>
        public MundoResumo()
        {
            this.Id = Guid.Empty;
            this.Language = Guid.Empty;
            this.Numero = 0;
            this.Nome = string.Empty;
            this.Versao = 0;
        }

        public MundoResumo(Dictionary<string, object> json) : this()
        {
            this.Id = json["Id"].AsGuid();
            this.Language = json["Language"].AsGuid();
            this.Numero = json["Numero"].AsInt();
            this.Nome = json["Nome"].AsString();
            this.Versao = json["Versao"].AsInt();
        }

        public Guid Id { get; set; }
        public Guid Language { get; set; }
        public int Numero { get; set; }
        public string Nome { get; set; }
        public int Versao { get; set; }
    }
}
