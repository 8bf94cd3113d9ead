/*
 * Runs the rate-the-app prompt as a chain of pages on one shared AlertModalController. Start shows
 * the first question. Yes leads to the rating page and no leads to the feedback page. Each final
 * choice opens the store, sends the feedback email, or updates the stored prompt state, and then
 * End hides the modal and clears it. Every page also passes a callback that routes to
 * RemindMeLater.
 */
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Velrolia.CodyCross.Controller.Map
{
    public class RateMyAppController
    {
        /// <summary>
        /// Set by AskIfEnjoying and reused by the later pages through BuildText, so those pages
        /// depend on the first page having been shown; End sets it back to null.
        /// </summary>
        private static AlertModalController Modal { get; set; }

        public static void Start()
        {
            AskIfEnjoying();
        }

        private static void AskIfEnjoying()
        {
            // Each answer callback logs analytics and then rebuilds this same modal with the next
            // page instead of opening another. The third option's callback and label are left
            // empty.
            Modal = AlertModalManager.Instance.ShowText(
                "Rate - Ask if Enjoying",
                string.Empty,
                Localizable.GetTranslation("rate_pop_question_1"),
                modal => RemindMeLater(),
                true,
                false,
                0,
                false,
                modal => {
                    AnalyticsService.RatePopupEnjoyingYes();
                    AskIfWouldLikeToRate();
                },
                modal => {
                    AnalyticsService.RatePopupEnjoyingNo();
                    AskForFeedBack();
                },
                null,
                Localizable.GetTranslation("rate_pop_question_1_op_1"),
                Localizable.GetTranslation("rate_pop_question_1_op_2"),
                string.Empty,
                false
            );
        }

        private static void AskIfWouldLikeToRate()
        {
            string yes = Localizable.GetTranslation("rate_pop_question_2_op_1");
            string no = Localizable.GetTranslation("rate_pop_question_2_op_2");
            string later = Localizable.GetTranslation("rate_pop_question_2_op_3");

            // BuildText replaces the contents of the modal opened by AskIfEnjoying; the three
            // callbacks map to rate now, never and later.
            Modal.BuildText(
                "Rate - Ask if wants to Rate",
                string.Empty,
                Localizable.GetTranslation("rate_pop_question_2"),
                modal => RemindMeLater(),
                true,
                false,
                0,
                false,
                modal => {
                    AnalyticsService.RatePopupRateYes();
                    SendToStoreToRate();
                },
                modal => {
                    AnalyticsService.RatePopupRateNo();
                    NeverShowAgain();
                },
                modal => {
                    AnalyticsService.RatePopupRateLater();
                    RemindMeLater();
                },
                yes, no, later,
                false
            );
        }

        private static void AskForFeedBack()
        {
            string yes = Localizable.GetTranslation("rate_pop_question_3_op_1");
            string no = Localizable.GetTranslation("rate_pop_question_3_op_2");

            // A yes here opens the feedback email and a no stops the prompt for good, matching the
            // never branch of the rating page.
            Modal.BuildText(
                "Rate - Ask for Feedback",
                string.Empty,
                Localizable.GetTranslation("rate_pop_question_3"),
                modal => RemindMeLater(),
                true,    
                false,
                0,
                false,
                modal  => {
                    AnalyticsService.RatePopupFeedbackYes();
                    OpenEmailFeedBack();
                },
                modal  => {
                    AnalyticsService.RatePopupFeedbackNo();
                    NeverShowAgain();
                },
                null,
                yes, no, string.Empty,
                false
            );
        }

        private static void SendToStoreToRate()
        {
            // Opens the app's store listing, then closes the prompt.
            Application.OpenURL("market://details?id=com.velrolia.cody");
            End();
        }

        private static void OpenEmailFeedBack()
        {
            EmailService.SendContactEmail();
            End();
        }

        private static void RemindMeLater()
        {
            // Remind-later is honoured once: the first call sets the remind flag, and a second
            // call turns it into never-show. So later, then later again, removes the prompt
            // permanently.
            if (UserDefaultsService.GetRatePromptRemindLater())
            {
                UserDefaultsService.SetRatePromptToNeverShow();
            }
            else
            {
                UserDefaultsService.SetRatePromptRemindLater();
            }

            End();
        }

        private static void NeverShowAgain()
        {
            UserDefaultsService.SetRatePromptToNeverShow();
            End();
        }

        private static void End()
        {
            // Every answer path ends here; dropping the reference makes the next Start build the
            // chain from a freshly shown modal.
            Modal.Hide();
            Modal = null;
        }
    }
}
