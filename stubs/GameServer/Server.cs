// Stand-in for the game's server: plain HTTP on 127.0.0.1. Every POST <base><path> (form-urlencoded)
// answers the envelope {"Ok","Status","Message","Records"} that the game's Model/Response reads, with
// records shaped as its Domain constructors read them. GET serves the internet check (generate_204),
// placeholder images (img/...) and the worlds' asset bundles (bundles/mundo<n>[@1x].cody, a zip of
// data/bundles/mundo1/ with its files named for world n). In-process: StandInServer.Start()/Stop();
// command line: GameServer <port>.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using D = System.Collections.Generic.Dictionary<string, object>;
using L = System.Collections.Generic.List<object>;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Console.WriteLine("LISTENING " + StandInServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0));
			Thread.Sleep(Timeout.Infinite);
		}
	}

	public class Form : Dictionary<string, string>
	{
		public string S(string key) => TryGetValue(key, out var v) ? v : "";
		public int I(string key) => int.TryParse(S(key), out int i) ? i : 0;
		public Guid G(string key) => Guid.TryParse(S(key), out var g) ? g : Guid.Empty;

		// A list field: a JSON array, else ";"- or ","-joined.
		public List<string> Items(string key)
		{
			string v = S(key).Trim();
			if (v.StartsWith("["))
				return JsonSerializer.Deserialize<List<JsonElement>>(v).Select(e => e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString()).ToList();
			return v.Split(';', ',').Select(x => x.Trim()).Where(x => x != "").ToList();
		}

		public List<int> Ints(string key) => Items(key).Select(x => int.TryParse(x, out int i) ? i : -1).Where(i => i >= 0).ToList();
	}

	public static class StandInServer
	{
		static HttpListener listener;
		static readonly object life = new();

		public static string BaseUrl { get; private set; }

		// Test controls: the players (fields are writable), and the ad sections (data/ad-on.json when on, the default).
		public static List<PlayerState> Players { get { lock (State.Gate) return State.All; } }
		public static bool AdsOn { get; set; } = true;
		public static IReadOnlyDictionary<Guid, D> Puzzles => Data.Puzzles;

		public static string Start(int port = 0)
		{
			lock (life)
			{
				if (listener != null) return BaseUrl;
				if (Data.Dir == null)
				{
					string dir = Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "GameServerData");
					Data.Load(Directory.Exists(dir) ? dir : Path.Combine(AppContext.BaseDirectory, "GameServerData"));
				}
				lock (State.Gate) State.Clear();
				for (int tries = 0; ; tries++)
				{
					int p = port;
					if (p == 0)
					{
						var probe = new TcpListener(IPAddress.Loopback, 0);
						probe.Start();
						p = ((IPEndPoint)probe.LocalEndpoint).Port;
						probe.Stop();
					}
					var l = new HttpListener();
					l.Prefixes.Add($"http://127.0.0.1:{p}/");
					try { l.Start(); }
					catch (HttpListenerException) when (port == 0 && tries < 10) { continue; }
					listener = l;
					BaseUrl = $"http://127.0.0.1:{p}/";
					new Thread(() => Serve(l)) { IsBackground = true, Name = "GameServer" }.Start();
					return BaseUrl;
				}
			}
		}

		public static void Stop()
		{
			lock (life)
			{
				listener?.Close();
				listener = null;
			}
		}

		static void Serve(HttpListener l)
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception e) { Console.Error.WriteLine("[GameServer] " + e.Message); ctx.Response.Abort(); }
			}
		}

		static void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/'), key = path.ToLowerInvariant();
			var res = ctx.Response;
			byte[] body = Array.Empty<byte>();
			res.ContentType = "application/json; charset=utf-8";
			if (ctx.Request.HttpMethod != "POST")
			{
				string bundle = key.StartsWith("bundles/") ? key.Substring(8).Replace(".cody", "").Replace("@1x", "") : "";
				if (key == "generate_204") res.StatusCode = 204;
				else if (key.StartsWith("img/"))
				{
					res.ContentType = "image/png";
					body = File.ReadAllBytes(Path.Combine(Data.Dir, "placeholder.png"));
				}
				else if (bundle.StartsWith("mundo") && int.TryParse(bundle.Substring(5), out int n) && n >= 1 && n <= Data.Mundos.Values.Max(w => w.Count))
				{
					// Each world's bundle is world 1's blank one, its files named for world n.
					res.ContentType = "application/octet-stream";
					var zip = new MemoryStream();
					using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
						foreach (string file in Directory.GetFiles(Path.Combine(Data.Dir, "bundles", "mundo1")))
						{
							using var entry = archive.CreateEntry(Path.GetFileName(file).Replace("1.", n + ".")).Open();
							byte[] bytes = File.ReadAllBytes(file);
							entry.Write(file.EndsWith(".json") ? Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(bytes).Replace("1.png", n + ".png")) : bytes);
						}
					body = zip.ToArray();
				}
				else res.StatusCode = 404;
			}
			else
			{
				var form = new Form();
				foreach (string pair in new StreamReader(ctx.Request.InputStream).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string Un(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
					form[Un(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Un(pair.Substring(eq + 1));
				}
				L records;
				lock (State.Gate) records = Route(key, form);
				body = Encoding.UTF8.GetBytes(Data.Json(new D { ["Ok"] = records != null, ["Status"] = records != null ? 0 : 1,
					["Message"] = "", ["Records"] = records ?? new L() }, BaseUrl));
			}
			res.ContentLength64 = body.Length;
			res.OutputStream.Write(body);
			res.Close();
		}

		static L Route(string key, Form f)
		{
			try
			{
				if (Open.TryGetValue(key, out var open)) return open(f);
				if (!Auth.TryGetValue(key, out var auth) || f.G("token") == Guid.Empty) return null;
				return auth(f, State.ByToken(f.G("token")));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine($"[GameServer] {key}: {e.Message}");
				return null;
			}
		}

		static L One(object record) => new L { record };

		static string Loc(Form f) => Data.LocaleOf(f.G("lang")) ?? (Data.LangOf(f.S("androidLang")) != null ? f.S("androidLang") : "en");

		static Guid Lang(string loc) => Guid.Parse(Data.LangOf(loc));

		static string Enc(object o) => Data.Encrypt(Data.Json(o, BaseUrl));

		static int Price => Convert.ToInt32(((D)Data.Config["Global"])["PowerupPrice"]);

		static D Ad => AdsOn ? Data.AdOn : (D)Data.Config["Ad"];

		static D PR(PlayerState p) => new D {
			["NextReward"] = (int)Math.Max(0, Math.Ceiling((p.NextRewardAt - DateTime.UtcNow).TotalSeconds)),
			["DailyRewardAmount"] = p.DailyRewardAmount, ["Coins"] = p.Coins, ["Buyer"] = false,
			["SubscriptionExpiration"] = 0, ["SubscriptionFreeTrialAvailable"] = p.SubscriptionFreeTrialAvailable };

		static D Prog(Progress g, string loc) => new D {
			["Language"] = Data.LangOf(loc), ["Mundo"] = g.Mundo, ["GrupoDeFases"] = g.GrupoDeFases,
			["Versao"] = 0, ["Fases"] = g.Fases.ToList() };   // Versao stays 0: a higher one makes the client wipe and restart

		static L Achievements(PlayerState p, string loc) => Data.Achievements.Cast<D>().Select(a => {
			string id = (string)a["Identificador"];
			int meta = Convert.ToInt32(a["Meta"]), n = Math.Min(meta, p.AchievementCounts.GetValueOrDefault(id));
			bool claimed = p.AchievementsClaimed.Contains(id);
			return (object)new D {
				["Id"] = Data.Id("achievement/" + id).ToString(), ["Identificador"] = id, ["Nome"] = Data.Copy(a["Nome"], loc),
				["Descricao"] = Data.Copy(a["Descricao"], loc), ["Progresso"] = n, ["Meta"] = meta, ["Claimed"] = claimed,
				["DisplayBeforeEarned"] = a["DisplayBeforeEarned"], ["ShowNotification"] = false,
				["Claimable"] = n >= meta && !claimed, ["CoinsReward"] = a["CoinsReward"] };
		}).ToList();

		static D Pack(Guid id) => Data.Packs.Values.SelectMany(x => x).First(x => (string)x["Id"] == id.ToString());

		static D PackProgress(PlayerState p, Guid pack) => new D {
			["Pack"] = pack.ToString(), ["Comprado"] = false, ["Completo"] = p.PacksComplete.Contains(pack),
			["Fases"] = (p.Packs.TryGetValue(pack, out var g) ? g.Fases : new List<int>()).ToList() };

		static L Fases(object groupOrPack) => (L)((D)groupOrPack)["Fases"];

		static D Mundo(Form f) => Data.Mundos[Loc(f)][f.I("mundo") - 1];

		static D Puzzle(object fase) => Data.Puzzles[Guid.Parse((string)((D)fase)["Puzzle"])];

		static D Invite(PlayerState p) => new D {
			["Active"] = true, ["PlayersAccepted"] = p.InvitesAccepted, ["HasInvitedReward"] = p.InvitedRewardDue,
			["Url"] = "{base}invite?invite=" + p.Id.ToString("N") };

		// A friend who plays on no device here: the progress of data/friends.json, if any.
		static Progress Friend(string id) => Data.Friends.TryGetValue(id, out var o) && o is D g ? new Progress {
			Mundo = Convert.ToInt32(g["Mundo"]), GrupoDeFases = Convert.ToInt32(g["GrupoDeFases"]), Fases = ((L)g["Fases"]).Select(Convert.ToInt32).ToList() } : new Progress();

		static L AddCoins(PlayerState p, int coins)
		{
			p.Coins += coins;
			return One(PR(p));
		}

		// Paths (lower-cased) that need no player.
		static readonly Dictionary<string, Func<Form, L>> Open = new()
		{
			["language/list"] = f => Data.Languages,
			["texto/list"] = f => Data.Strings,
			["country/list"] = f => Data.Countries,
			["config"] = f => {
				var config = (D)Data.Copy(Data.Config);
				config["Ad"] = Ad;
				return One(config);
			},
			["config/checkversion"] = f => One(new D { ["MustUpdate"] = false, ["Message"] = "" }),
			["puzzle/mundoresumo"] = f => One(new D {
				["MundosResumos"] = Data.Mundos.Values.SelectMany(w => w).Select(m => (object)new D {
					["Id"] = m["Id"], ["Language"] = m["Language"], ["Numero"] = m["Numero"], ["Nome"] = m["Nome"], ["Versao"] = m["Versao"] }).ToList(),
				["Countdowns"] = Data.Languages.Cast<D>().Select(l => (object)new D {
					["Language"] = l["Id"], ["Seconds"] = 7 * 86400, ["NovosMundos"] = false }).ToList(),
				["MundosAssets"] = Data.Mundos["en"].Select(m => (object)new D {
					["Numero"] = m["Numero"], ["Versao"] = m["Versao"], ["Url"] = "{base}bundles/mundo" + m["Numero"] }).ToList() }),
			["hometematica/"] = f => new L(),
			["localnotification/list"] = f => (L)Data.Copy(Data.Notifications, Loc(f)),
			["pack/modalnovospacks"] = f => new L(),
			["analytics/tracka"] = f => new L(),
			["player/login"] = f => {
				string fb = f.S("fbAccessToken");
				var p = State.Login(f.S("deviceId"), fb.StartsWith("fb-token-") ? fb.Substring(9) : fb);
				var record = PR(p);
				record.Remove("Buyer");
				record["Id"] = p.Id.ToString();
				record["Token"] = p.Token.ToString();
				record["FacebookId"] = p.FacebookId;
				return One(record);
			},
		};

		// Paths that post a token: the handler gets its player.
		static readonly Dictionary<string, Func<Form, PlayerState, L>> Auth = new()
		{
			["player/appaberto"] = (f, p) => One(PR(p)),
			["player/getpuzzlesettings"] = (f, p) => One(new D { ["Dificuldade"] = p.Dificuldade }),
			["gdpr/get"] = (f, p) => One(new D { ["Show"] = false }),
			["gdpr/accept"] = (f, p) => One(new D { ["Show"] = false }),
			["grupoab/get"] = (f, p) => One(p.GrupoAB),
			["dna/get"] = (f, p) => One(p.Dna),
			["dna/track"] = (f, p) => One(p.Dna),
			["achievement/list"] = (f, p) => Achievements(p, Loc(f)),
			["product/list"] = (f, p) => (L)Data.Copy(Data.Products, Loc(f)),
			["promo/get"] = (f, p) => Data.Promos.Take(1).ToList(),
			["promo/iniciar"] = (f, p) => Data.Promos.Count > 0 ? Data.Promos.Take(1).ToList() : null,
			["puzzle/getmundo"] = (f, p) => {
				var mundo = Mundo(f);
				return new L { Enc(mundo), Enc(((L)mundo["GruposDeFases"]).SelectMany(Fases).Select(x => (object)Puzzle(x)).ToList()) };
			},
			["puzzle/get"] = (f, p) => One(Enc(Puzzle(Fases(((L)Mundo(f)["GruposDeFases"])[f.I("grupo")])[f.I("fase")]))),
			["puzzle/getpackpuzzle"] = (f, p) => One(Enc(Puzzle(Fases(Pack(f.G("pack")))[f.I("fase")]))),
			["puzzle/ratecifra"] = (f, p) => new L(),
			["pack/collections"] = (f, p) => One(new D {
				["Collections"] = new L { Data.Collections[Loc(f)] },
				["Progressos"] = Data.Packs[Loc(f)].Select(x => (object)PackProgress(p, Guid.Parse((string)x["Id"]))).ToList() }),
			["pack/pack"] = (f, p) => {
				var pack = Pack(f.G("pack"));
				return One(Enc(new D { ["Pack"] = pack, ["Progresso"] = PackProgress(p, f.G("pack")),
					["Puzzles"] = Fases(pack).Select(x => (object)Puzzle(x)).ToList() }));
			},
			["pack/completarpackfases"] = (f, p) => {
				var pack = Pack(f.G("pack"));
				var g = p.Packs.TryGetValue(f.G("pack"), out var known) ? known : p.Packs[f.G("pack")] = new Progress();
				g.Fases = g.Fases.Union(f.Ints("fases")).ToList();
				if (f.S("comp") == "True" || g.Fases.Count >= Fases(pack).Count) p.PacksComplete.Add(f.G("pack"));
				return One(PackProgress(p, f.G("pack")));
			},
			["player/progresso"] = (f, p) => One(Prog(p.ProgressIn(Lang(Loc(f))), Loc(f))),
			["player/salvarprogresso"] = (f, p) => {
				// The further of the two wins; on the same group the stages done are merged.
				var g = p.ProgressIn(Lang(Loc(f)));
				var sent = new Progress { Mundo = f.I("mundo"), GrupoDeFases = f.I("grupo"), Fases = f.Ints("fases") };
				if (sent.Rank > g.Rank) p.Progress[Lang(Loc(f))] = g = sent;
				else if (sent.Rank == g.Rank) g.Fases = g.Fases.Union(sent.Fases).ToList();
				return One(Prog(g, Loc(f)));
			},
			["player/resetarprogresso"] = (f, p) => One(Prog(p.Progress[Lang(Loc(f))] = new Progress(), Loc(f))),
			["player/consume"] = (f, p) => {
				if (p.Coins < Price) return null;
				p.PowerupsUsed++;
				return AddCoins(p, -Price);
			},
			["player/consumeoffline"] = (f, p) => {
				// Uses made offline are already spent on the device: charged as far as the coins go.
				int n = Math.Min(f.Items("puzzles").Count, p.Coins / Price);
				p.PowerupsUsed += n;
				return AddCoins(p, -n * Price);
			},
			["player/claimreward"] = (f, p) => {
				if (DateTime.UtcNow < p.NextRewardAt) return null;
				p.NextRewardAt = DateTime.UtcNow.AddHours(24);
				p.Coins += p.DailyRewardAmount;
				return One(new D { ["Player"] = PR(p), ["Coins"] = p.DailyRewardAmount });
			},
			["player/getalgoritmodepropagacao"] = (f, p) => One(0),
			["player/atualizaralgoritmodepropagacao"] = (f, p) => One(new D {
				["Propagacao"] = new D { ["IndiceAlgoritmoDePropagacao"] = 0 }, ["Player"] = PR(p) }),
			["player/respondermodalfeedback"] = (f, p) => new L(),
			["product/purchase"] = (f, p) => One(new D { ["ComprouAlgo"] = false, ["Player"] = PR(p), ["Dna"] = p.Dna }),
			["achievement/track"] = (f, p) => {
				// An achievement that this call completes is flagged for the game's notification.
				var done = Achievements(p, Loc(f)).Cast<D>().Where(a => (bool)a["Claimable"]).Select(a => a["Id"]).ToList();
				foreach (string root in f.Items("identificadores"))
					foreach (D a in Data.Achievements)
						if ((string)a["Identificador"] == root || ((string)a["Identificador"]).StartsWith(root + "."))
							p.AchievementCounts[(string)a["Identificador"]] = p.AchievementCounts.GetValueOrDefault((string)a["Identificador"]) + 1;
				var list = Achievements(p, Loc(f));
				foreach (D a in list) a["ShowNotification"] = (bool)a["Claimable"] && !done.Contains(a["Id"]);
				return list;
			},
			["achievement/claimreward"] = (f, p) => {
				var a = Achievements(p, Loc(f)).Cast<D>().First(x => (string)x["Id"] == f.G("achievement").ToString());
				if (!(bool)a["Claimable"]) return null;
				p.AchievementsClaimed.Add((string)a["Identificador"]);
				p.Coins += Convert.ToInt32(a["CoinsReward"]);
				return One(new D { ["Achievements"] = Achievements(p, Loc(f)), ["Player"] = PR(p) });
			},
			["facebook/friends"] = (f, p) => f.Items("facebookIds").Select(id => (object)new D {
				["FacebookId"] = id, ["Progresso"] = Prog(State.ByFacebook(id)?.ProgressIn(Lang(Loc(f))) ?? Friend(id), Loc(f)) }).ToList(),
			["ad/claim"] = (f, p) => AddCoins(p, f.I("coins")),
			["ad/claimddr"] = (f, p) => AddCoins(p, p.DailyRewardAmount),
			["ad/claimft"] = (f, p) => AddCoins(p, Convert.ToInt32(((D)Ad["FreeTokens"])["Nrt"])),
			["ad/shouldshowrewarded"] = (f, p) => One(AdsOn),
			["analytics/track"] = (f, p) => new L(),
			["analytics/device"] = (f, p) => new L(),
			["share/appinviterefresh"] = (f, p) => One(Invite(p)),
			["share/appinviteaccept"] = (f, p) => {
				var from = State.ByInvite(f.S("invite"));
				if (from != null && from != p && !p.Invited)
				{
					from.InvitesAccepted++;
					p.Invited = p.InvitedRewardDue = true;
				}
				return One(Invite(p));
			},
			["share/appinviteclaim"] = (f, p) => {
				int friends = p.InvitesAccepted, coins = friends * Convert.ToInt32(((D)Data.Config["Global"])["FacebookAppInviteCoinsReward"]);
				p.InvitesAccepted = 0;
				p.Coins += coins;
				return One(new D { ["Player"] = PR(p), ["AppInvite"] = Invite(p), ["Coins"] = coins, ["Friends"] = friends });
			},
			["share/appinviteclaiminvited"] = (f, p) => {
				int coins = p.InvitedRewardDue ? Convert.ToInt32(((D)Data.Config["Global"])["FacebookAppInviteCoinsReward"]) : 0;
				p.InvitedRewardDue = false;
				p.Coins += coins;
				return One(new D { ["Player"] = PR(p), ["AppInvite"] = Invite(p), ["Coins"] = coins });
			},
		};
	}
}
