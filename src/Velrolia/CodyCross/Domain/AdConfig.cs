/*
 * Holds ad settings that are built from a parsed JSON dictionary and stored with LiteDB. The root
 * AdConfig owns one object per placement plus banner, interstitial and rewarded impression
 * settings. Its parameterless constructor fills every slot with zeroed, inactive defaults. The
 * dictionary constructor chains to it, then replaces each slot by passing the matching
 * sub-dictionary to that class's own dictionary constructor. Every JSON constructor reads its keys
 * with the dictionary indexer, so a missing key throws KeyNotFoundException instead of falling
 * back to the default. Apart from construction, the only logic is GetCooldownToUse, which picks a
 * cooldown from a token count and a view count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LiteDB;

using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Domain
{
	public class AdConfig
	{
		public AdConfig()
		{
			// Id is fixed at 1, so under LiteDB's Id convention every AdConfig instance carries
			// the same document key.
			Id = 1;
			PuzzleComplete = new PlacementPuzzleCompleteAdConfig();
			PuzzleStart = new PlacementPuzzleStartAdConfig();
			BackFromPuzzle = new PlacementBackFromPuzzleAdConfig();
			DoubleDailyReward = new PlacementDoubleDailyRewardAdConfig();
			FreeTokens = new PlacementFreeTokensAdConfig();
			PuzzleBanner = new PlacementPuzzleBannerAdConfig();
			Interstitial = new InterstitialConfig();
			Rewarded = new RewardedConfig();
			Banner = new BannerConfig();
		}

		public AdConfig(Dictionary<string, object> json) : this()
		{
			// Each of these keys must map to a JSON object, because its value is handed to
			// AsDictionary and then to the nested class's JSON constructor.
			PuzzleComplete = new PlacementPuzzleCompleteAdConfig (json ["PuzzleComplete"].AsDictionary ());
			PuzzleStart = new PlacementPuzzleStartAdConfig (json ["PuzzleStart"].AsDictionary ());
			BackFromPuzzle = new PlacementBackFromPuzzleAdConfig (json ["BackFromPuzzle"].AsDictionary ());
			DoubleDailyReward = new PlacementDoubleDailyRewardAdConfig (json ["DoubleDailyReward"].AsDictionary ());
			FreeTokens = new PlacementFreeTokensAdConfig (json ["FreeTokens"].AsDictionary ());
			PuzzleBanner = new PlacementPuzzleBannerAdConfig (json ["PuzzleBanner"].AsDictionary ());
			Banner = new BannerConfig (json ["Banner"].AsDictionary ());
			Interstitial = new InterstitialConfig (json ["Interstitial"].AsDictionary ());
			Rewarded = new RewardedConfig (json ["Rewarded"].AsDictionary ());
		}

		public int Id { get; set;}
		public PlacementPuzzleCompleteAdConfig PuzzleComplete { get; set;}
		public PlacementPuzzleStartAdConfig PuzzleStart { get; set;}
		public PlacementBackFromPuzzleAdConfig BackFromPuzzle { get; set;}
		public PlacementDoubleDailyRewardAdConfig DoubleDailyReward { get; set;}
		public PlacementFreeTokensAdConfig FreeTokens { get; set;}
		public PlacementPuzzleBannerAdConfig PuzzleBanner { get; set;}
		public BannerConfig Banner { get; set;}
		public InterstitialConfig Interstitial { get; set;}
		public RewardedConfig Rewarded { get; set;}

		public class PlacementPuzzleCompleteAdConfig
		{
			public PlacementPuzzleCompleteAdConfig()
			{
				Googler = new PuzzleCompleteAdValuesConfig ();
				NotGoogler = new PuzzleCompleteAdValuesConfig();
			}

			public PlacementPuzzleCompleteAdConfig(Dictionary<string, object> json) : this()
			{
				// The "Gl" and "NGl" objects fill Googler and NotGoogler, two value sets of
				// identical shape parsed by the same constructor.
				Googler = new PuzzleCompleteAdValuesConfig (json ["Gl"].AsDictionary ());
				NotGoogler = new PuzzleCompleteAdValuesConfig (json ["NGl"].AsDictionary ());
			}

			public PuzzleCompleteAdValuesConfig Googler { get; set;}
			public PuzzleCompleteAdValuesConfig NotGoogler {get; set;}

			[BsonIgnore]
			public List<string> Values {get; set;}
		}

		public class PuzzleCompleteAdValuesConfig
		{
			public PuzzleCompleteAdValuesConfig()
			{
				// With Active false and every counter at 0, a default-built value set describes an
				// inactive placement.
				Active = false;

				CpvAcmDoThr = 0;
				CpvAbxDoThr = 0;
				NdrVistosParaAtingirThr = 0;
				VarValMinGanho = 0;
				VarValMaxGanho = 0;
				MinDeSaldoPvaSemGastarPwp = 0;
				MinRwd = 0;
				MaxRwd = 0;

				RwdCasoMinDeSaldo = 0;
				CpvCasoMinDeSaldo = 0;
			}

			public PuzzleCompleteAdValuesConfig(Dictionary<string, object> json) : this()
			{
				// Every key read here has the same name as the property it fills.
				Active = json["Active"].AsBoolean();
				NdrVistosParaAtingirThr = json["NdrVistosParaAtingirThr"].AsInt();
				CpvAcmDoThr = json["CpvAcmDoThr"].AsInt();
				CpvAbxDoThr = json["CpvAbxDoThr"].AsInt();
				VarValMinGanho = json["VarValMinGanho"].AsInt();
				VarValMaxGanho = json["VarValMaxGanho"].AsInt();
				MinDeSaldoPvaSemGastarPwp = json["MinDeSaldoPvaSemGastarPwp"].AsInt();
				MinRwd = json["MinRwd"].AsInt();
				MaxRwd = json["MaxRwd"].AsInt();
				RwdCasoMinDeSaldo = json["RwdCasoMinDeSaldo"].AsInt();
				CpvCasoMinDeSaldo = json["CpvCasoMinDeSaldo"].AsInt();
			}

			public bool Active {get;set;}

			public int CpvAcmDoThr {get;set;}
			public int CpvAbxDoThr {get;set;}
			public int NdrVistosParaAtingirThr {get;set;}
			public int VarValMinGanho {get;set;}
			public int VarValMaxGanho {get;set;}
			public int MinDeSaldoPvaSemGastarPwp {get;set;}
			public int MinRwd {get;set;}
			public int MaxRwd {get;set;}
			public int RwdCasoMinDeSaldo {get;set;}
			public int CpvCasoMinDeSaldo {get;set;}
		}

		public class PlacementPuzzleStartAdConfig
		{
			public PlacementPuzzleStartAdConfig()
			{
				Active = false;
				Cpv = 0;
				Rwd = 0;
				Dnt = 0;
				TdeMin = 0;
				TdeMax = 0;
				NrDeVezesParaSkipar = 0;
				NrDeDiasQueNaoMostra = 0;

				NrDeVezesParaMostrarCasoZeroCoinsAposSkip = 0;
				CooldownCasoZeroCoinsAposSkip = 0;
			}

			public PlacementPuzzleStartAdConfig (Dictionary<string, object> json) : this()
			{
				Active = json["Active"].AsBoolean();
				Cpv = json["Cpv"].AsInt();
				Rwd = json["Rwd"].AsInt();
				Dnt = json["Dnt"].AsInt();
				TdeMin = json["TdeMin"].AsInt();
				TdeMax = json["TdeMax"].AsInt();
				NrDeVezesParaSkipar = json["NrDeVezesParaSkipar"].AsInt();
				NrDeDiasQueNaoMostra = json["NrDeDiasQueNaoMostra"].AsInt();

				// Unlike the fields above, these two properties are read from abbreviated keys, so
				// the JSON key does not follow from the property name.
				NrDeVezesParaMostrarCasoZeroCoinsAposSkip = json["NrDVPMCZCAS"].AsInt();
				CooldownCasoZeroCoinsAposSkip = json["CCZCAS"].AsInt();
			}

			public bool Active {get;set;}

			public int Cpv {get;set;}
			public int Rwd {get;set;}
			public int Dnt {get;set;}
			public int TdeMin {get;set;}
			public int TdeMax {get;set;}
			public int NrDeVezesParaSkipar {get;set;}
			public int NrDeDiasQueNaoMostra {get;set;}

			public int NrDeVezesParaMostrarCasoZeroCoinsAposSkip {get;set;}
			public int CooldownCasoZeroCoinsAposSkip {get;set;}
		}

		public class PlacementBackFromPuzzleAdConfig
		{
			public PlacementBackFromPuzzleAdConfig()
			{
				Active = false;
				Tde = 0;
			}

			public PlacementBackFromPuzzleAdConfig (Dictionary<string, object> json) : this()
			{
				Active = json["Active"].AsBoolean();
				Tde = json["Tde"].AsInt();
			}

			public bool Active {get;set;}
			public int Tde {get;set;}
		}

		public class PlacementDoubleDailyRewardAdConfig
		{
			public PlacementDoubleDailyRewardAdConfig()
			{
				Active = false;
				NrDeVezesParaSkipar = 0;
				NrDeDiasQueNaoMostra = 0;
				NrDeTentativas = 0;
			}

			public PlacementDoubleDailyRewardAdConfig (Dictionary<string, object> json) : this()
			{
				Active = json["Active"].AsBoolean();
				// All three counters come from short keys (Nrvs, Nrdnm, Nrdt) rather than from
				// their property names.
				NrDeVezesParaSkipar = json["Nrvs"].AsInt();
				NrDeDiasQueNaoMostra = json["Nrdnm"].AsInt();
				NrDeTentativas = json["Nrdt"].AsInt();
			}

			public bool Active {get;set;}
			public int NrDeVezesParaSkipar {get;set;}
			public int NrDeDiasQueNaoMostra {get;set;}
			public int NrDeTentativas {get;set;}
		}

		public class PlacementFreeTokensAdConfig
		{
			public PlacementFreeTokensAdConfig()
			{
				Active = false;

				LimiteDeVideosDiario = 0;
				BadgeModalOutOfTokensActive = false;
				BadgeMenuTopActive = false;

				NrDeTokens = 0;
				PuzzleMinParaVerBadgeNoGameplay = 0;
				MaxDeTokensParaVer = 0;
				NumeroDePuzzlesChangeBadgeMapa = 0;
				MinDeTokensParaEsconderBadge = 0;
				NumeroDePuzzlesSemUsarParaEsconderBadge = 0;
				TokensThresholdForCooldownRangeMin = 0;
				TokensThresholdForCooldownRangeMax = 0;
				// The three cooldown lists start empty rather than null, so GetCooldownToUse can
				// read Count on a default-built instance and return 0.
				CooldownValuesUnderThresholdRangeMin = new List<int>();
				CooldownValuesInThresholdRange = new List<int>();
				CooldownValuesAboveThresholdRangeMax = new List<int>();
				TempoDeEsperaCasoNoFill = 0;
			}

			public PlacementFreeTokensAdConfig (Dictionary<string, object> json) : this()
			{
				Active = json["Active"].AsBoolean();

				LimiteDeVideosDiario = json["Lvd"].AsInt();
				BadgeModalOutOfTokensActive = json["Bmoot"].AsBoolean();
				BadgeMenuTopActive = json["Bmt"].AsBoolean();

				NrDeTokens = json["Nrt"].AsInt();
				PuzzleMinParaVerBadgeNoGameplay = json["Pminpvbng"].AsInt();
				MaxDeTokensParaVer = json["Maxtpv"].AsInt();
				NumeroDePuzzlesChangeBadgeMapa = json["Ndpcbm"].AsInt();
				MinDeTokensParaEsconderBadge = json["Mdtpeb"].AsInt();
				NumeroDePuzzlesSemUsarParaEsconderBadge = json["Ndpsupeb"].AsInt();
				TokensThresholdForCooldownRangeMin = json["Ttfcrmin"].AsInt();
				TokensThresholdForCooldownRangeMax = json["Ttfcrmax"].AsInt();
				// Each element is converted with AsInt and appended in JSON order, and
				// GetCooldownToUse indexes the lists by that order.
				foreach(var value in json["Cvutrmin"].AsList())
				{
					CooldownValuesUnderThresholdRangeMin.Add(value.AsInt());
				}
				foreach(var value in json["Cvitr"].AsList())
				{
					CooldownValuesInThresholdRange.Add(value.AsInt());
				}
				foreach(var value in json["Cvatrmax"].AsList())
				{
					CooldownValuesAboveThresholdRangeMax.Add(value.AsInt());
				}
				TempoDeEsperaCasoNoFill = json["Tdecnf"].AsInt();
			}

			public bool Active {get;set;}

			public int LimiteDeVideosDiario {get;set;}
			public bool BadgeModalOutOfTokensActive {get;set;}
			public bool BadgeMenuTopActive {get;set;}

			public int NrDeTokens {get;set;}
			public int PuzzleMinParaVerBadgeNoGameplay {get;set;}
			public int MaxDeTokensParaVer {get;set;}
			public int NumeroDePuzzlesChangeBadgeMapa {get;set;}
			public int MinDeTokensParaEsconderBadge {get;set;}
			public int NumeroDePuzzlesSemUsarParaEsconderBadge {get;set;}
			public int TokensThresholdForCooldownRangeMin { get; set; }
			public int TokensThresholdForCooldownRangeMax { get; set; }
			public List<int> CooldownValuesUnderThresholdRangeMin { get; set; }
			public List<int> CooldownValuesInThresholdRange { get; set; }
			public List<int> CooldownValuesAboveThresholdRangeMax { get; set; }
			public int TempoDeEsperaCasoNoFill { get; set; }

			/// <summary>
			/// Chooses one of the three cooldown lists by comparing tokens with the two thresholds,
			/// then indexes that list by adViews - 1, so the first view uses element 0. The
			/// under-threshold test runs first, so if the min threshold is not below the max, a
			/// count that meets both conditions picks the under list. A view count past the end of
			/// the list repeats the last element, and adViews of 0 or less, or an empty list, yield
			/// 0. Example: with thresholds 2 and 10, tokens 5 and adViews 3, the in-range list [30,
			/// 60] gives index 2, which is past the end, so 60 is returned.
			/// </summary>
			public int GetCooldownToUse(int tokens, int adViews)
			{
				var index = adViews - 1;

				var cooldowns = new List<int>();
				if(tokens <= TokensThresholdForCooldownRangeMin)
				{
					cooldowns = CooldownValuesUnderThresholdRangeMin;
				}
				else if(tokens >= TokensThresholdForCooldownRangeMax)
				{
					cooldowns = CooldownValuesAboveThresholdRangeMax;
				}
				else
				{
					cooldowns = CooldownValuesInThresholdRange;
				}

				if(index < 0 || cooldowns.Count <= 0)
				{
					return 0;
				}

				if(cooldowns.Count <= index)
				{
					return cooldowns[cooldowns.Count - 1];
				}
				else
				{
					return cooldowns[index];
				}
			}
		}

		public class PlacementPuzzleBannerAdConfig
		{
			public PlacementPuzzleBannerAdConfig()
			{
				Active = false;
			}

			public PlacementPuzzleBannerAdConfig (Dictionary<string, object> json) : this()
			{
				Active = json["Active"].AsBoolean();
			}

			public bool Active {get;set;}
		}

		public class InterstitialConfig
		{
			public InterstitialConfig()
			{
				Impressions = new List<List<AdUnitConfig>>();
			}

			public InterstitialConfig(Dictionary<string, object> json)
			{
				// Impressions is a list of lists: each outer JSON entry must itself be an array,
				// and each inner element is an object turned into an AdUnitConfig, with JSON order
				// kept at both levels. This constructor does not chain to the default one because
				// it assigns its only property directly.
				Impressions = json["Impressions"].AsList().Select(x => x.AsList().Select(y => new AdUnitConfig(y.AsDictionary())).ToList()).ToList();
			}

			public List<List<AdUnitConfig>> Impressions {get;set;}
		}

		public class RewardedConfig
		{
			public RewardedConfig()
			{
				Impressions = new List<List<AdUnitConfig>>();
			}

			public RewardedConfig(Dictionary<string, object> json)
			{
				// Parsed the same way as the interstitial impressions, from an array of arrays of
				// ad unit objects.
				Impressions = json["Impressions"].AsList().Select(x => x.AsList().Select(y => new AdUnitConfig(y.AsDictionary())).ToList()).ToList();
			}

			public List<List<AdUnitConfig>> Impressions {get;set;}
		}

		public class BannerConfig
		{
			public BannerConfig()
			{
				Impressions = new List<List<AdUnitConfig>>();
			}

			public BannerConfig(Dictionary<string, object> json)
			{
				// Parsed the same way as the interstitial impressions, from an array of arrays of
				// ad unit objects.
				Impressions = json["Impressions"].AsList().Select(x => x.AsList().Select(y => new AdUnitConfig(y.AsDictionary())).ToList()).ToList();
			}

			public List<List<AdUnitConfig>> Impressions {get;set;}
		}

		public class AdUnitConfig
		{
			public AdUnitConfig()
			{
				Server = string.Empty;
				Value = string.Empty;
				// Without JSON, Timeout is -1, the strings are empty and Settings is an empty
				// dictionary.
				Timeout = -1;
				Settings = new Dictionary<string, string>();
			}

			public AdUnitConfig(Dictionary<string, object> json)
			{
				Server = json["Server"].AsString();
				Value = json["Value"].AsString();
				Timeout = json["Timeout"].AsInt();
				// Settings values of any JSON type are flattened to strings with ToString, so
				// numbers and booleans arrive in that text form.
				Settings = json["Settings"].AsDictionary().ToDictionary(x => x.Key, x => x.Value.ToString());
			}

			public string Server {get;set;}
			public string Value {get;set;}
			public int Timeout {get;set;}
			public Dictionary<string,string> Settings {get;set;}
		}
	}
}
