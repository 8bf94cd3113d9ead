/*
 * Drives one group button on the map. Init stores its index, label and lock state and works out
 * where the pin sits. Pointer events swap sprites and nudge the label to look pressed, and clicks
 * go to MapSceneController either as a group selection or as a locked-group tap. The isUnlocked
 * flag gates all pointer feedback. AnimatedUnlock switches the button to unlocked beneath a fading
 * copy of the locked sprite, then adds particles once the copy is gone.
 */
using Velrolia.CodyCross.Controller.Sound;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Map {
    public class LevelButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler {
        private enum ButtonState {
            UP, DOWN, LOCKED
        }

        [Header("Refs")]
        public Text grupoLabel;
        public Image groupProgressImage;
        public Image buttonImage;
        public GameObject groupProgressHolder;
        public RectTransform particleHolder;

        [Header("Particles")]
        public GameObject particlesBackPrefab;
        public GameObject particlesBackLightPrefab;

        [Header("Sprites")]
        public Sprite buttonUpSprite;
        public Sprite buttonDownSprite;
        public Sprite buttonLockedSprite;

        Vector3 labelUpPosition;
        Vector3 labelDownPosition;
        /// <summary>
        /// Added to the pin position; it is zero, so the pin sits one button height above the
        /// button's local position.
        /// </summary>
        Vector3 pinOffset = new Vector3(0f, 0f, 0f); //left , height - up

        Vector3 tapDownPos;

        [HideInInspector]
        public Vector3 pinPosition;

        public int GroupIdx { get; private set; }

        bool isUnlocked;

        float _groupProgress;

        MapSceneController controller;

        public float GroupProgress {
            get {
                return _groupProgress;
            }
            set {
                _groupProgress = value;
                // The value is mirrored into the fill image, so 0.5 shows a half-filled image.
                groupProgressImage.fillAmount = _groupProgress;
            }
        }
        
        public void Init(int groupIdx, string groupName, bool isUnlocked, MapSceneController controller) {
            this.GroupIdx = groupIdx;
            grupoLabel.text = groupName;

            this.isUnlocked = isUnlocked;

            // Only a locked button is changed here; an unlocked one keeps the sprite and
            // interactable state it already has.
            if (!isUnlocked) {
                Lock();
            }

            labelUpPosition = grupoLabel.GetComponent<RectTransform>().localPosition;
            // Pressed label offset, 9 units below its resting position.
            labelDownPosition = labelUpPosition - new Vector3(0f, 9f, 0f);
            // E.g. local position (100, 200) with height 80 gives a pin at (100, 280, 0).
            pinPosition = GetComponent<RectTransform>().localPosition + new Vector3(0, GetComponent<RectTransform>().sizeDelta.y, 0) + pinOffset;

            this.controller = controller;
        }        

        public void ShowProgressBar () {
            groupProgressHolder.SetActive(true);
        }

        public void ShowParticles() {
            Instantiate(particlesBackLightPrefab, particleHolder, false).SetActive(true);
            Instantiate(particlesBackPrefab, particleHolder, false).SetActive(true);
        }

        void OnButtonClicked () {
            SoundManager.Instance.PlayClickSound();
            controller.OnClickGrupoDeFase(GroupIdx);
        }

        void OnLockedButtonClicked () {
            controller.OnClickLockedGrupoDeFase(GroupIdx, grupoLabel.GetComponent<RectTransform>().position);
        }

        public void OnPointerDown(PointerEventData eventData) {
            if (isUnlocked) {
                SetButtonImage(ButtonState.DOWN);
                grupoLabel.GetComponent<RectTransform>().localPosition = labelDownPosition;
            }
        }

        public void OnPointerClick(PointerEventData eventData) {

            // The label is restored before the click is handled; locked buttons still report
            // clicks, but only through the locked handler.
            if (isUnlocked) {
                grupoLabel.GetComponent<RectTransform>().localPosition = labelUpPosition;
                OnButtonClicked();
            } else {
                OnLockedButtonClicked();
            }
        }

        public void AnimatedUnlock () {
            //Criar objeto aqui
            RectTransform im = new GameObject("animImage", new Type[] { typeof(Image) }).GetComponent<RectTransform>();
            im.SetParent(transform.Find("ButtonImage") as RectTransform);
            im.anchorMin = Vector2.zero;
            im.anchorMax = Vector2.one;
            im.pivot = new Vector2(0.5f, 0.0f);

            im.localPosition = Vector2.zero;
            im.localScale = Vector2.one;
            im.sizeDelta = Vector2.zero;

            im.GetComponent<Image>().sprite = buttonLockedSprite;
            // Unlock enables the Button and sets the up sprite now, but isUnlocked stays false
            // until FadeUnlock ends, so clicks in the meantime reach the locked handler.
            Unlock();
            StartCoroutine(FadeUnlock(im));
        }

        IEnumerator FadeUnlock (RectTransform im) {
            float duration = 0.5f;
            float currTime = 0f;
            Image image = im.GetComponent<Image>();

            Color color = image.color;

            ShowProgressBar();

            while (currTime < duration) {
                // Linear fade by scaled time; e.g. at 0.25 of 0.5 seconds the alpha is 0.5.
                color.a = (1.0f - (currTime / duration));
                image.color = color;
                currTime += Time.deltaTime;
                yield return null;
            }

            color.a = 0.0f;

            // Particles and the unlocked flag come only after the fade, and then the overlay is
            // removed.
            ShowParticles();
            isUnlocked = true;

            Destroy(im.gameObject);
        }

        public void Lock() {
            GetComponent<Button>().interactable = false;
            SetButtonImage(ButtonState.LOCKED);
            grupoLabel.gameObject.SetActive(false);
        }

        public void Unlock() {
            GetComponent<Button>().interactable = true;
            SetButtonImage(ButtonState.UP);
            grupoLabel.gameObject.SetActive(true);
        }

        public void OnPointerUp(PointerEventData eventData) {
            if (isUnlocked) {
                SetButtonImage(ButtonState.UP);
                grupoLabel.GetComponent<RectTransform>().localPosition = labelUpPosition;
            }
        }

        /// <summary>
        /// Any state other than DOWN and LOCKED, which is UP, uses the up sprite.
        /// </summary>
        void SetButtonImage (ButtonState state) {
            if (state == ButtonState.DOWN) {
                buttonImage.sprite = buttonDownSprite;
            } else if (state == ButtonState.LOCKED) {
                buttonImage.sprite = buttonLockedSprite;
            } else {
                buttonImage.sprite = buttonUpSprite;
            }
        }
    }
}
