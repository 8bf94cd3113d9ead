/*
 * Drives one alert modal: a caller fills it through BuildContent or BuildText, then calls Show,
 * and the button callbacks it was given normally end by calling Hide, which destroys it. Both
 * build entry points first clear earlier content. They then put either a copy of a content prefab
 * or plain text into the content area and hand off to Build. Build stores the callbacks and
 * decides which buttons are visible. Each button handler logs, plays the click sound and passes
 * this controller to its stored callback, so any closing logic lives in the caller's callbacks.
 * Show and Hide keep AlertModalManager's stack of open modals and the scene controller informed.
 */
using DG.Tweening;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using JetBrains.Annotations;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class AlertModalController : BackableMonoBehaviour
    {
        [SerializeField] private Text Title;
        public GameObject Content;
        public GameObject Btn1Container;
        [SerializeField] private Text Btn1Text;
        public GameObject Btn2Container;
        [SerializeField] private Text Btn2Text;
        public GameObject Btn3Container;
        [SerializeField] private Text Btn3Text;
        public GameObject Btn1FbContainer;
        [SerializeField] private Text Btn1FbText;
        public GameObject BtnClose;
        [SerializeField] private GameObject FacebookIcon;
        [SerializeField] private GameObject BtnContact;
        [SerializeField] private GameObject ContentContainer;
        [SerializeField] private GameObject DefaultTextContainer;
        [SerializeField] private Text DefaultText;
        [SerializeField] private RectTransform ModalHeader;

        /// <summary>
        /// Callbacks stored by Build. Each receives this controller, so it can call Hide or reach
        /// Content. A null callback hides its button and makes its click do nothing.
        /// </summary>
        Action<AlertModalController> Btn1ClickCallback;
        Action<AlertModalController> Btn1FbClickCallback;
        Action<AlertModalController> Btn2ClickCallback;
        Action<AlertModalController> Btn3ClickCallback;
        Action<AlertModalController> BtnCloseClickCallback;

        /// <summary>
        /// Kept only so the contact button can pass them to the error contact email.
        /// </summary>
        int ErrorCode;
        bool IsConnected;

        /// <summary>
        /// Instantiates a copy of the given prefab inside ContentContainer and activates it.
        /// Content then refers to that live copy, not to the prefab that was passed in. Only this
        /// entry point accepts a hold callback for button 1.
        /// </summary>
        public void BuildContent(string modalIdentifier, string title, GameObject content,
            Action<AlertModalController> btnCloseCallback = null, bool showBtnClose = true, bool showBtnContact = false, int errorCode = 0, bool isConnected = false,
            Action<AlertModalController> btn1Callback = null, Action<AlertModalController> btn2Callback = null, Action<AlertModalController> btn3Callback = null,
            string btn1Text = "", string btn2Text = "", string btn3Text = "", bool isFacebook = false,
            Action<BaseEventData, AlertModalController, bool> btn1HoldCallback = null)
        {
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Build " + modalIdentifier + " content modal");
            // Clearing first removes any earlier content copy or default text, so the content area
            // holds only what this build adds.
            RemoveContent();
            Content = Instantiate(content, ContentContainer.transform, false);
            Content.SetActive(true);
            Build(title, btnCloseCallback, showBtnClose, showBtnContact, errorCode, isConnected, btn1Callback, btn2Callback, btn3Callback, btn1Text, btn2Text, btn3Text, isFacebook, btn1HoldCallback);
        }

        /// <summary>
        /// Text variant: it shows the template's built-in DefaultTextContainer instead of
        /// instantiating content, and it always passes a null hold callback to Build.
        /// </summary>
        public void BuildText(string modalIdentifier, string title, string contentText,
            Action<AlertModalController> btnCloseCallback = null, bool showBtnClose = true, bool showBtnContact = false, int errorCode = 0, bool isConnected = false,
            Action<AlertModalController> btn1Callback = null, Action<AlertModalController> btn2Callback = null, Action<AlertModalController> btn3Callback = null,
            string btn1Text = "", string btn2Text = "", string btn3Text = "", bool isFacebook = false)
        {
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Build " + modalIdentifier + " text modal");
            RemoveContent();
            DefaultTextContainer.SetActive(true);
            DefaultText.text = contentText;
            Build(title, btnCloseCallback, showBtnClose, showBtnContact, errorCode, isConnected, btn1Callback, btn2Callback, btn3Callback, btn1Text, btn2Text, btn3Text, isFacebook, null);
        }

        void Build(string title, Action<AlertModalController> btnCloseCallback, bool showBtnClose, bool showBtnContact, int errorCode, bool isConnected,
            Action<AlertModalController> btn1Callback, Action<AlertModalController> btn2Callback, Action<AlertModalController> btn3Callback,
            string btn1Text, string btn2Text, string btn3Text, bool isFacebook,
            Action<BaseEventData, AlertModalController, bool> btn1HoldCallback = null)
        {
            Title.text = title;

            // The close button appears only when it is requested and also given a callback. The
            // callback is stored in either case, so OnBack still runs it while the button is
            // hidden. The reset-progress modal hides its close button but still sets this
            // callback.
            BtnClose.SetActive(showBtnClose && btnCloseCallback != null);
            BtnCloseClickCallback = btnCloseCallback;

            // On wide tablets the header is narrowed to the middle 80% of its parent, anchored at
            // 0.1 and 0.9; otherwise it spans the full width. Only the x anchors change, and the y
            // anchors are kept.
            if (Device.IsTablet && Device.IsWide)
            {
                ModalHeader.anchorMin = new Vector2(0.1f, ModalHeader.anchorMin.y);
                ModalHeader.anchorMax = new Vector2(0.9f, ModalHeader.anchorMax.y);
            }
            else
            {
                ModalHeader.anchorMin = new Vector2(0.0f, ModalHeader.anchorMin.y);
                ModalHeader.anchorMax = new Vector2(1.0f, ModalHeader.anchorMax.y);
            }

            // Button 1's callback and label go either to the Facebook-styled button or to the
            // plain one, not to both. On a freshly instantiated template this leaves at most one
            // of the two first-button containers visible.
            if (isFacebook)
            {
                Btn1FbClickCallback = btn1Callback;
                Btn1FbText.text = btn1Text;
            }
            else
            {
                Btn1ClickCallback = btn1Callback;
                Btn1Text.text = btn1Text;
            }

            Btn2ClickCallback = btn2Callback;
            Btn2Text.text = btn2Text;

            Btn3ClickCallback = btn3Callback;
            Btn3Text.text = btn3Text;

            // A button shows only when it has both a callback and non-empty text. For example, a
            // button-2 callback with an empty btn2Text still leaves button 2 hidden.
            Btn1Container.SetActive(Btn1ClickCallback != null && !String.IsNullOrEmpty(Btn1Text.text));
            Btn1FbContainer.SetActive(Btn1FbClickCallback != null && !String.IsNullOrEmpty(Btn1FbText.text));
            Btn2Container.SetActive(Btn2ClickCallback != null && !String.IsNullOrEmpty(Btn2Text.text));
            Btn3Container.SetActive(Btn3ClickCallback != null && !String.IsNullOrEmpty(Btn3Text.text));

            // Adds an EventTrigger to the first Button under Btn1Container. It reports true on
            // pointer down and false on pointer up, so the caller can track a press being held. It
            // is attached to the plain first button, never to the Facebook one.
            if (btn1HoldCallback != null)
            {
                var trigger = Btn1Container.GetComponentInChildren<Button>().gameObject.AddComponent<EventTrigger>();

                var entry1 = new EventTrigger.Entry();
                var entry2 = new EventTrigger.Entry();
                entry2.eventID = EventTriggerType.PointerDown;
                entry2.callback.AddListener((BaseEventData data) => { btn1HoldCallback(data, this, true); } );
                entry1.eventID = EventTriggerType.PointerUp;
                entry1.callback.AddListener((BaseEventData data) => { btn1HoldCallback(data, this, false); });

                trigger.triggers.Add(entry1);
                trigger.triggers.Add(entry2);
            }

            FacebookIcon.SetActive(isFacebook);
            BtnContact.SetActive(showBtnContact);
            ErrorCode = errorCode;
            IsConnected = isConnected;
        }

        public override ContextPriority Priority { get { return ContextPriority.MODAL; } }

        public override void Show()
        {
            base.Show();
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Alert modal " + (Title != null ? Title.text : "UNKNOWN") + " show()");
            // Keeps the modal across scene loads, so it stays up until Hide destroys it.
            gameObject.SetActive(true);
            DontDestroyOnLoad(gameObject);
            SceneController.Current.OnAlertModalOpened();
        }

        public override void Hide()
        {
            base.Hide();
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Alert modal " + (Title != null ? Title.text : "UNKNOWN") + " hide()");
            // Removing this modal from the manager reactivates the modal beneath it, if there is
            // one. The Destroy that follows later triggers OnDestroy, whose second RemoveModal
            // finds nothing to remove and so reactivates nothing.
            gameObject.SetActive(false);
            AlertModalManager.Instance.RemoveModal(this);
            SceneController.Current.OnAlertModalClosed();
            Destroy(gameObject);
        }

        /// <summary>
        /// Back navigation behaves exactly like the close button: it runs the close callback even
        /// when that button is hidden, and does nothing when the callback is null.
        /// </summary>
        public override void OnBack()
        {
            OnBtnCloseClick();
        }

        /// <summary>
        /// Resets the title, labels, callbacks, content and Facebook icon to blank. The visibility
        /// of the button containers is left unchanged.
        /// </summary>
        void CleanTemplate()
        {
            Title.text = String.Empty;
            RemoveContent();
            Btn1Text.text = String.Empty;
            Btn1FbText.text = String.Empty;
            Btn2Text.text = String.Empty;
            Btn3Text.text = String.Empty;
            BtnCloseClickCallback = null;
            Btn1ClickCallback = null;
            Btn1FbClickCallback = null;
            Btn2ClickCallback = null;
            Btn3ClickCallback = null;
            FacebookIcon.SetActive(false);
        }

        /// <summary>
        /// Clears the default text and destroys every other child of ContentContainer.
        /// DefaultTextContainer is kept because BuildText reuses it.
        /// </summary>
        void RemoveContent()
        {
            DefaultText.text = String.Empty;
            DefaultTextContainer.SetActive(false);
            foreach (Transform child in ContentContainer.transform)
            {
                if (!child.gameObject.Equals(DefaultTextContainer))
                {
                    Destroy(child.gameObject);
                }
            }
            Content = null;
        }

        /// <summary>
        /// Makes the manager forget this modal even when it is destroyed without going through
        /// Hide.
        /// </summary>
        void OnDestroy()
        {
            AlertModalManager.Instance.RemoveModal(this);
        }

        /**********/
        // BUTTON //
        /**********/

        public void OnBtn1Click()
        {
            // Logs with the title, or UNKNOWN when Title is missing, plays the click sound and
            // runs the stored callback. The modal stays open unless that callback hides it.
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Button1 clicked for Alert " + (Title != null ? Title.text : "UNKNOWN"));
            Sound.SoundManager.Instance.PlayClickSound();
            if (Btn1ClickCallback != null)
            {
                Btn1ClickCallback(this);
            }
        }

        public void OnBtn1FbClick()
        {
            // Same flow for the Facebook-styled first button, which Build fills only when
            // isFacebook was true.
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Facebook Button1 clicked for Alert " + (Title != null ? Title.text : "UNKNOWN"));
            Sound.SoundManager.Instance.PlayClickSound();
            if (Btn1FbClickCallback != null)
            {
                Btn1FbClickCallback(this);
            }
        }

        public void OnBtn2Click()
        {
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Button2 clicked for Alert " + (Title != null ? Title.text : "UNKNOWN"));
            Sound.SoundManager.Instance.PlayClickSound();
            if (Btn2ClickCallback != null)
            {
                Btn2ClickCallback(this);
            }
        }

        public void OnBtn3Click()
        {
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Button3 clicked for Alert " + (Title != null ? Title.text : "UNKNOWN"));
            Sound.SoundManager.Instance.PlayClickSound();
            if (Btn3ClickCallback != null)
            {
                Btn3ClickCallback(this);
            }
        }

        public void OnBtnCloseClick()
        {
            // Also reached through OnBack and through the manager's OnBackClick, so this callback
            // serves as the modal's back action as well.
            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Close Button clicked for Alert " + (Title != null ? Title.text : "UNKNOWN"));
            Sound.SoundManager.Instance.PlayClickSound();
            if (BtnCloseClickCallback != null)
            {
                BtnCloseClickCallback(this);
            }
        }

        public void OnContactBtnClick()
        {
            // Sends the error code and connectivity stored by Build, so an error modal's contact
            // email reports the failure it was shown for.
            AnalyticsService.ContactUs("alerta");
            EmailService.SendErrorContactEmail(ErrorCode,IsConnected);
        }
    }
}
