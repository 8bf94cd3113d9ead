using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Ads, with the server's ad sections on (its default) and the ads' stand-in: the puzzle's banner
	/// and the interstitial on the way back to the map, refused to a buyer; the rewarded videos of the
	/// free-tokens button and of the puzzle's offer, whose tokens the server adds; the double daily reward.
	/// </summary>
	public class AdTests
	{
		static readonly string[] Consent = { "wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20" };

		// Home, the map, the first stage (finished, so played again without the guide), back to the map.
		static readonly string[] PuzzleAndBack = { "wait 10", "call HomeSceneController.OnBtnPlayClickNoPacks", "wait 10",
			"tap LevelButton(Clone)#1", "wait 3", "call ModalFasesCell.OnPlayButton", "wait 10", "screen", "back", "wait 10" };

		static PlayerState FirstRun(GameRun run)
		{
			PlayerState player = run.Player(run.Play(Consent));
			player.ProgressIn(Guid.Parse(Data.LangOf("en"))).Fases.Add(0);
			return player;
		}

		[Fact]
		public void APuzzleShowsTheBannerAndTheWayBackToTheMapAnInterstitial()
		{
			using (var run = new GameRun())
			{
				FirstRun(run);
				string output = run.Play(PuzzleAndBack);

				Assert.Contains("BannerContainer [BannerContainerController]", output);
				Assert.Contains("[AppsFlyer] plcmt_puzzle_banner_show", output);
				Assert.Contains("[AdService] On Interstitial Closed", output);
			}
		}

		[Fact]
		public void ABuyerSeesNoInterstitialAndNoBanner()
		{
			using (var run = new GameRun())
			{
				FirstRun(run).Dna["Comprador"] = 1L;
				string output = run.Play(PuzzleAndBack);

				Assert.Contains("[Crashlytics] key Buyer=1", output);
				Assert.DoesNotContain("BannerContainer", output);
				Assert.DoesNotContain("[AdService] On Interstitial Opened", output);
			}
		}

		[Fact]
		public void TheFreeTokensButtonPlaysARewardedVideoAndItsTokensReachTheServer()
		{
			using (var run = new GameRun())
			{
				PlayerState player = run.Player(run.Play(Consent));
				string output = run.Play("wait 10", "call HomeSceneController.GoToMapScene", "wait 10",
					"call FreeRewardController.OnCellBtnClick", "wait 5", "screen");

				Assert.Contains("[AdService] On Rewarded Rewarded", output);
				Assert.Equal(105, player.Coins);
				Assert.Contains("tokensText \"105\"", output);
			}
		}

		[Fact]
		public void ThePuzzlesRewardedButtonPlaysAVideoAndItsTokensReachTheServer()
		{
			using (var run = new GameRun())
			{
				// The guided puzzle (one power-up, 10 tokens) finished as PuzzleTests does; its modal offers
				// the video (5 tokens: the config's least reward).
				var puzzle = StandInServer.Puzzles[Data.Id("puzzle/en/1/0/0")];
				List<string> answers = ((List<object>)puzzle["Cifras"]).Select(c => (string)((Dictionary<string, object>)c)["RespostaNormalizada"]).ToList();
				var commands = new List<string>(Consent) { "call JogadaGuiadaController.OnStartJogadaGuiadaTyping" };
				commands.AddRange(answers[0].Select(c => "call JogadaGuiadaController.OnKeyBoardKeyClick " + c));
				commands.AddRange(new[] { "wait 5", "call JogadaGuiadaController.OnPowerupDrop", "wait 3", "call JogadaGuiadaController.OnCompleteJogadaGuiadaClick", "wait 1",
					"call PlayerService.UpdateSkipFilledSlot False", "call PlayerService.UpdateEraseWrongWord False", "call PuzzleController.UpdateSettings" });
				for (int round = 0; round < 3; round++)
				{
					foreach (string answer in answers.Skip(1))
					{
						commands.AddRange(Enumerable.Range(0, answer.Length).SelectMany(r => (answer.Substring(r) + answer.Substring(0, r)).Select(c => "call PuzzleController.OnKeyBoardKeyClick " + c)));
						commands.Add("wait 3");
					}
				}
				commands.AddRange(new[] { "wait 10", "call RewardedAdBtnController.OnViewAdClick", "wait 5", "screen" });
				string output = run.Play(commands.ToArray());

				Assert.Contains("[AdService] On Rewarded Rewarded", output);
				Assert.Equal(95, run.Player(output).Coins);
				Assert.Contains("tokensText \"95\"", output);
			}
		}

		[Fact]
		public void TheDoubleDailyRewardDoublesTheRewardThroughTheServer()
		{
			using (var run = new GameRun())
			{
				// The AB group (DDRwd 3) offers the double to players the DNA marks as seeing rewarded videos.
				PlayerState player = run.Player(run.Play(Consent));
				player.NextRewardAt = DateTime.UtcNow.AddMinutes(-1);
				player.Dna["VeRwd"] = true;

				run.Play("wait 10", "pause", "resume", "wait 3", "back", "wait 5", "call CollectModalController.OnCollectDdrClick", "wait 5");

				Assert.Equal(150, player.Coins);
			}
		}

		[Fact]
		public void AGooglerIsOfferedAVideoAtAPuzzlesStartAndItsTokensReachTheServer()
		{
			using (var run = new GameRun())
			{
				PlayerState player = FirstRun(run);
				player.Dna["Gl"] = true;
				run.Play("wait 10", "call HomeSceneController.OnBtnPlayClickNoPacks", "wait 10",
					"call MapSceneController.OnPlayButton " + Data.Id("puzzle/en/1/0/1") + " 0 1", "wait 12",
					"call GooglerOfferController.OnWatchClick", "wait 5");

				Assert.Equal(105, player.Coins);
			}
		}

		[Fact]
		public void RewardsScheduledWhenTheirClaimFailedAreClaimedOnTheWayBackFromTheBackground()
		{
			using (var run = new GameRun())
			{
				// What the no-internet alert's "later" does after a puzzle's video, and after a double daily reward.
				PlayerState player = run.Player(run.Play(Consent));
				run.Play("wait 10", "call AdService.ScheduleClaimAdReward PUZZLE_FINISH 7", "call AdService.ScheduleClaimAdReward DDR 0",
					"pause", "resume", "wait 5");

				Assert.Equal(132, player.Coins);
			}
		}
	}
}
