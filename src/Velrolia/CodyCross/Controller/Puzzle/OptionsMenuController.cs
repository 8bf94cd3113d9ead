using Velrolia.CodyCross.Controller.Modal;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;

namespace Velrolia.CodyCross.Controller.Puzzle {
    /// <summary>
    /// Options card opened over the puzzle. The music and sound choices are shown by activating
    /// On/Off labels, and each change is saved and applied at once.
    /// </summary>
    public class OptionsMenuController : BackableMonoBehaviour {
        [SerializeField] private PuzzleSceneController PuzzleScene;
        [SerializeField] private GameObject OptionBody;
        [SerializeField] private GameObject BtnClose;
        [Space(10)]
        [SerializeField] private Toggle SoundToggle;
        [SerializeField] public Toggle MusicToggle;
        [SerializeField] private Text MusicOn;
        [SerializeField] private Text MusicOff;
        [SerializeField] private Text SoundOn;
        [SerializeField] private Text SoundOff;
        public GameObject ReportWordBtn;

        private void Awake() {
            //Sets the music and sound on/off labels at the beginning.
            //The toggles are not used for the switching itself, we just
            //use the texts to show or not the on/off labels.
            UpdateMusicAndSoundState();

            //Se for tablet, redimensiona o card de opcoes
            var isTablet = Device.IsTablet;
            if (isTablet) {
                //ajusta a largura do card de opcoes para 70%
                var rt = OptionBody.GetComponent<RectTransform>();
                // On tablets the card width becomes 640 * 0.7 = 448 units. The height stays as
                // laid out.
                rt.sizeDelta = new Vector2(640 * 0.7f, rt.sizeDelta.y);
                //diminui o tamanho do botao fechar para nao ser tao gigante
                BtnClose.transform.localScale = new Vector2(0.8f, 0.8f);
            }
        }

        private void Start() {
            
        }

        /**
         * Read Music and Sound bool parameters, then activate or deactivate respective "on" text
         * So it behaves as a toggle, but we arent using toggles here. Just texts.
         */
        private void UpdateMusicAndSoundState() {            
            // Assigning isOn raises the toggle's onValueChanged when the value differs, so any
            // handler bound to it runs here too.
            MusicToggle.isOn = SoundManager.Instance.Music;
            MusicOn.gameObject.SetActive(SoundManager.Instance.Music);
            MusicOff.gameObject.SetActive(!SoundManager.Instance.Music);

            SoundToggle.isOn = SoundManager.Instance.Sound;
            SoundOn.gameObject.SetActive(SoundManager.Instance.Sound);
            SoundOff.gameObject.SetActive(!SoundManager.Instance.Sound);
        }

        public override ContextPriority Priority {
            get { return ContextPriority.INTERNAL; }
        }

        /// <summary>
        /// The context is registered before the card becomes visible so back presses reach OnBack.
        /// Labels are reread because the values may have changed elsewhere, for example in
        /// settings.
        /// </summary>
        public override void Show() {
            ContextManager.AddContext(this);
            UpdateMusicAndSoundState();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Removing the context keeps back presses from reaching this card once it is hidden.
        /// </summary>
        public override void Hide() {
            ContextManager.RemoveContext(this);
            this.gameObject.SetActive(false);
        }

        public override void OnBack() {
            Hide();
        }

        public void OnClickClose() {
            SoundManager.Instance.PlayClickSound();
            Hide();
        }

        public void OnClickSettings() {
            SoundManager.Instance.PlayClickSound();
            AnalyticsService.GameplaySettingsSettings();
            // The settings modal is requested before this card deactivates itself.
            ModalMenuManager.Instance.LoadSettings();
            this.gameObject.SetActive(false);
        }

        public void OnClickReport() {
            SoundManager.Instance.PlayClickSound();
            PuzzleScene.ReportWord();
        }

        /// <summary>
        /// Order matters: the choice is saved, then applied, then shown. The click plays last, so
        /// it is issued under the new sound setting.
        /// </summary>
        public void OnSoundEfxChanged(bool value) {
            PlayerService.UpdateSoundsEfx(value);
            SoundManager.Instance.SetSound(value);
            SoundOn.gameObject.SetActive(value);
            SoundOff.gameObject.SetActive(!value);
            SoundManager.Instance.PlayClickSound();
        }

        public void OnMusicChanged(bool value) {
            PlayerService.UpdateMusic(value);
            SoundManager.Instance.SetMusic(value);
            MusicOn.gameObject.SetActive(value);
            MusicOff.gameObject.SetActive(!value);
            SoundManager.Instance.PlayClickSound();            
        }

        public void OnClickRestart() {
            SoundManager.Instance.PlayClickSound();

            // The restart event is logged on the tap itself, before the confirmation modal, so it
            // is recorded whether or not the restart goes ahead.
            AnalyticsService.GameplayRestart(PuzzleScene.PuzzleController);
            PuzzleScene.ShowRestartModal();
        }
    }
}
