/*
 * Claims a reward of a given type through the matching service, then shows the collect modal with
 * the granted coins and friend count. ClaimAndShow is the entry point. It blocks overlapping
 * claims with ClaimingReward, and its wrapped callback clears that flag whether the claim succeeds
 * or fails. Claim reports either success with coins and friends or failure with a ClaimError. A
 * success flows into Show, which loads the modal prefab on first use and reuses it afterwards. One
 * instance persists across scenes through the static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.Controller.Modal.Collect
{
    public class CollectModalManager : MonoBehaviour
    {
        public static CollectModalManager Instance { get; private set; }

        private CollectModalController CollectModal { get; set; }
		private bool ClaimingReward { get; set; }

        /// <summary>
        /// Keeps the first instance as the shared Instance and destroys later copies.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// onShown receives true once the modal is shown, and false when a claim is already pending
        /// or the claim fails; claimAmount is only used by the rewarded ad types.
        /// </summary>
        public void ClaimAndShow(ClaimType claim, Action<Boolean> onShown = null, Int32 claimAmount = 0)
        {
			// A second call while a claim is pending is refused at once rather than queued.
			if(ClaimingReward)
			{
                if (onShown != null)
                {
                    onShown.Invoke(false);
                }
                return;
			}
			ClaimingReward = true;

			ClaimAndShowIntern(claim, (success) =>
			{
                ClaimingReward = false;
                if(onShown != null)
                {
                    onShown.Invoke(success);
                }
			}, claimAmount);
        }

        private void ClaimAndShowIntern(ClaimType claim, Action<Boolean> onShown, Int32 claimAmount = 0)
        {
            // Any ClaimError collapses to false for the caller; the error value itself is not
            // passed on.
            Claim(claim, (coins, friends) =>
            {
				Show(claim, coins, friends, onShown);
			}, (error) =>
			{
				if (onShown != null)
				{
					onShown.Invoke(false);
				}
			}, claimAmount);
        }

        /// <summary>
        /// Each listed claim type ends in exactly one of the two callbacks once its service
        /// replies; success passes the coins and, for app invites, the number of friends.
        /// </summary>
        private void Claim(ClaimType claim, Action<Int32, Int32> onClaimSuccess, Action<ClaimError> onClaimFailed, Int32 claimAmount = 0)
        {
			// Claims are refused before any service call while the collect modal is visible or the
			// FAQ page is open.
			if (CollectModal != null && CollectModal.gameObject.activeSelf)
			{
				onClaimFailed.Invoke(ClaimError.MODAL_ALREADY_OPEN);
				return;
			}
			if (FaqPageController.IsFaqOpen)
			{
				onClaimFailed.Invoke(ClaimError.FAQ_OPEN);
				return;
			}

            switch (claim)
            {
                case ClaimType.DAILY_REWARD:
					DateTime nextRewardDate = PlayerService.GetPlayer().NextRewardDate;
					// A next reward date still in the future means nothing is due yet, which is
					// reported as NOT_NECESSARY rather than as a failure.
					if (nextRewardDate > DateTime.Now)
                    {
						onClaimFailed.Invoke(ClaimError.NOT_NECESSARY);
						return;
					}
                    PlayerService.ClaimDailyReward((success, coins) =>
                    {
						if (success && coins > 0)
						{
							onClaimSuccess.Invoke(coins, 0);
						}
						else
						{
							onClaimFailed.Invoke(ClaimError.CLAIM_FAILED);
						}
					});
                    break;

                case ClaimType.FACEBOOK_LOGIN:
                    AchievementService.TrackAndClaimFacebookLogin((claimFacebookLoginAchv) =>
                    {
                        // The top token display is refreshed before the result is checked, so it
                        // updates even when the claim fails.
                        GameManager.Instance.UpdateMenuTopTokens();

						if (claimFacebookLoginAchv != null && claimFacebookLoginAchv.CoinsReward > 0)
                        {
                            onClaimSuccess.Invoke(claimFacebookLoginAchv.CoinsReward, 0);
                        }
						else
						{
							onClaimFailed.Invoke(ClaimError.CLAIM_FAILED);
						}
                    });
                    break;

                case ClaimType.FACEBOOK_SHARE:
                    AchievementService.TrackAndClaimFacebookShare((claimFacebookShareAchv) =>
                    {
                        GameManager.Instance.UpdateMenuTopTokens();

						if ( claimFacebookShareAchv != null && claimFacebookShareAchv.CoinsReward > 0)
                        {
                            onClaimSuccess.Invoke(claimFacebookShareAchv.CoinsReward, 0);
                        }
						else
						{
							onClaimFailed.Invoke(ClaimError.CLAIM_FAILED);
						}
                    });
                    break;

                case ClaimType.APP_INVITE:
					ShareService.AppInviteRefresh((playerAppInvite) =>
                    {
						// The invite state is refreshed first, and a claim is only attempted when
						// at least one invited player has accepted.
						if (playerAppInvite != null && playerAppInvite.PlayersAccepted > 0)
						{
							ShareService.AppInviteClaim((playerFacebookAppInvite, coins, friends) =>
							{
								if (playerFacebookAppInvite != null && coins > 0)
								{
									onClaimSuccess.Invoke(coins, friends);
								}
								else
								{
									onClaimFailed.Invoke(ClaimError.CLAIM_FAILED);
								}
							});
						}
						else
						{
							onClaimFailed.Invoke(ClaimError.NOT_NECESSARY);
						}
					});
                    break;

                case ClaimType.APP_INVITE_JOINED:
					ShareService.AppInviteRefresh((playerAppInvite) =>
					{
						// Same pattern for the invited side: a claim is made only when
						// HasInvitedReward is set.
						if (playerAppInvite != null && playerAppInvite.HasInvitedReward)
						{
                            ShareService.AppInviteClaimInvited((playerFacebookAppInvite, coins) =>
                            {
								if (playerFacebookAppInvite != null && coins > 0)
								{
									onClaimSuccess.Invoke(coins, 0);
								}
                                else
                                {
                                    onClaimFailed.Invoke(ClaimError.CLAIM_FAILED);
                                }
                            });
						}
						else
						{
							onClaimFailed.Invoke(ClaimError.NOT_NECESSARY);
						}
					});
                    break;

				case ClaimType.REWARDED_AD:
					AdService.ClaimAdReward(claimAmount, (success) =>
					{
                        // The amount reported is the requested claimAmount itself, so a zero
                        // amount counts as a failure even if the service succeeded.
                        if(success && claimAmount > 0)
                        {
							onClaimSuccess.Invoke(claimAmount, 0);
						}
						else
						{
							onClaimFailed.Invoke(ClaimError.CLAIM_FAILED);
						}
					});
					break;

				case ClaimType.REWARDED_AD_FREE_TOKEN:
					AdService.ClaimFt((success) =>
					{
						// ClaimFt takes no amount; the amount reported is claimAmount, which must
						// be positive.
						if (success && claimAmount > 0)
						{
							onClaimSuccess.Invoke(claimAmount, 0);
						}
						else
						{
							onClaimFailed.Invoke(ClaimError.CLAIM_FAILED);
						}
					});
					break;
			}
        }

        /// <summary>
        /// Shows the daily reward modal without claiming, using the amount stored on the player.
        /// Nothing happens if the modal is visible, the FAQ is open, or the amount is zero or less.
        /// </summary>
        public void ShowDailyReward()

        {
			if (CollectModal != null && CollectModal.gameObject.activeSelf)
			{
				return;
			}
			if (FaqPageController.IsFaqOpen)
			{
				return;
			}
			var reward = PlayerService.GetPlayer().DailyRewardAmount;
            if (reward > 0)
            {
                Show(ClaimType.DAILY_REWARD, reward, 0);
            }
        }

        public void ShowDebug(ClaimType claim, Int32 rwdAmount, Int32 friends)
        {
        }

        private void Show(ClaimType claim, Int32 rwdAmount, Int32 friends, Action<Boolean> onShown = null)
        {
            // On first use the prefab loads asynchronously, so onShown fires only after the load
            // completes. Afterwards the existing instance is reused and onShown fires at once.
            if (CollectModal == null)
            {
                StartCoroutine(LoadResource(claim, rwdAmount, friends, onShown));
            }
            else
			{
                CollectModal.Show(claim, rwdAmount, friends);
				if (onShown != null)
				{
					onShown.Invoke(true);
				}
			}
        }

        private IEnumerator LoadResource(ClaimType claim, Int32 rwdAmount, Int32 friends, Action<Boolean> onShown = null)
        {
            ResourceRequest request = Resources.LoadAsync(ResourcesHash.Prefab.ModalCollect);
            yield return request;

            GameObject prefab = request.asset as GameObject;
            // The modal is parented to this persistent object, so it survives scene loads along
            // with the manager.
            CollectModal = Instantiate(prefab, gameObject.transform).GetComponent<CollectModalController>();
            CollectModal.Show(claim, rwdAmount, friends);
			if (onShown != null)
			{
				onShown.Invoke(true);
			}
		}

        public void Hide()
        {
            // Destroying the modal makes CollectModal compare equal to null under Unity's null
            // check, so the next Show loads the prefab again. Unused assets are released
            // afterwards.
            if (CollectModal != null)
            {
                Destroy(CollectModal.gameObject);
				Resources.UnloadUnusedAssets();
			}
        }
    }
}
