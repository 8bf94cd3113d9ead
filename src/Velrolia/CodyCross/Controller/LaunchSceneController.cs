/*
 * Runs the app's boot sequence: after the logo animation is triggered, it walks an ordered list of
 * check-and-fix pairs, invoking a fix whenever a check fails and continuing only once that fix's
 * callback reports success. LaunchCheckable holds one pair, a name for logging and an error code
 * for the failure modal. CurrentLaunchableBeingTested is shared state that lets Connect resume at
 * the same entry after a failure modal hands control back. SetupConnect builds the list and does a
 * first pass to decide whether the progress bar is needed, Connect drives the walk, CheckIfNowOk
 * handles each fix result, and FinishConnect picks the next scene from FirstLogin and the OS
 * version.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Home;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Controller.Modal.Gdpr;
using Velrolia.CodyCross.Util.Coroutine;
using Velrolia.CodyCross.Controller.MotionComics;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Util.Device;
using DG.Tweening;
using Velrolia.CodyCross.Controller.Loading;

namespace Velrolia.CodyCross.Controller
{
    public class LaunchSceneController : SceneController<LaunchSceneData>
    {
        [SerializeField] private GameObject DebugContainer;
        [SerializeField] private Text Version;
        [SerializeField] private Text DebugTask;
        [SerializeField] private Animator VelroliaLogoAnimator;
        [SerializeField] private GameObject ProgressBarHolder;
        /// <summary>
        /// Not serialized; it is looked up from ProgressBarHolder in ShowLoadingBar, which runs
        /// only when mustLoadSomething is true, the same condition under which Connect calls
        /// SetProgress.
        /// </summary>
        private Image ProgressBar;
        [SerializeField] private Text ProgressText;
        /// <summary>
        /// Scene selectors read by GoToNextScene; any value other than 0 or 2 leads to the home
        /// scene.
        /// </summary>
        private const int MOTION_COMICS_SCENE = 0;
        private const int HOME_SCENE = 1;
        private const int PUZZLE_SCENE = 2;
        /// <summary>
        /// Highest fill shown so far; SetProgress never lowers it.
        /// </summary>
        private float maximumLoadAchieved = 0;
        /// <summary>
        /// True when at least one check failed in SetupConnect's first pass; when false, Connect
        /// skips the whole walk and goes straight to the consent step.
        /// </summary>
        private bool mustLoadSomething = false;

        /// <summary>
        /// Set only inside the PlayerService fix, and only if that fix runs; otherwise it stays
        /// false and FinishConnect sends the player home.
        /// </summary>
        private bool FirstLogin = false;
        private bool IsFirstRunAfterUpdate = false;

        private List<LaunchCheckable> launchCheckables;
        /// <summary>
        /// One launch step: checkIfOkFunc reports whether local state is ready, fixFunc tries to
        /// make it ready and reports the outcome through its callback, name labels log lines and
        /// errorCodeIfFail is passed to the failure modal.
        /// </summary>
        private class LaunchCheckable
        {
            public string name;
            public Func<bool> checkIfOkFunc;
            public Action<Action<bool>> fixFunc;
            public int errorCodeIfFail;

            public LaunchCheckable(string name, Func<bool> checkIfOkFunc, Action<Action<bool>> fixFunc, int errorCodeIfFail)
            {
                this.name = name;
                this.checkIfOkFunc = checkIfOkFunc;
                this.fixFunc = fixFunc;
                this.errorCodeIfFail = errorCodeIfFail;
            }
        }
        /// <summary>
        /// Index of the entry Connect is on; -1 means the walk has not started. It only advances
        /// past an entry whose check passes, so a retry after a failed fix re-checks that same
        /// entry.
        /// </summary>
        int CurrentLaunchableBeingTested = -1;

        public LaunchSceneController() { }

        public override void Init(LaunchSceneData data)
        {
            // The 2.5f delay before SetupConnect is longer than the 1f delay for the logo trigger,
            // so the logo is triggered first.
            StartCoroutine(this.RunDelayed(1f, () =>
            {
                VelroliaLogoAnimator.SetTrigger("show");
            }));

            StartCoroutine(this.RunDelayed(2.5f, () =>
            {
                SetupConnect();
            }));
        }

        public override void InitResult(GameManager.SceneData result) { }

        private void SetupConnect()
        {
            // FirstLogin is read before PlayerService.FixLocalWithFirstLogin runs, so it reflects
            // whether a login had happened before this fix.
            Action<Action<bool>> fixPlayerLocal = (Action<bool> callback) =>
            {
                FirstLogin = !UserDefaultsService.DidLoginOnce();
                PlayerService.FixLocalWithFirstLogin(callback);
            };
            // Order matters because Connect fixes entries strictly in sequence; for example the
            // GdprService.Get entry precedes the consent-modal entry, and consent accepted locally
            // is sent to the backend only in the later GdprService.Accept entry. The list has 20
            // entries.
            launchCheckables = new List<LaunchCheckable>
            {
                new LaunchCheckable(nameof(UserDefaultsService) + "." + nameof(UserDefaultsService.CheckValues), UserDefaultsService.CheckValues, UserDefaultsService.FixValues, ErrorCode.LAUNCH_USERDEFAULTSSERVICE_FIX_VALUES),
                new LaunchCheckable(nameof(LanguageService) + "." + nameof(LanguageService.CheckLocal), LanguageService.CheckLocal, LanguageService.UpdateLanguages, ErrorCode.LAUNCH_LANGUAGESERVICE_UPDATELANGUAGES),
                new LaunchCheckable("StringService." + nameof(ServerStringService.CheckServerStrings), ServerStringService.CheckServerStrings, ServerStringService.FixServerStrings, ErrorCode.LAUNCH_SERVERSTRINGSERVICE_FIXSERVERSTRINGS),
                new LaunchCheckable(nameof(CountryService) + "." + nameof(CountryService.CheckLocal), CountryService.CheckLocal, CountryService.ForceUpdateCountries, ErrorCode.LAUNCH_COUNTRYSERVICE_UPDATECOUNTRIES),
                new LaunchCheckable(nameof(GdprService) + ".Get", GdprService.CheckGdpr, GdprService.Update, ErrorCode.LAUNCH_GDPRSERVICE_UPDATE),
                new LaunchCheckable(nameof(GdprService) + "." + nameof(GdprService.ShouldShowGdpr), CheckShouldShowModalGdpr, ShowModalGdpr, ErrorCode.LAUNCH_GDPRSERVICE_CONSENT_MODAL),
                new LaunchCheckable(nameof(PlayerService) + "." + nameof(PlayerService.CheckLocal), PlayerService.CheckLocal, fixPlayerLocal, ErrorCode.LAUNCH_PLAYERSERVICE_FIXLOCALWITHFIRSTLOGIN),
                new LaunchCheckable(nameof(AnalyticsService) + ".Init", CheckAnalyticsServiceInit, AnalyticsServiceInit, ErrorCode.LAUNCH_ANALYTICS_INIT),
                new LaunchCheckable(nameof(GdprService) + "." + nameof(GdprService.Accept), GdprService.CheckSentConsentToBackend, GdprService.Accept, ErrorCode.LAUNCH_GDPRSERVICE_ACCEPT),
                new LaunchCheckable(nameof(ConfigService) + "." + nameof(ConfigService.CheckLocal), ConfigService.CheckLocal, ConfigService.UpdateGlobalSettings, ErrorCode.LAUNCH_CONFIGSERVICE_UPDATEGLOBALSETTINGS),
                new LaunchCheckable(nameof(PuzzleService) + "." + nameof(PuzzleService.CheckMundosResumos), PuzzleService.CheckMundosResumos, PuzzleService.UpdateMundosResumo, ErrorCode.LAUNCH_PUZZLESERVICE_UPDATEMUNDOSRESUMO),
                new LaunchCheckable(nameof(PlayerService) + "." + nameof(PlayerService.CheckDificuldadeDoPuzzle), PlayerService.CheckDificuldadeDoPuzzle, PlayerService.GetPuzzleSettings, ErrorCode.LAUNCH_PLAYERSERVICE_GET_PUZZLE_SETTINGS),
                new LaunchCheckable(nameof(PuzzleService) + "." + nameof(PuzzleService.CheckPrimeiroMundo), PuzzleService.CheckPrimeiroMundo, PuzzleService.FixGetPrimeiroMundo, ErrorCode.LAUNCH_PUZZLESERVICE_FIXGETPRIMEIROMUNDO),
                new LaunchCheckable(nameof(GrupoABService) + "." + nameof(GrupoABService.CheckPlayerAB), GrupoABService.CheckPlayerAB, GrupoABService.Update, ErrorCode.LAUNCH_GRUPOABSERVICE_UPDATE),
                new LaunchCheckable(nameof(DnaService) + "." + nameof(DnaService.CheckLocal), DnaService.CheckLocal, DnaService.Update, ErrorCode.LAUNCH_DNASERVICE_UPDATE),
                new LaunchCheckable(nameof(AchievementService) + "." + nameof(AchievementService.CheckLocal), AchievementService.CheckLocal, AchievementService.Update, ErrorCode.LAUNCH_ACHIEVEMENTSERVICE_UPDATE),
                new LaunchCheckable(nameof(ProductService) + "." + nameof(ProductService.CheckLocal), ProductService.CheckLocal, ProductService.UpdateProducts, ErrorCode.LAUNCH_PRODUCTSERVICE_UPDATEPRODUCTS),
                new LaunchCheckable(nameof(PromoService) + "." + nameof(PromoService.Update), PromoService.CheckLocal, PromoService.Update, ErrorCode.LAUNCH_PROMOSERVICE_UPDATE),
				new LaunchCheckable("HomeTematica." + nameof(HomeTematicaService.Update), HomeTematicaService.CheckLocal, HomeTematicaService.Update, ErrorCode.LAUNCH_HOMETEMATICASERVICE_UPDATE),
				new LaunchCheckable(nameof(UserDefaultsService) + "." + nameof(UserDefaultsService.CheckLastVersion), UserDefaultsService.CheckLastVersion, UserDefaultsService.FixLastVersion, ErrorCode.LAUNCH_USERDEFAULTSSERVICE_UPDATEVERSION),
			};

            // Reset so that each run of SetupConnect starts the walk from the first entry.
            CurrentLaunchableBeingTested = -1;

            // True only when the stored version differs from the last successful boot and this is
            // not the first run; it selects the after-update modal in CheckIfNowOk.
            IsFirstRunAfterUpdate = UserDefaultsService.IsDifferentVersionFromLastSuccessfulAppBoot() && !UserDefaultsService.IsFirstRun();
            // The success flag from GdprService.Init is not read; the first pass and Connect run
            // either way.
            GdprService.Init((success) =>
            {
                AnalyticsService.Initialize();
                AdService.Instance.Initialize();

                mustLoadSomething = false;
                // The first pass stops at the first failing check, since one failure is enough to
                // need the loading bar; the actual fixing happens in Connect.
                foreach(var launchCheckable in launchCheckables)
                {
                    mustLoadSomething |= !launchCheckable.checkIfOkFunc.Invoke();
                    if (mustLoadSomething)
                        break;
                }

                if (mustLoadSomething) {
                    AnalyticsService.CrashlyticsLog("[LAUNCH] At least one of the checkables is not ok and must be fixed");
                    ShowLoadingBar();
                }
                else
                {
                    AnalyticsService.CrashlyticsLog("[LAUNCH] All checkables are ok");
                }

                AnalyticsService.FrOpenApp();
                Connect();
            });
        }

        private void CheckIfNowOk(LaunchCheckable checkable, bool isOk)
        {
            // Each failure modal receives Connect, so when it is invoked the walk resumes at
            // CurrentLaunchableBeingTested and repeats the check of the entry that failed. The
            // after-update modal takes precedence over the first-run one, which takes precedence
            // over the generic one.
            if (!isOk)
            {
                AnalyticsService.CrashlyticsLog("[LAUNCH] Fixing " + checkable.name + " fail.");
                if (IsFirstRunAfterUpdate) {
                    AlertModalManager.Instance.ShowNoInternetAfterUpdateModal(null, Connect, checkable.errorCodeIfFail);
                }
                else if (UserDefaultsService.IsFirstRun())
                {
                    AlertModalManager.Instance.ShowNoInternetModalCustomText(null, Connect, Localizable.GetTranslation("error_no_internet_first_run"), checkable.errorCodeIfFail);
                }
                else
                {
                    AlertModalManager.Instance.ShowNoInternetModal(null, Connect, checkable.errorCodeIfFail);
                }
                return;
            }
            AnalyticsService.CrashlyticsLog("[LAUNCH] Fixed " + checkable.name);
            // On success Connect re-checks this same entry before moving on.
            Connect();
        }

        private void Connect()
        {
            if (mustLoadSomething)
            {
                int LaunchablesCount = launchCheckables.Count;
                if (CurrentLaunchableBeingTested == -1)
                {
                    CurrentLaunchableBeingTested = 0;
                }

                // Has no effect once progress has risen above zero, because SetProgress ignores
                // lower values, so a resumed walk keeps the bar where it was.
                SetProgress(0);

                // With 20 entries, passing index 4 sets progress to 5 / 20 = 0.25, shown as 25%.
                while (CurrentLaunchableBeingTested < LaunchablesCount)
                {
                    LaunchCheckable checkable = launchCheckables[CurrentLaunchableBeingTested];
                    // A failing check starts its fix and returns; the fix's callback reaches
                    // CheckIfNowOk, which calls Connect again, so the walk is a chain of callbacks
                    // rather than a single loop run.
                    if (!checkable.checkIfOkFunc.Invoke())
                    {
                        checkable.fixFunc.Invoke((bool isOk) => CheckIfNowOk(checkable, isOk));
                        return;
                    }
                    // Progress counts the entries passed so far, this one included, so the last
                    // step shows 100%.
                    SetProgress((float)(CurrentLaunchableBeingTested + 1) / (float)LaunchablesCount);
                    CurrentLaunchableBeingTested++;
                }
            }

            // Reached when every entry passes or when no fix was needed; if consent is still
            // pending, the modal is shown here and acceptance goes straight to the backend before
            // the scene changes.
            if (GdprService.ShouldShowGdpr())
            {
                ModalGdprController.Load(this, (modalGdpr) =>
                {
                    modalGdpr.transform.SetParent(SceneCanvas.transform, false);
                    modalGdpr.Show(FirstLogin, () =>
                    {
                        GdprService.Accept((gdprAcceptOk) =>
                        {
                            if (!gdprAcceptOk)
                            {
                                AnalyticsService.CrashlyticsLog("[LAUNCH] Gdpr accept fail.");
                                // With the walk already finished, re-entering Connect goes
                                // straight back to this consent check.
                                AlertModalManager.Instance.ShowNoInternetModal(null, Connect, ErrorCode.LAUNCH_GDPRSERVICE_ACCEPT);
                                return;
                            }
                            FinishConnect();
                        });
                    });
                });
            }
            else
            {
                FinishConnect();
            }
        }

        private void FinishConnect()
        {
            AnalyticsService.CrashlyticsLog("[LAUNCH] All checked");
            PlayerService.AdicionarVersaoNoHistorico();
            UserDefaultsService.SetBootCompletedOnce();
            if (FirstLogin)
            {
                // First-login players on OS version 16 or lower go straight to the first puzzle
                // instead of the motion comics; int.Parse needs GetOSVersion to return a plain
                // integer string and throws otherwise.
                if (int.Parse(DeviceInfo.GetOSVersion()) <= 16)
                {
                    GoToNextScene(PUZZLE_SCENE);
                }
                else
                {
                    GoToNextScene(MOTION_COMICS_SCENE);
                }
            }
            else
            {               
                GoToNextScene(HOME_SCENE);
            }
        }

        private void ShowModalGdpr(Action<bool> callback)
        {
            ModalGdprController.Load(this, (modalGdpr) =>
            {
                modalGdpr.transform.SetParent(SceneCanvas.transform, false);
                modalGdpr.Show(FirstLogin, () =>
                {
                    // Consent is stored locally only; the later GdprService.Accept entry sends it
                    // to the backend. This fix never reports failure, and its callback fires only
                    // after the modal's accept action runs.
                    GdprService.AcceptLocally();
                    callback(true);
                });
            });
        }

        private bool CheckShouldShowModalGdpr()
        {
            // Inverted so that a passing check means no consent modal is needed.
            return !GdprService.ShouldShowGdpr();
        }

        private bool CheckAnalyticsServiceInit()
        {
            return AnalyticsService.Initialized;
        }

        private void AnalyticsServiceInit(Action<bool> callback)
        {
            // This fix always reports success, so this entry can never raise its error modal.
            AnalyticsService.Initialize();
            AnalyticsService.AppBoot();
            AnalyticsService.FrOpenApp();

            callback(true);
        }

        public override void OnBack()
        {
        }

        private void GoToNextScene(int next)
        {
            switch (next)
            {
                case MOTION_COMICS_SCENE: GoToMotionComicsScene(); break;
                case PUZZLE_SCENE: GoToPuzzleScene(); break;
                default: GoToHomeScene(); break;
            }
        }

        private void GoToHomeScene()
        {
            GameManager.Instance.LoadScene<HomeSceneData>(new HomeSceneData(), LoadSceneMode.Single, false, null, PreloaderController.LoadMode.START, 2f);
        }

        private void GoToMotionComicsScene()
        {
            // Both first-login routes start from world 1 as stored locally.
            Mundo mundo = PuzzleService.GetMundoLocal(1);
            var sceneData = new MotionComicsSceneData(mundo);
            GameManager.Instance.LoadScene<MotionComicsSceneData>(sceneData, LoadSceneMode.Single, false, null, PreloaderController.LoadMode.START, 0);
        }

        internal static void GoToPuzzleScene()
        {
            var mundo = PuzzleService.GetMundoLocal(1);
            // Opens the first puzzle of the first phase group of world 1, with Home and Map scene
            // data supplied in the list given to ClearStackAndLoadScene. Being static, it can be
            // called without a controller instance.
            var puzzle = PuzzleService.GetPuzzle(mundo.GruposDeFases[0].Fases[0].Puzzle);

            GameManager.Instance.ClearStackAndLoadScene<PuzzleSceneData>(
                new PuzzleSceneData(puzzle, mundo, 0, 0),
                LoadSceneMode.Single,
                false,
                new List<GameManager.SceneData>
                {
                    new HomeSceneData(),
                    new MapSceneData()
                },
                PreloaderController.LoadMode.LOAD,
                0f);
        }

        public override void ShowCollectModal(Action onNothingToShow = null)
        {
        }

        private void ShowLoadingBar()
        {
            ProgressBarHolder.SetActive(true);
            ProgressText.gameObject.SetActive(true);
            // Requires ProgressBarHolder to have a child named Progress that carries an Image.
            ProgressBar = ProgressBarHolder.GetComponent<RectTransform>().Find("Progress").GetComponent<Image>();
        }

        private void SetProgress(float amount)
        {
            // Keeps the bar monotonic: any lower amount, including the 0 sent at the start of each
            // Connect call, is ignored.
            if(amount < maximumLoadAchieved)
            {
                return;
            }
            maximumLoadAchieved = amount;
            ProgressBar.fillAmount = maximumLoadAchieved;
            // Width-2, no-decimal format: 0.05 becomes " 5%" and 0.25 becomes "25%".
            ProgressText.text = string.Format("{0,2:0}%", (maximumLoadAchieved * 100));
        }
    }
}
