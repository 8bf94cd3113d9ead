/*
 * Drives the home screen. Init records analytics and crash-report keys and hides both play-button
 * variants. It then requests an optional themed asset bundle; once that request answers, it loads
 * the prefab for CodyContainer and the background sprite in coroutines and switches the music. A
 * shared counter, polled by WaitForResourcesToLoad, holds back the ready step until those loads
 * finish. The ready step reveals either the single play button or the two-button holder with its
 * entry animation. The remaining public methods are button handlers that log analytics, record
 * presses and load other scenes, and the bundle is unloaded when the controller is destroyed.
 */
using System;
using System.Collections;
using DG.Tweening;
using Fabric.Crashlytics;
using Velrolia.CodyCross.Controller.JogadaGuiada;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.Test;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Animation;
using Velrolia.CodyCross.Util.Device;
using UnityEngine;
using UnityEngine.UI;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Home
{
    public class HomeSceneController : SceneController<HomeSceneData>
    {
        [SerializeField]
        private GameObject BackgroundPhoneGO;

        [SerializeField]
        private Image Background;

        [SerializeField]
        public GameObject ButtonPlay;

        [SerializeField]
        public GameObject ButtonPlayWithPuzzlePacksHolder;

        [SerializeField]
        private GameObject Logo;

        [SerializeField]
        private Transform CodyContainer;

        [Header("DEBUG")]
        public GameObject DebugContainer;

        [SerializeField]
        private GameObject ActivateDebugElementsButton;

        /// <summary>
        /// Bundle returned by HomeTematicaService. When it is null, the background and the music
        /// fall back to built-in resources and sound.
        /// </summary>
        private AssetBundleCache HomeTematicaABCache = null;
        /// <summary>
        /// Set only when the background (and, in the next field, the music) came from the bundle;
        /// both must be true before the bundle is reported as used successfully.
        /// </summary>
        private bool HomeTematicaABUsageSuccessBg = false;
        private bool HomeTematicaABUsageSuccessBgm = false;

        /// <summary>
        /// Number of load coroutines still running. Each loader increments it on start and
        /// decrements it on finish, and WaitForResourcesToLoad waits for it to reach zero.
        /// </summary>
        private int ResourcesToLoad = 0;

        public override void Init(HomeSceneData data)
        {
            // Captured here and read later inside the ready callback to decide whether to show the
            // update modal.
            bool mundosNovos = PuzzleService.MundosNovos();

            AnalyticsService.HomeOpen();
            Player player = PlayerService.GetPlayer();
            PlayerDna playerDna = DnaService.Get();
            Crashlytics.SetKeyValue("Language", LanguageService.GetLanguage().Nome);
            // A stored Facebook id counts as logged in only when it is neither null nor empty.
            bool isFacebookLoggedIn = player.FacebookId != null && player.FacebookId != String.Empty;
            Crashlytics.SetKeyValue("FacebookLoggedIn", isFacebookLoggedIn.ToString());
            Crashlytics.SetKeyValue("FBIsLoggedIn", FacebookService.IsLoggedIn.ToString());
            Crashlytics.SetKeyValue("Buyer", playerDna.Comprador.ToString());

            FacebookService.CheckFacebookStatusNormal(() =>
            {
                FacebookService.Logout((success) => { return; });
            });

            // Both variants stay hidden until the ready callback picks one of them.
            ButtonPlay.SetActive(false);
            ButtonPlayWithPuzzlePacksHolder.SetActive(false);

			// The error argument is not read; a null bundleCache alone sends the loaders down
			// their built-in paths.
			HomeTematicaService.GetHomeTematicaAssetBundle((bundleCache, error) => {
                HomeTematicaABCache = bundleCache;

				// StartCoroutine runs each loader up to its first yield right away, so the counter
				// is already raised before the wait starts. Starting the wait first could let it
				// see zero and complete too early.
				StartCoroutine(LoadCodyHomeResource());
				StartCoroutine(LoadBackgroundResource());
				LoadBgm();

				StartCoroutine(WaitForResourcesToLoad(() => {
                    // The bundle is reported as used successfully only when both the background
                    // and the music were taken from it.
                    if (HomeTematicaABUsageSuccessBg && HomeTematicaABUsageSuccessBgm) {
                        AssetBundleDownloadService.SetBundleUsageSuccess(bundleCache);
                    }

                    SetReady(delegate
                    {
                        // With paid packs available, the two-button holder is shown with its
                        // animated entry; otherwise only the plain play button is shown.
                        if (LanguageService.PacksPagosDisponiveisComGrupoAB())
                        {
                            ButtonPlayWithPuzzlePacksHolder.SetActive(true);
                            AnimatePlayWithPuzzlePackEntry();
                        }
                        else
                        {
                            ButtonPlay.SetActive(true);
                        }

                        // The color map counts as finished once the saved world for the current
                        // language reaches the language's world count, e.g. Mundo 20 with 20
                        // worlds gives true.
                        bool finishedColorMap = (PlayerService.CarregarProgressoLocal(LanguageService.GetLanguage().Id).Mundo >= LanguageService.GetNumberOfWorlds());

                        if (mundosNovos && finishedColorMap)
                        {
                            AlertModalManager.Instance.ShowUpdateModal();
                        }
                    });
                }));
			});
        }

        public override void InitResult(GameManager.SceneData result)
        {
            return;
        }

        private IEnumerator LoadCodyHomeResource() {
            ResourcesToLoad++;

         	// Low-memory devices get the static prefab and all others the animated one.
         	string res = Device.IsLowMemory() ? ResourcesHash.Prefab.HomeCodyStatic : ResourcesHash.Prefab.HomeCodyAnimated;
            ResourceRequest request = Resources.LoadAsync(res);

            yield return request;

            // The loaded prefab is instantiated as a child of CodyContainer.
            Instantiate(request.asset as GameObject, CodyContainer);

            ResourcesToLoad--;
        }

        private IEnumerator LoadBackgroundResource() {
            ResourcesToLoad++;

            Sprite bgSprite = null;
            // This path loads from the bundle without yielding, so with a bundle present this
            // coroutine finishes inside its StartCoroutine call.
            if (HomeTematicaABCache != null) {
                bgSprite = HomeTematicaABCache.LoadAsset<Sprite>("bg_home");
                HomeTematicaABUsageSuccessBg = true;
            } else if (Device.IsTablet) {
				// Tablets use the wide sprite, or its 1x variant on low-memory devices.
				string res = Device.IsLowMemory() ? ResourcesHash.Sprite.HomeBackgroundWide1x : ResourcesHash.Sprite.HomeBackgroundWide;
				ResourceRequest request = Resources.LoadAsync<Sprite>(res);

				yield return request;

				bgSprite = request.asset as Sprite;
                // AspectRatioFitter ratio is width over height, so 0.75 fixes a 3:4 portrait frame
                // for the tablet background.
                Background.GetComponent<AspectRatioFitter>().aspectRatio = 0.75f;
			} else {
				string res = ResourcesHash.Sprite.HomeBackground;
				ResourceRequest request = Resources.LoadAsync<Sprite>(res);

				yield return request;

				bgSprite = request.asset as Sprite;
			}

            // Runs after every branch; preserveAspect keeps the sprite's own proportions inside
            // the image.
            Background.sprite = bgSprite;
			Background.preserveAspect = true;

            ResourcesToLoad--;
        }

        /// <summary>
        /// Polls once per frame. If the counter is already zero, onComplete runs in the same frame.
        /// </summary>
        private IEnumerator WaitForResourcesToLoad(Action onComplete) {
            while (ResourcesToLoad > 0) {
                yield return null;
            }

            onComplete();
        }

        /// <summary>
        /// Loads synchronously. The music flag is set only when the clip comes from the bundle.
        /// </summary>
        private void LoadBgm() {
            if (HomeTematicaABCache != null) {
                AudioClip home_ambient = HomeTematicaABCache.LoadAsset<AudioClip>("home_ambient");
                SoundManager.Instance.SwitchMusic(home_ambient, true);
                HomeTematicaABUsageSuccessBgm = true;
            } else {
                SoundManager.Instance.SwitchMusic(SoundManager.Musics.HOME, true);
            }
        }

        public void PlayClickSound()
        {
            SoundManager.Instance.PlayClickSound();
        }

        public override void OnBack()
        {
            // Pressing back on the home screen quits the application.
            Application.Quit();
        }

        public void OnBtnPlayClickNoPacks()
        {
            AnalyticsService.HomePlay();
            GoToMapScene();
        }

        public void OnBtnPlayClickWithPacks()
        {
            AnalyticsService.HomeStoryMode();

            // Recorded so that AnimatePlayWithPuzzlePackEntry skips the story-mode hint on later
            // visits.
            UserDefaultsService.PressedStoryModeButtonOnHome();

            GoToMapScene();
        }

        public void OnBtnMorePuzzles()
        {
            // Recorded so that the puzzle-pack hint is skipped on later visits.
            UserDefaultsService.PressedPuzzlePacksButtonOnHome();

            AnalyticsService.HomePackCollection();

            GoToPuzzlePackScene();
        }

        public void OnBtnActivateDebugElements()
        {
        }

        public void GoToMapScene()
        {
            GameManager.Instance.LoadScene(new MapSceneData());
        }

        public void GoToPuzzlePackScene()
        {
            GameManager.Instance.LoadScene(new PuzzlePackCollectionSceneData());
        }

        public void GoToTestScene()
        {
            GameManager.Instance.LoadScene(new AlertModalTemplateTestSceneData());
        }

        public void GoToCascataTestScene()
        {
            GameManager.Instance.LoadScene(new CascataTestSceneData());
        }

        public void GoToMapSelection()
        {
            GameManager.Instance.LoadScene(new DebugMapSelectionSceneData());
        }

        public void GoToPlayerInfoDebug()
        {
            GameManager.Instance.LoadScene(new PlayerInfoDebugSceneData());
        }

        public void OnBtnDebugForceBackgroundUpdatePressed()
        {
            GameManager.Instance.ForceBackgroundUpdate();
        }

        public void OnBtnDebugResetmapAssetsPressed()
        {
        }

        /// <summary>
        /// Unloads the themed bundle, if one was obtained, passing false to Unload.
        /// </summary>
        private void OnDestroy() {
            if (HomeTematicaABCache != null) {
                HomeTematicaABCache.Unload(false);
            }
        }

        public void AnimatePlayWithPuzzlePackEntry()
        {
            // Kills every active DOTween tween, not only this screen's, before building the new
            // sequences.
            DOTween.KillAll();

            var buttonTransitionTime = 1.2f;
            var entryDelay = 0.2f;

            bool hasPressedStoryModeButtonBefore = UserDefaultsService.HasPressedStoryModeButton();
            bool hasPressedPuzzlePacksButtonBefore = UserDefaultsService.HasPressedPuzzlePacksButton();

            // Children are looked up by the names btnStoryMode and btnPackMode. Each must hold a
            // Button and a Hint child with a CanvasGroup.
            RectTransform PlayBtnTrans = (RectTransform)ButtonPlayWithPuzzlePacksHolder.GetComponent<RectTransform>().Find("btnStoryMode");
            RectTransform MorePuzzlesBtnTrans =  (RectTransform)ButtonPlayWithPuzzlePacksHolder.GetComponent<RectTransform>().Find("btnPackMode");

            CanvasGroup PlayBtnHintCanvasGroup = PlayBtnTrans.Find("Hint").GetComponent<CanvasGroup>();
            CanvasGroup MorePuzzlesBtnHintCanvasGroup = MorePuzzlesBtnTrans.Find("Hint").GetComponent<CanvasGroup>();

            // Both buttons stay non-interactable until the whole entry sequence completes.
            PlayBtnTrans.GetComponent<Button>().interactable = false;
            MorePuzzlesBtnTrans.GetComponent<Button>().interactable = false;

            // Hints start hidden and transparent so the fade later runs from 0 to 1.
            PlayBtnHintCanvasGroup.gameObject.SetActive(false);
            PlayBtnHintCanvasGroup.alpha = 0;

            MorePuzzlesBtnHintCanvasGroup.gameObject.SetActive(false);
            MorePuzzlesBtnHintCanvasGroup.alpha = 0;

            Sequence PlayEntryTween = DOTween.Sequence();

            // From() makes the button start at a world y equal to minus its rect height and bounce
            // up to its laid-out position over 1.2 s.
            PlayEntryTween.Insert(0, PlayBtnTrans.DOMoveY(-PlayBtnTrans.rect.height, buttonTransitionTime).From()
                .SetEase(AnimationUtil.BounceActionWithDuration));

            Sequence MorePuzzlesEntryTween = DOTween.Sequence();

            MorePuzzlesEntryTween.Insert(0, MorePuzzlesBtnTrans.DOMoveY(-MorePuzzlesBtnTrans.rect.height, buttonTransitionTime).From()
                .SetEase(AnimationUtil.BounceActionWithDuration));

            Sequence HintEntry = DOTween.Sequence();

            // A hint is shown only for a button that has never been pressed.
            if (!hasPressedStoryModeButtonBefore)
            {
                HintEntry.InsertCallback(0, () =>
                {
                    PlayBtnHintCanvasGroup.gameObject.SetActive(true);
                });

                HintEntry.Insert(0, PlayBtnHintCanvasGroup.DOFade(1, 0.5f).SetEase(Ease.Linear));
            }

            if (!hasPressedPuzzlePacksButtonBefore)
            {
                HintEntry.InsertCallback(0, () =>
                {
                    MorePuzzlesBtnHintCanvasGroup.gameObject.SetActive(true);
                });

                HintEntry.Insert(0, MorePuzzlesBtnHintCanvasGroup.DOFade(1, 0.5f).SetEase(Ease.Linear));
            }

            Sequence MenuEntrySequence = DOTween.Sequence();

            // Play starts at 0 s and the packs button at 0.2 s, so both land by 1.4 s. Any hint
            // fades are appended after that and end at about 1.9 s.
            MenuEntrySequence.Insert(0, PlayEntryTween);
            MenuEntrySequence.Insert(entryDelay, MorePuzzlesEntryTween);

            // The hint sequence is appended only when at least one hint was added to it.
            if (!hasPressedStoryModeButtonBefore || !hasPressedPuzzlePacksButtonBefore)
            {
                MenuEntrySequence.Append(HintEntry);
            }

            MenuEntrySequence.OnComplete(() =>
            {
                PlayBtnTrans.GetComponent<Button>().interactable = true;
                MorePuzzlesBtnTrans.GetComponent<Button>().interactable = true;
            });

            MenuEntrySequence.Play();
        }
    }

    public class HomeSceneData : GameManager.SceneData
    {
        /// <summary>
        /// Scene data naming the "Home" scene for GameManager.LoadScene.
        /// </summary>
        public HomeSceneData() : base("Home") { }
    }
}
