/*
 * Content of the invite friends modal: it shows the invite coin reward in localized text and, on
 * click, logs analytics and sends an app invite.
 */
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal.Content
{
    public class ModalInviteFriendsContentController : ModalContentController
    {
        [SerializeField] private Text ContentText;

        void Start()
        {
            ContentText.text = string.Format(Localizable.GetTranslation("modal_facebook_invite_option_1"),
                                             ConfigService.GetGlobalSettings().FacebookAppInviteCoinsReward);
        }

        public void OnInviteButtonClick()
        {
            AnalyticsService.ModalInviteFriendsBt();
            AnalyticsService.BtInviteFriendsTotal();

			// The modal is hidden once the invite call answers, whatever the result; Modal may be
			// unset, hence the null check.
			ShareService.AppInvite((success) =>
            {
                if (Modal != null)
                {
                    Modal.Hide();
                }
			});
        }
    }
}
