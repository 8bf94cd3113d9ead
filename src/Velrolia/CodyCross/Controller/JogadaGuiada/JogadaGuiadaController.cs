/*
 * Runs a guided first-play tutorial over a puzzle screen in stages: an intro with a floating
 * character, a typing stage that shows only the next answer letter on the keyboard and points a
 * hand at it, a powerup stage that demonstrates dragging a powerup onto a slot, and a closing
 * stage that masks everything but the coins button. Setup must run first, since it stores the
 * puzzle, the handlers and the answer that every later stage reads. The typing stage advances on
 * each key click routed through OnKeyBoardKeyClick. The powerup stage takes over the powerup's
 * event handler and parent for a while and restores both when the drop finishes. A separate
 * hint-zoom stage fades out and destroys the whole object when it ends.
 */
using Velrolia.CodyCross.Controller.Keyboard;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Coroutine;
using Velrolia.CodyCross.Util.Device;
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.JogadaGuiada
{
    public class JogadaGuiadaController : BackableMonoBehaviour, IKeyboardKeyClickHandler, IPowerupEventHandler
    {
        private IJogadaGuiadaEventsHandler JogadaGuiadaEventsHandler;
        [SerializeField] private KeyboardController KeyboardController;
        private PuzzleController PuzzleController;

        [Space(10)]
        [SerializeField] private GameObject IntroContainer;
        [SerializeField] private Transform CodyFlutuando;

        [Space(10)]
        [SerializeField] private GameObject TypingContainer;
        [SerializeField] private GameObject CodyHand;
        private string Answer { get; set; }
        private int AnswerIndex { get; set; }
        /// <summary>
        /// Z rotations for the pointing hand, picked in SetCodyHandPos by which quadrant rectangle
        /// contains the hand: index 1 for upper left, 2 for upper right, 0 for bottom left and 3
        /// for bottom right.
        /// </summary>
        private float[] CodyHandAngles = { 45, 135, 225, 315 };

        [Space(10)]
        [SerializeField] private GameObject PowerupContainer;
        [SerializeField] private GameObject DragContainer;
        [SerializeField] private GameObject CodyHandPowerup;
        [SerializeField] private GameObject PowerupShadow;
        [SerializeField] private SlotJogadaGuiadaController Slot;
        [SerializeField] private GameObject PowerupMaskSlot;
        private SlotController SlotRef;
        /// <summary>
        /// Saved in StartPowerupTour and put back in FinishPowerupTour, together with the previous
        /// handler below, so the powerup returns to its own hierarchy and event handler after the
        /// demonstration.
        /// </summary>
        private Transform PowerupParent;
        private IPowerupEventHandler PreviousPowerupEventHandler;
        private PowerUpController PowerupController;

        [SerializeField] private GameObject CompleteTourContainer;
        [Space(10)]
        [SerializeField] private GameObject CoinsMask;
        [SerializeField] private GameObject CoinsMaskLeft;
        [SerializeField] private GameObject CoinsMaskRight;
        [SerializeField] private GameObject CoinsMaskBottom;
        [SerializeField] private RectTransform BalaoHolder;

        [Space(10)]
        [SerializeField] private HintZoomController HintZoomContainer;

        [Space(10)]
        private Animator Animator;

        private IKeyboardKeyClickHandler KeyboardKeyClickHandler;

        /// <summary>
        /// Keeps the DragAnimation coroutine looping; FinishPowerupTour clears it, which lets the
        /// loop exit and kill its tween.
        /// </summary>
        private bool AnimarDrag = false;

        private CifraController answerController;

        private void Awake()
        {
            Animator = this.GetComponent<Animator>();
        }

        /// <summary>
        /// Stores the collaborators, takes the normalized answer as the text to type, routes
        /// keyboard clicks to this controller and shows the intro; the answer must be non-empty
        /// because the typing stage reads its first character.
        /// </summary>
        public void Setup(PuzzleController pc, IKeyboardKeyClickHandler keyboardKeyClickHandler, IJogadaGuiadaEventsHandler jogadaGuiadaEventsHandler, CifraController answerController)
        {
            gameObject.SetActive(true);
            PuzzleController = pc;
            JogadaGuiadaEventsHandler = jogadaGuiadaEventsHandler;
            KeyboardKeyClickHandler = keyboardKeyClickHandler;
            this.answerController = answerController;
            Answer = answerController.Cifra.RespostaNormalizada;
            // The keyboard now reports clicks here, and OnKeyBoardKeyClick forwards each one to
            // the original handler before advancing the tutorial.
            KeyboardController.Setup(this);

            StartIntroTour();

            // The animator "start" trigger is deferred through RunDelayed with a value of 1
            // instead of being fired immediately.
            StartCoroutine(Util.Coroutine.CoroutineExtensions.RunDelayed(this, 1, () =>
            {
                Animator.SetTrigger("start");
            }));
        }

        private void StartIntroTour()
        {
            Show();
            AnalyticsService.FrGuideTourStart();

            // The intro is visible and takes input, while the typing panel stays invisible and
            // lets touches pass through until the player starts the typing stage.
            IntroContainer.GetComponent<CanvasGroup>().alpha = 1;
            IntroContainer.GetComponent<CanvasGroup>().blocksRaycasts = true;
            TypingContainer.GetComponent<CanvasGroup>().alpha = 0;
            TypingContainer.GetComponent<CanvasGroup>().blocksRaycasts = false;

            // The bob amplitude is 10 canvas units converted to world units, so with a scale
            // factor of 2 the character starts 20 world units above its spot and yoyos to 20
            // below, taking 2 seconds each way, forever.
            Vector2 origin = new Vector2(CodyFlutuando.position.x, CodyFlutuando.position.y + 10 * SceneController.Current.GetCanvasScaleFactor());
            Vector2 target = new Vector2(CodyFlutuando.position.x, CodyFlutuando.position.y - 10 * SceneController.Current.GetCanvasScaleFactor());
            CodyFlutuando.position = origin;
            CodyFlutuando.DOMoveY(target.y, 2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

            PowerupContainer.SetActive(false);
            CompleteTourContainer.SetActive(false);
        }

        /// <summary>
        /// Switches to the typing panel, lays out the background for tablet-wide or phone screens,
        /// shows only the first answer letter's key and points the hand at it.
        /// </summary>
        private void StartTypingTour()
        {
            IntroContainer.SetActive(false);
            CompleteTourContainer.SetActive(false);
            TypingContainer.GetComponent<CanvasGroup>().alpha = 1;
            TypingContainer.GetComponent<CanvasGroup>().blocksRaycasts = true;
            PowerupContainer.SetActive(false);

            RectTransform answerRT = (answerController).GetComponent<RectTransform>();
            RectTransform typingRT = TypingContainer.GetComponent<RectTransform>();
            if (Device.IsTablet && Device.IsWide)
            {
                typingRT.Find("BgMask/Phone").gameObject.SetActive(false);
                typingRT.Find("BgMask/Tablet").gameObject.SetActive(true);

                typingRT.Find("Balao").gameObject.SetActive(false);
                typingRT.Find("BalaoTabletMask").gameObject.SetActive(true);

                Animator.Play("intro_typing_bubble_tablet");
            }
            else
            {
                typingRT.Find("BgMask/Phone").gameObject.SetActive(true);
                typingRT.Find("BgMask/Tablet").gameObject.SetActive(false);

                typingRT.Find("Balao").gameObject.SetActive(true);
                typingRT.Find("BalaoTabletMask").gameObject.SetActive(false);

                // The phone background is stacked under the answer row: with a Top height of 100
                // and an answer row of 80, topHeight is 180, so Middle1 and the bubble sit at
                // -180, and with Middle1 120 tall, Middle2 sits at -300.
                float topHeight = ((RectTransform)typingRT.Find("BgMask/Phone/Top")).sizeDelta.y + answerRT.sizeDelta.y;
                float middle1Height = topHeight + ((RectTransform)typingRT.Find("BgMask/Phone/Middle1")).sizeDelta.y;
                ((RectTransform)typingRT.Find("BgMask/Phone/Middle1")).anchoredPosition = new Vector2(0, -topHeight);
                ((RectTransform)typingRT.Find("BgMask/Phone/Middle2")).anchoredPosition = new Vector2(0, -middle1Height);
                ((RectTransform)typingRT.Find("Balao")).anchoredPosition = new Vector2(0, -topHeight);
            }

            KeyboardKeyController firstKey = KeyboardController.ShowOnlyKey(Answer[0].ToString());
            SetCodyHandPos(firstKey);

            // Index 0 is already shown, so the next click moves on to index 1.
            AnswerIndex = 1;
        }

        /// <summary>
        /// Puts the hand on the key's top edge, half the key's height above its centre in world
        /// units, then rotates it by which keyboard quadrant rectangle contains that point; if none
        /// does, the previous rotation stays.
        /// </summary>
        private void SetCodyHandPos(KeyboardKeyController key)
        {
            CodyHand.transform.position = new Vector2(key.transform.position.x, key.transform.position.y + key.GetComponent<RectTransform>().rect.height * SceneController.Current.GetCanvasScaleFactor() / 2f);

            Rect rect = KeyboardController.GetComponent<RectTransform>().rect;

            Rect upperLeftRect = new Rect(rect.xMin + rect.width / 2, rect.yMin, rect.width / 2, rect.height / 2);
            Rect upperRightRect = new Rect(rect.xMin + rect.width, rect.yMin, rect.width / 2, rect.height / 2);
            Rect bottomLeftRect = new Rect(rect.xMin + rect.width / 2, (rect.yMin + rect.yMax) / 2, rect.width / 2, rect.height / 2);
            Rect bottomRightRect = new Rect(rect.xMin + rect.width, (rect.yMin + rect.yMax) / 2, rect.width / 2, rect.height / 2);

            if (upperLeftRect.Contains(CodyHand.transform.position))
            {
                CodyHand.transform.localEulerAngles = new Vector3(0, 0, CodyHandAngles[1]);
            }
            else if (upperRightRect.Contains(CodyHand.transform.position))
            {
                CodyHand.transform.localEulerAngles = new Vector3(0, 0, CodyHandAngles[2]);
            }
            else if (bottomLeftRect.Contains(CodyHand.transform.position))
            {
                CodyHand.transform.localEulerAngles = new Vector3(0, 0, CodyHandAngles[0]);
            }
            else if (bottomRightRect.Contains(CodyHand.transform.position))
            {
                CodyHand.transform.localEulerAngles = new Vector3(0, 0, CodyHandAngles[3]);
            }
        }

        /// <summary>
        /// Example with answer "CAT": the typing stage shows C with AnswerIndex 1; the first click
        /// logs the first letter, shows A and sets index 2; the second shows T, index 3; the third
        /// finds 3 &gt;= 3, logs the first word and finishes.
        /// </summary>
        private void NextStepTyping()
        {
            KeyboardController.ShowOnlyKey(Answer[0].ToString());
            if (AnswerIndex == 1)
            {
                AnalyticsService.FrGuideTourFirstLetter();
            }

            // Count here is the LINQ count of characters, equal to the string length.
            if (AnswerIndex >= Answer.Count())
            {
                AnalyticsService.FrGuideTourFirstWord();
                FinishTypingTour();
            }
            else
            {
                KeyboardKeyController nextKey = KeyboardController.ShowOnlyKey(Answer[AnswerIndex].ToString());
                SetCodyHandPos(nextKey);
                AnswerIndex++;
            }
        }

        private void FinishTypingTour()
        {
            IntroContainer.SetActive(false);
            TypingContainer.SetActive(false);
        }

        /// <summary>
        /// Copies the target slot's position and size onto the tour slot, moves the real powerup
        /// into the tour overlay with this controller as its event handler, draws a dotted guide
        /// line between the powerup bar and the slot, and starts the looping drag demonstration.
        /// </summary>
        public void StartPowerupTour(PowerUpController powerupController, SlotController slotRef)
        {
            if (Device.IsTablet && Device.IsWide)
            {
                PowerupContainer.transform.Find("BalaoHolder").gameObject.SetActive(false);
                PowerupContainer.transform.Find("BalaoHolderTablet").gameObject.SetActive(true);
            }
            else
            {
                PowerupContainer.transform.Find("BalaoHolder").gameObject.SetActive(true);
                PowerupContainer.transform.Find("BalaoHolderTablet").gameObject.SetActive(false);
            }
            Animator.Play("intro_dibz_bubble");

            SlotRef = slotRef;
            Slot.transform.position = SlotRef.transform.position;
            PowerupMaskSlot.transform.position = SlotRef.transform.position;
            Slot.GetComponent<RectTransform>().sizeDelta = SlotRef.GetComponent<RectTransform>().sizeDelta;

            RectTransform slotRT = Slot.GetComponent<RectTransform>();
            float canvasScaleFactor = SceneController.Current.GetCanvasScaleFactor();

            RectTransform maskRT = PowerupMaskSlot.GetComponent<RectTransform>();
            // The mask cut-out is 15 units wider and taller than the slot, leaving a margin around
            // it.
            maskRT.sizeDelta = new Vector2(slotRT.rect.width + 15, slotRT.rect.height + 15);

            // Gives the tour slot a reference back to this controller.
            Slot.JogadaGuiadaController = this;

            IntroContainer.SetActive(false);
            TypingContainer.SetActive(false);
            CompleteTourContainer.SetActive(false);
            PowerupContainer.SetActive(true);
            PowerupContainer.transform.Translate(1, 0, 0);
            PowerupContainer.transform.Translate(-1, 0, 0);

            Animator.Play("intro_dibz_bubble");

            Transform powerupContainer;
            // Tablet-wide layouts keep the powerups in a different container, so the hand holder
            // is aligned to whichever one is in use.
            if (Device.IsTablet && Device.IsWide)
            {
                powerupContainer = PuzzleController.PowerupContainerTablet.transform.Find("InternalHolder");
            }
            else
            {
                powerupContainer = PuzzleController.PowerupContainer.transform;
            }
            ;
            Transform tourPowerupContainer = PowerupContainer.transform.Find("CodyHolder");
            tourPowerupContainer.position = new Vector3(powerupContainer.position.x, powerupContainer.position.y);

            PowerupController = powerupController;
            PowerupParent = PowerupController.transform.parent;
            // PowerupParent is stored first so FinishPowerupTour can move the powerup back out of
            // the tour holder.
            PowerupController.gameObject.transform.SetParent(tourPowerupContainer);

            PreviousPowerupEventHandler = PowerupController.PowerupEventHandler;
            // From here the powerup's pointer and drop events reach this controller's
            // IPowerupEventHandler methods instead of the previous handler.
            PowerupController.SetEventHandler(this);

            // Made the last sibling so the animated hand renders above the other tour elements.
            DragContainer.transform.SetAsLastSibling();

            Vector2 origin = new Vector2(Slot.transform.position.x, Slot.transform.position.y);
            Vector2 target = new Vector2(powerupContainer.position.x, powerupContainer.position.y);
            Rect powerupRect = powerupContainer.GetComponent<RectTransform>().rect;
            // The end point is shifted from the container's position by half its rect size in
            // world units, e.g. a 200 by 100 rect at scale 2 shifts it by (200, 100).
            Vector2 offset = new Vector2(powerupRect.width * canvasScaleFactor / 2, powerupRect.height * canvasScaleFactor / 2);
            target += offset;

            PowerupContainer.transform.Find("PontilhadoHolder").GetComponent<RectTransform>().position = new Vector3(origin.x, origin.y);
            // The dotted holder spans the gap between both points; with scale 2, origin (100, 300)
            // and target (160, 220), its width is 60 and height 40, and the line length is
            // sqrt(60² + 40²), about 72.1.
            PowerupContainer.transform.Find("PontilhadoHolder").GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Abs(target.x - origin.x), (origin.y - target.y) / canvasScaleFactor);
            PowerupContainer.transform.Find("PontilhadoHolder/Pontilhado").GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Sqrt(((origin.x - target.x) * (origin.x - target.x)) + (((origin.y - target.y) / canvasScaleFactor) * ((origin.y - target.y) / canvasScaleFactor))));

            // With the same numbers the angle is minus atan2(30, 80) in degrees, about -20.6.
            float angle = -1 * 180f / Mathf.PI * Mathf.Atan2(Mathf.Abs(target.x - origin.x) / canvasScaleFactor, Mathf.Abs(origin.y - target.y));
            PowerupContainer.transform.Find("PontilhadoHolder/Pontilhado").transform.rotation = Quaternion.Euler(0f, 0f, angle);

            // The arguments go in as (target, origin), so the drag animation runs from the powerup
            // bar point to the slot.
            StartCoroutine(DragAnimation(target, origin));
        }

        /// <summary>
        /// The hand presses, the drag container follows a curved path to the end point, and once it
        /// is within 0.01 units it waits, jumps back, presses again and replays the same tween,
        /// until AnimarDrag is cleared.
        /// </summary>
        private IEnumerator DragAnimation(Vector2 origin, Vector2 target)
        {
            AnimarDrag = true;

            DragContainer.transform.position = origin;

            // Middle control point of the Catmull-Rom path: 50 units right of the end x and half
            // the start-to-end distance above the start y, which bends the path sideways.
            Vector2 pathPoint = new Vector2(target.x + 50, origin.y + Vector2.Distance(origin, target) / 2);

            Vector3[] path = new Vector3[3] {
                (Vector3)origin,
                (Vector3)pathPoint,
                (Vector3)target
            };

            Animator codyHandAnimator = CodyHandPowerup.GetComponent<Animator>();

            codyHandAnimator.SetTrigger("cody_hand_normal");
            PowerupShadow.SetActive(false);
            yield return new WaitForSeconds(1);

            codyHandAnimator.SetTrigger("cody_hand_pressed");
            yield return new WaitForSeconds(0.2f);

            PowerupShadow.SetActive(true);

            // Auto-kill is off so the finished tween survives and can be replayed with Restart; it
            // is killed explicitly after the loop.
            Tweener dragTween = DragContainer.transform.DOPath(path, 1f, PathType.CatmullRom, PathMode.Sidescroller2D, 5).SetAutoKill(false);
            while (AnimarDrag)
            {
                if (Vector2.Distance(DragContainer.transform.position, target) <= 0.01)
                {
                    yield return new WaitForSeconds(1);

                    PowerupShadow.SetActive(false);
                    DragContainer.transform.position = origin;

                    codyHandAnimator.SetTrigger("cody_hand_normal");
                    yield return new WaitForSeconds(0.5f);
                    codyHandAnimator.SetTrigger("cody_hand_pressed");
                    yield return new WaitForSeconds(0.2f);

                    PowerupShadow.SetActive(true);
                    dragTween.Restart(true);

                }

                // Yields one frame per check so the loop never runs without yielding.
                yield return null;
            }

            dragTween.Kill();
        }

        /// <summary>
        /// Runs on a correct drop: puts back the handler and parent saved in StartPowerupTour,
        /// stops the drag loop and reports the drop to the real slot.
        /// </summary>
        private void FinishPowerupTour()
        {
            AnalyticsService.FrGuideTourPowerupComplete();

            PowerupController.SetEventHandler(PreviousPowerupEventHandler);
            PowerupController.transform.SetParent(PowerupParent);

            AnimarDrag = false;
            SlotRef.OnPowerUpDrop();
            PowerupContainer.SetActive(false);
        }

        /// <summary>
        /// Sizes a cut-out around the top menu's coins button, fills left, right and below it with
        /// mask pieces, then pops in the bubble. Example: scale 2, cut-out centred at x 500 world
        /// and 100 wide: the left piece ends at 400, width 200 canvas units; on a canvas 540 wide
        /// the right piece starts at 600, width 240.
        /// </summary>
        public void StartCompleteTour()
        {
            RectTransform coinsButton = (RectTransform)GameObject.FindWithTag("MenuTop").GetComponent<RectTransform>().Find("Center/BtnCoins");

            CoinsMask.GetComponent<RectTransform>().sizeDelta = new Vector2(coinsButton.sizeDelta.x + 18, coinsButton.sizeDelta.y + 14);
            CoinsMask.GetComponent<RectTransform>().position = new Vector2(coinsButton.position.x, CoinsMask.GetComponent<RectTransform>().position.y);

            float canvasScaleFactor = SceneController.Current.GetCanvasScaleFactor();
            float maskWidth = CoinsMask.GetComponent<RectTransform>().sizeDelta.x;
            float canvasWidth = CompleteTourContainer.GetComponent<RectTransform>().rect.width;

            CoinsMaskLeft.transform.position = new Vector2(CoinsMask.transform.position.x - (maskWidth * canvasScaleFactor / 2), CoinsMaskLeft.transform.position.y);
            CoinsMaskRight.transform.position = new Vector2(CoinsMask.transform.position.x + (maskWidth * canvasScaleFactor / 2), CoinsMaskRight.transform.position.y);
            CoinsMaskBottom.transform.position = new Vector2(CoinsMask.transform.position.x, 0);

            RectTransform left = CoinsMaskLeft.GetComponent<RectTransform>();
            RectTransform right = CoinsMaskRight.GetComponent<RectTransform>();
            RectTransform bottom = CoinsMaskBottom.GetComponent<RectTransform>();
            left.sizeDelta = new Vector2(left.transform.position.x / canvasScaleFactor, left.sizeDelta.y);
            right.sizeDelta = new Vector2(canvasWidth - (CoinsMaskRight.transform.position.x / canvasScaleFactor), right.sizeDelta.y);
            // The bottom piece is as wide as the cut-out and as tall as the screen in canvas units
            // minus the cut-out's height.
            bottom.sizeDelta = new Vector2(maskWidth, Screen.height / canvasScaleFactor - CoinsMask.GetComponent<RectTransform>().sizeDelta.y);

            if (Device.IsTablet && Device.IsWide)
            {
                BalaoHolder.anchorMin = new Vector2(0.3f, BalaoHolder.anchorMin.y);
            }

            RectTransform balaoHolderHandle = CompleteTourContainer.transform.Find("BalaoHolder/Handle").GetComponent<RectTransform>();
            Vector2 oldPos = balaoHolderHandle.position;
            // Moves the bubble's pointer to 5 units inside the cut-out's left edge, over the coins
            // button.
            balaoHolderHandle.position = new Vector2(CoinsMask.GetComponent<RectTransform>().position.x - ((maskWidth / 2 - 5) * canvasScaleFactor), oldPos.y);

            BalaoHolder.localScale = Vector2.zero;
            BalaoHolder.GetComponent<CanvasGroup>().alpha = 0;
            // The bubble scales up from zero over 0.25 seconds while its fade starts 0.1 seconds
            // in and lasts 0.15, so both end together.
            Sequence balaoTween = DOTween.Sequence();
            balaoTween.Insert(0, BalaoHolder.DOScale(1, 0.25f));
            balaoTween.Insert(0.1f, BalaoHolder.GetComponent<CanvasGroup>().DOFade(1, 0.15f));
            balaoTween.Play();

            CompleteTourContainer.SetActive(true);
            CompleteTourContainer.transform.Translate(1, 0, 0);
            CompleteTourContainer.transform.Translate(-1, 0, 0);
        }

        /// <summary>
        /// Hides this context, logs completion and destroys the Animator component before closing
        /// the stage.
        /// </summary>
        public void FinishCompleteTour()
        {
            Hide();
            AnalyticsService.FrGuideTourFinish();

            Destroy(Animator);

            CompleteTourContainer.SetActive(false);
            // The handler is notified once, after the tour is closed.
            JogadaGuiadaEventsHandler.OnCompleteTourFinish();
        }

        /// <summary>
        /// Shows a separate hint-zoom stage over the question panel of the given clue, with the
        /// intro and typing panels hidden.
        /// </summary>
        public void StartHintZoomTour(CifraController highlightedQuestion)
        {
            gameObject.SetActive(true);

            IntroContainer.SetActive(false);
            TypingContainer.SetActive(false);

            HintZoomContainer.gameObject.SetActive(true);
            HintZoomContainer.SetHintPanel(highlightedQuestion.questionContainer.GetComponent<RectTransform>());

            // After the 0.5 delay the root Image stops catching raycasts, so touches reach the UI
            // beneath, and the hint bubble animation plays.
            StartCoroutine(Util.Coroutine.CoroutineExtensions.RunDelayed(this, 0.5f, () =>
            {
                GetComponent<Image>().raycastTarget = false;
                Animator.Play("hint_zoom_bubble");
            }));
        }

        /// <summary>
        /// Acts only while the hint-zoom panel is active: fades it out over 0.2 seconds, then
        /// deactivates it and destroys this whole object; completion is recorded with the player
        /// service at once, before the fade ends.
        /// </summary>
        public void FinishHintZoomTour()
        {
            if (HintZoomContainer.gameObject.activeSelf)
            {
                CanvasGroup canvasGroup = HintZoomContainer.GetComponent<CanvasGroup>();
                canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
                {
                    HintZoomContainer.gameObject.SetActive(false);
                    Destroy(this.gameObject);
                }).Play();

                PlayerService.CompletarJogadaGuiadaHintZoom();
            }
        }

        /// <summary>
        /// Every click advances the tutorial, relying on the keyboard showing only the expected
        /// key.
        /// </summary>
        public void OnKeyBoardKeyClick(string key)
        {
            KeyboardKeyClickHandler.OnKeyBoardKeyClick(key);
            NextStepTyping();
        }
        
        public void OnStartJogadaGuiadaTyping()
        {
            SoundManager.Instance.PlayClickSound();
            StartTypingTour();
        }

        public void OnCompleteJogadaGuiadaClick()
        {
            SoundManager.Instance.PlayClickSound();
            FinishCompleteTour();
        }

        /// <summary>
        /// Hides the drag demonstration while the player holds the powerup; OnPowerupPointerUp
        /// shows it again on release.
        /// </summary>
        public void OnPowerupPointerDown()
        {
            DragContainer.SetActive(false);
        }

        public void OnPowerupPointerUp()
        {
            DragContainer.SetActive(true);
        }

        public void OnPowerupDrop()
        {
            FinishPowerupTour();
        }

        /// <summary>
        /// A wrong drop is only logged; the stage stays open until a correct drop.
        /// </summary>
        public void OnIncorrectPowerupDrop()
        {
            AnalyticsService.FrGuideTourPowerupDroppedWrong();
        }

        public void PlayAnimationSound(AudioClip clip)
        {
            SoundManager.Instance.PlaySound(clip);
        }

        /// <summary>
        /// Back presses are ignored during the tutorial.
        /// </summary>
        public override void OnBack() { }

        public override ContextPriority Priority => ContextPriority.INTERNAL;
    }
}
