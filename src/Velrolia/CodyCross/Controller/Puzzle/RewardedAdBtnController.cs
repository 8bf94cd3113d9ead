/*
 * Offers a rewarded ad after a puzzle is finished and turns a watched ad into tokens. Entry asks
 * the ad service how many tokens the ad would pay. If the answer is zero, the button is never
 * activated. Otherwise the button shows, picks its text and starts its tweens. A click starts the
 * ad only once, and closing the ad opens the claim modal. If the claim fails, the player can retry
 * it or schedule the reward for later. The WatchingAd and WatchedAd flags block repeated clicks in
 * both cases.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Ad;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Puzzle
{
	public class RewardedAdBtnController : MonoBehaviour, AdService.IAdServiceEventHandler
	{
		[SerializeField]
		private GameObject Circle;

		[SerializeField]
		private GameObject Spawn;

		[SerializeField]
		private TMPro.TMP_Text RewardText;

		/// <summary>
		/// Tokens granted by the claim; it is set only when Entry goes on to show the button.
		/// </summary>
		private int Reward;

		private bool WatchingAd;

		private bool WatchedAd;

		public void Entry(int powerUpSpent)
		{
			var gotRewardLimit = false;

			var reward = AdService.Instance.CanShowPlacementPuzzleComplete(powerUpSpent);

			AnalyticsService.CrashlyticsLog("[REWARDED] Will earn " + reward + " tokens if reward is watched");

			// A reward equal to the tokens spent picks the "back" texts; for example, 3 spent and
			// 3 offered uses the plural "get tokens back" text.
			if (reward == powerUpSpent)
			{
				gotRewardLimit = true;
			}

			if (reward == 0)
			{
				// Returns before the button is activated or given a reward.
				return;
			}
			AnalyticsService.ModalYouWonAdAppeared();

			Reward = reward;
			gameObject.SetActive(true);
			if (gotRewardLimit)
			{
				if (Reward == 1)
				{
					RewardText.text = string.Format(Localizable.GetTranslation("modal_you_won_rewarded_get_one_token_back"), Reward);
				}
				else
				{
					RewardText.text = string.Format(Localizable.GetTranslation("modal_you_won_rewarded_get_tokens_back"), Reward);
				}
			}
			else if (Reward == 1)
			{
				RewardText.text = string.Format(Localizable.GetTranslation("modal_you_won_rewarded_get_one_token"), Reward);
			}
			else
			{
				RewardText.text = string.Format(Localizable.GetTranslation("modal_you_won_rewarded_get_tokens"), Reward);
			}

			// Spins the circle endlessly at one turn every 4 seconds. From() makes the button fly
			// in from the spawn point to its current position over 1 second.
			Circle.transform.DORotate(new Vector3(0, 0, -360), 4, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
			transform.DOMove(Spawn.transform.position, 1).From();
		}

		private void ShowClaimModal()
		{
			// These flags make OnViewAdClick ignore further clicks, also when this method runs
			// again as the retry callback.
			WatchingAd = false;
			WatchedAd = true;

			OverlayController.Instance.Show("rewarded_ad_btn_controller_show_claim_modal");
			CollectModalManager.Instance.ClaimAndShow(ClaimType.REWARDED_AD, success =>
			{
				GameManager.Instance.UpdateMenuTopTokens();
				OverlayController.Instance.Hide("rewarded_ad_btn_controller_show_claim_modal");
				if (success)
				{
					UserDefaultsService.WatchRewardedAdForTokens();

					AnalyticsService.ModalYouWonAdCollect();

					Destroy(gameObject);
				}
				else
				{
					var text = Localizable.GetTranslation("error_no_internet_rewarded_claim");
					// The first callback stops claiming now and schedules the reward to be claimed
					// later; the second retries by calling ShowClaimModal again.
					AlertModalManager.Instance.ShowNoInternetModalCustomText(() =>
					{
						UserDefaultsService.WatchRewardedAdForTokens();
						AdService.ScheduleClaimAdReward(ScheduledClaimAdReward.ClaimRewardType.PUZZLE_FINISH, Reward);
						Destroy(gameObject);
					}, ShowClaimModal, customText: text);
				}
			}, Reward);
		}

		public void OnViewAdClick()
		{
			if (WatchedAd || WatchingAd)
			{
				return;
			}

			WatchingAd = true;

			AnalyticsService.ModalYouWonAdButtonPlay();

			// A false return means no ad will play, so the button is destroyed.
			if (!AdService.Instance.ShowAdForPlacementPuzzleComplete(this))
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Closing the ad starts the claim, whatever OnAdRewarded received; the other two handlers
		/// do nothing.
		/// </summary>
		void AdService.IAdServiceEventHandler.OnAdClosed(AdUnit adunit)
		{
			ShowClaimModal();
		}

		void AdService.IAdServiceEventHandler.OnAdRewarded(AdUnit adunit)
		{
		}

		void AdService.IAdServiceEventHandler.OnAdOpening(AdUnit adunit)
		{
		}
	}
}
