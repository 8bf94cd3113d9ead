using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Home and Map: from Home's play button to the map of the player's world, its groups with the
	/// player's progress, a group's stages and the chosen stage's puzzle; a locked group refused; the
	/// next world from the server; back to Home.
	/// </summary>
	public class MapTests
	{
		static readonly string[] Consent = { "wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20" };

		[Fact]
		public void HomeOpensTheMapOnThePlayersProgressAndAStageAsksForItsPuzzle()
		{
			using (var run = new GameRun())
			{
				// The player has finished groups 1 and 2 and two stages of group 3.
				GameServer.Progress progress = run.Player(run.Play(Consent)).ProgressIn(System.Guid.Parse(GameServer.Data.LangOf("en")));
				progress.GrupoDeFases = 2;
				progress.Fases.AddRange(new[] { 0, 1 });

				string output = run.Play("wait 10", "call HomeSceneController.OnBtnPlayClickNoPacks", "wait 10",
					"tap LevelButton(Clone)#3", "wait 3", "screen", "call ModalFasesCell.OnPlayButton", "wait 2");

				// All 20 groups: the first three open (their numbers shown), the others locked; the pin on group 3.
				Assert.Equal(20, Regex.Matches(output, @"LevelButton\(Clone\) \[LevelButton, Button\]").Count);
				Assert.Contains("LevelText \"3\"", output);
				Assert.DoesNotContain("LevelText \"4\"", output);
				Assert.Contains("Creating pin on group 2/20 for player", output);
				// Group 3 opened: the two finished stages show their answers, the others their numbers.
				Assert.Contains("GroupName \"Group 3\"", output);
				Assert.Matches(@"LevelText ""1\. \w+""", output);
				Assert.Matches(@"LevelText ""2\. \w+""", output);
				Assert.Contains("LevelText \"Puzzle 3\"", output);
				Assert.Contains("[MAP] Clicked Play for M 01 | G 02 | F 00", output);
				Assert.Contains("[SCENE] Start LoadScene: Puzzle", output);
				Assert.Contains("[PUZZLE] Setup Puzzle: " + GameServer.Data.Id("puzzle/en/1/2/0"), output);
			}
		}

		[Fact]
		public void ALockedGroupShowsTheHintNotItsStagesAndTheNextWorldComesFromTheServer()
		{
			using (var run = new GameRun())
			{
				run.Play(Consent);
				string output = run.Play("wait 10", "call HomeSceneController.OnBtnPlayClickNoPacks", "wait 10",
					"tap LevelButton(Clone)#2", "wait 1", "screen", "back", "wait 1",
					"call MapBorder.OnButtonClick", "wait 10", "screen", "back", "wait 5");

				Assert.Contains("[MAP] Clicked LOCKED button 1 for world 1 in English", output);
				Assert.Contains("Text \"Locked! You are on group 1.\"", output);
				Assert.DoesNotContain("[MAP] Clicked button", output);
				Assert.DoesNotContain("GroupName \"Group 2\"", output);
				// World 2's map, with its name and the art tiles of the bundle the server serves (world 1's plain map has none).
				Assert.Contains("titleText \"" + GameServer.Data.Mundos["en"][1]["Nome"] + "\"", output);
				Assert.Contains("ParallaxImage(Clone)", output);
				Assert.Contains("[SCENE]  - Returning to : Home", output);
			}
		}
	}
}
