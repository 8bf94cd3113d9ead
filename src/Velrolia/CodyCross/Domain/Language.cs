/*
 * Language record parsed from JSON, with Id, Nome, Locale and Default all required. Current is
 * never read from the JSON and stays false until it is assigned.
 */
using System;
using System.Collections.Generic;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Domain
{
    public class Language
    {       
        public Language()
        {
            Id = Guid.Empty;
            Nome = string.Empty;
            Locale = string.Empty;
            Default = false;
        }

        public Language(Dictionary<string, object> json) : this()
        {
            Id = json["Id"].AsGuid();
            Nome = json["Nome"].AsString();
            Locale = json["Locale"].AsString();
            Default = json["Default"].AsBoolean();
        }

        public Guid Id { get; set; }

        public string Nome { get; set; }

        public string Locale { get; set; }

        public bool Default { get; set; }
        public bool Current { get; set; }
    }
}
