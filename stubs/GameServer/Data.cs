// Stand-in for the game's server: its content. Loads the small files of data/ (found next to the
// assembly, in GameServerData/) and builds from them, per language, the worlds (20 groups of 5 stages),
// their puzzles and the puzzle packs, with Guids made from an MD5 of a name so they never change.
// Also the Crypto scheme of the encrypted records (that of the game's Util.Cryptography.Crypto).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using D = System.Collections.Generic.Dictionary<string, object>;

namespace GameServer
{
	public static class Data
	{
		public static string Dir;
		public static List<object> Languages, Strings, Countries, Achievements, Products, Promos, Notifications;
		public static D Config, AdOn, NewPlayer, Friends;   // Friends: the Facebook stand-in's friends' progress by id
		public static readonly Dictionary<string, List<D>> Mundos = new();      // locale -> worlds 1..N
		public static readonly Dictionary<string, List<D>> Packs = new();       // locale -> packs
		public static readonly Dictionary<string, D> Collections = new();       // locale -> its pack collection
		public static readonly Dictionary<Guid, D> Puzzles = new();             // every puzzle, world and pack

		public static void Load(string dir)
		{
			Dir = dir;
			Languages = (List<object>)Read("languages.json");
			Strings = (List<object>)Read("strings.json");
			Countries = (List<object>)Read("countries.json");
			Achievements = (List<object>)Read("achievements.json");
			// The real list has a "world complete" achievement for each of the 28 worlds the game counts in English
			// (the client counts claimable ones against that number): the file has the first two, the rest are made here.
			for (int w = 3; w <= 28; w++)
				Achievements.Add(new D { ["Identificador"] = $"achievement.world.[{w}]", ["Meta"] = 1L, ["CoinsReward"] = 20L, ["DisplayBeforeEarned"] = true,
					["Nome"] = new D { ["en"] = "World " + w, ["pt"] = "Mundo " + w },
					["Descricao"] = new D { ["en"] = $"Complete world {w}.", ["pt"] = $"Complete o mundo {w}." } });
			Products = (List<object>)Read("products.json");
			Promos = (List<object>)Read("promos.json");
			Notifications = (List<object>)Read("notifications.json");
			Config = (D)Read("config.json");
			AdOn = (D)Read("ad-on.json");
			NewPlayer = (D)Read("player.json");
			Friends = (D)Read("friends.json");
			var content = (D)Read("puzzles.json");
			foreach (D language in Languages)
			{
				string loc = (string)language["Locale"], lang = (string)language["Id"];
				var c = (D)content[loc];
				var words = ((List<object>)c["words"]).Cast<string>().ToList();
				var clues = ((List<object>)c["clues"]).Select(x => ((List<object>)x).Cast<string>().ToArray()).ToList();
				if (clues.Any(x => x[1].Length != clues[0][1].Length || x[1].Any(ch => ch < 'A' || ch > 'Z')))
					throw new InvalidDataException(loc + ": every clue answer must be plain A-Z and of the same length");
				D Puzzle(string name, int n)
				{
					var p = MakePuzzle(name, n, lang, words, clues);
					Puzzles[Id(name)] = p;
					return new D { ["Puzzle"] = p["Id"], ["Indice"] = 0L };
				}
				var worlds = ((List<object>)c["worlds"]).Cast<string>().ToList();
				Mundos[loc] = worlds.Select((nome, w) => new D {
					["Id"] = Id($"mundo/{loc}/{w + 1}").ToString(), ["Language"] = lang, ["Numero"] = (long)(w + 1),
					["Nome"] = nome, ["Versao"] = 1L, ["ShareUrl"] = "{base}share/mundo" + (w + 1),
					["ShareThumbUrl"] = "{base}img/share" + (w + 1), ["ShareMessage"] = nome,
					["GruposDeFases"] = Enumerable.Range(0, 20).Select(g => (object)new D {
						["Numero"] = (long)(w * 20 + g + 1), ["Indice"] = (long)g,
						["Fases"] = Enumerable.Range(0, 5).Select(f => {
							var fase = Puzzle($"puzzle/{loc}/{w + 1}/{g}/{f}", w * 100 + g * 5 + f);
							fase["Indice"] = (long)f;
							return (object)fase;
						}).ToList() }).ToList() }).ToList();
				// Two packs, each with a free stage and a locked one; the second pack is locked as a whole.
				Packs[loc] = ((List<object>)c["packs"]).Cast<string>().Select((nome, k) => new D {
					["Id"] = Id($"pack/{loc}/{k + 1}").ToString(), ["Nome"] = nome, ["NomeCurto"] = nome, ["Novo"] = k == 1, ["Travado"] = k == 1,
					["BadgeUrl"] = "{base}img/pack-badge", ["IconeUrl"] = $"{{base}}img/pack{k + 1}",
					["IconeGrandeUrl"] = $"{{base}}img/pack{k + 1}-large",
					["Fases"] = Enumerable.Range(0, 2).Select(f => {
						var fase = Puzzle($"packpuzzle/{loc}/{k + 1}/{f}", 1000 + k * 10 + f);
						fase["Indice"] = (long)f;
						fase["Free"] = f == 0;
						return (object)fase;
					}).ToList() }).ToList();
				Collections[loc] = new D {
					["Id"] = Id("collection/" + loc).ToString(), ["Language"] = lang, ["Nome"] = c["collection"],
					["BadgeUrl"] = "{base}img/collection-badge",
					["Packs"] = Packs[loc].Select(p => (object)new D {
						["Id"] = p["Id"], ["Nome"] = p["Nome"], ["NomeCurto"] = p["NomeCurto"], ["Novo"] = p["Novo"],
						["BadgeUrl"] = p["BadgeUrl"], ["IconeUrl"] = p["IconeUrl"], ["IconeGrandeUrl"] = p["IconeGrandeUrl"], ["Travado"] = p["Travado"],
						["FasesCount"] = (long)((List<object>)p["Fases"]).Count }).ToList() };
			}
		}

		// The puzzle's answer is words[n]; each of its letters is the main letter of one clue, taken in turn
		// from the clue list (each clue once per puzzle), so RespostaNormalizada = the main letters in order.
		static D MakePuzzle(string name, int n, string lang, List<string> words, List<string[]> clues)
		{
			string word = words[n % words.Count];
			var used = new HashSet<int>();
			var cifras = new object[word.Length];
			// The rarest letters pick their clue first.
			foreach (int i in Enumerable.Range(0, word.Length).OrderBy(i => clues.Count(x => x[1].Contains(word[i]))))
			{
				int k = 0, c = 0;
				for (; k < clues.Count; k++)
				{
					c = (n * 7 + i * 3 + k) % clues.Count;
					if (!used.Contains(c) && clues[c][1].Contains(word[i])) break;
				}
				if (k == clues.Count) throw new InvalidDataException($"{name}: no clue left with the letter {word[i]} of {word}");
				used.Add(c);
				cifras[i] = new D {
					["Cifra"] = Id(name + "/" + i).ToString(), ["Dica"] = clues[c][0], ["Resposta"] = clues[c][1],
					["RespostaNormalizada"] = clues[c][1], ["IndiceDaRespostaPrincipal"] = (long)clues[c][1].IndexOf(word[i]),
					["NeedsRating"] = false };
			}
			return new D { ["Id"] = Id(name).ToString(), ["Language"] = lang, ["Resposta"] = word,
				["RespostaNormalizada"] = word, ["Versao"] = 1L, ["Cifras"] = cifras.ToList() };
		}

		public static Guid Id(string name) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name)));

		public static string LocaleOf(Guid lang) =>
			Languages.Cast<D>().Where(l => Guid.Parse((string)l["Id"]) == lang).Select(l => (string)l["Locale"]).FirstOrDefault();

		public static string LangOf(string loc) =>
			Languages.Cast<D>().Where(l => (string)l["Locale"] == loc).Select(l => (string)l["Id"]).FirstOrDefault();

		// A deep copy, where each {"en": text, "pt": text} becomes the text for the locale (English if missing).
		public static object Copy(object o, string loc = null)
		{
			if (o is D d)
			{
				if (loc != null && d.ContainsKey("en") && d.Values.All(v => v is string))
					return d.TryGetValue(loc, out var text) ? text : d["en"];
				return d.ToDictionary(x => x.Key, x => Copy(x.Value, loc));
			}
			return o is List<object> list ? list.Select(x => Copy(x, loc)).ToList() : o;
		}

		static object Read(string file)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(Dir, file)));
			return Plain(doc.RootElement);
		}

		static object Plain(JsonElement e) => e.ValueKind switch
		{
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(Plain).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out long l) ? (object)l : e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null,
		};

		static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Json(object o, string baseUrl) => JsonSerializer.Serialize(o, Options).Replace("{base}", baseUrl);

		static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Velrolia.CodyCross.Records"));

		// Base64(IV || AES-256-CBC(PKCS7) of the UTF-8 text).
		public static string Encrypt(string text)
		{
			using var aes = Aes.Create();
			aes.Key = Key;
			aes.GenerateIV();
			return Convert.ToBase64String(aes.IV.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV)).ToArray());
		}
	}
}
