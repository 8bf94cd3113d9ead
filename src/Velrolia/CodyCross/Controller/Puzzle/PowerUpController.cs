/*
 * A draggable power-up icon for the puzzle scene. On pointer down it plays its click clip,
 * triggers the blur animation, shows the drag particles and notifies the optional event handler.
 * While dragged it follows the pointer, and on release a coroutine moves it back to posOriginal
 * before Resetar restores the animator, raycasts and particles. posOriginal comes from Start and
 * is overwritten by ChangeParent. It also fades a tooltip in and out, and logs analytics when a
 * release in the first puzzle of world 1 lands near the start position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using System.Collections;
using Velrolia.CodyCross.Util.Coroutine;

namespace Velrolia.CodyCross.Controller.Puzzle {
    public class PowerUpController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler {

        public PuzzleSceneController PuzzleScene;
        public AudioClip clickSound;
        public IPowerupEventHandler PowerupEventHandler {
            get; private set;
        }

        [SerializeField]
        private Image PowerUpTooltip = null;

        private Animator Animator { get; set; }
        private Image Image { get; set; }
        private Vector2 posOriginal { get; set; }

        public bool TooltipDisplayed { get; set; }

        public GameObject particles1;
        public GameObject particles2;

        /// <summary>
        /// Measured in local units. A release within this distance of posOriginal counts as a click
        /// that was never dragged away, so moving 8 units counts and 12 does not.
        /// </summary>
        private const float CLICK_FAIL_THRESHOLD = 10f;

        void OnDestroy() {
            PuzzleScene = null;
            PowerupEventHandler = null;
            PowerUpTooltip = null;
        }

        private void Awake() {
            this.Animator = GetComponent<Animator>();
            this.Image = GetComponent<Image>();
        }

        private void Start() {
            // Keeps the resting position given by the layout, so the return animation and Resetar
            // know where to go back to.
            posOriginal = transform.localPosition;
        }

        public void SetEventHandler(IPowerupEventHandler powerupEventHandler) {
            this.PowerupEventHandler = powerupEventHandler;
        }

        public void ChangeParent(Transform parent) {
            this.transform.SetParent(parent);
            this.transform.localPosition = Vector2.zero;
            // The icon now sits at the centre of its new parent, so the resting position must
            // match or it would fly back to the old offset.
            posOriginal = Vector2.zero;
        }

        public void Resetar(){
            this.transform.localPosition = posOriginal;
            Animator.SetTrigger("power_up_calling");
                        
            // Turns raycasts back on after OnBeginDrag turned them off, so the icon can be grabbed
            // again.
            Image.raycastTarget = true;

            this.HideDragParticles();
        }

        public void OnPointerDown(PointerEventData eventData) {
            AnalyticsService.GameplayShowLetter(PuzzleScene.PuzzleController);
            SoundManager.Instance.PlaySound(this.clickSound);

            AnimarBlur();            
            this.ShowDragParticles();

            // The handler is only set through SetEventHandler and may still be null.
            if (this.PowerupEventHandler != null) {
                this.PowerupEventHandler.OnPowerupPointerDown();
            }
        }

        public void OnPointerUp(PointerEventData eventData) {
            AnimarVoltarParaOrigem();

            if (this.PowerupEventHandler != null) {
                this.PowerupEventHandler.OnPowerupPointerUp();
            }

            //analytics event
            if (!PuzzleScene.PuzzleController.PackPuzzle && PuzzleScene.PuzzleController.Mundo.Numero == 1 && PuzzleScene.PuzzleController.IndiceDoGrupo == 0 && PuzzleScene.PuzzleController.IndiceDaFase == 0 && Vector2.Distance(posOriginal, this.transform.localPosition) <= CLICK_FAIL_THRESHOLD) {
                if (this.PuzzleScene.PuzzleController.JogadaGuiadaGameplayAcontecendo) {
                    AnalyticsService.FrGuideTourPowerupClickFail();
                } else if (PuzzleScene.PuzzleController.Mundo.Numero == 1 && PuzzleScene.PuzzleController.IndiceDoGrupo == 0 && PuzzleScene.PuzzleController.IndiceDaFase == 0) {
                    AnalyticsService.FrFirstPuzzlePowerupClickFail();
                }   
            }
        }

        public void OnDrag(PointerEventData eventData) {
            // Uses raw mouse screen coordinates, lifted 35 pixels so the icon sits above the
            // finger.
            transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y + 35);
        }

        public void OnBeginDrag(PointerEventData eventData) {
            // Lets raycasts pass through the dragged icon to whatever lies under it.
            Image.raycastTarget = false;
        }

        public void OnEndDrag(PointerEventData eventData) {
            Image.raycastTarget = true;
        }

        public void OnApplicationPause(bool pause) {
            // Unity calls this on both pause and resume, and either one snaps the icon home.
            this.Resetar();
        }

        public void AnimarBlur() {
            Animator.SetTrigger("power_up_blur");
        }

        public void AnimarVoltarParaOrigem() {
            StartCoroutine(AnimarVoltarParaOrigemCoroutine());

        }

        public IEnumerator AnimarVoltarParaOrigemCoroutine() {
            var speed = 5000;
            // The step is taken once from the first frame's deltaTime, so every frame moves the
            // same distance: at 60 fps about 5000 × 0.0167 ≈ 83 units. The loop stops within 0.1
            // units, and Resetar then snaps the icon exactly.
            var step = speed * Time.deltaTime;

            while (Vector2.Distance(transform.localPosition, posOriginal) > 0.1) {
                transform.localPosition = Vector2.MoveTowards(transform.localPosition, posOriginal, step);
                yield return null;
            }
            this.Resetar();
        }

        public void ShowTooltip() {
            PowerUpTooltip.gameObject.SetActive(true);
            PowerUpTooltip.GetComponent<Animator>().Play("tooltip_fade_in");
            this.TooltipDisplayed = true;
        }

        public void HideToolTip() {
            // A hidden tooltip returns early, so the fade-out is not replayed.
            if (!PowerUpTooltip.gameObject.activeSelf)
                return;

            PowerUpTooltip.GetComponent<Animator>().Play("tooltip_fade_out");
            // The state length read right after Play becomes the delay before the tooltip is
            // deactivated.
            float length = PowerUpTooltip.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;

            StartCoroutine(this.RunDelayed(length, () => {
                PowerUpTooltip.gameObject.SetActive(false);
            }));
        }

        private void ShowDragParticles() {
            this.particles1.SetActive(true);
            this.particles2.SetActive(true);
        }

        private void HideDragParticles() {
            this.particles1.SetActive(false);
            this.particles2.SetActive(false);
        }
    }
}
