/*
 * Owns the alert modal template and a stack of open modals, and offers ready-made alerts built on
 * two general methods, ShowContent and ShowText. Each of these instantiates the template, builds
 * it, shows it and then pushes it with AddModal. AddModal deactivates the modal that was on top,
 * so only the newest is visible. When a modal hides or is destroyed it calls RemoveModal, which
 * reactivates the new top. Error alerts track the last error code so the contact button appears
 * only when a code repeats, and back navigation is routed to the top modal's close handler.
 */
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class AlertModalManager : MonoBehaviour
    {
        /************************/
        // INSTANCE PROPERTIES  //
        /************************/

        public static AlertModalManager Instance { get; private set; }
        [SerializeField] private GameObject AlertModalTemplatePrefab;

        /// <summary>
        /// Error code from the previous ShouldShowBtnContact call; as an int auto-property it
        /// starts at 0.
        /// </summary>
        int LastErrorCode { get; set; }

        [SerializeField]
        private List<AlertModalController> OpenedModals;

        /************************/
        // PREFAB CONTENTS      //
        /************************/

        [Header("Prefab Contents")]

        [SerializeField] private GameObject ModalUpdateContentPrefab;
        [SerializeField] private GameObject ModalNoInternetContentPrefab;
        [SerializeField] private GameObject ModalInviteFriendsContentPrefab; 
        [SerializeField] private GameObject ModalFacebookLoginSpecialsContentPrefab;
        [SerializeField] private GameObject ModalResetProgressPrefab;
        [SerializeField] private GameObject ModalOutOfCoinsContent;

        /// <summary>
        /// The first instance becomes the singleton and gets a fresh list of open modals, replacing
        /// any serialized one. A later instance destroys its own object.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                Instance.OpenedModals = new List<AlertModalController>();
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Returns the modal so callers can reach Content or the button containers after it is
        /// shown. Show runs before AddModal, so this modal is not yet in the list while Show
        /// executes.
        /// </summary>
        public AlertModalController ShowContent(string modalIdentifier, string title, GameObject content,
            Action<AlertModalController> btnCloseCallback = null, bool showBtnClose = true, bool showBtnContact = false, int errorCode = 0, bool isConnected = false,
            Action<AlertModalController> btn1Callback = null, Action<AlertModalController> btn2Callback = null, Action<AlertModalController> btn3Callback = null,
            string btn1Text = "", string btn2Text = "", string btn3Text = "", bool isFacebook = false,
            Action<BaseEventData,AlertModalController,bool> btn1HoldCallback = null)
        {
            GameObject alert = Instantiate(AlertModalTemplatePrefab);
            var modal = alert.GetComponent<AlertModalController>();
            modal.BuildContent(modalIdentifier, title, content, btnCloseCallback, showBtnClose, showBtnContact, errorCode, isConnected, btn1Callback, btn2Callback, btn3Callback, btn1Text, btn2Text, btn3Text, isFacebook, btn1HoldCallback);
            modal.Show();

            // Pushing after Show deactivates the previous top modal and leaves this one as the
            // only active modal.
            AddModal(modal);

            return modal;
        }

        public AlertModalController ShowText(string modalIdentifier, string title, string contentText,
            Action<AlertModalController> btnCloseCallback = null, bool showBtnClose = true, bool showBtnContact = false, int errorCode = 0, bool isConnected = false, 
            Action<AlertModalController> btn1Callback = null, Action<AlertModalController> btn2Callback = null, Action<AlertModalController> btn3Callback = null, 
            string btn1Text = "", string btn2Text = "", string btn3Text = "", bool isFacebook = false)
        {
            GameObject alert = Instantiate(AlertModalTemplatePrefab);
            var modal = alert.GetComponent<AlertModalController>();
            modal.BuildText(modalIdentifier, title, contentText, btnCloseCallback, showBtnClose, showBtnContact, errorCode, isConnected, btn1Callback, btn2Callback, btn3Callback, btn1Text, btn2Text, btn3Text, isFacebook);
            modal.Show();

            AddModal(modal);

            return modal;
        }

        /// <summary>
        /// Two-button prompt. Button 1 hides the modal and opens a store page through
        /// Application.OpenURL, while button 2 and the close button only hide it.
        /// </summary>
        public void ShowUpdateModal()
        {
            ShowContent("Update app", Localizable.GetTranslation("modal_more_levels_title"), ModalUpdateContentPrefab,
                btnCloseCallback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                },
                showBtnClose: true, showBtnContact: false, isConnected: false, errorCode: 0,
                btn1Callback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                    Application.OpenURL("market://details?id=com.velrolia.cody");
                },
                btn2Callback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                },
                btn3Callback: null,
                btn1Text: Localizable.GetTranslation("modal_more_levels_right_button"),
                btn2Text: Localizable.GetTranslation("modal_more_levels_left_button"),
                btn3Text: String.Empty,
                isFacebook: false);
        }

        /// <summary>
        /// -9999 is the default meaning "no error code". With it and no custom text, the content
        /// prefab's own message is left as it is.
        /// </summary>
        public void ShowNoInternetModal(Action okCallback = null, Action retryCallback = null, int errorCode = -9999)
        {
            ShowNoInternetModalGeneric(okCallback, retryCallback, Localizable.GetTranslation("modal_network_title"), null, errorCode);
        }

        public void ShowNoInternetModalCustomText(Action okCallback = null, Action retryCallback = null, string customText = null, int errorCode = -9999)
        {
            ShowNoInternetModalGeneric(okCallback, retryCallback, Localizable.GetTranslation("modal_network_title"), customText, errorCode);
        }

        public void ShowNoInternetAfterUpdateModal(Action okCallback = null, Action retryCallback = null, int errorCode = -9999)
        {
            ShowNoInternetModalGeneric(okCallback, retryCallback, Localizable.GetTranslation("error_no_internet_post_update_title"), Localizable.GetTranslation("error_no_internet_post_update_text"), errorCode);
        }

        /// <summary>
        /// At least one callback is required; with both null the method returns without showing any
        /// modal.
        /// </summary>
        void ShowNoInternetModalGeneric(Action okCallback = null, Action retryCallback = null, String title = null, String differentMessage = null, int errorCode = -9999)
        {
            if (okCallback == null && retryCallback == null)
                return;

            // A "y" or "n" for internet state is appended to the error code, both in analytics and
            // in the visible message; for example, code 42 while offline becomes 42n.
            string internetStateText = InternetService.Instance.HasInternet() ? "y" : "n";

            AnalyticsService.CrashlyticsCustomEvent("modal_ntw_error_apprd", new Dictionary<string, object>
            {
                { "error_code", errorCode.ToString() + internetStateText }
            });

            // Default - Retry and OK buttons
            var rightAction = retryCallback;
            // Button 1 is the right-hand action and button 2 the left. With both callbacks, button
            // 1 retries and button 2 confirms. With only a retry callback, the left label is
            // empty, so button 2 is hidden.
            var rightBtnText = Localizable.GetTranslation("bottom_menu_retry_button");
            var leftAction = okCallback;
            var leftBtnText = okCallback != null ? Localizable.GetTranslation("pickerview_ok_button") : String.Empty;

            // If no retry, only OK button
            if (retryCallback == null)
            {
                // With only okCallback, OK moves to button 1. Button 2 gets empty text, which
                // hides it.
                rightAction = okCallback;
                rightBtnText = Localizable.GetTranslation("pickerview_ok_button");
                leftAction = null;
                leftBtnText = String.Empty;
            }

            // All three public wrappers pass a translated title, so this fallback applies only
            // when a null title reaches this method directly.
            var alertTitle = title ?? Localizable.GetTranslation("modal_network_title");
            // The close button is off and no close callback is set, so back navigation does
            // nothing and only the two buttons dismiss the modal. Each button hides the modal
            // first and then runs its action. ShouldShowBtnContact is called here, which also
            // updates LastErrorCode.
            var alert = ShowContent("No Internet (" + errorCode + internetStateText + ")", alertTitle, ModalNoInternetContentPrefab,
                btnCloseCallback: null, showBtnClose: false, showBtnContact: ShouldShowBtnContact(errorCode), isConnected: InternetService.Instance.HasInternet(), errorCode: errorCode,
                btn1Callback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                    if (rightAction != null)
                        rightAction();
                },
                btn2Callback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                    if (leftAction != null)
                        leftAction();
                },
                btn3Callback: null,
                btn1Text: rightBtnText,
                btn2Text: leftBtnText,
                btn3Text: String.Empty,
                isFacebook: false);

            // The message is rewritten when there is an error code or custom text. The content's
            // LocalizableText component is destroyed, and the first Text under Content receives
            // the composed string. For example, code 42 while offline gives the message followed
            // by "(error: 42n)", with a non-breaking space after the colon.
            if (errorCode != -9999 || differentMessage != null)
            {
                Destroy(alert.Content.GetComponentInChildren<LocalizableText>());
                string contentText = differentMessage == null ? Localizable.GetTranslation("error_no_internet") : differentMessage;
                string text;
                if (errorCode != -9999)
                    text = String.Format("{0}{1}{2}{3}{4}", contentText, " (error:\u00A0", errorCode, internetStateText, ")");
                else
                    text = contentText;

                alert.Content.GetComponentInChildren<Text>().text = text;
            }
        }

        /// <summary>
        /// Uses the same suffix rule as the no-internet modal; for example, 500 with internet gives
        /// the generic message plus "(error: 500y)", while -9999 shows the message alone. Both the
        /// close button and OK hide the modal and then run the callback.
        /// </summary>
        public void ShowError(Action callback = null, int errorCode = -9999)
        {
            string textState = "";
            string internetStateText = InternetService.Instance.HasInternet() ? "y" : "n";

            if (errorCode != -9999)
                textState = String.Format("{0}{1}{2}{3}{4}", Localizable.GetTranslation("error_generic"), " (error:\u00A0", errorCode, internetStateText, ")");
            else
                textState = Localizable.GetTranslation("error_generic");

            ShowText("Error (" + errorCode + internetStateText + ")", Localizable.GetTranslation("modal_network_title"), textState,
                btnCloseCallback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                    if (callback != null)
                        callback();
                },
                showBtnClose: true, showBtnContact: ShouldShowBtnContact(errorCode), isConnected: Service.InternetService.Instance.HasInternet(), errorCode: errorCode,
                btn1Callback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                    if (callback != null)
                        callback();
                },
                btn2Callback: null,
                btn3Callback: null,
                btn1Text: Localizable.GetTranslation("pickerview_ok_button"),
                btn2Text: String.Empty, 
                btn3Text: String.Empty,
                isFacebook: false);
        }

        /*
            Show contact reason on continuous appearance of certain error
         */
        public bool ShouldShowBtnContact(int errorCode)
        {
            // Returns true only when this code equals the one from the previous call. So 500 then
            // 500 gives false then true, while 500, 404, 500 gives false each time. Because
            // LastErrorCode starts at 0, a first call with 0 also returns true.
            if (errorCode == LastErrorCode)
            {
                LastErrorCode = errorCode;
                return true;
            }
            LastErrorCode = errorCode;
            return false;
        }

        public void ShowMaintenance()
        {
            // Plain message modal in which the close button and OK both just hide it.
            ShowText("Maintenance", Localizable.GetTranslation("modal_network_title"), Localizable.GetTranslation("error_maintenance"),
                btnCloseCallback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                },
                showBtnClose: true, showBtnContact: false, isConnected: false, errorCode: 0,
                btn1Callback: delegate (AlertModalController modal)
                {
                    modal.Hide();
                },
                btn2Callback: null,
                btn3Callback: null,
                btn1Text: Localizable.GetTranslation("pickerview_ok_button"),
                btn2Text: String.Empty,
                btn3Text: String.Empty,
                isFacebook: false);
        }

        public void ShowFacebookLoginSpecials(int numeroMundo)
        {
            // isFacebook routes button 1 to the Facebook-styled button. That button logs the world
            // number and hands the modal to the content's ConnectToFacebook, without hiding the
            // modal itself.
            ShowContent("Facebook Login Specials", Localizable.GetTranslation("modal_facebook_connect_title"), ModalFacebookLoginSpecialsContentPrefab,
                btnCloseCallback: (AlertModalController modal) =>
                    {
                        modal.Hide();
                    },
                showBtnClose: true, showBtnContact: false,
                btn1Callback: (AlertModalController modal) =>
                    {
                        AnalyticsService.MapFacebookLogin(numeroMundo);
                        modal.Content.GetComponent<Content.ModalFacebookLoginSpecialsContentController>().ConnectToFacebook(modal);
                    },
                btn2Callback: (AlertModalController modal) =>
                    {
                        modal.Hide();
                    },
                btn3Callback: null,
                btn1Text: Localizable.GetTranslation("modal_facebook_connect_right_button"),
                btn2Text: Localizable.GetTranslation("modal_facebook_connect_left_button"),
                btn3Text: String.Empty,
                isFacebook: true);
        }

        public void ShowResetProgressModal()
        {
            // Button 1's click callback is empty but not null, so the button still shows. The real
            // input is the hold callback, which sets ResetButtonPressed to true on pointer down
            // and false on pointer up. The close callback is set even though the close button is
            // hidden, so back navigation still hides this modal.
            AlertModalController alert = ShowContent("Reset Progress", Localizable.GetTranslation("modal_reset_progress_title"), ModalResetProgressPrefab,
                btnCloseCallback: (
                    AlertModalController modal) =>
                {
                    modal.Hide();
                },
                showBtnClose: false, showBtnContact: false,
                btn1Callback: (
                    AlertModalController modal)=>
                {
                },
                btn2Callback: (
                    AlertModalController modal) =>
                {
                    modal.Hide();
                },
                btn3Callback: null,
                btn1Text: Localizable.GetTranslation("modal_reset_progress_right_button"),
                btn2Text: Localizable.GetTranslation("modal_reset_progress_left_button"),
                btn3Text: String.Empty,
                isFacebook: false,
                btn1HoldCallback: (
                    BaseEventData data,
                    AlertModalController modal,
                    bool pointerDown) =>
                {
                    modal.Content.GetComponent<Content.ModalResetProgressContentController>().ResetButtonPressed = pointerDown;
                });

            // The content controller receives the modal and builds a region from the two button
            // containers. That region is reparented under the modal with its world position kept
            // and then moved to first sibling, so Unity UI draws it behind the modal's other
            // children.
            var resetContent = alert.Content.GetComponent<Content.ModalResetProgressContentController>();
            resetContent.SetAlertReference(alert);
            var successRegion = resetContent.AddToFadeOut(alert.Btn1Container, alert.Btn2Container);
            successRegion.transform.SetParent(alert.transform, true);
            successRegion.transform.SetAsFirstSibling();
            

            string text = Localizable.GetTranslation("modal_reset_progress_success");
        }

        public void ShowInviteFriends()
        {
            // No button callbacks are passed, so only the close button shows. Closing logs the
            // "later" choice and then hides the modal.
            AlertModalController alert = ShowContent("Invite Friends", Localizable.GetTranslation("modal_facebook_invite_title"), ModalInviteFriendsContentPrefab,
                btnCloseCallback: delegate (AlertModalController modal) {
                    AnalyticsService.ModalInviteFriendsLater();
                    modal.Hide();
                },
                showBtnClose: true, showBtnContact: false, isConnected: false, errorCode: 0,
                btn1Callback: null,
                btn2Callback: null,
                btn3Callback: null,
                btn1Text: String.Empty,
                btn2Text: String.Empty,
                btn3Text: String.Empty,
                isFacebook: false);

            // Gives the content controller the modal it lives in, so the content can act on the
            // modal.
            alert.Content.GetComponent<ModalContentController>().Modal = alert;
        }

        public void ShowModalOutOfCoins()
        {
            AnalyticsService.ModalOutOfTokens();

            // Closing hides this modal and then opens the invite-friends modal. Hide removes this
            // modal from the stack first, so the new modal replaces it instead of being stacked
            // above it.
            AlertModalController alert = ShowContent("Out of Coins (Puzzle)", Localizable.GetTranslation("modal_no_powerups_title"), ModalOutOfCoinsContent,
                btnCloseCallback: delegate (AlertModalController modal) {
                    modal.Hide();
                    Instance.ShowInviteFriends();
                },
                showBtnClose: true, showBtnContact: false, isConnected: false, errorCode: 0,
                btn1Callback: null,
                btn2Callback: null,
                btn3Callback: null,
                btn1Text: String.Empty,
                btn2Text: String.Empty,
                btn3Text: String.Empty,
                isFacebook: false);

            // As with invite friends, the content controller gets the modal reference.
            alert.Content.GetComponent<ModalContentController>().Modal = alert;
        }

        private void AddModal(AlertModalController modal)
        {
            //Hides currently opened modals
            if (HasOpenedModals())
            {
                // Only the current top is deactivated; lower modals were already deactivated when
                // they were covered.
                OpenedModals[OpenedModals.Count - 1].gameObject.SetActive(false);
            }
            OpenedModals.Add(modal);
        }

        public void RemoveModal(AlertModalController modal)
        {
            // Reactivates the new top only when the modal was actually in the list. A second call
            // for the same modal, as from OnDestroy after Hide, therefore changes nothing.
            if (OpenedModals.Remove(modal) && HasOpenedModals())
            {
                OpenedModals[OpenedModals.Count - 1].gameObject.SetActive(true);
            }
        }

        public bool HasOpenedModals()
        {
            return OpenedModals.Count > 0;
        }

        public void RemoveAll()
        {
            //Removes each modal from context
            foreach (var modal in OpenedModals)
            {
                // Each modal is removed from ContextManager. The list is then emptied without
                // hiding or destroying the modal objects.
                ContextManager.RemoveContext(modal);
            }
            OpenedModals.Clear();
        }

        public void OnBackClick()
        {
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Back called for AlertModal");
            // Back action only applies for last modal
            if (HasOpenedModals())
            {
                // Back applies only to the top modal and behaves like its close button, doing
                // nothing when that modal has no close callback.
                OpenedModals[OpenedModals.Count - 1].OnBtnCloseClick();
            }
        }
    }
}
