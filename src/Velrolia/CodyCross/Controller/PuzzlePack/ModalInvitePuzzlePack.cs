/*
 * Shows a modal inviting the player to puzzle packs, unless
 * LanguageService.PacksPagosDisponiveisComGrupoAB() is false, the player is a subscriber, or they
 * already bought a pack. Show picks one of four text variants, sets the top sprite and the image
 * panel's anchor, then fades the modal in through its CanvasGroup. It also stores an analytics
 * name that the buttons report later. Check It Out loads the pack collection scene. Not Now, Close
 * and back navigation call Hide, which fades the modal out and then deactivates it.
 */
using DG.Tweening;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
    public class ModalInvitePuzzlePack : BackableMonoBehaviour
    {
        [Header("References")]
        [SerializeField] private RectTransform PanelPlay;
        /// <summary>
        /// TextType1 needs children Title and Text and serves WANTEASY and WANTHARD. TextType2
        /// needs Title, Text1 and Text2 and serves MOREPUZZLES and COMINGSOON. Show activates one
        /// block and deactivates the other.
        /// </summary>
        [SerializeField] private RectTransform TextType1, TextType2;
        [SerializeField] private Image TopImage;

        [Header("Sprites")]
        [SerializeField] private Sprite ExploringCodySprite;
        [SerializeField] private Sprite SeveralPacksSprite;

        /// <summary>
        /// Written only by a Show that passes the gates and read by the three button handlers. A
        /// click before any such Show reports null.
        /// </summary>
        private string ModalNameForAnalytics;

        public enum ModalPackType
        {
            WANTEASY,
            WANTHARD,
            MOREPUZZLES,
            COMINGSOON
        }

        /// <summary>
        /// Set true only after Show passes its gates and false in Hide, so a gated-out Show leaves
        /// it unchanged.
        /// </summary>
        public bool Opened { get; private set; }

        public override ContextPriority Priority
        {
            get { return ContextPriority.MODAL; }
        }

        public void Show(ModalPackType type)
        {
            // Each gate returns before base.Show. Nothing is displayed, and Opened and the
            // analytics name keep their earlier values.
            if (!LanguageService.PacksPagosDisponiveisComGrupoAB())
                return;

            if (PlayerService.GetPlayer().IsSubscriber())
                return;

            if (UserDefaultsService.GetPlayerIsPackBuyer())
                return;

            base.Show();
            this.Opened = true;

            this.ModalNameForAnalytics = this.GetModalNameForAnalytics(type);

            // Starts from alpha 0 and fades to 1 over 0.5 seconds. Hide restores alpha 1 after its
            // fade-out, so this reset is what makes the fade-in visible.
            this.GetComponent<CanvasGroup>().alpha = 0;
            this.GetComponent<CanvasGroup>().DOFade(1, 0.5f);

            if (type == ModalPackType.WANTEASY || type == ModalPackType.WANTHARD)
            {
                // The reset is needed because an earlier COMINGSOON Show may have left the image
                // panel's anchorMin.y at 0.55.
                this.ResetLayoutFrom4();

                if (type == ModalPackType.WANTEASY)
                {
                    this.TextType1.Find("Title").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_title_1");
                    this.TextType1.Find("Text").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_text_1");
                }
                else
                {
                    this.TextType1.Find("Title").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_title_2");
                    this.TextType1.Find("Text").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_text_2");
                }
                this.SetTopImage(this.ExploringCodySprite);

                this.TextType1.gameObject.SetActive(true);
                this.TextType2.gameObject.SetActive(false);
            }
            else if (type == ModalPackType.MOREPUZZLES || type == ModalPackType.COMINGSOON)
            {
                if (type == ModalPackType.MOREPUZZLES)
                {
                    this.TextType2.Find("Title").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_title_3");
                    this.TextType2.Find("Text1").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_text_3_part1");
                    this.TextType2.Find("Text2").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_text_3_part2");

                    this.ResetLayoutFrom4();
                }
                else
                {
                    this.TextType2.Find("Title").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_title_4");
                    this.TextType2.Find("Text1").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_text_4_part1");
                    this.TextType2.Find("Text2").GetComponent<Text>().text = Localizable.GetTranslation("modal_invite_packs_text_4_part2");

                    // Only COMINGSOON raises the image panel's lower anchor to y 0.55. The other
                    // three variants put it back to 0.52.
                    this.ChangeLayoutFor4();
                }
                this.SetTopImage(this.SeveralPacksSprite);

                this.TextType1.gameObject.SetActive(false);
                this.TextType2.gameObject.SetActive(true);
            }

            // An enum value outside the four cases skips both branches and shows whatever texts
            // and sprite the previous Show left.
            this.gameObject.SetActive(true);
        }

        private void ChangeLayoutFor4()
        {
            // Only the lower anchor of the image's parent panel changes. The x stays centred at
            // 0.5.
            RectTransform panelTopImage = this.TopImage.GetComponent<RectTransform>().parent as RectTransform;
            panelTopImage.anchorMin = new Vector2(0.5f, 0.55f);
        }
        
        private void ResetLayoutFrom4()
        {
            RectTransform panelTopImage = this.TopImage.GetComponent<RectTransform>().parent as RectTransform;
            panelTopImage.anchorMin = new Vector2(0.5f, 0.52f);
        }

        private void SetTopImage(Sprite toSprite)
        {
            this.TopImage.sprite = toSprite;
            // SetNativeSize sizes the image to its sprite so the parent panel can take that width
            // while keeping its own height. For example, a 400-pixel-wide sprite makes the panel
            // 400 wide. The image is then stretched over the panel with zero offsets.
            this.TopImage.SetNativeSize();
            RectTransform rect = this.TopImage.GetComponent<RectTransform>();
            (rect.parent as RectTransform).sizeDelta = new Vector2(rect.sizeDelta.x, (rect.parent as RectTransform).sizeDelta.y);
            rect.anchorMin = new Vector2(0, 0);
            rect.anchorMax = new Vector2(1, 1);
            rect.offsetMin = new Vector2(0, 0);
            rect.offsetMax = new Vector2(0, 0);
        }

        public override void Hide()
        {
            base.Hide();
            Opened = false;

            // Deactivation waits for the 0.5-second fade to finish. Alpha goes back to 1 so the
            // object is not left transparent while inactive.
            this.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
            {
                this.GetComponent<CanvasGroup>().alpha = 1;
                this.gameObject.SetActive(false);
            });
        }

        public void OnClickCheckItOut()
        {
            AnalyticsService.ModalPacksCheckItOut(this.ModalNameForAnalytics);
            // Single mode replaces the current scene, so Hide is not called here.
            GameManager.Instance.LoadScene(new PuzzlePackCollectionSceneData(), LoadSceneMode.Single);
        }

        public void OnClickNotNow()
        {
            AnalyticsService.ModalPacksNotNow(this.ModalNameForAnalytics);
            Hide();
        }

        public void OnClickClose()
        {
            AnalyticsService.ModalPacksClose(this.ModalNameForAnalytics);
            Hide();
        }

        /// <summary>
        /// Unlike Not Now and Close, back navigation hides the modal without sending an analytics
        /// event.
        /// </summary>
        public override void OnBack()
        {
            Hide();
        }

        private string GetModalNameForAnalytics(ModalPackType type)
        {
            // Returned for any value the switch does not list. Each of the four enum values gets
            // its own label below.
            string name = "UNKNOWN";

            switch (type)
            {
                case ModalPackType.WANTEASY:
                    name = "WantEasierQuestions";
                    break;
                case ModalPackType.MOREPUZZLES:
                     name = "DidYouKnow";
                     break;
                case ModalPackType.WANTHARD:
                    name = "TooEasy";
                    break;
                case ModalPackType.COMINGSOON:
                    name = "MorePuzzlesComingSoon";
                    break;
            }

            return name ;
        }
    }
}
