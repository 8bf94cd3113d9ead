/*
 * Runs the bottom-menu tab that offers a Facebook login and grants a reward for it. The login
 * container is visible only while the player is logged out. A login click shows an overlay, and a
 * successful login claims the FACEBOOK_LOGIN reward. OverlayFix hides the overlay after focus
 * returns if no login response is being handled.
 */
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

namespace Velrolia.CodyCross.Controller.MenuBottom
{
	public class FacebookLoginTabController : MenuBottomTabController
	{
		[SerializeField] private TabButton TabButton;
		[SerializeField] private GameObject LoginContainer;

		[SerializeField] private RewardReceive RewardReceive;

		private ITabButtonHandler TabButtonHandler { get; set; }
		private int Index { get; set; }

		#region Setup

		public void Setup(ITabButtonHandler tabButtonHandler, int tabIndex)
		{
			TabButtonHandler = tabButtonHandler;
			Index = tabIndex;
			tabButtonHandler.AddTabButton(TabButton);
			UpdateLayout();
		}

		private void UpdateLayout()
		{
			LoginContainer.SetActive(!FacebookService.IsLoggedIn);
			// Force width to fill the parent canvas
			RectTransform parentCanvasRectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
			GetComponent<LayoutElement>().preferredWidth = parentCanvasRectTransform.sizeDelta.x;
		}
		#endregion Setup

		#region Functions

		public void OnTabButtonClick()
		{
			AnalyticsService.BmFacebookLogin();
			TabButtonHandler.OnTabButtonClick(Index);
		}

		public void OnLoginClick()
		{
			SoundManager.Instance.PlayClickSound();
			OverlayController.Instance.Show("UNKNOWN");
			AnalyticsService.BmFacebookLoginConnectBt();
			FacebookService.Login((success, errorMessage) =>
			{
				if (success)
				{
					// The overlay stays up through the reward claim and is hidden in its callback.
					// If no reward modal was shown, the bottom menu is closed and reloaded instead
					// of refreshing this tab.
					CollectModalManager.Instance.ClaimAndShow(ClaimType.FACEBOOK_LOGIN, (onShown) =>
					{
						OverlayController.Instance.Hide("UNKNOWN");
						if (onShown)
						{
							// Re-running the layout hides the login container now that the player
							// is logged in.
							UpdateLayout();
						}
						else
						{
							GameManager.Instance.CloseMenuBottom();
							GameManager.Instance.ReloadMenuBottom();
						}

					});
				}
				else
				{
					OverlayController.Instance.Hide("UNKNOWN");
					AlertModalManager.Instance.ShowError(null, ErrorCode.SERVICE_FACEBOOK_LOGIN);
				}
			});
		}

		#endregion Functions

		#region OverlayFix

		private void OnApplicationFocus(bool focus)
		{
			if (focus && FacebookService.AppHiddenByFacebook)
			{
				StartCoroutine(OverlayFix());
			}
		}

		/// <summary>
		/// Waits half a second before checking, which gives a login response time to start being
		/// handled. It hides the overlay only when no response is being handled, and otherwise
		/// leaves that to the login callback.
		/// </summary>
		private IEnumerator OverlayFix()
		{
			yield return new WaitForSeconds(0.5f);
			// Here all of Facebook logins would be catched
			if (!FacebookService.HandlingFacebookLoginResponse)
			{
				OverlayController.Instance.Hide("UNKNOWN");
			}
		}
		#endregion OverlayFix

		#region LifeCycle

		public override void DidAppear()
		{
		}

		public override void DidLeave()
		{
		}
		#endregion
	}
}
