using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The menus and modals of a returning player: settings kept across a restart, the daily reward,
	/// the shop's purchase and an achievement's claim, each against the game server's stand-in.
	/// </summary>
	public class MenuTests
	{
		static readonly string[] Consent = { "wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20" };

		[Fact]
		public void SoundAndMusicSwitchedOffInSettingsStayOffAfterARestart()
		{
			using (var run = new GameRun())
			{
				run.Play(Consent);
				run.Play("wait 10", "call ModalMenuManager.LoadSettings", "wait 3", "tap SoundToggle", "tap MusicToggle", "wait 1");
				string output = run.Play("wait 10", "call ModalMenuManager.LoadSettings", "wait 3", "screen");

				Assert.Contains("SoundToggle [Toggle] (off)", output);
				Assert.Contains("MusicToggle [Toggle] (off)", output);
				Assert.Contains("SkipToggle [Toggle] (on)", output);
			}
		}

		[Fact]
		public void TheHardModeChangeIsMadeByTheButtonLabelledYes()
		{
			// Hard mode is offered in English in the United Kingdom.
			using (var run = new GameRun { Locale = "en_GB.UTF-8" })
			{
				run.Play(Consent);
				string output = run.Play("wait 10", "call ModalMenuManager.LoadSettings", "wait 3", "tap HardModeToggle", "wait 2", "screen",
					"call AlertModalController.OnBtn2Click", "wait 15", "call ModalMenuManager.LoadSettings", "wait 3", "screen");

				Assert.Contains("Btn2Text \"Yes\"", output);
				Assert.Contains("[Firebase] hard_mode_on", output);
				Assert.Equal("on", Regex.Matches(output, @"HardModeToggle \[Toggle\] \((\w+)\)").Last().Groups[1].Value);
			}
		}

		[Fact]
		public void TheDailyRewardIsCollectedOnceDueAndRefusedBeforeItsTime()
		{
			using (var run = new GameRun())
			{
				GameServer.PlayerState player = run.Player(run.Play(Consent));
				player.NextRewardAt = DateTime.UtcNow.AddMinutes(-1);

				// Back from the background, the due reward is offered; back collects it. Then, asked again
				// at once, the server refuses it and the alert says so.
				string output = run.Play("wait 10", "pause", "resume", "wait 3", "back", "wait 5",
					"call CollectModalManager.ShowDailyReward", "wait 2", "back", "wait 3");

				Assert.Equal(125, player.Coins);
				Assert.True(player.NextRewardAt > DateTime.UtcNow.AddHours(23));
				Assert.Contains("[ALERTMODAL] Build No Internet (7018y) content modal", output);
			}
		}

		[Fact]
		public void BuyingATokenPackFailsUnpaidAndTheShopStaysOpen()
		{
			using (var run = new GameRun())
			{
				GameServer.PlayerState player = run.Player(run.Play(Consent));
				string output = run.Play("wait 10", "call ModalMenuManager.LoadShop", "wait 5", "screen",
					"call ShopItemController.OnClickBuy", "wait 3", "screen");

				Assert.Contains("BuyButtonPrice \"$0.99\"", output);
				Assert.Contains("Description \"A pack of 600 tokens\"", output);
				Assert.DoesNotContain("[PURCHASE]", output);
				Assert.Equal(2, Regex.Matches(output, @"ShopMenu\(Clone\) \[ShopMenuController\]").Count);
				Assert.Equal(100, player.Coins);
			}
		}

		[Fact]
		public void ClaimingAnEarnedAchievementOnTheMapAddsItsTokens()
		{
			using (var run = new GameRun())
			{
				GameServer.PlayerState player = run.Player(run.Play(Consent));
				player.AchievementCounts["achievement.puzzle.[1]"] = 1;
				string output = run.Play("wait 10", "call HomeSceneController.OnBtnPlayClickNoPacks", "wait 10",
					"call MenuTopController.OnAchievementsClick", "wait 5", "screen", "call AchievementItemController.OnClaim", "wait 3", "screen");

				Assert.Contains("ProgressText \"0 of 10\"", output);
				Assert.Contains("ClaimedValue \"+5\"", output);
				Assert.Contains("tokensText \"105\"", output);
				Assert.Equal(105, player.Coins);
			}
		}
	}
}
