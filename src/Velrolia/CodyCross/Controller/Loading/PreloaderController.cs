/*
 * Runs a persistent full-screen loading overlay that covers scene changes in one of three styles
 * chosen by LoadMode: a splash at start, a sideways slide that carries the old scene's canvas away
 * for loads and exits, and an animated ship crossing between worlds. Show records the mode and
 * minimum delay, picks the screen and the progress bar holder, and starts the entry animation.
 * Hide reads the same recorded mode to choose the matching exit. SetProgress can be called between
 * the two and lazily shows whichever bar Show selected.
 */
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Controller.Sound;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Controller.Loading {

    public class PreloaderController : BackableMonoBehaviour {

        /// <summary>
        /// Single instance kept across scene loads; it is set either by Awake or by the lazy getter
        /// below.
        /// </summary>
        static PreloaderController _instance;
        public static PreloaderController Instance {
            // On first access the preloader is created through GameManager and starts inactive, so
            // nothing is drawn until Show activates it.
            get {
                if(_instance == null) {
                    PreloaderController newPreloader = GameManager.Instance.InstantiatePreloader();
                    _instance = newPreloader.GetComponent<PreloaderController>();
                    _instance.gameObject.SetActive(false);
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        /// <summary>
        /// The mode selects both the entry animation in Show and the exit animation in Hide.
        /// </summary>
        public enum LoadMode {
            START,
            LOAD,
            EXIT,
            NEXT_WORLD,
            PREV_WORLD
        }

        public RectTransform ScreenHolder;
        public GameObject LoadingScreen;
        public GameObject SplashScreen;
        public GameObject WorldTransitionScreen;

        [SerializeField] Text LoadingText;

        [SerializeField] RectTransform LoaderProgressBarHolder;
        [SerializeField] RectTransform WorldTravelProgressBarHolder;

        [Space(10f)]
        [SerializeField] GameObject CanvasSceneHolder;

        /// <summary>
        /// Points at LoaderProgressBarHolder or WorldTravelProgressBarHolder depending on the last
        /// Show mode; START leaves it as it was.
        /// </summary>
        RectTransform ProgressBarHolder;
        /// <summary>
        /// Cached fill image of the active bar; null means the bar is hidden, which SetProgress and
        /// CodySlideOut both test.
        /// </summary>
        Image ProgressBar;

        LoadMode CurrentLoadMode;
        /// <summary>
        /// FadeOut waits this many seconds before fading, so a quick load still shows the overlay
        /// at least that long; the world-transition exit does not use it.
        /// </summary>
        float CurrentMinimumDelay;

        void Awake() {
            // A second copy destroys itself, so the first registered preloader stays the only one.
            if (_instance == null) {
                _instance = this;
            } else if (_instance != this) {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);
        }

        public void HideProgressBar() {
            if(ProgressBarHolder != null) {
                ProgressBarHolder.gameObject.SetActive(false);                
            }
            // Clearing the reference makes the next SetProgress call find and show the bar again.
            ProgressBar = null;
        }

        public void ShowProgressBar() {
            if (ProgressBarHolder != null) {
                ProgressBarHolder.gameObject.SetActive(true);
                // Alpha is restored here because CodySlideOut fades this CanvasGroup to zero.
                ProgressBarHolder.GetComponent<CanvasGroup>().alpha = 1f;

                ProgressBar = ProgressBarHolder.Find("Progress").GetComponent<Image>();
            }            
        }

        /// <summary>
        /// Fill is expected in the 0..1 range of Image.fillAmount, e.g. 0.4 fills 40 percent; if
        /// Show has not chosen a holder yet, nothing happens.
        /// </summary>
        public void SetProgress(float progress) {
            if(ProgressBar == null) {
                ShowProgressBar();
            }

            if (ProgressBar != null) {
                ProgressBar.fillAmount = progress;
            }
        }

        /// <summary>
        /// The mode and delay are stored before branching because Hide and FadeOut read them later,
        /// and the bar is hidden so each load starts without a stale bar.
        /// </summary>
        public void Show(LoadMode loadMode, Action callback, float minimumDelay, bool stopMusic = true) {
            base.Show();

            LoadingText.text = Localizable.GetTranslation("text_loading");

            if (stopMusic && SoundManager.Instance != null) {
                SoundManager.Instance.DoFadeOut();
            }

            HideProgressBar();

            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().alpha = 1f;

            CurrentLoadMode = loadMode;
            CurrentMinimumDelay = minimumDelay;

            // Width in screen units, used to park the screen just off-screen; e.g. a rect 1080
            // wide at scale factor 0.5 gives 540.
            float screenWidth = GetComponentInChildren<RectTransform>().rect.width * SceneController.Current.GetCanvasScaleFactor();

            if(loadMode == LoadMode.START) {
                AnalyticsService.FrFirstLoading();

                LoadingScreen.gameObject.SetActive(true);
                SplashScreen.gameObject.SetActive(true);
                WorldTransitionScreen.gameObject.SetActive(false);

                // START has no entry animation, so the callback runs at once with the splash
                // showing.
                callback();
            } else if(loadMode == LoadMode.LOAD || loadMode == LoadMode.EXIT) {
                LoadingScreen.gameObject.SetActive(true);
                SplashScreen.gameObject.SetActive(false);
                WorldTransitionScreen.gameObject.SetActive(false);

                ProgressBarHolder = LoaderProgressBarHolder;

                // LOAD enters from the right and EXIT from the left, one screen width away.
                ScreenHolder.position = new Vector3(loadMode == LoadMode.LOAD ? screenWidth : -screenWidth, ScreenHolder.position.y, ScreenHolder.position.z);
                // Moving the current scene canvas under the preloader keeps it drawn while the
                // loading screen slides over it; when the slide ends, everything under
                // CanvasSceneHolder is destroyed.
                SceneController.Current.SceneCanvas.transform.SetParent(CanvasSceneHolder.transform);

                StartCoroutine(SlideIn(delegate {
                    foreach(Transform objectHolder in CanvasSceneHolder.transform) {
                        Destroy(objectHolder.gameObject);
                    }
                    
                    if (callback != null) {
                        callback();
                    }
                }));
            } else if(loadMode == LoadMode.NEXT_WORLD || loadMode == LoadMode.PREV_WORLD) {
                LoadingScreen.gameObject.SetActive(false);
                SplashScreen.gameObject.SetActive(false);
                WorldTransitionScreen.gameObject.SetActive(true);

                ProgressBarHolder = WorldTravelProgressBarHolder;
                // PREV_WORLD makes the scene travel towards the left, NEXT_WORLD towards the
                // right.
                StartCoroutine(CodySlideIn(loadMode == LoadMode.PREV_WORLD, callback));
            }
        }

        public void Hide(Action onReady) {
            // Exit direction mirrors entry: NEXT_WORLD leaves to the left and PREV_WORLD to the
            // right, while the other modes fade out.
            if (CurrentLoadMode == LoadMode.NEXT_WORLD) {
                StartCoroutine(CodySlideOut(true, onReady));
            }else if(CurrentLoadMode == LoadMode.PREV_WORLD){
                StartCoroutine(CodySlideOut(false, onReady));
            } else {
                if (CurrentLoadMode == LoadMode.START) {
                    // At START the loading screen is hidden at once, so only the splash is left
                    // while the group fades.
                    base.Hide();
                    LoadingScreen.gameObject.SetActive(false);
                }

                StartCoroutine(FadeOut(GetComponent<CanvasGroup>(), onReady));
            }
        }

        public bool IsOpen() {
            return gameObject.activeSelf;
        }

        IEnumerator SlideIn(Action callback) {
            // Tweens the holder from its off-screen x to 0 in 0.2 seconds; the coroutine only
            // starts the tween, and the callback fires from OnComplete.
            ScreenHolder.DOAnchorPos(new Vector2(0, ScreenHolder.anchoredPosition.y), 0.2f, false).OnComplete(() => {
                callback();
            });

            yield return null;
        }

        IEnumerator SlideOut(bool left, Action callback) {
            yield return new WaitForSeconds(CurrentMinimumDelay);

            float endX = (transform.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect.width * Screen.width) / transform.GetComponentInChildren<CanvasScaler>().referenceResolution.x;
            endX *= left ? -1 : 1;

            while ((int)Mathf.Abs(ScreenHolder.position.x - endX) > 0) {
                ScreenHolder.position = new Vector3(ScreenHolder.position.x + (endX / 15f), ScreenHolder.position.y, ScreenHolder.position.z);
                yield return new WaitForSeconds(0.01f);
            }

            Vector3 temp = ScreenHolder.position;
            temp.Set(endX, ScreenHolder.position.y, ScreenHolder.position.z);

            gameObject.SetActive(false);

            if(callback != null) {
                callback();
            }
        }

        IEnumerator CodySlideIn(bool toLeft, Action callback) {
            float dirModifier = toLeft ? -1f : 1f;
            // Background and text start 1.5 screen widths to one side and the ship the same
            // distance on the other; e.g. Screen.width 1080 going right puts the background at
            // 1620 and the ship at -1620, and all three end at x 0.
            float startX = dirModifier * Screen.width * 1.5f;

            RectTransform worldTransitionTrans = WorldTransitionScreen.GetComponent<RectTransform>();
            RectTransform background = (RectTransform)worldTransitionTrans.Find("Background");
            RectTransform ship = (RectTransform)worldTransitionTrans.Find("Ship");
            RectTransform loadingText = (RectTransform)worldTransitionTrans.Find("LoadingText");

            // The ship stays hidden while it is repositioned, so its jump to the start point isn't
            // seen.
            ship.gameObject.SetActive(false);

            Color c = loadingText.GetComponent<Graphic>().color;
            c.a = 0;

            loadingText.GetComponent<Graphic>().color = c;

            ship.anchoredPosition = Vector2.zero;
            // Resets the ShipParts/Cody child to a fixed pose with no rotation before each run.
            ship.Find("ShipParts/Cody").localRotation = Quaternion.Euler(0, 0, 0);
            ((RectTransform)ship.Find("ShipParts/Cody")).anchoredPosition = new Vector2(0, -22f);

            ScreenHolder.anchoredPosition = new Vector2(0, ScreenHolder.anchoredPosition.y);
            background.anchoredPosition = new Vector2(startX, background.anchoredPosition.y);
            loadingText.anchoredPosition = new Vector2(startX, loadingText.anchoredPosition.y);

            loadingText.GetComponent<Graphic>().color = c;
            ship.anchoredPosition = new Vector2(-startX, loadingText.anchoredPosition.y);

            ParticleSystem shipFire = ship.Find("ShipParts/particle_nave_cody").GetComponent<ParticleSystem>();

            // Facing left flips the ship around y and moves the star particles to the mirrored
            // side, turned to stream the other way.
            if (toLeft) {
                ship.localRotation = Quaternion.Euler(0, 180, 0);
                background.Find("particle_stars").localRotation = Quaternion.Euler(0, 0, 270);
                background.Find("particle_stars").localPosition = new Vector3(-320, 0, 0);
            } else {
                ship.localRotation = Quaternion.identity;
                background.Find("particle_stars").localRotation = Quaternion.Euler(0, 0, 90);
                background.Find("particle_stars").localPosition = new Vector3(320, 0, 0);
            }

            var force = shipFire.forceOverLifetime;
            // Exhaust force and velocity keep their magnitude but take the sign opposite to the
            // travel direction, so the flame trails behind the ship.
            force.x = (-dirModifier) * Math.Abs(force.x.constant);

            var vel = shipFire.velocityOverLifetime;
            vel.x = (-dirModifier) * Math.Abs(vel.x.constant);

            ship.Find("ShipParts/particle_nave_cody").gameObject.SetActive(true);
            background.Find("particle_stars").gameObject.SetActive(true);

            // Target alpha for the text fade-in; c was applied above with alpha 0.
            c.a = 1;
            
            ship.gameObject.SetActive(true);

            Sequence mySequence = DOTween.Sequence();

            // All tweens start together, and the callback is appended after the longest one (1.5
            // seconds), so it runs only once everything has arrived.
            mySequence.Insert(0, background.DOLocalMoveX(0, 0.8f, false));
            mySequence.Insert(0, ship.DOLocalMoveX(0, 1.5f, false));
            mySequence.Insert(0, loadingText.DOLocalMoveX(0, 1.5f, false));
            mySequence.Insert(0, loadingText.GetComponent<Graphic>().DOColor(c, 1.5f));

            mySequence.AppendCallback(delegate {
                if(callback != null) {
                    callback();
                }
            });

            mySequence.PlayForward();

            yield return null;
        }

        IEnumerator CodySlideOut(bool left, Action callback) {
            // Targets two screen widths out; e.g. NEXT_WORLD with width 1080 sends background and
            // text to -2160 and the ship to 2160, so the ship keeps flying the way it came in
            // while the scene moves away.
            float endX = left ? -1 : 1;
            endX *= Screen.width * 2;

            float startSlideOutDelay = 0;

            RectTransform worldTransitionTrans = WorldTransitionScreen.GetComponent<RectTransform>();
            RectTransform background = (RectTransform)worldTransitionTrans.Find("Background");
            RectTransform ship = (RectTransform)worldTransitionTrans.Find("Ship");
            RectTransform loadingText = (RectTransform)worldTransitionTrans.Find("LoadingText");

            Color c = loadingText.GetComponent<Graphic>().color;
            c.a = 0;
            Sequence mySequence = DOTween.Sequence();

            // A visible bar fades first over 0.5 seconds, and the slide starts after that.
            if(ProgressBar != null) {
                mySequence.Insert(0, ProgressBarHolder.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f));
                startSlideOutDelay = 0.5f;
            }

            mySequence.Insert(startSlideOutDelay, loadingText.DOLocalMoveX(endX, 1f, false).SetEase(Ease.InOutQuad));
            mySequence.Insert(startSlideOutDelay, loadingText.GetComponent<Graphic>().DOColor(c, 1f));

            mySequence.Insert(startSlideOutDelay, background.DOLocalMoveX(endX, 1f, false).SetEase(Ease.InOutQuad));
            mySequence.Insert(startSlideOutDelay, ship.DOLocalMoveX(-endX, 1f, false).SetEase(Ease.InOutQuad));

            // Once the slide is done, particles and the overlay are switched off, the bar is
            // hidden and reset, and base.Hide runs before the caller's callback.
            mySequence.AppendCallback(delegate {
                ship.Find("ShipParts/particle_nave_cody").gameObject.SetActive(false);
                background.Find("particle_stars").gameObject.SetActive(false);
                gameObject.SetActive(false);

                if(ProgressBar != null) {
                    HideProgressBar();
                }

                base.Hide();

                if (callback != null) {
                    callback();
                }
            });

            mySequence.PlayForward();

            yield return null;
        }

        IEnumerator FadeOut (CanvasGroup group, Action callback) {
            yield return new WaitForSeconds(CurrentMinimumDelay);

            // Alpha drops by 0.05 per step, so 20 steps from 1, and each step waits at least 0.01
            // seconds and one frame.
            while(group.alpha > 0) {
                group.alpha -= 0.05f;
                yield return new WaitForSeconds(0.01f);
            }

            base.Hide();

            gameObject.SetActive(false);

            if(callback != null) {
                callback();
            }
        }

        public override ContextPriority Priority {
            get {
                return ContextPriority.PRELOADER;
            }
        }

        /// <summary>
        /// Back input does nothing while the preloader is open.
        /// </summary>
        public override void OnBack() {
            
        }
    }
}
