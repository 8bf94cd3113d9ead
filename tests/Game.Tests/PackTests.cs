using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Puzzle packs, for a returning player with no subscription: the free puzzle of the first pack
	/// played from Home and saved in the pack's progress on the server's stand-in; the locked pack
	/// and the locked puzzle opening the subscription offer, where buying fails.
	/// </summary>
	public class PackTests
	{
		static readonly string[] Consent = { "wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20" };
		static readonly string[] FirstPack = { "wait 10", "call HomeSceneController.OnBtnMorePuzzles", "wait 10", "call PackButtonController.OnClick", "wait 10" };

		static Guid Pack(int n) => Data.Id("pack/en/" + n);

		[Fact]
		public void FreePackPuzzleSolvedIsSavedInThePacksProgressAndTheGridTicksIt()
		{
			using (var run = new GameRun())
			{
				run.Play(Consent);
				var answers = ((List<object>)StandInServer.Puzzles[Data.Id("packpuzzle/en/1/0")]["Cifras"])
					.Select(c => (string)((Dictionary<string, object>)c)["RespostaNormalizada"]).ToList();
				var commands = new List<string>(FirstPack) { "call PackInternoButton.OnClick", "wait 10",
					"call PlayerService.UpdateSkipFilledSlot False", "call PlayerService.UpdateEraseWrongWord False", "call PuzzleController.UpdateSettings" };
				// As in PuzzleTests: each rotation of a row's answer, typed from its first empty slot,
				// fills it right; three rounds cover the animations that swallow keys.
				for (int round = 0; round < 3; round++)
				{
					foreach (string answer in answers)
					{
						commands.AddRange(Enumerable.Range(0, answer.Length).SelectMany(r => (answer.Substring(r) + answer.Substring(0, r)).Select(c => "call PuzzleController.OnKeyBoardKeyClick " + c)));
						commands.Add("wait 3");
					}
				}
				commands.AddRange(new[] { "wait 10", "call ModalPuzzleCompleteController.OnContinueClick", "wait 10", "screen" });
				string output = run.Play(commands.ToArray());

				Assert.Equal(new[] { 0 }, run.Player(output).Packs[Pack(1)].Fases);
				// Back on the pack's grid, the first puzzle's cell has its tick.
				string grid = output.Split("gridTransform").Last();
				Assert.Matches("^\\s+PackInternoButton\\(Clone\\) \\[PackInternoButton, Button\\]\\s+LevelLabel \"1\"\\s+TickGO\n", grid);
			}
		}

		[Fact]
		public void LockedPackAndPuzzleOpenTheOfferAndAFailedBuyLeavesThePuzzleLocked()
		{
			using (var run = new GameRun())
			{
				run.Play(Consent);
				Guid locked = Data.Id("packpuzzle/en/1/1");
				string output = run.Play(FirstPack[0], FirstPack[1], FirstPack[2], "screen",
					"call PuzzlePackCollectionSceneController.OnClickPack " + Pack(2) + " Kitchen True", "wait 2", "screen",
					"call ModalSubscriptionController.OnClickClose", "wait 2", FirstPack[3], FirstPack[4],
					"call PuzzlePackSceneController.OnClickPuzzleButton " + locked + " 1 True", "wait 2",
					"call ModalSubscriptionController.OnClickWeekly", "wait 5", "screen");

				string[] screens = output.Split("GameManager [GameManager").Skip(1).ToArray();
				// The second pack shows its lock; clicked, it opens the offer instead of the pack.
				Assert.Matches("Label \"Kitchen\"\\s+NewBadge\\s+NewBadgeText \"[^\"]*\"\\s+Lock\n", screens[0]);
				Assert.Contains("ModalSubscriptionDefault(Clone) [ModalSubscriptionController]", screens[1]);
				Assert.Contains("PuzzlePackCollectionScene [", screens[1]);
				// The locked puzzle's offer: the weekly plan is declined, the offer stays open over the
				// pack, no Puzzle scene is loaded and nothing reaches the server.
				Assert.Contains("[Purchasing] codycross.subscription.weekly", output);
				Assert.DoesNotContain("[PURCHASE] Purchased", output);
				Assert.Contains("PuzzlePackScene [", screens[2]);
				Assert.Contains("ModalSubscriptionDefault(Clone) [ModalSubscriptionController]", screens[2]);
				Assert.DoesNotContain("Start LoadScene: Puzzle\n", output);
				Assert.Empty(run.Player(output).Packs);
			}
		}
	}
}
