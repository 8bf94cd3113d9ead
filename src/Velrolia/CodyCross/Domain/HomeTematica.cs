/*
 * Record of a URL, a country string and an integer version, built from JSON or from direct values.
 */
using Velrolia.MiniJSON;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain
{
    public class HomeTematica
    {     
        public HomeTematica()
        {
            // Each instance gets a new Guid here. Both other constructors chain to this one, so Id
            // is never taken from the input and differs between two loads of the same data.
            Id = Guid.NewGuid();
            Url = string.Empty;
            Country = string.Empty;            
            Versao = 0;
        }

        public HomeTematica(Dictionary<string, object> json) : this()
        {
            Url = json["Url"].AsString();
            Country = json["Country"].AsString();
            Versao = json["Versao"].AsInt();
        }

        public HomeTematica(string url, string country, int version) : this()
        {
            Url = url;
            Country = country;
            Versao = version;
        }

        public Guid Id { get; set; }

        public string Url { get; set; }

        public string Country { get; set; }

        public int Versao { get; set; }
    }
}
