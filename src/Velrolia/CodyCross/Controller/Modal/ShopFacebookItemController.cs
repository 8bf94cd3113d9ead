/*
 * Drives one shop entry that can flip between its regular face (title, buy button, token) and an
 * info face with extra text. Setup fills the texts, adjusts the layout for wide tablets and
 * records where the info text rests. Each click on the info button toggles InfoMode. Opening
 * builds and plays a DOTween sequence that fades and collapses the regular face while the info
 * face grows in. Closing plays that same stored sequence backwards. Setup must run before the
 * first info click, because the animation starts from the position it records.
 */
using DG.Tweening;
using Velrolia.CodyCross.Util.Device;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class ShopFacebookItemController : MonoBehaviour
    {
        [SerializeField] private GameObject RegularContent;
        [SerializeField] private GameObject InfoContent;
        [SerializeField] private TMPro.TMP_Text TitleText;
        [SerializeField] private GameObject TitleBg;
        [SerializeField] private Button ActionButton;
        [SerializeField] private TMPro.TMP_Text ActionButtonText;
        [SerializeField] private Image TokenImg;
        [SerializeField] private RectTransform ActionHolder;
        [SerializeField] private GameObject Checkmark;
        [SerializeField] private Button InfoSwapButton;
        [SerializeField] private Image InfoCloseImage;
        [SerializeField] private TMPro.TMP_Text InfoText;

        /// <summary>
        /// Rebuilt each time info mode opens and kept alive after it finishes, so the next toggle
        /// can play it backwards to close the info face.
        /// </summary>
        private Sequence SwapSequence;
        /// <summary>
        /// Resting position of the info text, recorded in Setup; the open animation starts the text
        /// 22 units below this point and slides it back up to it.
        /// </summary>
        private Vector2 InfoTextFinalPosition;
        /// <summary>
        /// True while the info face is shown; each info button click flips it.
        /// </summary>
        private bool InfoMode;
        private ShopMenuController ShopMenuController;
        public void Setup(string itemDescription, string buttonText,ShopMenuController shopMenuController, bool hasInfo = false, string textInfo = "")
        {
            ShopMenuController = shopMenuController;
            ActionButtonText.text = buttonText;
            TitleText.text = itemDescription;
            InfoMode = false;
            InfoSwapButton.gameObject.SetActive(hasInfo);
            // When textInfo is null or empty, the label keeps whatever text it already holds;
            // otherwise apostrophes are stripped from the new text.
            if (!string.IsNullOrEmpty(textInfo))
            {
                InfoText.text = textInfo;
                InfoText.text = InfoText.text.Replace("'", string.Empty);
            }

            // On wide tablets the action area is narrowed to the middle 70% of the width (anchors
            // 0.15 to 0.85), and its vertical anchors are left as they are.
            if (Device.IsTablet && Device.IsWide)
            {
                ActionHolder.anchorMin = new Vector2(0.15f, ActionHolder.anchorMin.y);
                ActionHolder.anchorMax = new Vector2(0.85f, ActionHolder.anchorMax.y);
            }
            
            InfoTextFinalPosition = InfoText.transform.localPosition;
            // The close image starts fully transparent and only shows once the open animation
            // fades it in.
            InfoCloseImage.color = new Color(1f, 1f, 1f, 0f);
        }

        private void StartSequence()
        {
            var originalColor = Color.white;
            var infoImage = InfoContent.GetComponent<Image>();
            var infoRect = InfoContent.GetComponent<RectTransform>();
            var infoTextRect = InfoText.GetComponent<RectTransform>();


            // Puts the info face in its collapsed starting state: hidden, 10% of its height, a
            // nearly transparent background, and its text 22 units low and invisible.
            InfoContent.SetActive(false);

            originalColor.a = 0.1f;
            infoImage.color = originalColor;
            infoRect.localScale = new Vector2(1f, 0.1f);
            infoTextRect.localPosition = new Vector2(InfoTextFinalPosition.x, InfoTextFinalPosition.y - 22f);

            originalColor = InfoText.color;
            originalColor.a = 0f;
            InfoText.color = originalColor;

            SwapSequence = DOTween.Sequence();

            // The regular face collapses and fades from time 0, the info face grows from 0.2 s,
            // and its text rises in at 0.42 s, so the whole sequence lasts 0.72 s (0.42 + 0.3).
            SwapSequence.Insert(0.1f,
                RegularContent.GetComponent<RectTransform>().DOScaleY(0.1f, 0.3f));
            SwapSequence.Insert(0f, RegularContent.GetComponent<Image>().DOFade(0.1f, 0.3f));
            SwapSequence.Insert(0f, TitleBg.GetComponent<Image>().DOFade(0f, .2f));
            SwapSequence.Insert(0f, TitleText.DOFade(0f, .2f));
            var titleRectTransform = TitleBg.GetComponent<RectTransform>();
            // Each move target is computed from the element's position at the moment the sequence
            // is built.
            SwapSequence.Insert(0f,
                titleRectTransform.DOLocalMoveY(titleRectTransform.localPosition.y - 58f, 0.3f).SetEase(Ease.InOutSine));
            SwapSequence.Insert(0f, InfoSwapButton.GetComponent<Image>().DOFade(0f, 0.18f));
            SwapSequence.Insert(0f,
                InfoSwapButton.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, -360f), 0.3f, RotateMode.FastBeyond360));
            var actionRect = ActionButton.GetComponent<RectTransform>();
            SwapSequence.Insert(0f,
                actionRect.DOLocalMoveY(actionRect.localPosition.y + 40f, 0.3f)
                    .SetEase(Ease.InOutSine));
            SwapSequence.Insert(0f, ActionButton.GetComponent<Image>().DOFade(0f, 0.3f));
            SwapSequence.Insert(0f, ActionButtonText.DOFade(0f, .3f));
            var tokenRect = TokenImg.GetComponent<RectTransform>();
            SwapSequence.Insert(0f,
                tokenRect.DOLocalMoveY(tokenRect.localPosition.y + 30f, 0.3f)
                    .SetEase(Ease.InOutSine));
            SwapSequence.Insert(0f, TokenImg.DOFade(0f, .3f));

            SwapSequence.Insert(0.2f,
                InfoContent.GetComponent<RectTransform>().DOScaleY(1f, 0.3f));
            SwapSequence.Insert(0.2f, infoImage.DOFade(1f, .15f));
            SwapSequence.Insert(0.2f, InfoCloseImage.DOFade(1f, .3f));
            SwapSequence.Insert(0.2f,
                InfoCloseImage.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, -360f), 0.3f, RotateMode.FastBeyond360));
            SwapSequence.Insert(0.42f,
                infoTextRect.DOLocalMoveY(infoTextRect.localPosition.y + 22f, 0.3f).SetEase(Ease.InOutSine));
            SwapSequence.Insert(0.42f, InfoText.DOFade(1f, .3f));

            // At the very start, this shows the info face that was hidden above and flips the info
            // button's interactability. The append callback at the end flips it back.
            SwapSequence.PrependCallback(() =>
            {
                InfoSwapButton.interactable = !InfoSwapButton.interactable;
                InfoContent.SetActive(!InfoContent.activeSelf);
            });
            SwapSequence.AppendCallback(() => { InfoSwapButton.interactable = !InfoSwapButton.interactable; });
            // Without this, the sequence would be destroyed when it completes, and SmoothRewind in
            // OnInfoButtonClick would have nothing to play back.
            SwapSequence.SetAutoKill(false);

            SwapSequence.Play();
        }

        /// <summary>
        /// Swaps the buy area for a checkmark and reuses the button's label as the title, so Setup
        /// must already have set that label.
        /// </summary>
        internal void ShowCheck()
        {
            ActionHolder.gameObject.SetActive(false);
            TitleText.text = ActionButtonText.text;
            Checkmark.SetActive(true);
        }

        internal void DisableButton()
        {
            ActionButton.interactable = false;
        }

        internal void EnableButton()
        {
            ActionButton.interactable = true;
        }

        /// <summary>
        /// AddListener adds to the handlers rather than replacing them, so every call adds another
        /// handler that runs on each click.
        /// </summary>
        internal void SetOnClick(UnityEngine.Events.UnityAction callback)
        {
            ActionButton.onClick.AddListener(callback);
        }

        /// <summary>
        /// The first click builds and plays the open animation, and the next click rewinds that
        /// same sequence. Closing therefore relies on an earlier open having created SwapSequence.
        /// </summary>
        public void OnInfoButtonClick()
        {
            InfoMode = !InfoMode;
            if (InfoMode) StartSequence();
            else SwapSequence.SmoothRewind();
        }
    }
}
