/*
 * Hosts a modal window that slides up over the scene with a fading background and holds one
 * content object in a scroll view. Show instantiates the content prefab, links it back to this
 * template and deactivates the scene. Unload restores the music and the scene, slides the window
 * down, and then destroys the content and the template itself. Back is handled first by settings
 * content when that is what is shown.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class ModalMenuTemplateController : BackableMonoBehaviour
    {
        public bool Opened { get; private set; }

        internal GameObject Content;
        public Text ModalTitle;
        [SerializeField] private GameObject InputBlocker;
        public ScrollRect ScrollView;

        private Transform Container;
        private CanvasGroup Background;

        public override ContextPriority Priority
        {
            get { return ContextPriority.MODAL; }
        }

        void Awake()
        {
            Container = transform.Find("Container");
            Background = transform.Find("ModalBackground").GetComponent<CanvasGroup>();
        }

        void Start()
        {
            // The container starts one canvas-scaled screen height down so Show can tween it up to
            // y 0, and the object stays inactive until Show.
            Container.position = new Vector3(Container.position.x, -Screen.height * SceneController.Current.GetCanvasScaleFactor());
            Background.alpha = 0;

            gameObject.SetActive(false);
        }

        public void Show(GameObject contentPrefab, string modalTitle)
        {
            Show();

            Canvas canvas = GetComponent<Canvas>();
            // The canvas stays disabled for the sequence's first 0.1 s and is switched on at the
            // moment the slide and fade begin.
            canvas.enabled = false;

            gameObject.SetActive(true);
            SceneController.Current.DeactivateScene();

            var seq = DOTween.Sequence().AppendInterval(0.1f);
            seq.AppendCallback(() => { canvas.enabled = true; });
            seq.Insert(0.1f, Container.DOMoveY(0f, 0.3f).SetEase(Ease.OutBack, 0.5f));
            seq.Insert(0.1f, Background.DOFade(1.0f, 0.3f));
            // An appended callback runs after the inserted tweens end, at 0.4 s, so the input
            // blocker lasts until the window has arrived.
            seq.AppendCallback(() => { InputBlocker.SetActive(false); });
            seq.Play();
            
            AnalyticsService.CrashlyticsLog("[MODAL] Load called for Modal: " + modalTitle);
            
            Opened = true;

            // Wipe modal content
            if (Content != null)
            {
                // Removing earlier content lets the same template show new content on a later
                // Show.
                Destroy(Content);
            }
            
            //Generate modal content
            Content = Instantiate(contentPrefab, ScrollView.transform, false);
            // The prefab must carry a ModalMenuContentController, which receives this template.
            Content.GetComponent<ModalMenuContentController>().SetModalMenu(this);
            ScrollView.content = Content.GetComponent<RectTransform>();
            ModalTitle.text = modalTitle;
            SceneController.Current.OnModalMenuOpened();
        }

        public void Hide()
        {
            // Blocks input before the slide-out starts.
            InputBlocker.SetActive(true);
            Unload(true);
        }
        
        public void Unload(bool reactivateScene)
        {
            base.Hide();

            SoundManager.Instance.DoFadeOut();
            SoundManager.Instance.SwitchToPreviousMusic();

            if (reactivateScene)
            {
                SceneController.Current.ActivateScene();
                SceneController.Current.OnModalMenuClosed();
            }

            // Without content, the music and scene are still restored, but the template stays and
            // Opened is unchanged.
            if (Content == null) return;

            Opened = false;

            Content.GetComponent<ModalMenuContentController>().Unload();

            Container.DOMoveY(-Screen.height * SceneController.Current.GetCanvasScaleFactor(), 0.3f).SetEase(Ease.InBack, 0.5f);
            // The content and the template are destroyed only when the 0.3 s fade ends.
            Background.DOFade(0.0f, 0.3f).OnComplete(()=>
            {
                Destroy(Content);
                Destroy(gameObject);
            });
        }

        // Button onkliks
        public void OnCloseClick()
        {
            SoundManager.Instance.PlayClickSound();
            Hide();
        }
        
        public override void OnBack()
        {
            AnalyticsService.CrashlyticsLog("[MODAL] OnActionBarBackClick with ModalTemplateController open. Scene: ", SceneController.Current);
            AnalyticsService.CrashlyticsLog("[MODAL] Back called for Modal: " + (ModalTitle != null ? ModalTitle.text : "Unknown"));
            // Content must exist here. Settings content gets to handle back first and closes the
            // modal through its callback.
            SettingsMenuController settingsMenuController = Content.GetComponent<SettingsMenuController>();
            if (settingsMenuController != null)
            {
                settingsMenuController.Back(() =>
                {
                    Hide();
                });
            }
            else
            {
                Hide();
            }
        }
    }
}
