// Stand-in for the game's server: each player's state, in memory only (gone when the server stops).
// Tests read and change it through StandInServer.Players (coins, NextRewardAt, Progress, Dna...).
using System;
using System.Collections.Generic;
using System.Linq;
using D = System.Collections.Generic.Dictionary<string, object>;

namespace GameServer
{
	public class Progress
	{
		public int Mundo = 1, GrupoDeFases;
		public List<int> Fases = new();
		public int Rank => Mundo * 1000 + GrupoDeFases;
	}

	public class PlayerState
	{
		public Guid Id, Token;
		public string FacebookId = "";
		public int Coins, DailyRewardAmount, PowerupsUsed, Dificuldade;
		public DateTime NextRewardAt;                                    // UTC; the daily reward is refused before it
		public bool SubscriptionFreeTrialAvailable;
		public D Dna, GrupoAB;
		public readonly Dictionary<Guid, Progress> Progress = new();      // by Language Id
		public readonly Dictionary<string, int> AchievementCounts = new(); // by Identificador
		public readonly HashSet<string> AchievementsClaimed = new();
		public readonly Dictionary<Guid, Progress> Packs = new();         // by pack Id: only Fases is used
		public readonly HashSet<Guid> PacksComplete = new();
		public int InvitesAccepted;                                      // friends who accepted, not yet claimed
		public bool Invited, InvitedRewardDue;

		public Progress ProgressIn(Guid lang) => Progress.TryGetValue(lang, out var g) ? g : Progress[lang] = new Progress();
	}

	public static class State
	{
		public static readonly object Gate = new();
		static readonly Dictionary<Guid, PlayerState> byToken = new();
		static readonly Dictionary<string, PlayerState> byDevice = new();

		public static List<PlayerState> All => byToken.Values.ToList();

		public static void Clear()
		{
			byToken.Clear();
			byDevice.Clear();
		}

		// Token = the Id with each byte XOR 0x5A: a token the client kept from an earlier run of the
		// server gets its player (with the same Id) back, fresh.
		static Guid Flip(Guid g) => new Guid(g.ToByteArray().Select(b => (byte)(b ^ 0x5A)).ToArray());

		public static PlayerState ByToken(Guid token)
		{
			if (byToken.TryGetValue(token, out var p)) return p;
			var n = Data.NewPlayer;
			p = new PlayerState {
				Id = Flip(token), Token = token, Coins = Convert.ToInt32(n["Coins"]),
				DailyRewardAmount = Convert.ToInt32(n["DailyRewardAmount"]), Dificuldade = Convert.ToInt32(n["Dificuldade"]),
				NextRewardAt = DateTime.UtcNow.AddSeconds(Convert.ToInt32(n["NextRewardSeconds"])),
				SubscriptionFreeTrialAvailable = (bool)n["SubscriptionFreeTrialAvailable"],
				Dna = (D)Data.Copy(n["Dna"]), GrupoAB = (D)Data.Copy(n["GrupoAB"]) };
			return byToken[token] = p;
		}

		static PlayerState Named(string name) => ByToken(Flip(Data.Id(name)));

		public static PlayerState ByDevice(string device) =>
			byDevice.TryGetValue(device, out var p) ? p : byDevice[device] = Named("player/" + device);

		// With a Facebook id: the player bound to it; the device's player is bound to it if it has none,
		// else merged into it (coins and the further progress move over) and the device now maps to it.
		public static PlayerState Login(string device, string facebookId)
		{
			var p = ByDevice(device);
			if (facebookId == "" || p.FacebookId == facebookId) return p;
			var fb = byToken.Values.FirstOrDefault(x => x.FacebookId == facebookId);
			if (fb == null && p.FacebookId == "")
			{
				p.FacebookId = facebookId;
				return p;
			}
			fb ??= Named("facebook/" + facebookId);
			fb.FacebookId = facebookId;
			fb.Coins += p.Coins;
			p.Coins = 0;
			foreach (var kv in p.Progress)
				if (kv.Value.Rank > fb.ProgressIn(kv.Key).Rank) fb.Progress[kv.Key] = kv.Value;
			return byDevice[device] = fb;
		}

		public static PlayerState ByFacebook(string facebookId) => byToken.Values.FirstOrDefault(x => x.FacebookId == facebookId);

		public static PlayerState ByInvite(string code) => byToken.Values.FirstOrDefault(x => x.Id.ToString("N") == code);
	}
}
