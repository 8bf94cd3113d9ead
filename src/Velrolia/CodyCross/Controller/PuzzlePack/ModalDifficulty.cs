/*
 * Shows a dialog in one of three variants: an invitation to puzzle packs, or a suggestion to
 * switch to an easier or harder difficulty. Show filters out the packs variant for players who
 * should not see it, then sets the texts and which buttons appear and fades the dialog in. It
 * stores an analytics name for the variant, which the button handlers report with their events.
 * The handlers either load the pack collection scene, open settings with the hard-mode hint flag
 * set, or close the dialog. Hide fades out and then deactivates the object.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
    public class ModalDifficulty : BackableMonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        TMP_Text TitleText;
        [SerializeField]
        TMP_Text ContentText;

        [SerializeField]
        GameObject CheckItOutButton;
        [SerializeField]
        GameObject GoToSettingsButton;
        [SerializeField]
        GameObject NotNowButton;

        private string ModalNameForAnalytics;

        /// <summary>
        /// Set to true in Show and back to false at the very start of Hide, before the fade-out
        /// ends.
        /// </summary>
        public bool Opened { get; private set; }
        public override ContextPriority Priority { get { return ContextPriority.MODAL; } }

        public enum ModalPackType
        {
            EASYPACKS,
            EASYMODE,
            HARDMODE
        }

        /// <summary>
        /// Only the packs variant is filtered: it returns without showing when
        /// PacksPagosDisponiveisComGrupoAB is false, when the player is a subscriber, or when the
        /// player has bought a pack.
        /// </summary>
        public void Show(ModalPackType type)
        {
            if (type == ModalPackType.EASYPACKS)
            {
                if (!LanguageService.PacksPagosDisponiveisComGrupoAB()) return;
                if (PlayerService.GetPlayer().IsSubscriber()) return;
                if (UserDefaultsService.GetPlayerIsPackBuyer()) return;
            }
            base.Show();

            Opened = true;
            ModalNameForAnalytics = GetModalNameForAnalytics(type);
            // Alpha goes to 0 before the 0.5 s fade so the dialog fades in from transparent on
            // every Show.
            GetComponent<CanvasGroup>().alpha = 0;
            GetComponent<CanvasGroup>().DOFade(1, .5f);

            switch (type)
            {
                case ModalPackType.EASYPACKS:
                    TitleText.text = Localizable.GetTranslation("modal_invite_packs_title_1");
                    ContentText.text = Localizable.GetTranslation("modal_invite_packs_text_1");

                    CheckItOutButton.SetActive(true);
                    GoToSettingsButton.SetActive(false);
                    NotNowButton.SetActive(false);
                    break;
                case ModalPackType.EASYMODE:
                    TitleText.text = Localizable.GetTranslation("modal_difficulty_easier_title");
                    ContentText.text = Localizable.GetTranslation("modal_difficulty_easier_text");

                    CheckItOutButton.SetActive(false);
                    GoToSettingsButton.SetActive(true);
                    NotNowButton.SetActive(true);
                    break;


                case ModalPackType.HARDMODE:
                    TitleText.text = Localizable.GetTranslation("modal_difficulty_harder_title");
                    ContentText.text = Localizable.GetTranslation("modal_difficulty_harder_text");

                    CheckItOutButton.SetActive(false);
                    GoToSettingsButton.SetActive(true);
                    NotNowButton.SetActive(true);
                    break;
            }

            // The easier and harder variants share one analytics event; the packs variant logs
            // none here.
            if (type == ModalPackType.EASYMODE || type == ModalPackType.HARDMODE)
            {
                AnalyticsService.ModalHardModeAppeared();
            }

            gameObject.SetActive(true);

        }

        public override void Hide()
        {
            base.Hide();
            Opened = false;
            // After the 0.5 s fade, alpha goes back to 1 before the object is deactivated.
            GetComponent<CanvasGroup>().DOFade(0, .5f).OnComplete(() =>
            {
                GetComponent<CanvasGroup>().alpha = 1;
                gameObject.SetActive(false);

            });

        }

        public void OnClickCheckItOut()
        {
            AnalyticsService.ModalPacksCheckItOut(ModalNameForAnalytics);
            // Single mode replaces the loaded scenes, so the dialog is not hidden first.
            GameManager.Instance.LoadScene<PuzzlePackCollectionSceneData>(new PuzzlePackCollectionSceneData(), LoadSceneMode.Single);
        }

        public void OnClickGoToSettings()
        {
            // The static flag is set before settings load, so the settings menu can read it when
            // it opens.
            Modal.SettingsMenuController.ShouldShowHardModeArrow = true;
            AnalyticsService.ModalHardModeAppearedClicked();
            Hide();
            Modal.ModalMenuManager.Instance.LoadSettings();
        }

        public void OnClickNotNow()
        {

            AnalyticsService.ModalPacksNotNow(ModalNameForAnalytics);
            Hide();
        }

        /// <summary>
        /// Reports the variant saved by the last Show, as the other click handlers do.
        /// </summary>
        public void OnClickClose()
        {
            AnalyticsService.ModalPacksClose(ModalNameForAnalytics);
            Hide();
        }

        public override void OnBack()
        {
            Hide();
        }

        /// <summary>
        /// Any value outside the three enum members, such as a cast integer, gives "UNKNOWN".
        /// </summary>
        private string GetModalNameForAnalytics(ModalPackType type)
        {
            string name = "UNKNOWN";
            switch (type)
            {
                case ModalPackType.EASYPACKS:
                    name = "WantEasierQuestions";
                    break;
                case ModalPackType.EASYMODE:
                    name = "EasyMode";
                    break;
                case ModalPackType.HARDMODE:
                    name = "HardMode";
                    break;
            }

            return name;
        }
    }

}
