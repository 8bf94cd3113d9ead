/*
 * Runs the modal that appears when a puzzle is finished. Init stores the scene controller and the
 * upper-cased answer, and fixes device-specific layout. Show then hides the bottom buttons, either
 * pops them in straight away or first plays a rating panel for a Cifra, and plays the completion
 * sound. SetLayoutDetails records the slot size, the base anchors of the button holder, the rate
 * button size and position, and the panel's anchorMax, and every later animation reuses these
 * values, so Init must run before Show. The click handlers log, play a click sound and forward to
 * PuzzleSceneController.
 */
using System;
using DG.Tweening;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Puzzle
{
    /// <summary>
    /// The Priority and OnBack overrides plug into BackableMonoBehaviour, and a back press behaves
    /// like the view-puzzle button.
    /// </summary>
    public class ModalPuzzleCompleteController : BackableMonoBehaviour
    {
        /// <summary>
        /// Set in Init and cleared in OnDestroy; Show and every click handler dereference it, so
        /// they need Init to have run first.
        /// </summary>
        private PuzzleSceneController controller;
        public RectTransform modal;
        [SerializeField]
        private RectTransform Circulo;
        [SerializeField]
        private RectTransform CodyHider;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private TMP_Text Answer;
        [SerializeField]
        private RewardedAdBtnController RewardedAdBtnController;
        [SerializeField]
        private AudioClip PuzzleCompleteSound;

        [SerializeField]
        private RectTransform BottomButtonsHolder;
        [SerializeField]
        private RectTransform ContinueBtn;
        [SerializeField]
        private RectTransform ViewPuzzleBtn;
        [SerializeField]
        private RectTransform FacebookShareBtn;

        [Header("Cifra Review")]
        [SerializeField]
        private RectTransform CifraReviewBackground;
        [SerializeField]
        private CanvasGroup TitleBackground;
        [SerializeField]
        private GameObject CifraReviewSlot;
        [SerializeField]
        private TMP_Text CifraDica;
        [SerializeField]
        private RectTransform RespostaSlotsHolder;
        [SerializeField]
        private RectTransform NayBtn;
        [SerializeField]
        private GameObject NayBtnTextGO;
        [SerializeField]
        private RectTransform YeaBtn;
        [SerializeField]
        private GameObject YeaBtnTextGO;
        [SerializeField]
        private RectTransform ThanksTextRect;

        /// <summary>
        /// Copied from the controller in Show, so the animations use the pack state as it was when
        /// the modal opened.
        /// </summary>
        private bool PackPuzzle;
        /// <summary>
        /// True only when Show received a non-null Cifra; it decides which buttons pop in at the
        /// start.
        /// </summary>
        private bool ShowReview;
        /// <summary>
        /// Side length of each answer slot in the rating panel, derived from the panel width in
        /// SetLayoutDetails.
        /// </summary>
        private float slotSize;
        private Cifra CifraToRate;
        /// <summary>
        /// Reveal tween of the rating panel, kept alive so OnRateBtnClick can rewind it afterwards.
        /// </summary>
        private Tween ReviewBackgroundMotion;
        /// <summary>
        /// The panel's fully open anchorMax; the reveal grows toward it, and the end of the rating
        /// sequence restores it.
        /// </summary>
        private Vector2 RateCifraAnchorMax;
        /// <summary>
        /// Anchors of the button holder with no rating offset; ShowInitiallyNeededButtons positions
        /// the holder relative to them.
        /// </summary>
        private float BaseButtonsHolderMinYAnchor;
        private float BaseButtonsHolderMaxYAnchor;
        /// <summary>
        /// Yea button size and local Y before any animation; ShowCifraFeedBack restores both
        /// buttons from these after a previous rating shrank and moved them.
        /// </summary>
        private Vector2 RateButtonSize;
        private float RateButtonYPos;

        /// <summary>
        /// Drops the controller reference when the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            controller = null;
        }

        public void Init(PuzzleSceneController cont, String answer)
        {
            controller = cont;
            // The answer is shown upper-cased, so a null answer throws here.
            Answer.text = answer.ToUpper();

            SetLayoutDetails();
        }

        /// <summary>
        /// On tablets the panel and buttons are narrowed through their X anchors, and the slots use
        /// 8.5% of the panel width instead of 10%. For example, a 600-unit panel gives 51-unit
        /// slots on a tablet and 60-unit slots otherwise.
        /// </summary>
        private void SetLayoutDetails()
        {
            if (Device.IsTablet)
            {
                this.Circulo.localScale = new Vector3(1.1f, 1.1f, 1.0f);
                this.Circulo.anchoredPosition= new Vector2(0.0f, -44.0f);
                this.CodyHider.localScale = new Vector3(0.8f, 0.8f, 1f);

                this.CifraReviewBackground.anchorMin = new Vector2(0.1f, this.CifraReviewBackground.anchorMin.y);
                this.CifraReviewBackground.anchorMax = new Vector2(0.9f, this.CifraReviewBackground.anchorMax.y);
                this.ContinueBtn.anchorMin = new Vector2(0.23f, this.ContinueBtn.anchorMin.y);
                this.ContinueBtn.anchorMax = new Vector2(0.77f, this.ContinueBtn.anchorMax.y);
                this.ViewPuzzleBtn.anchorMin = new Vector2(0.23f, this.ViewPuzzleBtn.anchorMin.y);
                this.FacebookShareBtn.anchorMax = new Vector2(0.77f, this.FacebookShareBtn.anchorMax.y);

                this.slotSize = (this.CifraReviewBackground.rect.width * 0.085f);

                // The tablet base is 0.025 lower than the designed anchors; for example, holder
                // anchors of 0.2–0.3 become a base of 0.175–0.275.
                this.BaseButtonsHolderMinYAnchor = BottomButtonsHolder.anchorMin.y - 0.025f;
                this.BaseButtonsHolderMaxYAnchor = BottomButtonsHolder.anchorMax.y - 0.025f;
                this.BottomButtonsHolder.anchorMin = new Vector2(this.BottomButtonsHolder.anchorMin.x, this.BaseButtonsHolderMinYAnchor);
                this.BottomButtonsHolder.anchorMax = new Vector2(this.BottomButtonsHolder.anchorMax.x, this.BaseButtonsHolderMaxYAnchor);
            }
            else
            {
                this.slotSize = (this.CifraReviewBackground.rect.width * 0.1f);

                this.BaseButtonsHolderMinYAnchor = this.BottomButtonsHolder.anchorMin.y;
                this.BaseButtonsHolderMaxYAnchor = this.BottomButtonsHolder.anchorMax.y;
            }

            // Captured after the tablet X changes, so restoring it keeps the narrowed width.
            this.RateCifraAnchorMax = this.CifraReviewBackground.anchorMax;

            // Read once here, before any rating animation has resized or moved the button.
            this.RateButtonSize = this.YeaBtn.rect.size;
            this.RateButtonYPos = this.YeaBtn.localPosition.y;
        }

        public override ContextPriority Priority
        {
            get
            {
                return ContextPriority.INTERNAL;
            }
        }

        /// <summary>
        /// powerUpSpent goes only to the rewarded-ad button. Passing null for cifraNeedingRating
        /// skips the rating panel.
        /// </summary>
        public void Show(int powerUpSpent, Cifra cifraNeedingRating = null)
        {
            base.Show();

            this.RewardedAdBtnController.Entry(powerUpSpent);

            this.PackPuzzle = controller.PuzzleController.PackPuzzle;
            this.ShowReview = !(cifraNeedingRating == null);
            this.CifraToRate = cifraNeedingRating;

            modal.gameObject.SetActive(true);

            // Must come before either branch, because both branches scale the buttons up from the
            // zero scale set here.
            this.SetupButtons();

            if (this.ShowReview)
            {
                this.ShowCifraFeedBack();
            }
            else
            {
                this.ShowInitiallyNeededButtons();
            }

            SoundManager.Instance.PlaySound(PuzzleCompleteSound);
        }

        /// <summary>
        /// Sets all three buttons to zero scale so that DOScale(1) pops them in. For a pack puzzle,
        /// the share button is not activated here, and the view-puzzle button's right anchor is
        /// stretched to the share button's right anchor. Otherwise the share button is activated.
        /// </summary>
        private void SetupButtons()
        {
            this.ContinueBtn.localScale = new Vector2(0f, 0f);
            this.ViewPuzzleBtn.localScale = new Vector2(0f, 0f);
            this.FacebookShareBtn.localScale = new Vector2(0f, 0f);

            if (this.PackPuzzle)
            {
                this.ViewPuzzleBtn.anchorMax = new Vector2(this.FacebookShareBtn.anchorMax.x, this.ViewPuzzleBtn.anchorMax.y);
            }
            else
            {
                this.FacebookShareBtn.gameObject.SetActive(true);
            }

            // Buttons stay disabled until their pop-in finishes, so taps during the animation are
            // ignored.
            this.ContinueBtn.GetComponent<Button>().interactable = false;
            this.ViewPuzzleBtn.GetComponent<Button>().interactable = false;
            this.FacebookShareBtn.GetComponent<Button>().interactable = false;

            this.ContinueBtn.gameObject.SetActive(true);
            this.ViewPuzzleBtn.gameObject.SetActive(true);
        }

        /// <summary>
        /// Called directly when there is no rating, or at the end of the rating reveal. In the
        /// rating case only Continue pops in; View and Share wait for OnRateBtnClick.
        /// </summary>
        private void ShowInitiallyNeededButtons()
        {
            Sequence ShowButtonsSequence = DOTween.Sequence();
            // Timeline without rating: Continue runs 0–0.5s, View 0.25–0.75s and Share 0.5–1.0s.
            ShowButtonsSequence.Insert(0f, this.ContinueBtn.DOScale(1f, 0.5f).SetEase(Ease.OutBack));

            if (!this.ShowReview)
            {
                ShowButtonsSequence.Insert(0.25f, this.ViewPuzzleBtn.DOScale(1f, 0.5f).SetEase(Ease.OutBack));

                if (!this.PackPuzzle)
                {
                    ShowButtonsSequence.Insert(0.5f, this.FacebookShareBtn.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
                }

                // Without the rating panel the holder sits 0.1 below its base; for example, a base
                // of 0.175–0.275 becomes 0.075–0.175. With rating it returns to the base.
                this.BottomButtonsHolder.anchorMin = new Vector2(this.BottomButtonsHolder.anchorMin.x, this.BaseButtonsHolderMinYAnchor - 0.1f);
                this.BottomButtonsHolder.anchorMax = new Vector2(this.BottomButtonsHolder.anchorMax.x, this.BaseButtonsHolderMaxYAnchor - 0.1f);
            }
            else
            {
                this.BottomButtonsHolder.anchorMin = new Vector2(this.BottomButtonsHolder.anchorMin.x, this.BaseButtonsHolderMinYAnchor);
                this.BottomButtonsHolder.anchorMax = new Vector2(this.BottomButtonsHolder.anchorMax.x, this.BaseButtonsHolderMaxYAnchor);
            }

            // Appended at the sequence end: 1.0s normally, 0.75s for a pack puzzle, and 0.5s when
            // only Continue animates.
            ShowButtonsSequence.AppendCallback(() =>
            {
                this.ContinueBtn.GetComponent<Button>().interactable = true;

                if (!this.ShowReview)
                {
                    this.ViewPuzzleBtn.GetComponent<Button>().interactable = true;

                    if (!this.PackPuzzle)
                    {
                        this.FacebookShareBtn.GetComponent<Button>().interactable = true;
                    }
                }
            });
        }

        /// <summary>
        /// Fills the rating panel with the Cifra's Dica and one letter slot per character, and sets
        /// each element to its hidden start state. It then grows the panel and fades the content
        /// in.
        /// </summary>
        private void ShowCifraFeedBack()
        {
            AnalyticsService.RateQuestionAppeared();

            // Clears the slots from an earlier show so that letters do not pile up.
            foreach (Transform child in this.RespostaSlotsHolder.transform) { GameObject.Destroy(child.gameObject); }

            // Each character of RespostaNormalizada gets one square slot; for example, "SOL" gives
            // three slots of slotSize, and an empty string gives none.
            var letters = this.CifraToRate.RespostaNormalizada.ToCharArray();
            foreach (var character in letters)
            {
                var slot = Instantiate(this.CifraReviewSlot, this.RespostaSlotsHolder.transform);

                slot.GetComponent<RectTransform>().sizeDelta = new Vector2(slotSize, slotSize);
                slot.GetComponentInChildren<TMP_Text>().text = character.ToString();
            }


            this.CifraReviewBackground.gameObject.SetActive(true);
            this.TitleBackground.alpha = 0f;

            this.CifraDica.text = this.CifraToRate.Dica;
            this.CifraDica.alpha = 0f;
            RectTransform cifraDicaRect = this.CifraDica.GetComponent<RectTransform>();
            // The final position is recorded, then the text starts 15% of the panel height lower;
            // a 400-unit panel gives a 60-unit offset, and the text slides back up during the
            // reveal.
            Vector2 CifraDicaFinalPos = cifraDicaRect.localPosition;
            cifraDicaRect.localPosition = new Vector2(cifraDicaRect.localPosition.x, cifraDicaRect.localPosition.y - (this.CifraReviewBackground.rect.height * 0.15f));

            this.RespostaSlotsHolder.GetComponent<CanvasGroup>().alpha = 0f;
            Vector2 respostaSlotsHolderFinalPos = this.RespostaSlotsHolder.localPosition;
            RespostaSlotsHolder.localPosition = new Vector2(RespostaSlotsHolder.localPosition.x, RespostaSlotsHolder.localPosition.y - (this.CifraReviewBackground.rect.height * 0.15f));

            this.YeaBtnTextGO.SetActive(true);
            this.NayBtnTextGO.SetActive(true);

            // Resets position, size, scale and alpha, because a previous OnRateBtnClick shrank,
            // lifted, enlarged and faded one button and faded the other.
            this.YeaBtn.localPosition = new Vector2(this.YeaBtn.localPosition.x, this.RateButtonYPos);
            this.NayBtn.localPosition = new Vector2(this.NayBtn.localPosition.x, this.RateButtonYPos);

            this.YeaBtn.sizeDelta = this.RateButtonSize;
            this.NayBtn.sizeDelta = this.RateButtonSize;

            this.YeaBtn.transform.localScale = Vector2.zero;
            this.NayBtn.transform.localScale = Vector2.zero;

            this.YeaBtn.GetComponent<CanvasGroup>().alpha = 1f;
            this.NayBtn.GetComponent<CanvasGroup>().alpha = 1f;

            // The panel is collapsed to anchorMax.y 0 and then grown back to RateCifraAnchorMax.
            // Because the tween starts from the collapsed state, SmoothRewind later collapses the
            // panel again.
            this.CifraReviewBackground.anchorMax = new Vector2(this.CifraReviewBackground.anchorMax.x, 0f);
            this.ReviewBackgroundMotion = this.CifraReviewBackground.DOAnchorMax(this.RateCifraAnchorMax, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                // The title fades in over 0–0.5s, the Dica and slots slide and fade in over
                // 0.15–0.65s, Nay pops in at 0.5s and Yea at 0.7s. After that the rate buttons
                // become interactive and Continue pops in.
                Sequence showUpReviewSequence = DOTween.Sequence();
                showUpReviewSequence.Insert(0f, this.TitleBackground.DOFade(1f, 0.5f));
                showUpReviewSequence.Insert(0.15f, this.CifraDica.DOFade(1f, 0.5f));
                showUpReviewSequence.Insert(0.15f, cifraDicaRect.DOLocalMove(CifraDicaFinalPos, 0.5f));
                showUpReviewSequence.Insert(0.15f, this.RespostaSlotsHolder.GetComponent<CanvasGroup>().DOFade(1f, 0.5f));
                showUpReviewSequence.Insert(0.15f, this.RespostaSlotsHolder.DOLocalMove(respostaSlotsHolderFinalPos, 0.5f));
                showUpReviewSequence.Insert(0.5f, this.NayBtn.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
                showUpReviewSequence.Insert(0.7f, this.YeaBtn.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
                showUpReviewSequence.OnComplete(() =>
                {
                    this.YeaBtn.GetComponent<Button>().interactable = true;
                    this.NayBtn.GetComponent<Button>().interactable = true;

                    this.ShowInitiallyNeededButtons();
                });
            });
            // Auto-kill is turned off so the finished tween still exists when it is rewound; it is
            // killed manually at the end of OnRateBtnClick.
            this.ReviewBackgroundMotion.SetAutoKill(false);
        }

        /// <summary>
        /// Deactivates the modal; IsOpen reads the same active flag.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            modal.gameObject.SetActive(false);
        }

        public override void OnBack()
        {
            AnalyticsService.CrashlyticsLog("[PUZZLECOMPLETE] Pressed OnBack. Will call OnViewPuzzleClick");
            OnViewPuzzleClick();
        }

        public bool IsOpen()
        {
            return modal.gameObject.activeSelf;
        }

        public void OnViewPuzzleClick()
        {
            AnalyticsService.CrashlyticsLog("[PUZZLECOMPLETE] Pressed OnViewPuzzleClick");

            SoundManager.Instance.PlayClickSound();

            controller.OnViewPuzzleClick();
        }

        /// <summary>
        /// Reads PackPuzzle from the controller at click time rather than using the cached field.
        /// </summary>
        public void OnContinueClick()
        {
            AnalyticsService.CrashlyticsLog("[PUZZLECOMPLETE] Pressed OnContinueClick");

            SoundManager.Instance.PlayClickSound();

            if (controller.PuzzleController.PackPuzzle)
            {
                AnalyticsService.ModalYouWonContinuePack();
            }
            else
            {
                AnalyticsService.ModalYouWonContinue();
            }
            controller.OnContinueClick();
        }

        public void OnFacebookShareClick()
        {
            AnalyticsService.CrashlyticsLog("[PUZZLECOMPLETE] Pressed OnFacebookShareClick");

            SoundManager.Instance.PlayClickSound();

            var mundo = controller.SceneData.Mundo;
            // The path is built from the language, world number, group index and phase index; for
            // example, language "en", world 3, group 2, phase 5 gives "Share/Puzzle/en/3/2/5"
            // after the base.
            var uri = new Uri(string.Format("{0}Share/Puzzle/{1}/{2}/{3}/{4}", "https://game.example/", mundo.Language, mundo.Numero, controller.SceneData.IndiceDoGrupo, controller.SceneData.IndiceDaFase));

            if (controller.PuzzleController.PackPuzzle)
            {
                AnalyticsService.ShareYouWonBtPack();
            }
            else
            {
                AnalyticsService.ShareYouWonBt();
            }
            FacebookService.ShowLinkShare(uri);

        }

        /// <summary>
        /// fun is true for the Yea button and false for Nay. With no CifraToRate nothing is sent,
        /// but the closing animation still runs.
        /// </summary>
        public void OnRateBtnClick(bool fun)
        {
            AnalyticsService.RateQuestion(fun);

            if (this.CifraToRate != null)
            {
                // Pack puzzles send the pack Id and the phase index with an empty page string.
                // Otherwise the page string identifies the puzzle, and Guid.Empty and -1 fill the
                // pack arguments.
                if (this.PackPuzzle)
                {
                    PuzzleService.RateCifra(this.CifraToRate.Id,
                                        this.CifraToRate.Dica,
                                        fun,
                                        string.Empty,
                                        controller.SceneData.Pack.Id,
                                        controller.SceneData.IndiceDaFase
                                       );
                }
                else
                {
                    string pagina_num = AnalyticsService.StringPuzzleDetalhada(controller.SceneData.Mundo.Numero, controller.SceneData.IndiceDoGrupo, controller.SceneData.IndiceDaFase);

                    PuzzleService.RateCifra(this.CifraToRate.Id,
                                        this.CifraToRate.Dica,
                                        fun,
                                        pagina_num,
                                        Guid.Empty,
                                        -1
                                       );
                }

            }

            // Disabled at once so that a second tap cannot send another rating.
            this.YeaBtn.GetComponent<Button>().interactable = false;
            this.NayBtn.GetComponent<Button>().interactable = false;

            TMP_Text thanksText = this.ThanksTextRect.GetComponent<TMP_Text>();
            thanksText.alpha = 0f;

            Vector2 thanksTextFinalPos = this.ThanksTextRect.localPosition;
            // The thanks text starts 15% of the panel height lower and rises into place, like the
            // other panel content.
            this.ThanksTextRect.localPosition = new Vector2(this.ThanksTextRect.localPosition.x, this.ThanksTextRect.localPosition.y - (this.CifraReviewBackground.rect.height * 0.15f));
            this.ThanksTextRect.gameObject.SetActive(true);

            Sequence RateEndingSequence = DOTween.Sequence();

            RateEndingSequence.Insert(0f, this.TitleBackground.DOFade(0f, 0.5f));
            RateEndingSequence.Insert(0f, this.CifraDica.DOFade(0f, 0.5f));
            RateEndingSequence.Insert(0f, this.RespostaSlotsHolder.GetComponent<CanvasGroup>().DOFade(0f, 0.5f));

            // The chosen button hides its label and shrinks to a width equal to its sprite's left
            // and right borders (for example 30 + 30 = 60). It then rises by a third of the panel
            // height, scales to 1.5 and fades out between 0.5s and 0.7s, while the other button
            // fades over 0–0.5s.
            if (fun)
            {
                this.YeaBtnTextGO.SetActive(false);
                var yeaBtnBorder = YeaBtn.GetComponent<Image>().sprite.border;
                RateEndingSequence.Insert(0f, this.YeaBtn.DOSizeDelta(new Vector2(yeaBtnBorder.x + yeaBtnBorder.z, this.YeaBtn.rect.height), 0.3f));
                RateEndingSequence.Insert(0.2f, this.YeaBtn.DOLocalMoveY(this.YeaBtn.localPosition.y + (this.CifraReviewBackground.rect.height / 3f), 0.5f));
                RateEndingSequence.Insert(0.3f, this.YeaBtn.DOScale(1.5f, 0.4f));
                RateEndingSequence.Insert(0.5f, this.YeaBtn.GetComponent<CanvasGroup>().DOFade(0f, 0.2f));
                RateEndingSequence.Insert(0f, this.NayBtn.GetComponent<CanvasGroup>().DOFade(0f, 0.5f));
            }
            else
            {
                this.NayBtnTextGO.SetActive(false);
                var nayBtnBorder = NayBtn.GetComponent<Image>().sprite.border;
                RateEndingSequence.Insert(0f, this.NayBtn.DOSizeDelta(new Vector2(nayBtnBorder.x + nayBtnBorder.z, this.NayBtn.rect.height), 0.3f));
                RateEndingSequence.Insert(0.2f, this.NayBtn.DOLocalMoveY(this.NayBtn.localPosition.y + (this.CifraReviewBackground.rect.height / 3f), 0.5f));
                RateEndingSequence.Insert(0.3f, this.NayBtn.DOScale(1.5f, 0.4f));
                RateEndingSequence.Insert(0.5f, this.NayBtn.GetComponent<CanvasGroup>().DOFade(0f, 0.2f));
                RateEndingSequence.Insert(0f, this.YeaBtn.GetComponent<CanvasGroup>().DOFade(0f, 0.5f));
            }

            // The thanks text shows from 0.8s to 1.3s and fades out over 2.3–2.8s. At 2.9s the
            // panel reveal is rewound as a separate tween, and View and Share pop in at 3.5s and
            // 3.6s.
            RateEndingSequence.Insert(0.8f, this.ThanksTextRect.DOLocalMove(thanksTextFinalPos, 0.5f));
            RateEndingSequence.Insert(0.8f, this.ThanksTextRect.GetComponent<TMP_Text>().DOFade(1f, 0.5f));

            RateEndingSequence.Insert(2.3f, this.ThanksTextRect.GetComponent<TMP_Text>().DOFade(0f, 0.5f));
            RateEndingSequence.InsertCallback(2.9f, () =>
            {
                this.ReviewBackgroundMotion.SmoothRewind();
            });

            RateEndingSequence.Insert(3.5f, this.ViewPuzzleBtn.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
            if (!this.PackPuzzle)
            {
                RateEndingSequence.Insert(3.6f, this.FacebookShareBtn.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
            }
            // Runs when the sequence ends (4.1s, or 4.0s without Share). It enables the remaining
            // buttons, kills the kept tween, hides the panel, and restores its open anchorMax,
            // which the rewind had collapsed.
            RateEndingSequence.OnComplete(() =>
            {
                this.ViewPuzzleBtn.GetComponent<Button>().interactable = true;

                if (!this.PackPuzzle)
                {
                    this.FacebookShareBtn.GetComponent<Button>().interactable = true;
                }

                this.ReviewBackgroundMotion.Kill();
                this.CifraReviewBackground.gameObject.SetActive(false);
                this.CifraReviewBackground.anchorMax = this.RateCifraAnchorMax;
            });
        }
    }
}
