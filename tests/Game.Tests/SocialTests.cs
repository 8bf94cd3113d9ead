using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Facebook, invites and notifications of a returning player, against the Facebook and
	/// notification stand-ins and the game server's stand-in.
	/// </summary>
	public class SocialTests
	{
		static readonly string[] Consent = { "wait 5", "call ModalGdprController.OnBtnAcceptClick", "wait 20" };
		static readonly string[] MapLogin = { "wait 10", "call HomeSceneController.OnBtnPlayClickNoPacks", "wait 10",
			"call FacebookLoginTabController.OnTabButtonClick", "call FacebookLoginTabController.OnLoginClick", "wait 5" };
		const string FacebookId = "10000000001";

		[Fact]
		public void FacebookLoginBindsThenMergesAnotherDevicesPlayerAndPaysTheRewardOnce()
		{
			using (var first = new GameRun())
			using (var second = new GameRun())
			{
				PlayerState player = first.Player(first.Play(Consent));
				foreach (PlayerState bound in StandInServer.Players.Where(p => p.FacebookId == FacebookId))
				{
					bound.FacebookId = "";
				}
				// The first device's player takes the Facebook id, its reward is collected, the friends show on the map.
				string output = first.Play(MapLogin.Append("back").Append("wait 3").ToArray());
				Assert.Equal(FacebookId, player.FacebookId);
				Assert.Equal(115, player.Coins);
				Assert.Contains("Creating pin on group 2/20 for friends with 1 friends", output);

				// On a second device the login asks before the switch, then the game restarts as the Facebook
				// player, with the device player's tokens merged in.
				PlayerState other = second.Player(second.Play(Consent));
				output = second.Play(MapLogin.Concat(new[] { "call AlertModalController.OnBtn2Click", "wait 20" }).ToArray());
				Assert.Contains("[ALERTMODAL] Build modal_will_lose_id_after_connect text modal", output);
				Assert.Same(player, second.Player(output));
				Assert.Equal(215, player.Coins);
				Assert.Equal(0, other.Coins);

				// Logged out from the settings and in again: the same player, and no second reward.
				output = second.Play(new[] { "wait 10", "call ModalMenuManager.LoadSettings", "wait 3",
					"call SettingsMenuController.OnFacebookLogoutClick", "wait 20" }.Concat(MapLogin).Append("wait 5").ToArray());
				Assert.Contains("[Crashlytics] key FBIsLoggedIn=False", output);
				Assert.Same(player, second.Player(output));
				Assert.DoesNotContain("modal_collect_facebook_login_appeared", output);
				Assert.Equal(215, player.Coins);
			}
		}

		[Fact]
		public void TheInviteRewardIsClaimedOnceForTheFriendsWhoAccepted()
		{
			using (var run = new GameRun())
			{
				PlayerState player = run.Player(run.Play(Consent));
				player.InvitesAccepted = 2;

				string output = run.Play("wait 10", "call HomeSceneController.OnBtnPlayClickNoPacks", "wait 10",
					"call FacebookInviteTabController.OnTabButtonClick", "wait 1", "screen",
					"call FacebookInviteTabController.OnInviteClick", "wait 2",
					"call FacebookInviteTabController.OnCollectClick", "wait 3", "back", "wait 3",
					"call FacebookInviteTabController.OnCollectClick", "wait 3");

				Assert.Contains("InviteRewardText \"2 friends accepted your invite!\"", output);
				Assert.Contains("[Firebase] modal_collect_invite_accepted_appeared", output);
				Assert.Equal(140, player.Coins);
				Assert.Equal(0, player.InvitesAccepted);
				Assert.Contains("[ALERTMODAL] Build No Internet (7016y) content modal", output);
			}
		}

		[Fact]
		public void PauseSchedulesTheServersNotificationsAndTheBackgroundRefreshClearsThem()
		{
			using (var run = new GameRun())
			{
				run.Play(Consent);
				string output = run.Play("wait 10", "pause", "resume", "wait 2", "call GameManager.ForceBackgroundUpdate", "wait 3");

				Assert.Contains("[Notification] scheduled local-1 at", output);
				Assert.Contains(": Your daily reward is ready | Come back and collect your free tokens!", output);
				Assert.Contains(": New puzzles await | Cody misses you. Solve a puzzle today!", output);
				Assert.Contains("[Notification] cancelled all (2)", output);
			}
		}
	}
}
