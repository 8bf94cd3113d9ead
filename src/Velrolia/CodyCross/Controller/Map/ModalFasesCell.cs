/*
 * Drives one row of the puzzle list shown for a map group. Setup reads the puzzle from
 * PuzzleService and stores its GUID, index and owning ModalFasesController. It then writes the
 * label and progress, picks a background sprite from the row's position and parity, and adjusts
 * anchors and tablet sizes. PrepareForShow hides the row's contents, and Show activates them and
 * fades them in with DOTween. ShowTickAnimation fades in the completion tick and then calls back
 * into the controller. Every pointer and navigation event on the row is passed to PlayButton, so
 * the whole row acts as that button. OnPlayButton hands the stored GUID and index to the
 * controller, so Setup must run before any callback into the controller.
 */
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Extensions;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Localizable;
/*Plugins*/
using DG.Tweening;
using System;
/*Engine*/
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Velrolia.CodyCross.Controller.Map
{
    public class ModalFasesCell : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IMoveHandler, ISelectHandler, IDeselectHandler, ISubmitHandler
    {

        #region Factory methods
        /// <summary>
        /// Puts the row in its pre-animation state: background opaque, tick transparent, content
        /// group fully visible, but label, play button, fill and the fill's parent bar all
        /// deactivated until Show turns them back on.
        /// </summary>
        public void PrepareForShow()
        {
            //BACKGROUND: 100 alpha
            var backgroundColour = BackgroundImage.color;
            backgroundColour.a = 1f;
            BackgroundImage.color = backgroundColour;
            //TICK: 0 alpha
            var tickColour = TickImageGO.GetComponent<Image>().color;
            tickColour.a = 0f;
            TickImageGO.GetComponent<Image>().color = tickColour;
            //COUNTEUDO: 100 alpha
            GetComponent<RectTransform>().Find("Content").GetComponent<CanvasGroup>().alpha = 1f;
            //CONTEUDO.LABEL: hidden SetActive(false);
            Label.gameObject.SetActive(false);
            //CONTEUDO.PLAY-BUTTON: hidden
            PlayButton.gameObject.SetActive(false);
            //CONTEUDO.PROGRESSBARFILL: hidden 100% fill
            ProgressBarFill.gameObject.SetActive(false);
            //CONTEUDO.PROGRESSBAR: hidden SetActive(false);
            ProgressBarFill.GetComponent<RectTransform>().parent.gameObject.SetActive(false);
        }

        #endregion Factory methods

        #region GameObject references

        [Header("Sprite References")]
        public Sprite BG_Top;
        public Sprite BG_MiddleOdd;
        public Sprite BG_MiddleEven;
        public Sprite BG_EndEven;
        public Sprite BG_EndOdd;

        [Header("Sprites")]
        public Sprite finalButtonSprite;

        [Header("Text Colours")]
        public Color Color_LevelIncomplete;
        public Color Color_LevelComplete;

        [Header("GameObject References")]
        public Image BackgroundImage;
        public GameObject TickImageGO;
        public Text Label;
        public Image ProgressBarFill;
        public Button PlayButton;

        [Header("SFX")]
        public AudioClip PlayClickSound;
        #endregion GameObject references

        #region Private state
        private Guid puzzleGUID;
        private ModalFasesController controller;
        private float progress;
        private Int32 cellIdx;
        #endregion Private state

        #region API

        /// <summary>
        /// faseFinalizada marks the puzzle as done: it shows the tick, switches to the completed
        /// label and colour, and forces the bar to full whatever the stored progress is.
        /// </summary>
        public void Setup(Int32 cellIdx, Int32 numberOfCells, bool faseFinalizada, Guid puzzleGUID, ModalFasesController controller)
        {
            this.cellIdx = cellIdx;
            this.puzzleGUID = puzzleGUID;
            this.controller = controller;

            var puzzle = PuzzleService.GetPuzzle(puzzleGUID);
            string answer = puzzle.Resposta;
            float progress = puzzle.Progress;

            SetupBackground(cellIdx, numberOfCells);
            FixLayout(cellIdx, numberOfCells);

            TickImageGO.SetActive(faseFinalizada);

            // Configure label
            if (faseFinalizada)
            {
                // For cellIdx 2 and answer "big blue sea" this gives "3. Big Blue Sea".
                Label.text = string.Format("{0}. {1}", cellIdx + 1, ToTitleCase(answer));
                Label.color = Color_LevelComplete;
                progress = 1;
            }
            else
            {
                // The localized string takes the 1-based row number as its {0} argument.
                Label.text = string.Format(Localizable.GetTranslation("map_group_levels_puzzle_incomplete"),
                    cellIdx + 1);
                Label.color = Color_LevelIncomplete;
            }

            // Set up progress bar
            ProgressBarFill.fillAmount = progress;

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Uppercases the first character and every character that follows a space, leaving the
        /// others as they are; "NEW york" becomes "NEW York" and an empty string comes back empty.
        /// </summary>
        public string ToTitleCase(string input)
        {
            char[] chars = input.ToCharArray();

            bool startOfWord = true;

            for (int i = 0; i < chars.Length; i++)
            {
                if (startOfWord)
                {
                    startOfWord = false;
                    chars[i] = Char.ToUpperInvariant(chars[i]);
                }

                // The check runs after uppercasing, so a space resets the flag for the next
                // character, and runs of spaces keep it set.
                if (chars[i] == ' ')
                {
                    startOfWord = true;
                }
            }

            return new string(chars);
        }

        /// <summary>
        /// Index 0 always gets the top sprite, even in a one-row list; the last row gets an end
        /// sprite and the others middle sprites, with parity alternating the colours. For 5 rows:
        /// Top, MiddleOdd, MiddleEven, MiddleOdd, EndEven.
        /// </summary>
        public void SetupBackground(Int32 cellIdx, Int32 numberOfCells)
        {
            // Set up background
            // -Start
            if (cellIdx == 0)
            {
                BackgroundImage.sprite = BG_Top;
            }
            // -End
            else if (cellIdx >= numberOfCells - 1)
            {

                if ((cellIdx % 2) == 0)
                {
                    BackgroundImage.sprite = BG_EndEven;
                }
                else
                {
                    BackgroundImage.sprite = BG_EndOdd;
                }

            }
            // -middle
            else
            {
                if ((cellIdx % 2) == 0)
                {
                    BackgroundImage.sprite = BG_MiddleEven;
                }
                else
                {
                    BackgroundImage.sprite = BG_MiddleOdd;
                }
            }
            /*Avoid background smudge on tablets*/
            if (Device.IsTablet)
            {
                // On tablets the image is reset to its sprite's native size and then scaled to
                // 90%.
                BackgroundImage.SetNativeSize();
                BackgroundImage.GetComponent<RectTransform>().sizeDelta *= .9F;

            }
        }

        /// <summary>
        /// Shrinks the content area inside the rounded first and last rows: the first row's content
        /// ends at 97% width and 90% height, the last starts at 3% and 10%; a single-row list only
        /// gets the first-row change.
        /// </summary>
        void FixLayout(Int32 cellIdx, Int32 numberOfCells)
        {
            var content = (RectTransform)GetComponent<RectTransform>().Find("Content");

            if (cellIdx == 0)
            {
                content.anchorMax = new Vector2(0.97f, 0.9f);
            }
            else if (cellIdx >= numberOfCells - 1)
            {
                content.anchorMin = new Vector2(0.03f, 0.1f);
            }

            if (Device.IsTablet)
            {
                FixForTablet();
            }
        }

        void FixForTablet()
        {
            // Tablet sizes: label text capped at 24, progress bar 170 wide, bar and label both at
            // x 57, and play button and tick 50 wide.
            Label.resizeTextMaxSize = 24;
            ((RectTransform)ProgressBarFill.GetComponent<RectTransform>().parent).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 170);
            ((RectTransform)ProgressBarFill.GetComponent<RectTransform>().parent).SetAnchoredPositionX(57f);
            Label.GetComponent<RectTransform>().SetAnchoredPositionX(57f);
            PlayButton.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 50); ;
            TickImageGO.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 50); ;
        }

        /// <summary>
        /// Hides the whole row object, whereas PrepareForShow only hides parts inside it.
        /// </summary>
        internal void DeactivateWholeCell()
        {
            gameObject.SetActive(false);
        }



        /// <summary>
        /// Children are looked up by path under "Content", so the prefab hierarchy must keep these
        /// names.
        /// </summary>
        public void Show(Boolean instant = false)
        {
            CanvasGroup canvasGroup = GetComponent<RectTransform>().Find("Content").GetComponent<CanvasGroup>();

            GameObject levelText = GetComponent<RectTransform>().Find("Content/LevelText").gameObject;
            GameObject playButton = GetComponent<RectTransform>().Find("Content/PlayButton").gameObject;
            GameObject progressBar = GetComponent<RectTransform>().Find("Content/ProgressBar").gameObject;
            Image TickImage = GetComponent<RectTransform>().Find("Content/Tick").GetComponent<Image>();
            var animCtrl = playButton.GetComponent<ScriptedSpriteAnimation>();

            canvasGroup.alpha = 0f;

            levelText.SetActive(true);
            playButton.SetActive(true);
            progressBar.SetActive(true);
            ProgressBarFill.gameObject.SetActive(true);

            TickImage.SetAlpha(1f);
            var sequence = DOTween.Sequence();
            var nestedSeq = DOTween.Sequence();

            // Instant mode shows the content at once with nothing added to the nested sequence;
            // otherwise the content fades in over 0.25 s and the play button takes
            // finalButtonSprite once the fade ends.
            if (instant)
            {
                canvasGroup.alpha = 1f;
            }
            else
            {
                nestedSeq.Insert(0f, canvasGroup.DOFade(1f, .25f).SetEase(Ease.Linear));
                nestedSeq.InsertCallback(0.25f, () =>
                {
                    PlayButton.GetComponent<Image>().sprite = finalButtonSprite;
                });
                animCtrl.GetShowSequence(0.25f);

                sequence.Insert(0f, nestedSeq);
            }

            // OnShown sets the content alpha to 1 as the final state when the nested sequence
            // completes.
            nestedSeq.OnComplete(() =>
            {
                OnShown();
            });

            sequence.Append(nestedSeq);
            sequence.Play();
        }

        public void ShowInstant()
        {
            Show(true);
        }

        public void OnShown()
        {
            GetComponent<RectTransform>().Translate(Vector3.zero);
            GetComponent<RectTransform>().Find("Content").GetComponent<CanvasGroup>().alpha = 1f;
        }

        /// <summary>
        /// The tick is made transparent before it is activated, so it never flashes at full alpha;
        /// the fade starts at 1 s, lasts a third of a second, and completes at about 1.33 s.
        /// </summary>
        public void ShowTickAnimation()
        {
            Image TickImage = GetComponent<RectTransform>().Find("Content/Tick").GetComponent<Image>();

            var sequence = DOTween.Sequence();

            TickImage.SetAlpha(0f);

            sequence.InsertCallback(0f, () =>
            {
                TickImageGO.SetActive(true);
                TickImage.SetAlpha(0f);
            });

            sequence.Insert(1f, TickImage.DOFade(1f, .33333334f).SetEase(Ease.Linear));

            sequence.OnComplete(() =>
            {
                OnTickShown();
            });

            sequence.Play();
        }

        /// <summary>
        /// Requires Setup to have stored the controller.
        /// </summary>
        public void OnTickShown()
        {
            controller.OnFinishShowingTick();
        }

        public void HideTick()
        {
            TickImageGO.SetActive(false);
        }

        /// <summary>
        /// Bottom edge of the row's rect in its own local space, relative to the pivot; a 100-high
        /// row with pivot 0.5 returns -50.
        /// </summary>
        public float Bottom()
        {
            return GetComponent<RectTransform>().rect.yMin;
        }

        #endregion API

        #region UI event handling
        /// <summary>
        /// Plays the click sound, then passes the puzzle GUID and row index stored by Setup.
        /// </summary>
        public void OnPlayButton()
        {
            SoundManager.Instance.PlaySound(PlayClickSound);

            controller.OnPlayButton(puzzleGUID, cellIdx);
        }

        /// <summary>
        /// These handlers forward each event to PlayButton, so pressing anywhere on the row shows
        /// the button's pressed and highlighted states.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            PlayButton.OnPointerDown(eventData);
        }

        /// <summary>
        /// Button.OnPointerClick fires the button's onClick, so a tap anywhere on the row counts as
        /// pressing play.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            PlayButton.OnPointerClick(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            PlayButton.OnPointerEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            PlayButton.OnPointerExit(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PlayButton.OnPointerUp(eventData);
        }

        public void OnMove(AxisEventData eventData)
        {
            PlayButton.OnMove(eventData);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            PlayButton.OnSubmit(eventData);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            PlayButton.OnDeselect(eventData);
        }

        public void OnSelect(BaseEventData eventData)
        {
            PlayButton.OnSelect(eventData);
        }

        #endregion UI event handling
    }
}
