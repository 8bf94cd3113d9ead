/*
 * Runs the bottom-menu tab for friend invites, which also hosts the free-tokens ad button. Setup
 * registers the tab button, sets up the nested FreeRewardController in menu mode and builds the
 * layout. The layout asks ShareService for the player's invite state and shows the matching claim
 * container. Invite and collect clicks put up overlays that their callbacks remove, and a
 * successful collect rebuilds the layout. DidAppear and DidLeave keep the analytics flags for the
 * free-tokens button in step with the tab's visibility.
 */
using System;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Service.Model;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.MenuBottom
{
	public class FacebookInviteTabController : MenuBottomTabController
	{
		[SerializeField] private TabButton TabButton;
		[SerializeField] private GameObject NotificationIcon;

		[SerializeField] private Text InviteRewardInfo;

		[Space(10)]
		[SerializeField] private GameObject InviteRewardContainer;
		[SerializeField] private Text InviteRewardText;

		[Space(10)]
		[SerializeField] private GameObject JoinRewardContainer;
		[SerializeField] private Text JoinRewardText;

		[Space(10)]
		[SerializeField] private RewardReceive RewardReceive;

		[Space(10)]
		[SerializeField] private FreeRewardController FreeRewardController;

		private ITabButtonHandler TabButtonHandler { get; set; }
		private int Index { get; set; }
		private bool facebookInviteInit = false;

		#region Setup

		public void Setup(ITabButtonHandler tabButtonHandler, int tabIndex)
		{
			TabButtonHandler = tabButtonHandler;
			Index = tabIndex;
			tabButtonHandler.AddTabButton(TabButton);
			FreeRewardController.Setup();
			UpdateLayout();
		}

		private void UpdateLayout()
		{
			RectTransform parentCanvasRectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();

			// Force width to fill the parent canvas
			GetComponent<LayoutElement>().preferredWidth = parentCanvasRectTransform.sizeDelta.x;

			InviteRewardInfo.text = String.Format(Localizable.GetTranslation("bottom_menu_invite_friends_android"), ConfigService.GetGlobalSettings().FacebookAppInviteCoinsReward);

			// Both reward containers stay hidden until the asynchronous invite refresh reports
			// which one applies.
			InviteRewardContainer.SetActive(false);
			JoinRewardContainer.SetActive(false);

			// The answer may arrive after the tab or its referenced objects are gone; those two
			// exceptions are caught and ignored, so a late answer changes nothing.
			ShareService.AppInviteRefresh((playerAppInvite) => {
				try
				{
					UpdateLayoutReward(playerAppInvite);
				}
				catch (NullReferenceException)
				{
					// Nada
				}
				catch (MissingReferenceException)
				{
					// Nada
				}
			});
		}

		/// <summary>
		/// A pending joined reward takes priority over rewards for accepted invites. With neither,
		/// or with a null result, both containers and the notification icon stay hidden. For
		/// accepted invites, 3 players gives the plural text formatted with 3, while exactly 1 uses
		/// the text without a count.
		/// </summary>
		private void UpdateLayoutReward(PlayerAppInvite playerFacebookAppInvite)
		{
			InviteRewardContainer.SetActive(false);
			JoinRewardContainer.SetActive(false);
			NotificationIcon.SetActive(false);

			if (playerFacebookAppInvite != null)
			{
				if (playerFacebookAppInvite.HasInvitedReward)
				{
					JoinRewardContainer.SetActive(true);
					NotificationIcon.SetActive(true);
					JoinRewardText.text = String.Format(Localizable.GetTranslation("bottom_menu_invite_friends_notification_3"), ConfigService.GetGlobalSettings().FacebookAppInviteCoinsReward);
				}
				else if (playerFacebookAppInvite.PlayersAccepted > 0)
				{
					InviteRewardContainer.SetActive(true);
					NotificationIcon.SetActive(true);
					if (playerFacebookAppInvite.PlayersAccepted > 1)
					{
						InviteRewardText.text = String.Format(Localizable.GetTranslation("bottom_menu_invite_friends_notification_2"), playerFacebookAppInvite.PlayersAccepted);
					}
					else
					{
						InviteRewardText.text = Localizable.GetTranslation("bottom_menu_invite_friends_notification");
					}
				}
			}
		}

		#endregion Setup

		#region Functions

		/// <summary>
		/// Sets the free-tokens analytics origin to the bottom menu before asking the handler to
		/// switch to this tab's index.
		/// </summary>
		public void OnTabButtonClick()
		{
			AnalyticsService.StatePlcmtFreeTokensBtnOrigin = AnalyticsService.FreeTokensBtnOrigin.MENU_BOTTOM;
			AnalyticsService.BmInviteFriends();
			TabButtonHandler.OnTabButtonClick(Index);
		}

		public void OnInviteClick()
		{
			SoundManager.Instance.PlayClickSound();
			// The flag lets OnApplicationFocus remove the overlay if focus comes back before the
			// invite callback does; the callback clears it too.
			facebookInviteInit = true;
			OverlayController.Instance.Show("UNKNOWN");
			AnalyticsService.BmInviteFriendsInviteBt();
			AnalyticsService.BtInviteFriendsTotal();
			ShareService.AppInvite((success) => {
				facebookInviteInit = false;
				OverlayController.Instance.Hide("UNKNOWN");
			});
		}

		public void OnCollectClick()
		{
			SoundManager.Instance.PlayClickSound();
			AnalyticsService.BmInviteFriendsClaimTokensBt();
			OverlayController.Instance.Show("menu_bottom_collect_invite_reward_click");
			CollectModalManager.Instance.ClaimAndShow(ClaimType.APP_INVITE, success =>
			{
				OverlayController.Instance.Hide("menu_bottom_collect_invite_reward_click");
				if (!success)
				{
					AlertModalManager.Instance.ShowNoInternetModal(() => {}, null, ErrorCode.CLAIM_REWARD_INVITE);
				}
				else
				{
					// A successful claim rebuilds the layout so the fresh invite state replaces
					// the collected container.
					UpdateLayout();
				}
			});
		}

		public void OnJoinCollectClick()
		{
			SoundManager.Instance.PlayClickSound();
			AnalyticsService.BmInviteFriendsClaimTokensBt();
			OverlayController.Instance.Show("menu_bottom_collect_invited_reward_click");
			CollectModalManager.Instance.ClaimAndShow(ClaimType.APP_INVITE_JOINED, success => {
				OverlayController.Instance.Hide("menu_bottom_collect_invited_reward_click");
				if (!success)
				{
					AlertModalManager.Instance.ShowNoInternetModal(() => {}, null, ErrorCode.CLAIM_REWARD_INVITED);
				}
				else
				{
					UpdateLayout();
				}
			});
		}

		#endregion Functions

		#region LifeCycle
		public override void DidAppear()
		{
			AnalyticsService.StatePlcmtFreeTokensBtnOrigin = AnalyticsService.FreeTokensBtnOrigin.MENU_BOTTOM;
			AnalyticsService.StatePlcmtFreeTokensBottomMenuVisible = true;
			// The free-reward controller is refreshed only while active, since Setup deactivates
			// it when the placement can't be shown.
			if (FreeRewardController != null && FreeRewardController.isActiveAndEnabled) {
				FreeRewardController.UpdateMode();
			}
		}

		public override void DidLeave()
		{
			AnalyticsService.StatePlcmtFreeTokensBottomMenuVisible = false;
		}
		#endregion

		public void AnimarDailyRewardReceived(int coins) 
		{
			RewardReceive.Animate(coins);
		}

		/// <summary>
		/// Drops the invite overlay when the app regains focus while an invite is still open.
		/// </summary>
		private void OnApplicationFocus(bool focus)
		{
			if (focus && facebookInviteInit)
			{
				facebookInviteInit = false;
				OverlayController.Instance.Hide("UNKNOWN");
			}
		}

		private void OnDestroy()
		{
		}
	}
}
