/*
 * Runs one crossword board on screen. It builds a CifraController for each cifra of a
 * Domain.Puzzle and passes slot taps, cifra taps, keyboard keys and power-up drops to the puzzle.
 * It then plays the animations the puzzle reports back through AplicarPreenchimento, PowerUpUsado
 * and Vitoria, since Puzzle.Init receives this controller. SetupPuzzle or SetupPackPuzzle must run
 * before any input arrives, because the handlers read Puzzle and the controller lists those
 * methods fill. The handlers share the InputBlocked flag: each animation sets it while it runs and
 * clears it from its completion callback. An idle timer shows a power-up tooltip a limited number
 * of times, and a guided tour (JogadaGuiada) can drive the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Velrolia.CodyCross.Controller.JogadaGuiada;
using Velrolia.CodyCross.Controller.Keyboard;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Domain.Interface;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Coroutine;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Puzzle
{
    /// <summary>
    /// Implements the keyboard, guided-tour and power-up callback interfaces itself. That is why it
    /// passes this to keyboard.Setup, JogadaGuiadaController.Setup and
    /// PowerupController.SetEventHandler.
    /// </summary>
    public class PuzzleController : MonoBehaviour, IPuzzleController, IKeyboardKeyClickHandler, IJogadaGuiadaEventsHandler,
        IPowerupEventHandler
    {
        /// <summary>
        /// Delay passed to RunDelayed in StartIdleTimeOut before the tooltip appears. Typing, or
        /// any fill reported through AplicarPreenchimento, restarts it through ResetIdleTimeout.
        /// </summary>
        private const int POWERUP_TOOLTIP_DISPLAY_TIME = 12;
        /// <summary>
        /// Delay after which a tooltip that is showing hides itself. Each hide, timed out or caused
        /// by a key press, counts as one display.
        /// </summary>
        private const int POWERUP_TOOLTIP_TIME_TO_HIDE = 8;
        /// <summary>
        /// Once PowerupTooltipDisplayedCount reaches this value, ShouldShowPowerupTooltip reads
        /// false and ResetIdleTimeout stops rearming the timer.
        /// </summary>
        private const int POWERUP_TOOLTIP_MAX_DISPLAY_COUNT = 2;

        [Header("Controllers")] [SerializeField]
        private PuzzleSceneController PuzzleSceneController;

        public KeyboardController keyboard;
        [SerializeField] private PowerUpController PowerupController;

        [Header("Audio")] public AudioClip SlotClickSound;
        public AudioClip DefaultClickSound;
        public AudioClip PowerUpClickSound;
        public AudioClip PowerUpUsedSound;
        public AudioClip WrongAnswerSound;
        public AudioClip[] CorrectAnswerSounds;
        public AudioClip CorrectMainAnswerSound;
        public AudioClip CorrectPuzzleSound;

        [Header("Prefabs")] public GameObject PowerUpUsandoPrefab;
        public GameObject SlotRespostaPrincipalCompletePrefab;
        public GameObject ParticleWon1Prefab;
        public GameObject ParticleWon2Prefab;
        public GameObject CodyHand;
        public SlotExplosionController SlotExplosion;
        [HideInInspector] public GameObject JogadaGuiadaGameplayPrefab;

        /// <summary>
        /// Tour instance created on the scene canvas from JogadaGuiadaGameplayPrefab. It stays null
        /// until IniciarJogadaGuiadaGameplay or IniciarJogadaGuiadaHintZoom runs, and the tour
        /// callbacks below dereference it whenever JogadaGuiadaGameplayAcontecendo is true.
        /// </summary>
        private JogadaGuiadaController JogadaGuiadaGameplay;

        [Header("Refs")] public GameObject boardBg;
        public GameObject boardScrollBtnContainer;
        public GameObject cifraContainer;
        public GameObject PalavraPrincipalAnimationContainer;
        public GameObject SlotAnimationContainer;
        public GameObject SlotPropagacaoContainer;
        public GameObject cifra;
        public GameObject slotAnimation;
        public GameObject slotPropagacao;
        public GameObject PowerUpContainer;
        public ParticleSystem revealParticle;
        public GameObject InputBlocker;
        public GameObject PowerupContainer;
        public GameObject PowerupContainerTablet;
        public GameObject CifraHintContainer;
        public Text cifraHint;
        public CanvasGroup CifraHintContainerTablet;
        public ScrollRect scrollView;

        public GameObject BtnScrollUp;
        public GameObject BtnScrollDown;
        [SerializeField] private GameObject BtnPreiousNextCifraContainer;
        [SerializeField] private Transform BtnNextCifra;

        public GameObject PuzzleCompleteMenu;

        /// <summary>
        /// Pool of reveal particle objects, seeded in Start with the scene's own revealParticle.
        /// ShowRevealParticle reuses an inactive entry or adds a clone.
        /// </summary>
        private List<GameObject> RevealParticlePool;

        public Domain.Puzzle Puzzle { get; set; }
        private bool ScrollIsNeeded { get; set; }
        public bool BtnScrollUpOn { get; set; }
        public bool BtnScrollDownOn { get; set; }
        /// <summary>
        /// One controller per cifra, in Puzzle.Cifras order, so a cifra's Indice is used directly
        /// as the index into this list.
        /// </summary>
        private List<CifraController> CifrasControllers { get; set; }
        /// <summary>
        /// Holds, for each cifra in order, the slot controller at its IndiceDaRespostaPrincipal, so
        /// position i is the main-answer letter of cifra i. The main-word animations and the
        /// complete animation walk this list.
        /// </summary>
        public List<SlotController> SlotsDaRespostaPrincipalControllers { get; set; }
        /// <summary>
        /// Set only through BlockInput. Every tap and key handler returns early while it is true,
        /// and SetHintText stops rewriting the hint.
        /// </summary>
        private bool InputBlocked { get; set; }
        /// <summary>
        /// True from AnimarPuzzleComplete until its final callback. The answer callbacks in
        /// AplicarPreenchimento read it to avoid refreshing slot UI while the complete animation is
        /// running.
        /// </summary>
        public bool AnimandoPuzzleComplete { get; private set; }
        public Mundo Mundo { get; private set; }
        public int IndiceDoGrupo { get; private set; }
        public int IndiceDaFase { get; private set; }

        /// <summary>
        /// Sequential puzzle number across worlds, computed as 100 per world, 5 per group, then the
        /// 1-based phase. Example: world 2, group 3, phase 4 gives 100 + 15 + 5 = 120, and world 1,
        /// group 0, phase 0 gives 1. Pack puzzles have no such number and return -1.
        /// </summary>
        public int NumeroAbsoluto
        {
            get
            {
                if (PackPuzzle)
                {
                    return -1;
                }

                var numeroDoMundo = Mundo.Numero;
                var indiceDoGrupo = IndiceDoGrupo;
                var indiceDaFase = IndiceDaFase;
                return (numeroDoMundo - 1) * 100 + indiceDoGrupo * 5 + (indiceDaFase + 1);
            }
        }

        public bool PackPuzzle { get; private set; }
        public Pack Pack { get; private set; }
        /// <summary>
        /// Filled by SetupDicaDaRespostaPrincipal with the cifra positions that start a new word,
        /// then read by SetHintText on every frame.
        /// </summary>
        private List<int> TextoDaDicaSpaceIndexes { get; set; } // usado para espaco entre titulo, paginas e nome do livro

        /// <summary>
        /// Both tooltip enumerators are kept so that ResetIdleTimeout can stop the exact coroutines
        /// it started earlier.
        /// </summary>
        private IEnumerator ShowPowerupTooltipCoroutine;
        private IEnumerator HidePowerupTooltipCoroutine;
        /// <summary>
        /// True between ShowPowerUpTooltip and HidePowerUpTooltip. OnKeyBoardKeyClick reads it to
        /// hide the tooltip instead of only restarting the timer.
        /// </summary>
        private bool PowerupTooltipDisplaying { get; set; }
        private int PowerupTooltipDisplayedCount { get; set; }

        // Shows the powerup tooltip until it has been displayed the maximum number of times
        private bool ShouldShowPowerupTooltip
        {
            // Reads false once the tooltip has been hidden POWERUP_TOOLTIP_MAX_DISPLAY_COUNT
            // times. Example: with a limit of 2, it reads true after one hide and false after two.
            get => PowerupTooltipDisplayedCount < POWERUP_TOOLTIP_MAX_DISPLAY_COUNT;
            // Assigning true has no effect, because the count is never lowered. Once false, this
            // property stays false for the controller's lifetime.
            set
            {
                if (!value)
                {
                    // If we don't want to show the tooltip, we just set it as displayed
                    PowerupTooltipDisplayedCount = POWERUP_TOOLTIP_MAX_DISPLAY_COUNT;
                }
            }
        }

        /// <summary>
        /// Set by IniciarJogadaGuiadaGameplay and cleared by OnCompleteTourFinish. While it is
        /// true, the idle tooltip is not started, power-up use is not recorded in user defaults,
        /// and correct answers and power-ups advance the tour.
        /// </summary>
        public bool JogadaGuiadaGameplayAcontecendo { get; private set; }
        public bool JogadaGuiadaSetaNextCifraCompleted { get; set; }
        private GameObject JogadaGuiadaSetaNextCifra { get; set; }

        /// <summary>
        /// Kept in a field so that ResetarPuzzle can destroy the complete-animation particles, and
        /// so the fade-out coroutine can reach them.
        /// </summary>
        private GameObject particleHolderGO;

        /// <summary>
        /// Chosen in SetupPuzzle: true only on a device that is both tablet and wide. It switches
        /// slot sizing, the layout offsets, the power-up container and the inline hint container.
        /// </summary>
        private bool UseTabletLayout { get; set; }

        /// <summary>
        /// Rebuilds the hint text after each frame's updates, so it follows selection changes
        /// without explicit calls. It does nothing before a puzzle is assigned.
        /// </summary>
        private void LateUpdate()
        {
            if (Puzzle == null)
            {
                return;
            }

            SetHintText();
        }

        /// <summary>
        /// The scene's revealParticle becomes the first pool entry and starts hidden. Clones are
        /// parented next to it.
        /// </summary>
        private void Start()
        {
            RevealParticlePool = new List<GameObject>();
            revealParticle.gameObject.SetActive(false);
            RevealParticlePool.Add(revealParticle.gameObject);
        }

        /// <summary>
        /// Drops prefab references and replaces the lists with empty ones, so later callbacks that
        /// reach this object find no old controllers.
        /// </summary>
        private void OnDestroy()
        {
            SlotExplosion = null;
            cifra = null;
            slotAnimation = null;
            slotPropagacao = null;
            SlotRespostaPrincipalCompletePrefab = null;
            ParticleWon1Prefab = null;
            ParticleWon2Prefab = null;
            PowerUpUsandoPrefab = null;

            SlotsDaRespostaPrincipalControllers = new List<SlotController>();
            RevealParticlePool = new List<GameObject>();
            CifrasControllers = new List<CifraController>();
        }

        /// <summary>
        /// Entry point for world puzzles. The shared setup runs first, then the world fields are
        /// set, then the saved progress decides among three states.
        /// </summary>
        public void SetupPuzzle(Domain.Puzzle puzzle, Mundo mundo, int indiceDoGrupo, int indiceDaFase,
            Progresso progresso)
        {
            SetupPuzzle(puzzle);

            PackPuzzle = false;
            Mundo = mundo;
            IndiceDoGrupo = indiceDoGrupo;
            IndiceDaFase = indiceDaFase;

            if (!progresso.FaseFinalizada(Mundo.Numero, indiceDoGrupo, indiceDaFase))
            {
                // An unfinished phase selects the first empty cifra and arms the power-up tooltip
                // timer.
                Puzzle.SelecionarPrimeiraCifraVazia(update: true);
                StartIdleTimeOut();
            }
            else if (!puzzle.EmBranco() && !puzzle.IsCorrect())
            {
                // A phase marked finished but holding a partial, not yet correct board can still
                // be played. The idle timer is not armed in this case.
                Puzzle.SelecionarPrimeiraCifraVazia(update: true);
            }
            else
            {
                // Otherwise the board is filled with every answer and the complete menu replaces
                // the keyboard.
                Puzzle.PreencherTudo();
                ShowPuzzleCompleteMenu();
            }

            AnalyticsService.CrashlyticsLog("[PUZZLE] Setup Puzzle: ", Puzzle);
        }

        /// <summary>
        /// Pack variant of the setup. The branches match the world version, but pack phases never
        /// arm the idle tooltip, and NumeroAbsoluto reads -1 afterwards.
        /// </summary>
        public void SetupPackPuzzle(Domain.Puzzle puzzle, Pack pack, int indiceDaFase, PackProgresso progresso)
        {
            SetupPuzzle(puzzle);

            PackPuzzle = true;
            Pack = pack;
            IndiceDaFase = indiceDaFase;

            if (!progresso.CompletouFase(indiceDaFase))
            {
                Puzzle.SelecionarPrimeiraCifraVazia(update: true);
            }
            else if (!puzzle.EmBranco() && !puzzle.IsCorrect())
            {
                Puzzle.SelecionarPrimeiraCifraVazia(update: true);
            }
            else
            {
                Puzzle.PreencherTudo();
                ShowPuzzleCompleteMenu();
            }

            AnalyticsService.CrashlyticsLog("[PUZZLE] Setup Pack Puzzle: ", Puzzle);
        }

        /// <summary>
        /// Order matters here: Puzzle.Init needs the player's settings, SetupCifras needs the
        /// initialized cifras, and the particle sizing below reads
        /// SlotsDaRespostaPrincipalControllers[0], which SetupCifras fills.
        /// </summary>
        private void SetupPuzzle(Domain.Puzzle puzzle)
        {
            Puzzle = puzzle;
            UseTabletLayout = Device.IsTablet && Device.IsWide;

            var testePropagacao = PlayerService.GetTestePropagacao();
            // Hands this controller and the three device preferences (skip filled slots, erase
            // wrong word, select first slot) to the domain puzzle. UpdateSettings later pushes
            // changes of the same three values.
            Puzzle.Init(this, testePropagacao, PlayerService.GetDevice().SkipFilledSlots,
                PlayerService.GetDevice().EraseWrongWord, PlayerService.GetDevice().SelectFirstSlot);

            SetupCifras();
            SetupPowerup();
            SetupDicaDaRespostaPrincipal();

            keyboard.Setup(this);

            // Each SetAsLastSibling moves its container to the end of its parent, so the later
            // calls end up drawn above the earlier ones. The main-word animation container
            // therefore draws over slot animations and propagation.
            SlotAnimationContainer.transform.SetAsLastSibling();
            SlotPropagacaoContainer.transform.SetAsLastSibling();
            PalavraPrincipalAnimationContainer.transform.SetAsLastSibling();

            // Reveal particles are sized to one main-answer slot, and the emitter shape is 10%
            // wider than that slot.
            var slotWidth = SlotsDaRespostaPrincipalControllers[0].GetComponent<RectTransform>().rect.size.x;
            revealParticle.GetComponent<RectTransform>().sizeDelta = new Vector2(slotWidth, slotWidth);
            var shape = revealParticle.shape;
            shape.scale = new Vector3(slotWidth * 1.1f, shape.scale.y, shape.scale.z);
            revealParticle.GetComponent<RectTransform>().parent.SetAsLastSibling();

            // Registered last, after the power-up container may have been re-parented by
            // SetupPowerup.
            PowerupController.SetEventHandler(this);
        }

        /// <summary>
        /// True only when every slot of every cifra is validated. It is also true for a puzzle with
        /// no cifras.
        /// </summary>
        private bool CompletelyFilled()
        {
            foreach (var cifra in Puzzle.Cifras)
            {
                foreach (var slot in cifra.Slots)
                {
                    if (!slot.Validado)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the cifra views top to bottom. Slot size comes from the first cifra's slot count,
        /// and every cifra receives the same size and offset.
        /// </summary>
        private void SetupCifras()
        {
            CifrasControllers = new List<CifraController>();
            SlotsDaRespostaPrincipalControllers = new List<SlotController>();

            var slotSize = 0f;
            var cifraOffset = 0f;
            var maxCifraSize = cifraContainer.GetComponent<RectTransform>().rect.width;

            if (UseTabletLayout)
            {
                // Tablet slots have a fixed size, and the unused width becomes an offset. Example:
                // 600 units of width and 10 slots give 600 - 55 × 10 = 50. The hint moves from the
                // inline container to the zoom box, and the board, scroll view and scroll buttons
                // get fixed offsets.
                slotSize = 55f;
                cifraOffset = maxCifraSize - slotSize * Puzzle.Cifras[0].Slots.Count;

                CifraHintContainer.SetActive(false);
                var puzzleRect = GetComponent<RectTransform>();
                puzzleRect.offsetMax = new Vector2(puzzleRect.offsetMax.x, -88);

                var scrollRect = scrollView.GetComponent<RectTransform>();
                scrollRect.offsetMin = new Vector2(scrollRect.offsetMin.x, 62);

                var boardBtnRect = boardScrollBtnContainer.GetComponent<RectTransform>();
                boardBtnRect.offsetMin = new Vector2(scrollRect.offsetMin.x, 393);
            }
            else
            {
                cifraOffset = 0f;
                // Phone slots split the full width evenly. Example: 600 units and 10 slots give 60
                // each.
                slotSize = maxCifraSize / Puzzle.Cifras[0].Slots.Count;
                PowerupContainerTablet.SetActive(false);
            }

            for (int i = 0, max = Puzzle.Cifras.Count; i < max; i++)
            {
                var cifra = Puzzle.Cifras[i];
                var go = Instantiate(this.cifra);
                var controller = go.GetComponent<CifraController>();
                controller.Setup(this, Puzzle, cifra, maxCifraSize, cifraOffset, slotSize);
                go.transform.SetParent(cifraContainer.transform, false);
                CifrasControllers.Add(controller);
                // Assumes each cifra's IndiceDaRespostaPrincipal is a valid index into its own
                // slot controllers.
                SlotsDaRespostaPrincipalControllers.Add(controller.SlotsControllers[controller.Cifra.IndiceDaRespostaPrincipal]);
            }
        }

        /// <summary>
        /// On the tablet layout, moves the power-up controller into the tablet container and hides
        /// the phone container. On phones, SetupCifras has already hidden the tablet container.
        /// </summary>
        private void SetupPowerup()
        {
            if (UseTabletLayout)
            {
                PowerupContainerTablet.SetActive(true);
                PowerupController.ChangeParent(PowerupContainerTablet.transform);
                PowerupContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Marks each cifra position whose first main slot Indice differs from the previous
        /// cifra's. Example: first main-slot indices 4,4,2,2,6 give entries 2 and 4. A change is
        /// only recorded when the previous value is not 0.
        /// </summary>
        private void SetupDicaDaRespostaPrincipal()
        {
            TextoDaDicaSpaceIndexes = new List<int>();

            int currentIndex = 0;

            for (var index = 0; index < Puzzle.Cifras.Count; ++index)
            {
                var slot = Puzzle.Cifras[index].SlotsPrincipais.First();
                if (currentIndex != 0 && slot.Indice != currentIndex)
                {
                    TextoDaDicaSpaceIndexes.Add(index);
                }

                currentIndex = slot.Indice;
            }
        }

        /// <summary>
        /// Restarts the board from empty for the guided tour. The tour is given this controller for
        /// its three handler roles and the first cifra as its starting point.
        /// </summary>
        public void IniciarJogadaGuiadaGameplay()
        {
            JogadaGuiadaGameplayAcontecendo = true;
            Puzzle.Resetar();
            Puzzle.SelecionarPrimeiraCifraVazia(update: true);

            JogadaGuiadaGameplay = Instantiate(JogadaGuiadaGameplayPrefab,
                    SceneController.Current.SceneCanvas.transform, false)
                .GetComponent<JogadaGuiadaController>();
            JogadaGuiadaGameplay.Setup(this, this, this, CifrasControllers[0]);
        }

        /// <summary>
        /// Places the hand on the next-cifra button, rotated 225 degrees. Unity destroys it after 5
        /// seconds even if the button is never pressed.
        /// </summary>
        public void IniciarJogadaGuiadaSetaNextCifra()
        {
            JogadaGuiadaSetaNextCifra = Instantiate(CodyHand, BtnNextCifra, false);
            JogadaGuiadaSetaNextCifra.transform.position = BtnNextCifra.transform.position;
            JogadaGuiadaSetaNextCifra.transform.Rotate(0f, 0f, 225f);

            Destroy(JogadaGuiadaSetaNextCifra, 5);
        }

        /// <summary>
        /// Runs its body once. The flag makes later next and previous presses skip the
        /// player-service call and the destroy.
        /// </summary>
        private void CompleteJogadaGuiadaSetaNextCifra()
        {
            if (!JogadaGuiadaSetaNextCifraCompleted)
            {
                PlayerService.CompletarJogadaGuiadaSetaProximaCifra();
                JogadaGuiadaSetaNextCifraCompleted = true;

                if (JogadaGuiadaSetaNextCifra != null)
                {
                    Destroy(JogadaGuiadaSetaNextCifra);
                }
            }
        }

        /// <summary>
        /// Starts only the hint-zoom part of the tour. ShowHintZoom ends that part on the first
        /// zoom.
        /// </summary>
        public void IniciarJogadaGuiadaHintZoom()
        {
            JogadaGuiadaGameplay = Instantiate(JogadaGuiadaGameplayPrefab,
                    SceneController.Current.SceneCanvas.transform, false)
                .GetComponent<JogadaGuiadaController>();
            JogadaGuiadaGameplay.StartHintZoomTour(CifrasControllers[0]);
        }

        /// <summary>
        /// When the main answer is selected, the hint shows that answer's letters, or underscores
        /// for the ones still missing. Otherwise it shows the selected cifra's clue. When nothing
        /// is selected, the hint is cleared.
        /// </summary>
        private void SetHintText()
        {
            // While input is blocked the hint is left as it is, so it does not change during
            // animations.
            if (InputBlocked)
            {
                return;
            }

            if (Puzzle.CifraSelecionada == null)
            {
                cifraHint.text = string.Empty;
                return;
            }

            if (Puzzle.RespostaPrincipalSelecionada)
            {
                cifraHint.text = string.Empty;
                // data: $"xxxxx{sp}xxx{sp}xxxxxxx" => "x x x x x   x x x   x x x x x x x"
                const char sp = ' ';
                foreach (var cifra in Puzzle.Cifras)
                {
                    // Compares Cifra.Indice with the list built from loop positions, so this
                    // assumes a cifra's Indice equals its position in Puzzle.Cifras. Example
                    // output: "A B _  C " for two letters, a gap, one missing letter, then C.
                    if (TextoDaDicaSpaceIndexes.Contains(cifra.Indice))
                    {
                        cifraHint.text += $"{sp} "; // space between title, pages, author, more... 
                    }

                    // check the first slot of the output to verify if it is completed or not (empty)
                    if (cifra.SlotsPrincipais.First().Validado)
                    {
                        cifraHint.text += $"{cifra.SlotsPrincipais.First().LetraCorreta.ToUpper()}{sp}";
                    }
                    else
                    {
                        cifraHint.text += $"_{sp}";
                    }
                }
            }
            else
            {
                cifraHint.text = Puzzle.CifraSelecionada.Dica;
            }
        }

        /// <summary>
        /// Clears the domain puzzle, restores the keyboard and buttons, removes any
        /// complete-animation particles, and scrolls back to the top.
        /// </summary>
        internal void ResetarPuzzle()
        {
            AnalyticsService.CrashlyticsLog("[PUZZLE] Restart Puzzle: ", Puzzle);
            Puzzle.Resetar();
            HidePuzzleCompleteMenu();

            if (particleHolderGO != null)
            {
                Destroy(particleHolderGO);
            }

            AnimarScrollToTop();
        }

        /// <summary>
        /// Redraws every slot, then every cifra, then scrolls to the selection. It is the common
        /// end step of the answer animations.
        /// </summary>
        private void UpdateUIAposAnimacao()
        {
            // OnEnable can run before SetupCifras has built the list, so this returns quietly in
            // that case.
            if (CifrasControllers == null)
            {
                return;
            }

            foreach (var cifraController in CifrasControllers)
            {
                foreach (var sc in cifraController.SlotsControllers)
                {
                    sc.UpdateUI();
                }

                cifraController.UpdateUI();
            }

            ScrollToCifra();
        }

        /// <summary>
        /// Without an argument it targets the selected cifra and returns when none is selected. It
        /// does nothing when the board fits in the viewport.
        /// </summary>
        private void ScrollToCifra(CifraController cifraController = null)
        {
            // scroll to selected slots around the board
            if (cifraController == null)
            {
                if (Puzzle.CifraSelecionada == null)
                {
                    return;
                }

                cifraController = CifrasControllers[Puzzle.CifraSelecionada.Indice];
            }

            if (ScrollIsNeeded)
            {
                var scrollHeight = scrollView.GetComponent<RectTransform>().rect.height;
                var boardHeight = cifraContainer.GetComponent<RectTransform>().rect.height;

                var scrollHeightHalf = scrollHeight / 2;
                // The target is clamped to [half the viewport, board height minus half the
                // viewport]. Example: a 600 viewport and a 1500 board give [300, 1200]. A cifra at
                // y = -100 maps to 300, and one at y = -1400 maps to 1200.
                var maxHeight = boardHeight - scrollHeight / 2;

                // move board away from center, in the vertical axis
                var targetY = Math.Abs(cifraController.transform.localPosition.y);

                // if new vertical position is inferior, it must catch the actual screen half
                if (targetY < scrollHeightHalf)
                {
                    targetY = scrollHeightHalf;
                }

                // if new vertical position is superior, it must catch the remaining half of the screen
                else if (targetY > maxHeight)
                {
                    targetY = maxHeight;
                }

                // Moves the board container directly instead of using the ScrollRect's normalized
                // position.
                StartCoroutine(AnimarScrollTo(targetY));
            }
        }

        /// <summary>
        /// The domain puzzle decides what empty means. StartIdleTimeOut uses this to keep the
        /// tooltip off an untouched board.
        /// </summary>
        public bool IsEmpty()
        {
            return Puzzle.EmBranco();
        }

        /// <summary>
        /// The blocker object stops raycasts to the board, and the flag stops the keyboard and
        /// button handlers that do not depend on raycasts.
        /// </summary>
        public void BlockInput(bool block)
        {
            InputBlocker.SetActive(block);
            InputBlocked = block;
        }

        /// <summary>
        /// Closes any running hint-zoom tour, then positions the tablet hint box relative to the
        /// question row plus the board's current scroll offset before fading it in over 0.2 s.
        /// </summary>
        public void ShowHintZoom(Text questionText, float yPosition)
        {
            if (JogadaGuiadaGameplay != null)
            {
                JogadaGuiadaGameplay.FinishHintZoomTour();
            }

            var textBox = CifraHintContainerTablet.transform.Find("HintTextBox");
            var boardYOffset = cifraContainer.transform.localPosition.y;
            var newyPos = yPosition + boardYOffset;
            textBox.localPosition = new Vector3(textBox.localPosition.x, 262f + newyPos);

            CifraHintContainerTablet.gameObject.SetActive(true);
            CifraHintContainerTablet.transform.Find("HintTextBox/HintText").GetComponent<Text>().text = questionText.text;
            CifraHintContainerTablet.DOFade(1, 0.2f).Play();
        }

        /// <summary>
        /// The object is deactivated only when the fade completes, so a ShowHintZoom during the
        /// fade reactivates it before it disappears.
        /// </summary>
        public void HideHintZoom()
        {
            CifraHintContainerTablet.DOFade(0, 0.2f).OnComplete(
                () => CifraHintContainerTablet.gameObject.SetActive(false)).Play();
        }

        /// <summary>
        /// Coming back into view always unblocks input and redraws. An animation that was
        /// interrupted by disabling the object would otherwise leave the board blocked.
        /// </summary>
        public void OnEnable()
        {
            BlockInput(false);
            UpdateUIAposAnimacao();
        }

        /// <summary>
        /// Rebuilds the keyboard only when the preferred layout changed, then passes the current
        /// gameplay preferences to the domain puzzle.
        /// </summary>
        public void UpdateSettings()
        {
            if (keyboard.ShouldUpdateKeyboard(PlayerService.GetDevice().PreferedKeyboardLayout))
            {
                keyboard.Setup(this);
            }

            Puzzle.UpdateSettings(
                PlayerService.GetDevice().SkipFilledSlots,
                PlayerService.GetDevice().EraseWrongWord,
                PlayerService.GetDevice().SelectFirstSlot
            );
        }

        /// <summary>
        /// Slot taps select a cell through the domain puzzle and scroll it into view.
        /// </summary>
        public void OnSlotClick(GameObject slotView)
        {
            if (InputBlocked)
            {
                return;
            }

            SoundManager.Instance.PlaySound(SlotClickSound);

            var slotController = slotView.GetComponent<SlotController>();
            var slot = slotController.Slot;

            // Analytics records a cifra switch only on the phone layout, only when a different
            // cifra was selected before, and never while the main answer is selected.
            if (!UseTabletLayout && !Puzzle.RespostaPrincipalSelecionada && Puzzle.CifraSelecionada != null &&
                Puzzle.CifraSelecionada.Id != slot.Cifra.Id)
            {
                AnalyticsService.CifraSelect(this, Puzzle.CifraSelecionada.Id.ToString());
            }

            // The tapped slot's cifra and slot indices are used, so tapping any cell moves both
            // the cifra and the cursor.
            Puzzle.SelecionarSlotComODedo(slot.Cifra.Indice, slot.Indice);
            ScrollToCifra();
        }

        /// <summary>
        /// Moves to the next cifra. It falls back to the first cifra if the puzzle ends up with no
        /// selection, and then returns before the next-cifra tour step is completed.
        /// </summary>
        public void OnNextCifraClick()
        {
            if (InputBlocked)
            {
                return;
            }

            if (!Puzzle.RespostaPrincipalSelecionada && Puzzle.CifraSelecionada != null)
            {
                AnalyticsService.CifraNext(this, Puzzle.CifraSelecionada.Id.ToString());
            }

            SoundManager.Instance.PlaySound(DefaultClickSound);
            Puzzle.SelecionarProximaCifra(true);

            // When no cifra is selected, the first one is forced as the selection and the case is
            // logged.
            if (Puzzle.CifraSelecionada == null)
            {
                Puzzle.SelecionarCifra(Puzzle.Cifras[0], true);
                AnalyticsService.CrashlyticsLog(
                    "[PUZZLE] Pressed 'Next Cifra' button and was unable to choose a cifra. Defaulting to first one.");
                return;
            }
            else
            {
                ScrollToCifra(CifrasControllers[Puzzle.CifraSelecionada.Indice]);
            }

            // Pressing the button completes the arrow tour step the first time only.
            CompleteJogadaGuiadaSetaNextCifra();
        }

        /// <summary>
        /// Mirrors OnNextCifraClick but moves backwards. The same first-cifra fallback and tour
        /// completion apply.
        /// </summary>
        public void OnPreviousCifraClick()
        {
            if (InputBlocked)
            {
                return;
            }

            if (!Puzzle.RespostaPrincipalSelecionada && Puzzle.CifraSelecionada != null)
            {
                AnalyticsService.CifraPrev(this, Puzzle.CifraSelecionada.Id.ToString());
            }

            SoundManager.Instance.PlaySound(DefaultClickSound);
            Puzzle.SelecionarCifraAnterior();

            if (Puzzle.CifraSelecionada == null)
            {
                Puzzle.SelecionarCifra(Puzzle.Cifras[0], true);
                AnalyticsService.CrashlyticsLog(
                    "[PUZZLE] Pressed 'Next Cifra' button and was unable to choose a cifra. Defaulting to first one.");
                return;
            }
            else
            {
                ScrollToCifra(CifrasControllers[Puzzle.CifraSelecionada.Indice]);
            }

            CompleteJogadaGuiadaSetaNextCifra();
        }

        /// <summary>
        /// Selecting through the cifra view lets the domain puzzle choose the slot inside that
        /// cifra.
        /// </summary>
        public void OnCifraClick(GameObject cifraView)
        {
            if (InputBlocked)
            {
                return;
            }

            SoundManager.Instance.PlaySound(DefaultClickSound);

            var cifraController = cifraView.GetComponent<CifraController>();
            var cifra = cifraController.Cifra;

            Puzzle.SelecionarCifra(cifra, true);
            ScrollToCifra();
        }

        /// <summary>
        /// Passes the key to the domain puzzle. A key pressed while the tooltip is showing hides
        /// it, which counts as one display and rearms the timer. Otherwise the idle timer simply
        /// restarts.
        /// </summary>
        public void OnKeyBoardKeyClick(string key)
        {
            if (InputBlocked)
            {
                return;
            }

            Puzzle.Preencher(key);
            if (PowerupTooltipDisplaying)
            {
                HidePowerUpTooltip();
            }
            else
            {
                ResetIdleTimeout();
            }
        }

        // Scroll button animation (up/down)
        public void OnScroll()
        {
            // The normalized position runs from 1 at the top to 0 at the bottom. The On flags keep
            // each animator trigger from firing again on every scroll event.
            if (ScrollIsNeeded)
            {
                // The down button shows while the view is above the bottom, by any amount over
                // 0.001.
                if (scrollView.verticalNormalizedPosition > 0.001f)
                {
                    if (!BtnScrollDownOn)
                    {
                        BtnScrollDown.GetComponent<Animator>().SetTrigger("btn_scroll_scale_in");
                        BtnScrollDownOn = true;
                    }
                }
                else
                {
                    if (BtnScrollDownOn)
                    {
                        BtnScrollDown.GetComponent<Animator>().SetTrigger("btn_scroll_scale_out");
                        BtnScrollDownOn = false;
                    }
                }

                // The up button shows while the view is below the top, meaning under 0.99.
                if (scrollView.verticalNormalizedPosition < 0.99f)
                {
                    if (!BtnScrollUpOn)
                    {
                        BtnScrollUp.GetComponent<Animator>().SetTrigger("btn_scroll_scale_in");
                        BtnScrollUpOn = true;
                    }
                }
                else
                {
                    if (BtnScrollUpOn)
                    {
                        BtnScrollUp.GetComponent<Animator>().SetTrigger("btn_scroll_scale_out");
                        BtnScrollUpOn = false;
                    }
                }
            }
        }

        /// <summary>
        /// Both scroll buttons play a click and tween the scroll view over 0.5 s. The tweens do
        /// nothing when the board fits the viewport.
        /// </summary>
        public void OnBtnScrollUpClick()
        {
            SoundManager.Instance.PlaySound(DefaultClickSound);
            AnimarScrollToTop();
        }

        public void OnBtnScrollDownClick()
        {
            SoundManager.Instance.PlaySound(DefaultClickSound);
            AnimarScrollToBottom();
        }

        /// <summary>
        /// Handles a power-up dropped on a slot. With no coins, it shows the out-of-coins modal and
        /// redraws the slot without touching the puzzle.
        /// </summary>
        public void OnPowerUpDrop(SlotController slotController)
        {
            var jogador = PlayerService.GetPlayer();
            if (jogador.Coins <= 0)
            {
                AlertModalManager.Instance.ShowModalOutOfCoins();
                slotController.UpdateUI();
                return;
            }

            // The scene is notified before the domain puzzle decides whether the reveal applies.
            // The reveal particle plays either way.
            PuzzleSceneController.OnPowerUpUsed();
            var ok = Puzzle.UsarPowerUp(slotController.Slot);

            // Power-up use is remembered only for successful uses outside the guided tour.
            // StartIdleTimeOut reads it to suppress the tooltip for good.
            if (!JogadaGuiadaGameplayAcontecendo && ok)
            {
                UserDefaultsService.SetPowerUpUsed();
            }

            // The particle sits 30% of the slot height below the slot's center. Example: a
            // 100-unit slot puts it 30 units lower.
            ShowRevealParticle(slotController.GetComponent<RectTransform>().position -
                               new Vector3(0f, slotController.GetComponent<RectTransform>().sizeDelta.y / 2 * 0.6f, 0f));
        }

        /// <summary>
        /// Takes the first inactive pooled particle, or clones the template next to the original
        /// when all are busy. The pool only grows.
        /// </summary>
        private void ShowRevealParticle(Vector3 pos)
        {
            GameObject particle = null;
            for (int i = 0; i < RevealParticlePool.Count; i++)
            {
                if (!RevealParticlePool[i].activeSelf)
                {
                    particle = RevealParticlePool[i];
                    break;
                }
            }

            if (particle == null)
            {
                particle = Instantiate(revealParticle.gameObject);
                particle.transform.parent = revealParticle.transform.parent;
                RevealParticlePool.Add(particle);
            }

            particle.GetComponent<RectTransform>().position = pos;
            particle.SetActive(true);
            StartCoroutine(HideRevealParticle(particle.GetComponent<ParticleSystem>()));
        }

        private IEnumerator HideRevealParticle(ParticleSystem particle)
        {
            // Hides the particle after one full emission plus the constant start lifetime, which
            // returns it to the pool.
            yield return new WaitForSeconds(particle.main.duration + particle.main.startLifetime.constant);
            particle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Both complete-menu buttons log the press and play a click. Restart resets this board,
        /// and Continue hands off to the scene controller.
        /// </summary>
        public void OnRestartClick()
        {
            AnalyticsService.CrashlyticsLog("[PUZZLECOMPLETE] Pressed OnRestartClick (Menu that appears on keyboard)");
            SoundManager.Instance.PlayClickSound();
            ResetarPuzzle();
        }

        public void OnContinueClick()
        {
            AnalyticsService.CrashlyticsLog("[PUZZLECOMPLETE] Pressed OnContinueClick (Menu that appears on keyboard)");
            SoundManager.Instance.PlayClickSound();
            PuzzleSceneController.OnContinueClick();
        }

        /// <summary>
        /// Reports the power-ups spent on this puzzle to the scene's completion modal.
        /// </summary>
        private void ShowModalPuzzleComplete()
        {
            PuzzleSceneController.ShowModalPuzzleComplete(Puzzle.PowerUpsGastos);
        }

        /// <summary>
        /// Hides navigation, keys and power-ups at once. The menu itself becomes visible only after
        /// the character prefab has finished loading asynchronously.
        /// </summary>
        internal void ShowPuzzleCompleteMenu()
        {
            BtnPreiousNextCifraContainer.SetActive(false);
            keyboard.HideKeys();
            PowerUpContainer.SetActive(false);

            StartCoroutine(LoadResourcePuzzleCompleteCody(codyPrefab =>
            {
                var cody = Instantiate(codyPrefab);
                cody.transform.SetParent(PuzzleCompleteMenu.transform, false);
                PuzzleCompleteMenu.SetActive(true);
            }));
        }

        /// <summary>
        /// Picks the static character on low-memory devices and the animated one otherwise. The
        /// resource name stays in the scene's ResourcesToLoad list while the load is pending.
        /// </summary>
        private IEnumerator LoadResourcePuzzleCompleteCody(Action<GameObject> onComplete)
        {
            var res = Device.IsLowMemory() ? ResourcesHash.Prefab.PuzzleCompleteCodyStatic : ResourcesHash.Prefab.PuzzleCompleteCodyAnimated;
            var request = Resources.LoadAsync(res);
            PuzzleSceneController.ResourcesToLoad.Add(res);
            yield return request;
            // A failed load leaves the prefab null, and onComplete receives that null.
            var prefab = request.asset as GameObject;
            PuzzleSceneController.ResourcesToLoad.Remove(res);
            onComplete(prefab);
        }

        /// <summary>
        /// Reverses ShowPuzzleCompleteMenu. The phone power-up container is restored only when it
        /// is not on the tablet layout, where the tablet container is used instead.
        /// </summary>
        private void HidePuzzleCompleteMenu()
        {
            BtnPreiousNextCifraContainer.SetActive(true);
            keyboard.ShowKeys();
            PuzzleCompleteMenu.SetActive(false);

            if (!UseTabletLayout)
            {
                PowerUpContainer.SetActive(true);
            }
        }

        /// <summary>
        /// Scrolling is enabled only when the board is taller than the viewport. ScrollToCifra, the
        /// scroll animations and OnScroll all depend on the flag set here.
        /// </summary>
        public void SetupScrollIsNeeded()
        {
            var scrollHeight = scrollView.GetComponent<RectTransform>().rect.height;
            var boardHeight = cifraContainer.GetComponent<RectTransform>().rect.height;

            if (scrollHeight < boardHeight)
            {
                ScrollIsNeeded = true;
                boardScrollBtnContainer.SetActive(true);
                BtnScrollDown.GetComponent<Animator>().SetTrigger("btn_scroll_scale_in");
                scrollView.enabled = true;
            }
            else
            {
                ScrollIsNeeded = false;
                boardScrollBtnContainer.SetActive(false);
                scrollView.enabled = false;
            }
        }

        /// <summary>
        /// Shows the player that the board scrolls: after 0.5 s it scrolls to the bottom over 0.5
        /// s, waits 0.5 s, then returns to the top. The down flag is preset to match the scale-in
        /// trigger from SetupScrollIsNeeded.
        /// </summary>
        public void PuzzleEntryAnimation()
        {
            if (ScrollIsNeeded)
            {
                BtnScrollDownOn = true;
                DOTween.Sequence()
                    .AppendInterval(0.5f)
                    .Append(scrollView.DOVerticalNormalizedPos(0f, 0.5f).SetEase(Ease.InOutSine))
                    .AppendInterval(0.5f)
                    .Append(scrollView.DOVerticalNormalizedPos(1, 0.5f).SetEase(Ease.InOutSine));
            }
        }

        /// <summary>
        /// Stops inertia and kills any running tween on the scroll view first, so the two tweens do
        /// not fight each other.
        /// </summary>
        private void AnimarScrollToBottom()
        {
            if (ScrollIsNeeded)
            {
                scrollView.StopMovement();
                scrollView.DOKill();
                scrollView.DOVerticalNormalizedPos(0f, 0.5f).SetEase(Ease.InOutSine);
            }
        }

        /// <summary>
        /// The callback always runs: after the tween when scrolling is needed, or immediately
        /// otherwise. AnimarPuzzleComplete relies on this to continue.
        /// </summary>
        private void AnimarScrollToTop(Action callback = null)
        {
            if (ScrollIsNeeded)
            {
                scrollView.StopMovement();
                scrollView.DOKill();
                scrollView.DOVerticalNormalizedPos(1, 0.5f).SetEase(Ease.InOutSine).OnComplete(() => { callback?.Invoke(); });
            }
            else
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Moves the board toward targetY over 0.2 s. Each frame adds deltaTime/0.2 to t, and
        /// Vector2.Lerp clamps t at 1, so the last step lands exactly on the target.
        /// </summary>
        private IEnumerator AnimarScrollTo(float targetY, Action callback = null)
        {
            if (ScrollIsNeeded)
            {
                scrollView.StopMovement();
                scrollView.DOKill();

                var timeToReachTarget = 0.2f;
                var t = 0f;

                var startPos = cifraContainer.transform.localPosition;
                var targetPos = new Vector2(cifraContainer.transform.localPosition.x, targetY);

                while (t < 1)
                {
                    t += Time.deltaTime / timeToReachTarget;
                    cifraContainer.transform.localPosition = Vector2.Lerp(startPos, targetPos, t);
                    yield return null;
                }
            }

            callback?.Invoke();
        }

        /// <summary>
        /// Blocks input, ripples the error from the slot, then redraws and unblocks from the
        /// callback.
        /// </summary>
        private void AnimarRespostaDaCifraErrada(int indiceDaCifra, int indiceDoSlot)
        {
            BlockInput(true);
            StartCoroutine(AnimarRespostaErradaCoroutine(indiceDoSlot, CifrasControllers[indiceDaCifra].SlotsControllers,
                () =>
                {
                    UpdateUIAposAnimacao();
                    BlockInput(false);
                }));
        }

        /// <summary>
        /// Same ripple over the main-answer column, starting at the cifra's row.
        /// </summary>
        private void AnimarRespostaPrincipalErrada(int indiceDaCifra)
        {
            BlockInput(true);
            StartCoroutine(AnimarRespostaErradaCoroutine(indiceDaCifra, SlotsDaRespostaPrincipalControllers,
                () =>
                {
                    UpdateUIAposAnimacao();
                    BlockInput(false);
                }));
        }

        /// <summary>
        /// Starts the error at index and spreads it one step outward each way every 0.02 s. It
        /// holds for 1 s, then stops the slots in the same outward order. Example: 5 slots from
        /// index 1 start as 1; 0 and 2; 3; 4.
        /// </summary>
        private IEnumerator AnimarRespostaErradaCoroutine(int index, IEnumerable<SlotController> slotsParaAnimar,
            Action callback)
        {
            SoundManager.Instance.PlaySound(WrongAnswerSound);

            // Reuses the caller's list when it already supports indexing, and copies it only
            // otherwise.
            var list = slotsParaAnimar as IList<SlotController> ?? slotsParaAnimar.ToList();

            list[index].StartAnimarErrado();
            var max = list.Count();

            var nextIndex = index + 1;
            var previousIndex = index - 1;

            yield return new WaitForSeconds(0.02f);

            for (int i = 0; i < max; i++)
            {
                if (nextIndex < max)
                {
                    list[nextIndex].StartAnimarErrado();
                }

                if (previousIndex >= 0)
                {
                    list[previousIndex].StartAnimarErrado();
                }

                nextIndex++;
                previousIndex--;

                // The loop ends as soon as both directions have run past the list, so no wait is
                // added after the last pair.
                if (nextIndex < max || previousIndex >= 0)
                {
                    yield return new WaitForSeconds(0.02f);
                }
                else break;
            }

            yield return new WaitForSeconds(1f);

            list[index].StopAnimarErrado();
            yield return new WaitForSeconds(0.02f);

            nextIndex = index + 1;
            previousIndex = index - 1;

            for (int i = 0; i < max; i++)
            {
                if (nextIndex < max)
                {
                    list[nextIndex].StopAnimarErrado();
                }

                if (previousIndex >= 0)
                {
                    list[previousIndex].StopAnimarErrado();
                }

                nextIndex++;
                previousIndex--;

                if (nextIndex < max || previousIndex >= 0)
                {
                    yield return new WaitForSeconds(0.02f);
                }
                else break;
            }

            callback();
        }

        /// <summary>
        /// Unlike the main-answer version, this does not block input itself. AplicarPreenchimento
        /// blocks before calling it.
        /// </summary>
        private void AnimarRespostaDaCifraCorretaEPropagar(int indiceCifra, int indiceSlot,
            List<SlotParaPropagar> slotsParaPropagar,
            Action callback)
        {
            SoundManager.Instance.RandomizeSfx(CorrectAnswerSounds);

            var cifra = CifrasControllers[indiceCifra];
            StartCoroutine(AnimarRespostaCorretaEPropagarCouroutine(indiceSlot, cifra.SlotsControllers, slotsParaPropagar,
                callback));
        }

        private void AnimarRespostaPrincipalCorretaEPropagar(int indiceCifra, List<SlotParaPropagar> slotsParaPropagar,
            Action callback)
        {
            SoundManager.Instance.PlaySound(CorrectMainAnswerSound);
            BlockInput(true);
            StartCoroutine(AnimarRespostaCorretaEPropagarCouroutine(indiceCifra, SlotsDaRespostaPrincipalControllers,
                slotsParaPropagar, callback, isMainWord: true));
        }

        /// <summary>
        /// Plays a burst at the start slot, then after a pause starts propagation and ripples a
        /// glow outward, waits 1 s and invokes callback. Every copy uses the start slot's scale.
        /// </summary>
        private IEnumerator AnimarRespostaCorretaEPropagarCouroutine(int startIndex,
            IList<SlotController> slotsParaAnimar, List<SlotParaPropagar> slotsParaPropagar, Action callback,
            bool isMainWord = false)
        {
            slotsParaAnimar[startIndex].EsconderSelecao();

            var scaleX = slotsParaAnimar[startIndex].ScaledX;
            var scaleY = slotsParaAnimar[startIndex].ScaledY;

            // Works on a copy, so the removals below never alter
            // SlotsDaRespostaPrincipalControllers itself.
            slotsParaAnimar = new List<SlotController>(slotsParaAnimar);

            var anim = Instantiate(slotAnimation).GetComponent<SlotAnimationController>();
            anim.Setup(SlotAnimationContainer.transform, slotsParaAnimar[startIndex].transform.position, scaleX, scaleY);
            anim.StartAnimarCorretoBurst();

            if (isMainWord)
            {
                var slotSelected = new List<SlotController>();

                var slotsCount = slotsParaAnimar.Count;
                for (int i = 3; i >= 1; i--)
                {
                    // Picks the slots at 3/4, 2/4 and 1/4 of the word with integer division,
                    // removing the highest first so the lower indices stay valid. Example: 8 slots
                    // give 6, 4 and 2.
                    var middle = slotsCount * i / 4;

                    // copy the 3 slots to animate
                    slotSelected.Add(slotsParaAnimar[middle]);

                    // remove it to prevent animate earlier on the glow loop
                    slotsParaAnimar.RemoveAt(middle);

                    // otherwise it will animate twice
                    if (middle < startIndex)
                    {
                        startIndex--;
                    }
                }

                // animate the slots randomly
                slotSelected.Shuffle();

                // Each chosen slot gets an explosion 0.2 s after the previous one, re-parented to
                // the Board child so that it stays on screen.
                var sequence = DOTween.Sequence();
                var time = 0.0f;

                foreach (var s in slotSelected)
                {
                    sequence.InsertCallback(time, () =>
                    {
                        var explosion = Instantiate(SlotExplosion, s.transform, false);
                        explosion.transform.SetParent(transform.Find("Board"), true);
                        explosion.transform.SetAsLastSibling();
                        explosion.PlayAnimationAndDie();
                    });
                    time += 0.2f;
                }

                sequence.Play();
            }

            var max = slotsParaAnimar.Count();

            var nextIndex = startIndex + 1;
            var previousIndex = startIndex - 1;

            // The main word uses a shorter pause and a faster ripple (0.0866 s per step instead of
            // 0.15 s).
            yield return new WaitForSeconds(isMainWord ? 0.5196f : 1.2f);

            // Propagation runs in its own coroutine, alongside the glow ripple.
            AnimarPropagacao(slotsParaPropagar);

            for (int i = 0; i < max; i++)
            {
                if (nextIndex < max)
                {
                    anim = Instantiate(slotAnimation).GetComponent<SlotAnimationController>();
                    anim.Setup(SlotAnimationContainer.transform, slotsParaAnimar[nextIndex].transform.position,
                        scaleX, scaleY);
                    anim.StartAnimarCorretoGlow();
                }

                if (previousIndex >= 0)
                {
                    anim = Instantiate(slotAnimation).GetComponent<SlotAnimationController>();
                    anim.Setup(SlotAnimationContainer.transform, slotsParaAnimar[previousIndex].transform.position,
                        scaleX, scaleY);
                    anim.StartAnimarCorretoGlow();
                }

                nextIndex++;
                previousIndex--;

                if (nextIndex < max || previousIndex >= 0)
                {
                    if (isMainWord)
                    {
                        yield return new WaitForSeconds(0.0866f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.15f);
                    }
                }
                else break;
            }

            yield return new WaitForSeconds(1f);

            callback();
        }

        private void AnimarPropagacao(List<SlotParaPropagar> slotsParaPropagar)
        {
            StartCoroutine(AnimarPropagacaoCoroutine(slotsParaPropagar));
        }

        /// <summary>
        /// Each pair maps domain slots to their views through cifra and slot indices. The flying
        /// copy is scaled like the origin slot, and copies launch 0.1 s apart.
        /// </summary>
        private IEnumerator AnimarPropagacaoCoroutine(IEnumerable<SlotParaPropagar> slotsParaPropagar)
        {
            foreach (var spp in slotsParaPropagar)
            {
                var slotOrigemController = CifrasControllers[spp.SlotOrigem.Cifra.Indice].SlotsControllers[spp.SlotOrigem.Indice];
                var slotTargetController = CifrasControllers[spp.SlotTarget.Cifra.Indice].SlotsControllers[spp.SlotTarget.Indice];

                var slotPropObj = Instantiate(slotPropagacao);
                slotPropObj.transform.SetParent(SlotPropagacaoContainer.transform, false);
                var slotPropObjRect = slotPropObj.GetComponent<RectTransform>();
                slotPropObjRect.sizeDelta = new Vector2(slotPropObjRect.rect.width * slotOrigemController.ScaledX,
                    slotPropObjRect.rect.height * slotOrigemController.ScaledY);
                var slotPropController = slotPropObj.GetComponent<SlotPropagacaoController>();
                slotPropController.Setup(slotOrigemController, slotTargetController);
                slotPropController.AnimarPropagacao();

                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// The effect is destroyed after the length of its animator's current state. During the
        /// tour, the completion step starts after the same delay.
        /// </summary>
        private void AnimarPowerUpUsado(int indiceCifra, int indiceSlot)
        {
            var slotController = CifrasControllers[indiceCifra].SlotsControllers[indiceSlot];

            var powerUpUsandoPrefab = Instantiate(PowerUpUsandoPrefab);
            powerUpUsandoPrefab.transform.SetParent(transform);
            powerUpUsandoPrefab.transform.position = slotController.transform.position;
            var animTimeLength = powerUpUsandoPrefab.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
            Destroy(powerUpUsandoPrefab, animTimeLength);

            if (JogadaGuiadaGameplayAcontecendo)
            {
                StartCoroutine(CallCompleteJogadaGuiada(animTimeLength));
            }
        }

        private IEnumerator CallCompleteJogadaGuiada(float time)
        {
            yield return new WaitForSeconds(time);
            JogadaGuiadaGameplay.StartCompleteTour();
        }

        /// <summary>
        /// Scrolls to the top first, then plays the celebration. Only at its very end does it
        /// unblock input, clear the flag and open the completion modal.
        /// </summary>
        private void AnimarPuzzleComplete()
        {
            AnimandoPuzzleComplete = true;
            BlockInput(true);
            AnimarScrollToTop(() => { StartCoroutine(AnimarPuzzleCompleteCoroutine(() => { BlockInput(false); AnimandoPuzzleComplete = false; ShowModalPuzzleComplete(); })); });
        }

        /// <summary>
        /// Covers the main answer with letter clones, spawns particles for each word, then starts
        /// the scroll-and-finish chain. At the same time it sparkles every cifra's slots, one cifra
        /// every 0.1 s.
        /// </summary>
        private IEnumerator AnimarPuzzleCompleteCoroutine(Action callback)
        {
            SoundManager.Instance.PlaySound(CorrectPuzzleSound);

            var slotsPuzzleCompleteRespostaPrincipal = new List<GameObject>();
            // The holder stretches over the whole board and ignores the layout group, so the
            // particles do not shift the cifras. Its CanvasGroup lets the fade coroutine dim all
            // particles at once.
            particleHolderGO = new GameObject("ParticleHolder",
                typeof(RectTransform), typeof(LayoutElement), typeof(CanvasGroup));
            var particleHolder = particleHolderGO.GetComponent<RectTransform>();
            particleHolderGO.GetComponent<LayoutElement>().ignoreLayout = true;
            particleHolder.SetParent(cifraContainer.transform);
            particleHolder.anchoredPosition = Vector2.zero;
            particleHolder.pivot = new Vector2(0f, 1f);
            particleHolder.anchorMin = Vector2.zero;
            particleHolder.anchorMax = Vector2.one;
            particleHolder.localScale = Vector3.one;
            particleHolder.sizeDelta = Vector2.zero;

            var particleWidth = SlotsDaRespostaPrincipalControllers[0].GetComponent<RectTransform>().sizeDelta.x;
            var cifraSpacing = cifraContainer.GetComponent<VerticalLayoutGroup>().spacing;

            var lastSlotIdx = -1;
            var wordHeight = 0f;

            GameObject slotClone = null;

            // Consecutive main slots with the same Slot.Indice form one word. Its height adds up
            // slot height plus spacing. Example: three 50-unit slots with 10 spacing reach 180.
            for (var i = 0; i < SlotsDaRespostaPrincipalControllers.Count; i++)
            {
                var slotController = SlotsDaRespostaPrincipalControllers[i];
                slotClone = Instantiate(SlotRespostaPrincipalCompletePrefab);

                slotClone.transform.GetChild(0).GetComponent<Text>().text = slotController.Slot.LetraCorreta;
                if (UseTabletLayout)
                {
                    slotClone.transform.GetChild(0).GetComponent<Text>().fontSize = 26;
                }

                slotClone.transform.SetParent(PalavraPrincipalAnimationContainer.transform);
                slotClone.transform.position = slotController.transform.position;
                var slotCloneRect = slotClone.GetComponent<RectTransform>();
                slotCloneRect.sizeDelta = new Vector2(
                    slotCloneRect.rect.width * slotController.ScaledX,
                    slotCloneRect.rect.height * slotController.ScaledY);

                slotsPuzzleCompleteRespostaPrincipal.Add(slotClone);

                if (lastSlotIdx == slotController.Slot.Indice)
                {
                    wordHeight += slotController.GetComponent<RectTransform>().sizeDelta.y + cifraSpacing;
                }
                else
                {
                    lastSlotIdx = slotController.Slot.Indice;

                    // A change of Indice closes the previous word and spawns its two particle
                    // layers at the previous slot's x. Nothing is spawned for the very first slot,
                    // because wordHeight is still 0.
                    if (wordHeight > 0f)
                    {
                        var slotRect = SlotsDaRespostaPrincipalControllers[i - 1].GetComponent<RectTransform>();

                        SpawnParticle(ParticleWon1Prefab, particleWidth, wordHeight, slotRect.anchoredPosition.x,
                            slotClone.GetComponent<RectTransform>().anchoredPosition.y + slotRect.sizeDelta.y / 2,
                            particleHolder);
                        SpawnParticle(ParticleWon2Prefab, particleWidth, wordHeight, slotRect.anchoredPosition.x,
                            slotClone.GetComponent<RectTransform>().anchoredPosition.y + slotRect.sizeDelta.y / 2,
                            particleHolder);
                    }

                    wordHeight = slotController.GetComponent<RectTransform>().sizeDelta.y + cifraSpacing;
                }
            }

            // Closes the last word, minus the trailing spacing. In the example above that is 180 -
            // 10 = 170.
            if (wordHeight > 0f)
            {
                var slotRect = SlotsDaRespostaPrincipalControllers[SlotsDaRespostaPrincipalControllers.Count - 1].GetComponent<RectTransform>();

                SpawnParticle(ParticleWon1Prefab, particleWidth, wordHeight - cifraSpacing, slotRect.anchoredPosition.x,
                    slotClone.GetComponent<RectTransform>().anchoredPosition.y - slotRect.sizeDelta.y / 2, particleHolder);
                SpawnParticle(ParticleWon2Prefab, particleWidth, wordHeight - cifraSpacing, slotRect.anchoredPosition.x,
                    slotClone.GetComponent<RectTransform>().anchoredPosition.y - slotRect.sizeDelta.y / 2, particleHolder);
            }

            // Starts the rest of the sequence: wait, scroll the board, fade the particles, then
            // remove the clones and call callback.
            StartCoroutine(AnimarPuzzleCompleteScrollPalavraPrincipal(() =>
            {
                StartCoroutine(AnimarPuzzleCompleteEnd(slotsPuzzleCompleteRespostaPrincipal, callback));
            }));

            foreach (var cifraController in CifrasControllers)
            {
                StartCoroutine(AnimarPuzzleCompleteSpriteDosSlotsDaCifra(cifraController));
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Sizes the particle to the word area and makes the emitter shape twice the word width.
        /// The particle is raised by half its height from y.
        /// </summary>
        private void SpawnParticle(GameObject particlePrefab, float width, float height, float x, float y,
            RectTransform parent)
        {
            var particle = Instantiate(particlePrefab, parent);
            var size = new Vector3(width, height * 1, 1f);
            particle.GetComponent<RectTransform>().sizeDelta = size;
            var shape = particle.GetComponent<ParticleSystem>().shape;
            shape.scale = new Vector2(size.x * 2, size.y);
            particle.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y + height / 2);
            particle.GetComponent<RectTransform>().localScale = Vector3.one;
            particle.SetActive(true);
        }

        /// <summary>
        /// Sparkles each slot of one cifra in turn, 0.1 s apart.
        /// </summary>
        private IEnumerator AnimarPuzzleCompleteSpriteDosSlotsDaCifra(CifraController cifraController)
        {
            foreach (var s in cifraController.SlotsControllers)
            {
                var anim = Instantiate(slotAnimation).GetComponent<SlotAnimationController>();
                anim.Setup(SlotAnimationContainer.transform, s.transform.position, s.ScaledX, s.ScaledY);
                anim.StartAnimarPuzzleComplete();
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// After 1 s, scrolls to the bottom over 2 s when the board scrolls, or simply waits 2 s.
        /// Either way it starts the particle fade and then continues.
        /// </summary>
        private IEnumerator AnimarPuzzleCompleteScrollPalavraPrincipal(Action callback)
        {
            yield return new WaitForSeconds(1f);

            if (ScrollIsNeeded)
            {
                scrollView.DOVerticalNormalizedPos(0f, 2f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    StartCoroutine(AnimarPuzzleCompleteFadeOutParticulas());
                    callback();
                });
            }
            else
            {
                yield return new WaitForSeconds(2f);
                StartCoroutine(AnimarPuzzleCompleteFadeOutParticulas());
                callback();
            }
        }

        /// <summary>
        /// Lowers the holder's alpha linearly from 1 to 0 over 0.5 s, then deactivates it.
        /// </summary>
        private IEnumerator AnimarPuzzleCompleteFadeOutParticulas()
        {
            var fadeOutTime = 0.5f;
            var currTime = 0f;
            while (currTime < fadeOutTime)
            {
                currTime += Time.deltaTime;
                particleHolderGO.GetComponent<CanvasGroup>().alpha = 1 - currTime / fadeOutTime;
                yield return null;
            }

            particleHolderGO.SetActive(false);
            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// Keeps the letter clones for 1 s after the scroll, then destroys them and finishes the
        /// sequence.
        /// </summary>
        private IEnumerator AnimarPuzzleCompleteEnd(List<GameObject> slotsToDelete, Action callback)
        {
            yield return new WaitForSeconds(1f);

            foreach (var slotPuzzleCompleteRespostaPrincipal in slotsToDelete)
            {
                Destroy(slotPuzzleCompleteRespostaPrincipal);
            }

            callback();
        }

        // Power up Tooltip

        private void StartIdleTimeOut()
        {
            // The enumerator is created on every call so ResetIdleTimeout can stop it. It is only
            // started on a non-empty board, outside the tour, and while the tooltip is still
            // allowed; once a power-up has been used, the tooltip is disabled.
            ShouldShowPowerupTooltip = !UserDefaultsService.GetPowerUpUsed();
            ShowPowerupTooltipCoroutine = this.RunDelayed(POWERUP_TOOLTIP_DISPLAY_TIME, () =>
            {
                ShowPowerUpTooltip();
            });

            // If the board is empty, don't start
            if (!IsEmpty() && !JogadaGuiadaGameplayAcontecendo && ShouldShowPowerupTooltip)
            {
                StartCoroutine(ShowPowerupTooltipCoroutine);
            }
        }

        /// <summary>
        /// Stops both pending tooltip coroutines, then rearms the show timer unless the display
        /// limit has been reached.
        /// </summary>
        public void ResetIdleTimeout()
        {
            if (ShowPowerupTooltipCoroutine != null)
            {
                StopCoroutine(ShowPowerupTooltipCoroutine);
            }

            if (HidePowerupTooltipCoroutine != null)
            {
                StopCoroutine(HidePowerupTooltipCoroutine);
            }

            if (!ShouldShowPowerupTooltip)
            {
                return;
            }

            StartIdleTimeOut();
        }

        /// <summary>
        /// Shows the tooltip and schedules its own hide. The hide goes through HidePowerUpTooltip,
        /// so it counts toward the limit.
        /// </summary>
        public void ShowPowerUpTooltip()
        {
            PowerupTooltipDisplaying = true;

            PowerupController.ShowTooltip();
            HidePowerupTooltipCoroutine = this.RunDelayed(POWERUP_TOOLTIP_TIME_TO_HIDE, () =>
            {
                HidePowerUpTooltip();
            });

            StartCoroutine(HidePowerupTooltipCoroutine);
        }

        public void HidePowerUpTooltip()
        {
            PowerupTooltipDisplaying = false;
            // Counting happens here, so a tooltip closed early by a key press counts the same as
            // one that timed out.
            PowerupTooltipDisplayedCount++;

            PowerupController.HideToolTip();
            ResetIdleTimeout();
        }

        /// <summary>
        /// Callback after a fill, with the answer state of both the main answer and the cifra.
        /// Either state may start its own animation, and both can become correct on the same fill.
        /// </summary>
        public void AplicarPreenchimento(Guid idCifra, int indiceCifra, int indiceSlot,
            EstadoDaResposta estadoDaRepostaDaCifra,
            EstadoDaResposta estadoDaRepostaPrincipal, List<SlotParaPropagar> slotsParaPropagar, bool vitoria, int indiceCifraSelecionada, int indiceSlotSelecionado)
        {
            ResetIdleTimeout();

            // Shared by both completion lambdas, so that when both animations end with vitoria
            // only the first one runs the complete animation and the analytics event.
            var declarouVitoria = false;

            // Wrong answers animate only when wrong words are erased. Otherwise the wrong letters
            // simply stay on the board.
            if (estadoDaRepostaPrincipal == EstadoDaResposta.Incorreta)
            {
                if (Puzzle.EraseWrongWord)
                {
                    AnimarRespostaPrincipalErrada(indiceCifra);
                }
            }
            else if (estadoDaRepostaPrincipal == EstadoDaResposta.Correta)
            {
                BlockInput(true);
                AnimarRespostaPrincipalCorretaEPropagar(indiceCifra, slotsParaPropagar, () =>
                {
                    // While the complete animation is running, a refresh here is skipped because
                    // it would redraw slots under the celebration.
                    if (!AnimandoPuzzleComplete)
                    {
                        UpdateUIAposAnimacao();
                    }

                    if (vitoria && !declarouVitoria)
                    {
                        AnalyticsService.PuzzleComplete(this);
                        declarouVitoria = true;
                        AnimarPuzzleComplete();
                    }
                    else
                    {
                        // Without a victory, each animation unblocks input when it ends.
                        BlockInput(false);
                    }
                });
            }

            if (estadoDaRepostaDaCifra == EstadoDaResposta.Incorreta)
            {
                if (Puzzle.EraseWrongWord)
                {
                    AnimarRespostaDaCifraErrada(indiceCifra, indiceSlot);
                }
            }
            else if (estadoDaRepostaDaCifra == EstadoDaResposta.Correta)
            {
                // The first-puzzle analytics counts the cifras that are correct at this moment,
                // only for world 1, group 0, phase 0 outside packs.
                PuzzleSceneController.OnPuzzleAnswered();

                if (!PackPuzzle && Mundo.Numero == 1 && IndiceDoGrupo == 0 && IndiceDaFase == 0)
                {
                    var countCifras = 0;

                    foreach (var c in Puzzle.Cifras)
                    {
                        if (c.Correto)
                        {
                            countCifras++;
                        }
                    }

                    AnalyticsService.FrFirstPuzzleXWords(countCifras);
                }

                BlockInput(true);
                AnimarRespostaDaCifraCorretaEPropagar(indiceCifra, indiceSlot, slotsParaPropagar, () =>
                {
                    if (!AnimandoPuzzleComplete)
                    {
                        UpdateUIAposAnimacao();
                    }

                    if (vitoria && !declarouVitoria)
                    {
                        AnalyticsService.PuzzleComplete(this);
                        declarouVitoria = true;
                        AnimarPuzzleComplete();
                    }
                    else
                    {
                        BlockInput(false);
                    }

                    // The tour requires at least three cifras, and it continues with the power-up
                    // step on the first slot of the third one.
                    if (JogadaGuiadaGameplayAcontecendo)
                    {
                        JogadaGuiadaGameplay.StartPowerupTour(PowerupController, CifrasControllers[2].SlotsControllers[0]);
                    }
                });
            }

            // Scrolls here only when no animation will do it. Animations end in
            // UpdateUIAposAnimacao, which scrolls, and an incorrect state animates only when wrong
            // words are erased.
            if ((Puzzle.EraseWrongWord && estadoDaRepostaPrincipal == EstadoDaResposta.EmBranco &&
                 estadoDaRepostaDaCifra == EstadoDaResposta.EmBranco) ||
                (!Puzzle.EraseWrongWord && estadoDaRepostaPrincipal != EstadoDaResposta.Correta &&
                 estadoDaRepostaDaCifra != EstadoDaResposta.Correta))
            {
                ScrollToCifra();
            }
        }

        /// <summary>
        /// A backspace only needs the view to follow the selection.
        /// </summary>
        public void AplicarBackspace()
        {
            ScrollToCifra();
        }

        /// <summary>
        /// Called by the domain puzzle when a letter is revealed. It logs, schedules the token
        /// consumption and refreshes the top menu right away, then again when Consume reports back.
        /// </summary>
        public void PowerUpUsado(Domain.Cifra cifra, int indiceSlot)
        {
            AnalyticsService.GameplayShowLetterUsed(this, indiceSlot.ToString(), LanguageService.GetLanguage().Locale,
                cifra.Dica, cifra.Resposta, cifra.RespostaNormalizada, cifra.Id.ToString());

            if (!PackPuzzle && Mundo.Numero == 1 && IndiceDoGrupo == 0 && IndiceDaFase == 0)
            {
                AnalyticsService.FrFirstPuzzlePowerUpUsed();
            }

            SoundManager.Instance.PlaySound(PowerUpUsedSound);
            var powerupId = PlayerService.AgendarConsumoDePowerup(Puzzle.Id);
            PuzzleSceneController.UpdateMenuTop();
            PlayerService.Consume(Puzzle.Id, powerupId, _ =>
            {
                PuzzleSceneController.UpdateMenuTop();
            });

            AnimarPowerUpUsado(cifra.Indice, indiceSlot);
        }

        /// <summary>
        /// Saves completion. Packs record the phase. World puzzles save the progress, last-puzzle
        /// data, the free-content-complete marker and the map badge switch, then persist the board
        /// and notify achievements and the scene.
        /// </summary>
        public void Vitoria()
        {
            PlayerService.AtualizarAlgoritmoDePropagacao(Puzzle.PowerUpsGastos);

            if (PackPuzzle)
            {
                PuzzleService.CompletarPackFases(Pack.Id, new List<int> {IndiceDaFase});
            }
            else
            {
                PlayerService.SalvarProgresso(Mundo, IndiceDoGrupo, IndiceDaFase);
                UserDefaultsService.SetLastPuzzleFinished(Mundo.Numero, IndiceDoGrupo, IndiceDaFase);
                UserDefaultsService.SetPowerUpsUsedInLastPuzzle(Puzzle.PowerUpsGastos);

                var progresso = PlayerService.CarregarProgressoLocal(Mundo.Language);
                // The free-content event fires once per language, when local progress passes the
                // last world and the stored count is lower than the current number of worlds.
                if (progresso.Mundo > LanguageService.GetNumberOfWorlds())
                {
                    if (LanguageService.GetNumberOfWorlds() > UserDefaultsService.GetFreeContentComplete(LanguageService.GetLanguage().Locale))
                    {
                        AnalyticsService.FreeContentComplete(LanguageService.GetNumberOfWorlds(), LanguageService.GetLanguage().Locale);
                        UserDefaultsService.SetFreeContentComplete(LanguageService.GetNumberOfWorlds(), LanguageService.GetLanguage().Locale);
                    }
                }

                // A stored value of -1 means the badge was never shown. The switch happens once
                // the puzzle number passes that point by the configured count.
                if (!UserDefaultsService.GetSeesMapBadgeAsPlay() &&
                    UserDefaultsService.GetProgressWhenBadgeWasFirstShown() != -1 &&
                    progresso.NumeroDoPuzzle >
                    UserDefaultsService.GetProgressWhenBadgeWasFirstShown() +
                    ConfigService.GetAdConfig().FreeTokens.NumeroDePuzzlesChangeBadgeMapa)
                {
                    UserDefaultsService.SetSeesMapBadgeAsPlay();
                }
            }

            Save();

            AchievementService.FinishPuzzle(Puzzle, _ =>
            {
            });

            AnalyticsService.CrashlyticsLog("[PUZZLE] Finish Puzzle: ", Puzzle);
            AnalyticsService.CrashlyticsLog("[PUZZLE]  - Spent tokens: " + Puzzle.PowerUpsGastos);

            PuzzleSceneController.OnPuzzleFinished();
        }

        /// <summary>
        /// Persists the whole domain puzzle through the puzzle service.
        /// </summary>
        public void Save()
        {
            PuzzleService.Save(Puzzle);
        }

        /// <summary>
        /// Ends the tour and destroys its object. The prefab reference is dropped before
        /// Resources.UnloadUnusedAssets, which only frees assets that nothing references.
        /// </summary>
        public void OnCompleteTourFinish()
        {
            JogadaGuiadaGameplayAcontecendo = false;
            PlayerService.CompletarJogadaGuiada();
            Destroy(JogadaGuiadaGameplay.gameObject);
            JogadaGuiadaGameplayPrefab = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// While the pointer is down on the power-up, the scroll buttons stop receiving raycasts.
        /// OnPowerupPointerUp turns them back on.
        /// </summary>
        public void OnPowerupPointerDown()
        {
            BtnScrollDown.GetComponent<Image>().raycastTarget = false;
            BtnScrollUp.GetComponent<Image>().raycastTarget = false;
        }

        public void OnPowerupPointerUp()
        {
            BtnScrollDown.GetComponent<Image>().raycastTarget = true;
            BtnScrollUp.GetComponent<Image>().raycastTarget = true;
        }

        public void OnFinishPuzzleClick()
        {
        }
    }
}
