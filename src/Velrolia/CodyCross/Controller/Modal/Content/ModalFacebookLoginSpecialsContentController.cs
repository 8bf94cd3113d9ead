/*
 * Logs the player in to Facebook from a specials modal, then claims and shows the login reward,
 * keeping a blocking overlay up while this runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Controller.Loading;

namespace Velrolia.CodyCross.Controller.Modal.Content
{
    public class ModalFacebookLoginSpecialsContentController : MonoBehaviour
    {
        [SerializeField] private RewardReceive RewardReceive;

        public void ConnectToFacebook(AlertModalController parentModal)
        {
            OverlayController.Instance.Show();
            FacebookService.Login((success, errorMessage) =>
            {
                if (success)
                {
					CollectModalManager.Instance.ClaimAndShow(ClaimType.FACEBOOK_LOGIN, (onShown) =>
					{
                        OverlayController.Instance.Hide();
                        // If the reward modal could not be shown, the parent modal is closed; if
                        // it was shown, the parent stays open.
                        if (!onShown)
						{
							parentModal.Hide();
                        }
                    });
				}
                else
                {
					OverlayController.Instance.Hide();
					AlertModalManager.Instance.ShowError(null, ErrorCode.FACEBOOKSPECIAL_LOGIN);
				}
            });
        }

        /// <summary>
        /// On returning focus from Facebook, the overlay is removed after half a second unless a
        /// login response is still being handled, so it does not stay up when no response is
        /// pending.
        /// </summary>
        void OnApplicationFocus(Boolean focus)
        {
            if (focus && FacebookService.AppHiddenByFacebook)
            {
                StartCoroutine(OverlayFix());
            }
        }

        System.Collections.IEnumerator OverlayFix()
        {
            yield return new UnityEngine.WaitForSeconds(0.5f);
            if (!FacebookService.HandlingFacebookLoginResponse)
            {
               OverlayController.Instance.Hide();
            }
        }
    }
}
