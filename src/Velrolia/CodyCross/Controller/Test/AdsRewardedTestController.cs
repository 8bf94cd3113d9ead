/*
 * Test buttons for rewarded ads: one initializes the ad service and one reports a rewarded-button
 * entry through the serialized RewardedAdBtnController. The class also declares a private listener
 * whose ad-service callbacks have empty bodies.
 */
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Ad;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Test
{
    public class AdsRewardedTestController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the Inspector; OnEntryClick calls into it.
        /// </summary>
        [SerializeField] RewardedAdBtnController RewardedAdBtnController;

        public void OnInitClick()
        {
            AdService.Instance.Initialize();
        }

        public void OnPrepareClick()
        {
        }

        public void OnShowClick()
        {
        }

        public void OnEntryClick()
        {
            // The number '4' is purely to test entry traking
            RewardedAdBtnController.Entry(4);
        }

        void OnGUI()
        {
            GUILayout.BeginVertical();

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Implements the ad-service event interface with handlers that take no action.
        /// </summary>
        private class AdListener : AdService.IAdServiceEventHandler
        {
            public void OnAdClosed(AdUnit adunit)
            {
            }

            public void OnAdFailedToOpen()
            {
            }

            public void OnAdOpening(AdUnit adunit)
            {
            }

            public void OnAdRewarded(AdUnit adunit)
            {
            }
        }
    }
}
