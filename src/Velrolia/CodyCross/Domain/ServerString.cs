using System.Collections.Generic;
using System.Linq;
using Velrolia.MiniJSON;
using LiteDB;

namespace Velrolia.CodyCross.Domain
{
	public class ServerString
	{
		[BsonId]
		public string Key { get; set; }
        public Dictionary<string, string> TranslatedValues { get; set; }

		public ServerString()
		{
			Key = string.Empty;
			// Stays null until built from JSON, so callers must check before reading translations.
			TranslatedValues = null;
        }

		// serverString é uma string criada no servidor
		// para ser uma mensagem personalizada de erro da API
		public ServerString (Dictionary<string, object> json) : this()
		{
			Key = json["Identificador"].AsString();
			TranslatedValues = json["Valor"].AsDictionary().ToDictionary(x => x.Key, x => x.Value.ToString());
		}
	}
}
