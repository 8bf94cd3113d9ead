using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The debug screens and the automated UI tests: a debug scene's IMGUI button through the host, and
	/// a UI test class run through the runner from the map.
	/// </summary>
	public class DebugTests
	{
		[Fact]
		public void DebugSceneDeviceInfoFillsItsTextWithTheDeviceAndLocale()
		{
			using (var run = new GameRun())
			{
				string output = run.PlayFrom("DebugSceneController", "wait 3", "gui Device Info", "wait 0.1", "screen");

				Assert.Contains("deviceModel:            StandIn Model 1", output);
				Assert.Contains("deviceLocale:           en_US", output);
				Assert.Contains("version:                1.31.0", output);
			}
		}

		[Fact]
		public void MapTestsRunThroughTheRunnerFromTheMapOpenTheAchievementsAndReachTheLastWorld()
		{
			using (var run = new GameRun())
			{
				run.Play("wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20");
				string output = run.Play("wait 10", "call HomeSceneController.GoToMapScene", "wait 10", "uitest MapTests");

				Assert.Equal(3, Regex.Matches(output, @"\[UITest\] MapTests\.\w+ (PASSED|FAILED)").Count);
				Assert.Contains("[UITest] MapTests.VeModalFacebookLogin PASSED", output);
				Assert.Contains("[UITest] MapTests.AbreAchievementMenuSuperiorMapa PASSED", output);

				// Its tear-down destroys the GameManager, so the walk through every world runs on its own.
				output = run.Play("wait 10", "call HomeSceneController.GoToMapScene", "wait 10", "uitest MapTests PassaPorTodosOsMapas", "screen");
				Assert.Contains("[UITest] MapTests.PassaPorTodosOsMapas PASSED", output);
				Assert.Contains("titleText \"" + GameServer.Data.Mundos["en"][27]["Nome"] + "\"", output);
			}
		}
	}
}
