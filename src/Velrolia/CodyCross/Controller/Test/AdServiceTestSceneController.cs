/*
 * Test scene for the ad service. Its buttons initialize the service, check whether the free-tokens
 * placement may be offered, and request that ad, while a label shows the rewarded-ad availability
 * reported through the service's event. Init subscribes to that event and OnDestroy removes the
 * subscription.
 */
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Service.Model;
using UnityEngine;
using UnityEngine.UI;
using static Velrolia.CodyCross.Service.AdService;

namespace Velrolia.CodyCross.Controller.Test
{
    public class AdServiceTestSceneController : SceneController<AdServiceTestSceneData>, IAdServiceEventHandler
    {
        [SerializeField] Text TextRewardedAvailable;
        [SerializeField] Button BtnShowAdForPlcmtFreeTokens;

        public override void Init(AdServiceTestSceneData data)
        {
            // The show button starts disabled, and only the check button can enable it.
            BtnShowAdForPlcmtFreeTokens.interactable = false;
            AdService.Instance.OnRewardedAdAvailabilityChanged += OnRewardedAdAvailabilityChanged;
            SetReady();
        }

        public void OnRewardedAdAvailabilityChanged(object sender, RewardedAdAvailabilityChangedEventArgs args)
        {
            TextRewardedAvailable.text = string.Format("Rewarded available? {0}", args.Available);
        }

        public void OnClickBtnInitAdService()
        {
            AdService.Instance.Initialize();
        }

        public void OnClickBtnCanShowAdForPlcmtFreeTokens()
        {
            CanShowButtonForPlcmtFreeTokensResult res = AdService.Instance.CanShowButtonForPlacementFreeTokens();

            // Both conditions must hold; any other result leaves the button as it was.
            if (res.CanSeePlacement && !res.OnCooldown)
            {
                BtnShowAdForPlcmtFreeTokens.interactable = true;
            }
        }

        public void OnClickBtnShowAdForPlcmtFreeTokens()
        {
            // Disabled before the request, so one successful check allows only one show attempt.
            BtnShowAdForPlcmtFreeTokens.interactable = false;

            AdService.Instance.ShowAdForPlacementFreeTokens(this, (success) => {
            });
        }

        public void OnAdOpening(Util.Ad.AdUnit adunit)
        {
        }

        public void OnAdRewarded(Util.Ad.AdUnit adunit)
        {
        }

        public void OnAdClosed(Util.Ad.AdUnit adunit)
        {
        }

        void OnDestroy()
        {
            // Unsubscribing keeps the service's event from calling into this destroyed controller
            // and its label.
            AdService.Instance.OnRewardedAdAvailabilityChanged -= OnRewardedAdAvailabilityChanged;
        }
    }

    public class AdServiceTestSceneData : GameManager.SceneData
    {
        public AdServiceTestSceneData() : base("AdServiceTest")
        {
        }
    }
}
