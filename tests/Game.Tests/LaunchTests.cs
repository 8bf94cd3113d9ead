using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The start: the Launch scene opened through the GameManager, its walk of checks against the
	/// game server's stand-in, and its failure alert.
	/// </summary>
	public class LaunchTests
	{
		[Fact]
		public void LaunchOpensThroughGameManagerAndStartsTheWalk()
		{
			using (var run = new GameRun())
			{
				string output = run.Play("wait 5", "screen");

				Assert.Contains("[GameManager] OnApplicationStart Finish", output);
				// Init's delayed calls ran: the walk started and the consent modal of a new user is up.
				Assert.Contains("[LAUNCH] At least one of the checkables is not ok and must be fixed", output);
				Assert.Contains("gdpr_modal_controller(Clone) [ModalGdprController]", output);
			}
		}

		[Fact]
		public void NewUserAcceptsConsentAndTheWalkPassesThenASecondStartGoesHome()
		{
			using (var run = new GameRun())
			{
				// The screen is looked at every frame or so while the checks pass.
				var commands = new System.Collections.Generic.List<string> { "wait 5", "call ModalGdprController.OnBtnAcceptClick" };
				for (int i = 0; i < 120; i++)
				{
					commands.Add("wait 0.02");
					commands.Add("screen");
				}
				string first = run.Play(commands.ToArray());

				Assert.Contains("[LAUNCH] Fixed PuzzleService.CheckPrimeiroMundo", first);
				Assert.Contains("[LAUNCH] All checked", first);
				Assert.Contains("ProgressText \"100%\"", first);
				Assert.Contains("[SCENE] Start LoadScene: MotionComics", first);

				string second = run.Play("wait 10", "screen");
				Assert.Contains("[LAUNCH] All checkables are ok", second);
				Assert.Contains("HomeSceneController [HomeSceneController]", second);
			}
		}

		[Fact]
		public void ClosedServerShowsTheFailingStepsAlertAndRetryRunsItAgain()
		{
			using (var run = new GameRun())
			{
				run.ServerUrl = "http://127.0.0.1:9/";
				string output = run.Play("wait 5", "screen", "call AlertModalController.OnBtn1Click", "wait 5");

				Assert.Matches(new Regex(@"No Internet \(9002n\)"), output);
				Assert.Contains("(error:\u00A09002n)\"", output);   // the alert's body keeps the text with the code
				Assert.Equal(2, Regex.Matches(output, @"\[ALERTMODAL\] Build No Internet \(9002n\) content modal").Count);
			}
		}
	}
}
