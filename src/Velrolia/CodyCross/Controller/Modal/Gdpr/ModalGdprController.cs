/*
 * Shows the GDPR consent modal: a consent page in a native web view, accept and decline buttons,
 * links that open the terms or privacy page in a second web view, and a decline notice. Load
 * instantiates the prefab asynchronously. Show then logs analytics, builds localized URLs, sizes
 * both web views and loads the consent page, keeping the buttons disabled until that page finishes
 * loading. Accepting destroys the web views, fades the modal out, runs the onAccept callback and
 * destroys the object. Declining only shows a notice that leads back to the consent page.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller.Modal;
using VoxelBusters.NativePlugins;
using System.Collections;

namespace Velrolia.CodyCross.Controller.Modal.Gdpr
{
    public class ModalGdprController : BackableMonoBehaviour
    {
        [SerializeField] private WebView ConsentWebView;
        [SerializeField] private GameObject DeclineModal;
        [SerializeField] private GameObject GenericWebviewContainer;
        [SerializeField] private WebView GenericWebview;

        [Header("Buttons")]
        [SerializeField] private Button AcceptBtn;
        [SerializeField] private Button DeclineBtn;
        [SerializeField] private Button PrivacyPolicyBtn;
        [SerializeField] private Button TermsOfServiceBtn;

        [Header("Labels")]
        [SerializeField] private Text TextFooter;
        [SerializeField] private Text TextBtnTerms;
        [SerializeField] private Text TextBtnPP;
        [SerializeField] private Text TextBtnDecline;
        [SerializeField] private Text TextBtnAccept;
        [SerializeField] private Text TextDeclined;
        [SerializeField] private Text TextBtnOk;
        [SerializeField] private Text TextUserId;

        private String UrlConsent = string.Empty;
        private String UrlTerms = string.Empty;
        private String UrlPP = string.Empty;
        
        /// <summary>
        /// Invoked by Hide once the fade-out ends, and released on destroy.
        /// </summary>
        private Action OnAccept;
        private CanvasGroup CanvasGroup;
        private bool NewUser;
        private bool Declined;

        /// <summary>
        /// Set by the finish-load handler; until then, back navigation on the consent page does
        /// nothing.
        /// </summary>
        private bool ConsentWebviewFinishedLoading;

        public override ContextPriority Priority
        {
            get { return ContextPriority.MODAL; }
        }

        void OnDestroy()
        {
            OnAccept = null;
        }

        void Awake()
        {
            // Starts fully transparent so that Show can fade it in.
            CanvasGroup = GetComponent<CanvasGroup>();
            CanvasGroup.alpha = 0;
        }

        /// <summary>
        /// The prefab is loaded on the given context's coroutine runner because this static method
        /// has no instance; onComplete receives the new, still invisible modal.
        /// </summary>
        public static void Load(MonoBehaviour context, Action<ModalGdprController> onComplete)
        {
            context.StartCoroutine(LoadResource(ResourcesHash.Prefab.ModalGdpr, (prefab) =>
            {
                var modal = Instantiate(prefab).GetComponent<ModalGdprController>();
                onComplete.Invoke(modal);
            }));
        }        
        
        private static IEnumerator LoadResource(string resource, Action<GameObject> onComplete)
        {
            ResourceRequest request = Resources.LoadAsync(resource);
            yield return request;

            GameObject prefab = request.asset as GameObject;
            onComplete.Invoke(prefab);
        }

        /// <summary>
        /// Back closes the innermost layer first: the document web view, then the decline notice.
        /// Only after the consent page has loaded does it act as a decline.
        /// </summary>
        public override void OnBack()
        {
            if (GenericWebviewContainer.activeSelf)
            {
                OnBtnCloseWebviewClick();
            }
            else if (DeclineModal.activeSelf)
            {
                OnBtnOkClick();
            }
            else if (ConsentWebviewFinishedLoading)
            {
                OnBtnDeclineClick();
            }
        }

        private void OnWebViewFinishLoad(WebView wv)
        {
            // DidFinishLoadEvent is static and fires for any web view. The handler therefore
            // checks that the sender is the consent view and unsubscribes only then.
            if (wv.Equals(ConsentWebView))
            {
                WebView.DidFinishLoadEvent -= OnWebViewFinishLoad;
                ConsentWebviewFinishedLoading = true;
                this.EnableButtons();
            }
        }

        private void SetWebViewSize(GameObject webviewContainer, WebView webview)
        {
            var factor = SceneController.Current.GetCanvasScaleFactor();
            var rt = webviewContainer.GetComponent<RectTransform>();
            var rect = rt.rect;
            // Converts the container rect into a web view frame whose y runs from the top. With
            // factor 2, a 400x300 rect, pivot 0.5 at (540, 960) and a 1920-pixel-high screen: x =
            // 540 - 400 * 0.5 * 2 = 140, y = 1920 - 960 - 300 * 0.5 * 2 = 660, and the size is
            // 800x600.
            var x = rt.position.x - rect.width * rt.pivot.x * factor;
            var y = Screen.height - rt.position.y - (rect.height) * (1f - rt.pivot.y) * factor;
            
            webview.Frame = new Rect(x, y, rect.width * factor, rect.height * factor);
            webview.ScalesPageToFit = true;
        }

        private void ShowAndLoadWebview(WebView webview, String url)
        {
            StartCoroutine(ShowAndLoadWebviewCoroutine(webview, url));
        }

        private IEnumerator ShowAndLoadWebviewCoroutine(WebView webview, String url)
        {
            // When called from Show, waiting two frames lets PrepareWebviewsCoroutine, which
            // starts one call earlier and waits one frame, set the frame sizes and subscribe to
            // the finish event before the page is shown and requested.
            yield return null;
            yield return null;
            
            webview.Show();
            webview.LoadRequest(url);
        }

        private void PrepareWebviews()
        {
            StartCoroutine(this.PrepareWebviewsCoroutine());
        }

        private void DisableButtons()
        {
            AcceptBtn.interactable = false;
            DeclineBtn.interactable = false;
            PrivacyPolicyBtn.interactable = false;
            TermsOfServiceBtn.interactable = false;
            // Besides being disabled, only Decline is also dimmed.
            DeclineBtn.GetComponent<CanvasGroup>().alpha = 0.6f;
        }
        
        private void EnableButtons()
        {
            AcceptBtn.interactable = true;
            DeclineBtn.interactable = true;
            PrivacyPolicyBtn.interactable = true;
            TermsOfServiceBtn.interactable = true;
            DeclineBtn.GetComponent<CanvasGroup>().alpha = 1;
        }

        private IEnumerator PrepareWebviewsCoroutine()
        {
            yield return null;
            WebView.DidFinishLoadEvent += OnWebViewFinishLoad;
            ConsentWebView.ShowSpinnerOnLoad = true;
            GenericWebview.ShowSpinnerOnLoad = true;
            SetWebViewSize(ConsentWebView.gameObject, ConsentWebView);
            SetWebViewSize(GenericWebview.gameObject, GenericWebview);
        }

        public void Show(bool newUser, Action onAccept)
        {
            this.NewUser = newUser;
            
            // The first-time event is chosen by a stored flag that is set right after, so later
            // calls log the repeat event.
            if (UserDefaultsService.GetModalGdprShown())
            {
                AnalyticsService.ModalGdprAppeared(this.NewUser);
            }
            else
            {
                AnalyticsService.ModalGdprAppearedFirstTime(this.NewUser);
            }
            
            UserDefaultsService.SetModalGdprShown();
            
            base.Show();

            OnAccept = onAccept;

            var locale = LanguageService.GetLanguage().Locale;
            // Each page URL carries the current locale as its lang query parameter.
            UrlConsent = "https://game.wordpuzzle.example/Terms/Consent" + "?lang=" + locale;
			UrlTerms = "https://game.wordpuzzle.example/Terms/TermsOfService" + "?lang=" + locale;
			UrlPP = "https://game.wordpuzzle.example/Terms/PrivacyPolicy" + "?lang=" + locale;

            // Buttons stay disabled until OnWebViewFinishLoad sees the consent page finish
            // loading.
            this.DisableButtons();
            this.PrepareWebviews();
            this.ShowAndLoadWebview(ConsentWebView, UrlConsent);
            
            Player player = PlayerService.GetPlayer();

            this.TextFooter.text = ServerStringService.GetString("modal_gdpr_footer_android");
            this.TextBtnTerms.text = ServerStringService.GetString("modal_gdpr_terms_link");
            this.TextBtnPP.text = ServerStringService.GetString("modal_gdpr_pp_link");
            this.TextBtnDecline.text = ServerStringService.GetString("modal_gdpr_btn_decline");
            this.TextBtnAccept.text = ServerStringService.GetString("modal_gdpr_btn_accept");
            this.TextDeclined.text = ServerStringService.GetString("modal_gdpr_pls_accept_to_continue");
            this.TextBtnOk.text = ServerStringService.GetString("modal_gdpr_btn_ok");
            // The user id label is empty when no player exists.
            this.TextUserId.text = player != null ? player.Id.ToString() : string.Empty;

            CanvasGroup.DOFade(1, 0.5f);
        }

        public override void Hide()
        {
            // Native web views are destroyed at once rather than faded; the callback and the
            // object's destruction wait for the 0.5 second fade.
            this.ConsentWebView.Destroy();
            this.GenericWebview.Destroy();
            
            CanvasGroup.DOFade(0, 0.5f).OnComplete(() =>
            {
                base.Hide();
                if (OnAccept != null)
                {
                    OnAccept();
                }
                Destroy(gameObject);
            });
        }

        public void OnBtnAcceptClick()
        {
            // Declined stays true once set, so any later accept is logged as declined then
            // accepted.
            if (this.Declined)
            {
                AnalyticsService.ModalGdprDeclinedThenAccepted(this.NewUser);
            }
            else
            {
                AnalyticsService.ModalGdprAccepted(this.NewUser);
            }
            
            this.DisableButtons();
            this.Hide();
        }

        public void OnBtnDeclineClick()
        {
            AnalyticsService.ModalGdprDeclined(this.NewUser);
            
            this.Declined = true;
            // The consent web view is hidden while the notice shows; OnBtnOkClick restores it.
            this.ConsentWebView.Hide();
            this.DeclineModal.SetActive(true);
        }

        /// <summary>
        /// Terms and privacy share GenericWebview, which replaces the hidden consent view;
        /// OnBtnCloseWebviewClick reverses this.
        /// </summary>
        public void OnBtnTermsClick()
        {
            this.ConsentWebView.Hide();
            this.GenericWebviewContainer.SetActive(true);
            this.ShowAndLoadWebview(this.GenericWebview, UrlTerms);
        }

        public void OnBtnPrivacyClick()
        {
            this.ConsentWebView.Hide();
            this.GenericWebviewContainer.SetActive(true);
            this.ShowAndLoadWebview(this.GenericWebview, UrlPP);
        }

        public void OnBtnCloseWebviewClick()
        {
            this.GenericWebview.Hide();
            this.ConsentWebView.Show();
            this.GenericWebviewContainer.SetActive(false);
        }
        
        public void OnBtnOkClick()
        {
            this.DeclineModal.SetActive(false);
            this.ConsentWebView.Show();
        }
    }
}
