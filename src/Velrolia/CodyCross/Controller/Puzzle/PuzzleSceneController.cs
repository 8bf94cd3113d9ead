/*
 * Runs the puzzle gameplay scene. Init stores the scene data and branches into world-puzzle or
 * pack-puzzle setup. Each setup asks PuzzleService for an updated puzzle and, in that callback,
 * configures the PuzzleController, picks a guided tutorial and banner behaviour, then calls
 * SetReady once ResourcesToLoad is empty. Tutorial and completion-modal prefabs load
 * asynchronously through Resources, and tutorial keys are tracked in ResourcesToLoad so that
 * readiness waits for them. The modal open and close callbacks share a counter that hides the
 * banner while any modal is up. The back, continue and restart handlers close overlays in priority
 * order or leave through GameManager.ExitScene with PuzzleSceneData.Complete set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Achievement;
using Velrolia.CodyCross.Controller.Sound;
using DG.Tweening;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Util.Device;
using Stores;
using Velrolia.CodyCross.Controller.JogadaGuiada;

namespace Velrolia.CodyCross.Controller.Puzzle
{
    using Puzzle = Velrolia.CodyCross.Domain.Puzzle;

    /// <summary>
    /// Scene controller for one puzzle, fed by PuzzleSceneData through Init. It creates and holds
    /// the completion modal, the report-word pickers and the guided-play overlays, and it relays
    /// lifecycle and gameplay events to the tracking and ad services.
    /// </summary>
    public class PuzzleSceneController : SceneController<PuzzleSceneData>
    {
        [Header("References")]

        public PuzzleController PuzzleController;

        /// <summary>
        /// Private and not serialized, so it is only filled by LoadModalPuzzleCompleteResource the
        /// first time ShowModalPuzzleComplete needs it, then reused; OnDestroy clears the
        /// reference.
        /// </summary>
        private ModalPuzzleCompleteController
            ModalPuzzleComplete;

        public OptionsMenuController OptionsMenu;
        [SerializeField]
        private GooglerOfferHolderController GooglerOfferHolder;

        [SerializeField]
        private Transform
            ModalsContainer;

        [SerializeField]
        private RectTransform
            BannerContainer;
        [SerializeField]
        private BannerContainerController BannerController;

        [SerializeField]
        private RectTransform
            GameContainer;

        [Header("Prefabs")]

        [SerializeField]
        private PickerController
            PickerViewPrefab;

        /// <summary>
        /// Assigned from the asynchronous load in LoadResourceJogadaGuiadaReportWord just before
        /// that loader's callback instantiates it.
        /// </summary>
        private GameObject
            JogadaGuiadaReportWordPrefab;

        /// <summary>
        /// Live instance of the report-word guide; ReportWord and OnBack destroy its GameObject
        /// when present, after which Unity's overloaded null comparison treats the destroyed object
        /// as null.
        /// </summary>
        private JogadaGuiadaReportWordController
            JogadaGuiadaReportWord;

        /// <summary>
        /// Assigned by LoadResourceJogadaGuiadaPalavraMae and instantiated only inside that
        /// loader's completion callback.
        /// </summary>
        private GameObject
            JogadaGuiadaPalavraMaePrefab;

        /// <summary>
        /// Holds the latest picker created by ReportWord; the second (reason) picker overwrites the
        /// first (clue) picker here, and OnBack cancels whichever one is current.
        /// </summary>
        private PickerController
            ReportWordPickerView;

        /// <summary>
        /// Keys of Resources loads still in flight. The tutorial loaders add a key before yielding
        /// and remove it once the asset arrives, and WaitForResourcesToLoad polls this list until
        /// it is empty before SetReady runs. Init recreates it, so it must exist before either
        /// setup path reads its Count.
        /// </summary>
        internal List<string> ResourcesToLoad { get; set; }

        /// <summary>
        /// Number of alert, menu and collect modals currently open; the banner is hidden when this
        /// goes from zero to one and restored or destroyed when it returns to zero.
        /// </summary>
        private int OpenedModalsCount;
        /// <summary>
        /// Set by OnContinueClick so a second tap cannot destroy the banner and exit the scene
        /// twice; Init resets it to false.
        /// </summary>
        private bool Closing { get; set; }

        /// <summary>
        /// True when Init launched one of the guided tutorials; afterSetReady then skips the entry
        /// animation and offer holder, and the value is passed to the ad service when it decides
        /// whether to create the banner.
        /// </summary>
        private bool
            JogadaGuiadaAcontecendo { get; set; }

        public PuzzleSceneData SceneData { get; private set; }

        private void OnDestroy()
        {
            ModalPuzzleComplete = null;
        }

        private void Start()
        {
        }

        /// <summary>
        /// Destroys any existing notification list before instantiating the puzzle-scene variant
        /// under GameContainer, so only one list is on screen.
        /// </summary>
        public override AchievementNotificationListController InstantiateAchievementNotification()
        {
            // Destruir o que estava antes
            AchievementNotificationListController.ForceDestroy();

            return Instantiate(GameManager.Instance.PuzzleAchievementNotificationList, GameContainer);
        }

        /// <summary>
        /// Entry point with the scene data. The ad service is initialized only if ShouldShowReward
        /// reports success through its callback. EnteredPuzzle is given the id of the puzzle passed
        /// in, not the updated puzzle that the setup callbacks receive.
        /// </summary>
        public override void Init(PuzzleSceneData data)
        {
            // Created before either setup path runs, because their callbacks read its Count and
            // the tutorial loaders they start add keys to it.
            ResourcesToLoad = new List<string> ();
            // PuzzleScene e filha da loading scene, e a gameplay scene deve herdar o sleeptimeout padrao caso antes
            // tenha sido modificado por alguna outra scene.
            SetSleepTimeOut();

            // Kept for the exit paths, which set Complete on this same object before handing it to
            // ExitScene.
            SceneData = data;

            Closing = false;

            Puzzle model = data.Puzzle;

            if (data.PackPuzzle)
            {
                InitForPackPuzzle(data);
            }
            else
            {
                InitForPuzzle(data);
            }

            DnaService.EnteredPuzzle(model.Id);

            AdService.ShouldShowReward(success =>
            {
                if (success)
                {
                    AdService.Instance.Initialize();
                }
            });
        }

        /// <summary>
        /// Sets up a world puzzle identified by world, zero-based group index and zero-based stage
        /// index. Apart from music and title, everything happens in the UpdatePuzzle callback: it
        /// swaps in the updated puzzle, loads local progress for that puzzle's language, and then
        /// decides the tutorial, banner and readiness steps.
        /// </summary>
        public void InitForPuzzle(PuzzleSceneData data)
        {
            // Iniciar música da gameplay
            SoundManager.Instance.SwitchMusic(SoundManager.Musics.GAMEPLAY);

            Mundo worldModel = data.Mundo;
            int groupNr = data.IndiceDoGrupo;
            int stageNr = data.IndiceDaFase;

            SetMenuTopTitle(worldModel.Nome);

            Puzzle puzzle = data.Puzzle;

            // Atualiza puzzle antes de iniciar
            PuzzleService.UpdatePuzzle(puzzle, worldModel, groupNr, stageNr, (Puzzle newPuzzle) =>
            {
                puzzle = newPuzzle;

                // PuzzleScene ja eh filha do MenuContainer
                Progresso progresso =
                    PlayerService.CarregarProgressoLocal(puzzle.Language);

                PuzzleController.SetupPuzzle(puzzle,
                                             worldModel, groupNr, stageNr,
                                             progresso);

                AnalyticsService.GameplayOpen(PuzzleController);

                Velrolia.CodyCross.Domain.Device Dispositivo
                    = PlayerService.GetDevice();

                // Tutorials are considered only while this stage is unfinished; replaying a
                // finished stage skips all four branches and leaves JogadaGuiadaAcontecendo false.
                bool EsteFaseJahFoiFinalizada
                    = progresso.FaseFinalizada(worldModel.Numero, groupNr, stageNr);

                if (EsteFaseJahFoiFinalizada == false)
                {
                    // The four branches are exclusive and checked in order. World 1, group 0,
                    // stage 0 starts the gameplay guide. World 1, group 0, stage 1 on a wide
                    // tablet starts the hint-zoom guide. Puzzle number 52 starts the report-word
                    // guide, and puzzle number 11 starts the PalavraMae guide. Each branch also
                    // needs its own device flag to be false.
                    if (worldModel.Numero == 1 &&
                        groupNr == 0 &&
                        stageNr == 0 &&
                        Dispositivo.JogadaGuiadaCompleted == false)
                    {
                        JogadaGuiadaAcontecendo = true;
                        IniciarJogadaGuiadaGameplay();
                    }
                    else if (worldModel.Numero == 1 &&
                        groupNr == 0 &&
                        stageNr == 1 &&
                        PlayerService.CarregarProgressoLocal(puzzle.Language).FaseFinalizada(worldModel.Numero, groupNr, stageNr) == false &&
                        Velrolia.CodyCross.Util.Device.Device.IsTablet == true &&
                        Velrolia.CodyCross.Util.Device.Device.IsWide == true &&
                        Dispositivo.JogadaGuiadaHintZoomCompleted == false)
                    {
                        JogadaGuiadaAcontecendo = true;
                        IniciarJogadaGuiadaHintZoom();
                    }
                    else if (progresso.NumeroDoPuzzle == 52 &&
                             Dispositivo.JogadaGuiadaReportWordsCompleted == false)
                    {
                        // The report-word and PalavraMae flags are marked completed here, as soon
                        // as the guide is launched, so they are not offered again even if the
                        // player leaves before finishing.
                        JogadaGuiadaAcontecendo = true;
                        IniciarJogadaGuiadaReportWord();
                        //Setando jogada guiada como feita para nunca mais aparecer.
                        PlayerService.CompletarJogadaGuiadaReportWords();
                    }
                    else if(progresso.NumeroDoPuzzle == 11  &&
                            Dispositivo.JogadaGuiadaPalavraMaeCompleted == false)
                    {
                        JogadaGuiadaAcontecendo = true;
                        IniciarJogadaGuiadaPalavraMae();
                        PlayerService.CompletarJogadaGuiadaPalavraMae();
                    }                    
                }

                // When a banner may be created, three callbacks adapt the layout. On show, the
                // game container's top anchor drops to maxAnchor. On hide, it returns to full
                // height and scrolling is recomputed. On no fill, the layout animates back before
                // the caller's callback runs. Without permission, the banner is destroyed with
                // animation.
                if (AdService.Instance.CanCreatePlacementPuzzleBanner(PuzzleController.PackPuzzle, JogadaGuiadaAcontecendo))
                {
                    BannerController.Initialize(onShow: maxAnchor =>
                    {
                        BannerContainer.gameObject.SetActive(true);

                        // With maxAnchor 0.92, for example, the game container reaches up to 92%
                        // of its parent's height, which leaves the top strip for the banner
                        // container.
                        GameContainer.anchorMax = new UnityEngine.Vector2(1f, maxAnchor);
                    },
                    onHidden: () =>
                    {
                        GameContainer.anchorMax = new Vector2(1f, 1f);
                        PuzzleController.SetupScrollIsNeeded();
                    },
                    onNoFill: (callback) =>
                    {
                        // All three tweens are inserted at time 0, so they run in parallel for 0.5
                        // s: the game area regains full height, the banner container collapses to
                        // the top edge, and the banner fades out.
                        Sequence mySequence = DOTween.Sequence();
                        mySequence.Insert(0f, GameContainer.DOAnchorMax(new Vector2(1f, 1f), 0.5f));
                        mySequence.Insert(0f, BannerContainer.DOAnchorMin(new Vector2(0f, 1f), 0.5f));
                        mySequence.Insert(0f, BannerController.GetComponent<CanvasGroup>().DOFade(0f, 0.5f));

                        // Scrolling is recomputed only after the tweens finish, when the game
                        // container has its final size.
                        mySequence.OnComplete(() =>
                        {
                            PuzzleController.SetupScrollIsNeeded();
                            callback?.Invoke();
                        });
                    });

                }
                else
                {
                    BannerController.DestroyBanner(animate: true);
                }

                // Local function handed to SetReady. It recomputes scrolling, and for an
                // unfinished stage with no tutorial running it plays the entry animation and
                // initializes the offer holder. It starts the next-clue arrow guide for puzzle
                // numbers 2 to 5 inclusive while that guide's device flag is false.
                void afterSetReady()
                {
                    PuzzleController.SetupScrollIsNeeded();

                    if (!progresso.FaseFinalizada(worldModel.Numero, groupNr, stageNr) &&
                        !JogadaGuiadaAcontecendo)
                    {
                        // Animacao de entrada da fase
                        PuzzleController.PuzzleEntryAnimation();

                        GooglerOfferHolder.Init();
                    }

                    if (Dispositivo.JogadaGuiadaSetaProximaCifraCompleted == false &&
                        progresso.NumeroDoPuzzle >= 2 &&
                        progresso.NumeroDoPuzzle <= 5)
                    {
                        PuzzleController.IniciarJogadaGuiadaSetaNextCifra();
                    }
                    // Copied to the controller in every case, whether or not the arrow guide was
                    // started above.
                    this.PuzzleController.JogadaGuiadaSetaNextCifraCompleted = Dispositivo.JogadaGuiadaSetaProximaCifraCompleted;
                }

                // StartCoroutine runs a coroutine up to its first yield immediately, so a tutorial
                // loader started above has already added its key by this point. If one did,
                // readiness waits for the load; otherwise SetReady runs at once.
                if (ResourcesToLoad.Count <= 0)
                {
                    SetReady(afterSetReady);
                }
                else
                {
                    StartCoroutine(WaitForResourcesToLoad(() =>
                    {
                        SetReady(afterSetReady);
                    }));
                }
            });
        }

        /// <summary>
        /// Pack counterpart of InitForPuzzle. It uses the pack's short name as title and loads pack
        /// progress by pack id. It starts no tutorials and always destroys the banner instead of
        /// creating one.
        /// </summary>
        public void InitForPackPuzzle(PuzzleSceneData data)
        {
            // Iniciar música da gameplay
            SoundManager.Instance.SwitchMusic(SoundManager.Musics.GAMEPLAY);

            Pack pack = data.Pack;
            int stageNr = data.IndiceDaFase;

            SetMenuTopTitle(pack.NomeCurto);

            Puzzle puzzle = data.Puzzle;

            // Atualiza puzzle antes de iniciar
            PuzzleService.UpdatePackPuzzle(puzzle, pack, stageNr, newPuzzle =>
            {
                puzzle = newPuzzle;

                // PuzzleScene ja eh filha do MenuContainer
                PackProgresso progresso = PuzzleService.GetPackProgressoLocal(pack.Id);

                PuzzleController.SetupPackPuzzle(puzzle, pack,
                                                 stageNr,
                                                 progresso);

                AnalyticsService.GameplayOpen(PuzzleController);

                BannerController.DestroyBanner(animate: true);

                void afterSetReady()
                {
                    PuzzleController.SetupScrollIsNeeded();

                    // The entry animation and offer holder run only for stages this pack progress
                    // has not completed.
                    if (!progresso.CompletouFase(stageNr))
                    {
                        // Animacao de entrada da fase
                        PuzzleController.PuzzleEntryAnimation();

                        GooglerOfferHolder.Init();
                    }
                }

                if (ResourcesToLoad.Count <= 0)
                {
                    SetReady(afterSetReady);
                }
                else
                {
                    StartCoroutine(WaitForResourcesToLoad(() =>
                    {
                        SetReady(afterSetReady);
                    }));
                }
            });
        }

        /// <summary>
        /// Checks once per frame until every tracked load has removed its key, then invokes
        /// onComplete; with an empty list, onComplete runs on the first step without waiting a
        /// frame.
        /// </summary>
        private IEnumerator WaitForResourcesToLoad(System.Action onComplete)
        {
            while (ResourcesToLoad.Count > 0)
            {
                yield return null;
            }

            onComplete();
        }

        public void UpdateMenuTop()
        {
            GameManager.Instance.UpdateMenuTopTokens();
        }

        private void SetMenuTopTitle(string title)
        {
            GameManager.Instance.SetMenuTopTitle(title);
        }

        /// <summary>
        /// Only the right-hand button resets the puzzle, and it also closes the options menu behind
        /// the modal; the close and left buttons just hide the modal.
        /// </summary>
        public void ShowRestartModal()
        {
            AlertModalManager.Instance.ShowText(
                "Restart Puzzle",
                Localizable.GetTranslation("modal_restart_puzzle_title"),
                Localizable.GetTranslation("modal_restart_puzzle_text"),
                (modal) =>
                {
                    // Fechar click
                    modal.Hide();
                },
                true,
                false,
                0,
                false,
                (modal) =>
                {
                    // Direita click
                    modal.Hide();
                    PuzzleController.ResetarPuzzle();
                    // Fechar o modal de options menu
                    OptionsMenu.Hide();
                },
                (modal) =>
                {
                    // Esquerda click
                    modal.Hide();
                },
                btn1Text: Localizable.GetTranslation("modal_restart_puzzle_right_button"),
                btn2Text: Localizable.GetTranslation("modal_restart_puzzle_left_button"));
        }

        /// <summary>
        /// Raises the screen sleep timeout to at least 30 seconds for gameplay; a previous value of
        /// 10 becomes 30, while NeverSleep and values of 30 or more stay as they are.
        /// SleepTimeout.SystemSetting is also a negative constant, so it is below 30 and is
        /// replaced by 30 here.
        /// </summary>
        public void SetSleepTimeOut()
        {
            // Caso o ultimo sleep time out foi menor que 30
            if(UnityEngine.Screen.sleepTimeout < 30 && UnityEngine.Screen.sleepTimeout != UnityEngine.SleepTimeout.NeverSleep)
            {
                UnityEngine.Screen.sleepTimeout = 30;
            }
        }

        /// <summary>
        /// Returns the timeout to the system setting; OnBack calls it when leaving the scene.
        /// </summary>
        public void ResetSleepTimeOut()
        {
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
        }

        /// <summary>
        /// Two-step picker flow. The first picker lists each clue's hint, and choosing one opens a
        /// second picker of five localized reasons. Choosing a reason sends a report email with the
        /// clue, the reason index and the reason text. Pack puzzles add pack name, id and stage;
        /// world puzzles add world number, group and stage. Opening it also marks the report-word
        /// guide completed and removes its overlay.
        /// </summary>
        public void ReportWord()
        {
            if(JogadaGuiadaReportWord != null){
                Destroy(JogadaGuiadaReportWord.gameObject);
            }
            PlayerService.CompletarJogadaGuiadaReportWords();

            ReportWordPickerView =
                Instantiate(PickerViewPrefab,
                            SceneCanvas.transform,
                            false);

            // Deferred query that is enumerated once for the picker list and again by First for
            // the default entry; Select keeps the order, so the picker index sq maps straight back
            // into Cifras.
            var dicas = PuzzleController.Puzzle.Cifras.Select(c => c.Dica);
            Cifra selectedCifra = null;
            // Captured by both nested callbacks; the reason picker is created only inside the clue
            // picker's callback, so selectedCifra is set before any email can be sent.
            string selectedReason = string.Empty;

            ReportWordPickerView.Setup(
                                    Localizable.GetTranslation(
                                            "pickerview_report_words_cifras_iphone"),
                                    dicas.ToList(),
                                    dicas.First(), sq =>
                                    {
                                        selectedCifra = PuzzleController.Puzzle.Cifras[sq];

                                        var reasons = new List<string>
                                        {
                                            Localizable.GetTranslation("game_play_report_1"),
                                            Localizable.GetTranslation("game_play_report_2"),
                                            Localizable.GetTranslation("game_play_report_3"),
                                            Localizable.GetTranslation("game_play_report_4"),
                                            Localizable.GetTranslation("game_play_report_5")
                                        };

                                        ReportWordPickerView =
                                                Instantiate(PickerViewPrefab,
                                                            SceneCanvas.transform,
                                                            false);

                                        ReportWordPickerView.Setup(
                                                Localizable.GetTranslation(
                                                        "pickerview_report_words_reasons"),
                                                reasons,
                                                reasons.First(), sr =>
                                                {
                                                    selectedReason = reasons[sr];

                                                    if(PuzzleController.PackPuzzle)
                                                    {
                                                        // Indices are zero-based in the controller and sent
                                                        // one-based, so IndiceDaFase 0 is reported as stage
                                                        // 1 and IndiceDoGrupo 2 as group 3.
                                                        EmailService.SendWordReportEmail(
                                                                selectedCifra,
                                                                sr,
                                                                selectedReason,
                                                                PuzzleController.Pack.Nome,
                                                                PuzzleController.Pack.Id,
                                                                PuzzleController.IndiceDaFase + 1);
                                                    }
                                                    else
                                                    {
                                                        EmailService.SendWordReportEmail(
                                                                selectedCifra,
                                                                sr,
                                                                selectedReason,
                                                                PuzzleController.Mundo.Numero,
                                                                PuzzleController.IndiceDoGrupo + 1,
                                                                PuzzleController.IndiceDaFase + 1);
                                                    }
                                                });
                                    });
        }

        /// <summary>
        /// Flags the scene data as complete before exiting, so whatever reads it on exit sees a
        /// finished puzzle.
        /// </summary>
        public void CloseCompletedPuzzle()
        {
            SceneData.Complete = true;

            GameManager.Instance.ExitScene(SceneData, PreloaderController.LoadMode.EXIT);
        }

        /// <summary>
        /// The gameplay and hint-zoom guides share one loader: it loads the gameplay guide prefab
        /// into PuzzleController, and only then does the guide start.
        /// </summary>
        private void IniciarJogadaGuiadaGameplay()
        {
            StartCoroutine(LoadResourceJogadaGuiadaGameplay(() =>
            {
                PuzzleController.IniciarJogadaGuiadaGameplay();
            }));
        }

        private void IniciarJogadaGuiadaHintZoom()
        {
            StartCoroutine(LoadResourceJogadaGuiadaGameplay(() =>
            {
                PuzzleController.IniciarJogadaGuiadaHintZoom();
            }));
        }

        /// <summary>
        /// The options menu is shown first so the report button the guide points at is on screen.
        /// </summary>
        private void IniciarJogadaGuiadaReportWord()
        {
            StartCoroutine(LoadResourceJogadaGuiadaReportWord(() =>
            {
                OptionsMenu.Show();
                JogadaGuiadaReportWord = Instantiate(JogadaGuiadaReportWordPrefab,
                                SceneCanvas.transform, false)
                                .GetComponent<JogadaGuiadaReportWordController>();

                JogadaGuiadaReportWord.StartGuide(OptionsMenu.ReportWordBtn);
            }));
        }

        /// <summary>
        /// The first main-answer slot is selected through the puzzle model before the guide is
        /// instantiated; the guide receives the main-answer slot controllers.
        /// </summary>
        private void IniciarJogadaGuiadaPalavraMae()
        {
            StartCoroutine(LoadResourceJogadaGuiadaPalavraMae(() =>
            {
                //Preencher primeira letra mestre
                this.PuzzleController.Puzzle.SelecionarSlot(0,
                                                            this.PuzzleController.Puzzle.SlotsDaRespostaPrincipal[0].Indice,
                                                            forceRespostaPrincipal: false,
                                                            update: true);
                //No start ele mesmo preenche a outra
                 Instantiate(JogadaGuiadaPalavraMaePrefab,
                                SceneCanvas.transform, false)
                                .GetComponent<JogadaGuiadaPalavraMaeController>().StartGuide(PuzzleController.SlotsDaRespostaPrincipalControllers);
            }));
        }

        /// <summary>
        /// The key is added before the yield and removed after the prefab is assigned, so
        /// WaitForResourcesToLoad holds SetReady back for the whole load; the start callback runs
        /// right after the removal.
        /// </summary>
        private IEnumerator LoadResourceJogadaGuiadaGameplay(System.Action onComplete)
        {
            ResourceRequest request =
                Resources.LoadAsync(ResourcesHash.Prefab.JogadaGuiadaGameplay);

            ResourcesToLoad.Add(ResourcesHash.Prefab.JogadaGuiadaGameplay);

            yield return request;

            PuzzleController.JogadaGuiadaGameplayPrefab = request.asset as GameObject;

            ResourcesToLoad.Remove(ResourcesHash.Prefab.JogadaGuiadaGameplay);
            onComplete();
        }

        /// <summary>
        /// Same add, load, assign, remove pattern as the gameplay loader, but the prefab is stored
        /// on this controller.
        /// </summary>
        private IEnumerator LoadResourceJogadaGuiadaReportWord(System.Action onComplete)
        {
            ResourceRequest request =
                Resources.LoadAsync(ResourcesHash.Prefab.JogadaGuiadaReportWord);

            ResourcesToLoad.Add(ResourcesHash.Prefab.JogadaGuiadaReportWord);

            yield return request;

            JogadaGuiadaReportWordPrefab = request.asset as GameObject;

            ResourcesToLoad.Remove(ResourcesHash.Prefab.JogadaGuiadaReportWord);
            onComplete();
        }

        /// <summary>
        /// Same add, load, assign, remove pattern, storing the PalavraMae prefab on this
        /// controller.
        /// </summary>
        private IEnumerator LoadResourceJogadaGuiadaPalavraMae(System.Action onComplete)
        {
            ResourceRequest request =
                Resources.LoadAsync(ResourcesHash.Prefab.JogadaGuiadaPalavraMae);

            ResourcesToLoad.Add(ResourcesHash.Prefab.JogadaGuiadaPalavraMae);

            yield return request;

            JogadaGuiadaPalavraMaePrefab = request.asset as GameObject;

            ResourcesToLoad.Remove(ResourcesHash.Prefab.JogadaGuiadaPalavraMae);
            onComplete();
        }

        /// <summary>
        /// Closes one layer per back press, in this order: report-word guide, open picker, open
        /// completion modal (which switches to viewing the puzzle), options menu. Only when none is
        /// open does it leave the scene as incomplete. Before leaving it sends analytics, destroys
        /// the banner, resets the sleep timeout and, if the gameplay guide was running, resets the
        /// puzzle.
        /// </summary>
        public override void OnBack()
        {
            if (JogadaGuiadaReportWord != null) {
                Destroy(JogadaGuiadaReportWord.gameObject);
            }
            // Fechar modal
            else if (ReportWordPickerView != null)
            {
                // Only the latest picker is referenced, so in the report flow this cancels the
                // reason picker when it is open and the clue picker otherwise.
                ReportWordPickerView.OnCancel();
                ReportWordPickerView = null;
            }
            // Caso esteja aberto modal de puzzle complete
            else if (ModalPuzzleComplete != null && ModalPuzzleComplete.IsOpen())
            {
                ModalPuzzleComplete.OnViewPuzzleClick();
            }
            // Caso esteja aberto modal de options
            else if (OptionsMenu.gameObject.activeSelf)
            {
                OptionsMenu.Hide();
            }
            else
            {
                AnalyticsService.GameplayBack();

                if(BannerController != null)
                {
                    BannerController.DestroyBanner();
                }

                PuzzleController puzzleController = ((PuzzleSceneController)SceneController.Current).PuzzleController;
                /*Caso primeira fase*/
                if (!puzzleController.PackPuzzle && puzzleController.Mundo.Numero == 1 &&
                    puzzleController.IndiceDoGrupo == 0 && puzzleController.IndiceDaFase == 0)
                {
                    AnalyticsService.FrGamePlayBackButton();
                }

                ResetSleepTimeOut();
                
                if(PuzzleController.JogadaGuiadaGameplayAcontecendo == true)
                {
                    this.PuzzleController.ResetarPuzzle();
                }

                // Cleared so the exit is not recorded as a finished puzzle, even if an earlier
                // step had set it.
                SceneData.Complete = false;

                // The notification list is destroyed before the scene switch so it does not stay
                // on screen afterwards.
                AchievementNotificationListController.ForceDestroy();

                GameManager.Instance.ExitScene(SceneData, PreloaderController.LoadMode.EXIT);
            }
        }

        public void OnRestartClick()
        {
            AnalyticsService.GameplayRestart(PuzzleController);

            ShowRestartModal();
        }

        public void OnViewPuzzleClick()
        {
            ModalPuzzleComplete.Hide();

            PuzzleController.ShowPuzzleCompleteMenu();
        }

        public void OnContinueClick()
        {
            // Once Closing is set, later taps return here without touching the banner or the
            // scene.
            if (Closing)
            {
                return;
            }

            if(BannerController != null)
            {
                BannerController.DestroyBanner();
            }

            Closing = true;

            CloseCompletedPuzzle();
        }

        public void OnSettingsClick()
        {
            AnalyticsService.GameplaySettings();

            OptionsMenu.Show();
        }

        /// <summary>
        /// Picks a random clue still flagged NeedsRating, or null if there is none. With 3 such
        /// clues, Random.Range(0, 3) returns 0, 1 or 2, because the int overload excludes the upper
        /// bound. The modal is created on first use and initialized with the puzzle's answer, then
        /// shown with the power-ups spent and the chosen clue.
        /// </summary>
        public void ShowModalPuzzleComplete(int powerUpSpent)
        {
            // Escolher aleatoriamente uma cifra que ainda nao foi avaliada
            var needsRatingQuery = PuzzleController.Puzzle.Cifras.Where(x => x.NeedsRating);

            Cifra cifraNeedingRating = null;

            if (needsRatingQuery.Count() > 0)
            {
                cifraNeedingRating = needsRatingQuery.ElementAt(Random.Range(0, needsRatingQuery.Count()));
            }

            if (ModalPuzzleComplete == null)
            {
                StartCoroutine(LoadModalPuzzleCompleteResource(() => {
                    ModalPuzzleComplete.Init(this, PuzzleController.Puzzle.Resposta);
                    ModalPuzzleComplete.Show(powerUpSpent, cifraNeedingRating);
                }));
            }
            else {
                ModalPuzzleComplete.Show(powerUpSpent, cifraNeedingRating);
            }
        }

        /// <summary>
        /// Loads the static modal on low-memory devices and the animated one otherwise, then
        /// instantiates it under ModalsContainer; unlike the tutorial loaders, it does not add a
        /// key to ResourcesToLoad.
        /// </summary>
        private IEnumerator LoadModalPuzzleCompleteResource(System.Action onComplete)
        {
            string resourceMapping = ResourcesHash.Prefab.PuzzleModalPuzzleCompleteAnimated;
            string resourceMappingLowMemory = ResourcesHash.Prefab.PuzzleModalPuzzleCompleteStatic;

            string res = Velrolia.CodyCross.Util.Device.Device.IsLowMemory() ? resourceMappingLowMemory : resourceMapping;
            ResourceRequest request = Resources.LoadAsync(res);

            yield return request;

            ModalPuzzleComplete =
                Instantiate(request.asset as GameObject,
                            ModalsContainer).
                GetComponent<ModalPuzzleCompleteController>();

            onComplete();
        }

        public override void OnAlertModalOpened()
        {
            ModalOpened();
        }

        public override void OnAlertModalClosed()
        {
            ModalClosed();
        }

        public override void OnModalMenuOpened()
        {
            ModalOpened();
        }

        public override void OnModalMenuClosed()
        {
            // Atualizar as configuracoes do puzzle
            PuzzleController.UpdateSettings();

            ModalClosed();
        }

        public override void OnCollectModalOpened()
        {
            ModalOpened();
        }

        public override void OnCollectModalClosed()
        {
            ModalClosed();
        }

        /// <summary>
        /// Only the first modal hides the banner; nested modals just increase the count. For
        /// example, an alert over the menu takes the count to 2, and the banner comes back only
        /// after both close.
        /// </summary>
        private void ModalOpened()
        {
            if (OpenedModalsCount == 0)
            {
                if (BannerController != null)
                {
                    BannerController.HideBannerView();
                }
            }

            OpenedModalsCount++;
        }

        /// <summary>
        /// When the count returns to zero, the banner is shown again if the ad service still allows
        /// it and is destroyed with animation otherwise; without a banner controller nothing more
        /// happens.
        /// </summary>
        private void ModalClosed()
        {
            OpenedModalsCount--;

            if (OpenedModalsCount == 0)
            {
                if (BannerController == null)
                {
                    return;
                }

                if (AdService.Instance.CanDisplayPlacementPuzzleBanner())
                {
                    BannerController.DisplayBannerView();
                }
                else
                {
                    BannerController.DestroyBanner(animate: true);
                }
            }
        }

        /// <summary>
        /// Minimizing is reported only when the controller holds a puzzle, since the call needs its
        /// id.
        /// </summary>
        public override void OnPause()
        {
            if (PuzzleController.Puzzle == null)
                return;

            DnaService.MinimizedFromPuzzleScene(PuzzleController.Puzzle.Id);
        }

        public override void OnResume()
        {
            DnaService.ResumedToPuzzleScene();
        }

        public void OnPowerUpUsed()
        {
            DnaService.TrackPowerUpUsed(PuzzleController.Puzzle.Id);
        }

        public void OnPuzzleAnswered()
        {
            DnaService.TrackAnswer(PuzzleController.Puzzle.Id);
        }

        /// <summary>
        /// Sends the puzzle id, pack flag, absolute puzzle number and the player's current coins,
        /// then notifies the ad service that a puzzle finished.
        /// </summary>
        public void OnPuzzleFinished()
        {
            DnaService.TrackPuzzleFinished(
                PuzzleController.Puzzle.Id,
                PuzzleController.PackPuzzle,
                PuzzleController.NumeroAbsoluto, PlayerService.GetPlayer().Coins);

            AdService.Instance.PuzzleFinished();
        }
    }

    /// <summary>
    /// Payload for the Puzzle scene, built in one of two shapes. World puzzles carry Mundo plus
    /// group and stage indices; pack puzzles carry Pack plus a stage index. PackPuzzle records
    /// which constructor ran, and Init uses it to choose the setup path. The fields of the other
    /// shape keep their defaults, null or 0.
    /// </summary>
    public class PuzzleSceneData : GameManager.SceneData
    {
        public PuzzleSceneData(Puzzle puzzle,
                               Mundo mundo,
                               int indiceDoGrupo,
                               int indiceDaFase) : base("Puzzle")
        {
            this.PackPuzzle = false;

            this.Puzzle = puzzle;
            this.Mundo = mundo;
            this.IndiceDoGrupo = indiceDoGrupo;
            this.IndiceDaFase = indiceDaFase;
        }

        public PuzzleSceneData(Puzzle puzzle,
                               Pack pack,
                               int indiceDaFase) : base("Puzzle")
        {
            this.PackPuzzle = true;

            this.Puzzle = puzzle;
            this.Pack = pack;
            this.IndiceDaFase = indiceDaFase;
        }

        public Puzzle Puzzle { get; private set; }
        public Mundo Mundo { get; private set; }
        public int IndiceDoGrupo { get; private set; }
        /// <summary>
        /// Zero-based stage index in both shapes; ReportWord adds one when reporting it.
        /// </summary>
        public int IndiceDaFase { get; private set; }

        /// <summary>
        /// Set only by the constructors: false for the world shape and true for the pack shape.
        /// </summary>
        public bool PackPuzzle { get; private set; }
        public Pack Pack { get; private set; }

        // Usado para o SaveService atualizar o progresso do Puzzle da cena atual
        public bool Complete { get; set; }
    }
}
