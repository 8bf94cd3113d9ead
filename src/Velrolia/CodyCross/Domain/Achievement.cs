/*
 * Holds one achievement's identity, text, progress toward Meta, flags and coin reward. The
 * parameterless constructor sets empty defaults, and the dictionary constructor chains to it and
 * then overwrites each field except OrderId from a required JSON key, using the MiniJSON
 * conversion calls.
 */
using System;
using System.Collections.Generic;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Domain 
{
    public class Achievement
    {
        public Achievement() 
        {
            // Claimable is not set here, so it starts false, as any bool does.
            Id = Guid.Empty;
            OrderId = -1;
            Identificador = string.Empty;
            Nome = string.Empty;
            Descricao = string.Empty;
            Progresso = 0;
            Meta = 0;
            Claimed = false;
            DisplayBeforeEarned = false;
            ShowNotification = false;
            Claimed = false;
            CoinsReward = 0;
        }

        public Achievement(Dictionary<string, object> json) : this()
        {
            // Each key is read with the dictionary indexer, so a missing key throws
            // KeyNotFoundException instead of keeping the default.
            Id = json["Id"].AsGuid();
            // OrderId is reset to -1 rather than read from json, so any order has to be assigned
            // after construction.
            OrderId = -1;
			Identificador = json["Identificador"].AsString();
            Nome = json["Nome"].AsString();
            Descricao = json["Descricao"].AsString();
            Progresso = json["Progresso"].AsInt();
            Meta = json["Meta"].AsInt();
            Claimed = json["Claimed"].AsBoolean();
            DisplayBeforeEarned = json["DisplayBeforeEarned"].AsBoolean();
            ShowNotification = json["ShowNotification"].AsBoolean();
            Claimable = json["Claimable"].AsBoolean();
            CoinsReward = json["CoinsReward"].AsInt();
        }

        public Guid Id { get; set; }

        public int OrderId { get; set; }

        public String Identificador { get; set; }

        public string Nome { get; set; }

        public string Descricao { get; set; }

        public int Progresso { get; set; }

        public int Meta { get; set; }

        public bool Claimed { get; set; }

        public bool DisplayBeforeEarned { get; set; }

        public bool ShowNotification { get; set; }

        public bool Claimable { get; set; }

        public int CoinsReward { get; set; }
    }
}
