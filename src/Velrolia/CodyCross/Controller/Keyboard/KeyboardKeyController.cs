/*
 * Drives one on-screen keyboard key: it sends its key string to a click handler, shows a zoom
 * preview while pressed and repeats input on long press. Setup must run before Start, because
 * Start reads the label text that Setup writes to blank out "FILLER" keys and keys marked as
 * extensions. A key given another key through SetExtension passes every click and pointer event on
 * to it. On tablets the zoom preview is destroyed, and elsewhere it is moved under a shared
 * container and kept over the key each frame.
 */
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Util.Device;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Keyboard
{
    public class KeyboardKeyController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
    {
        private float DURATION_PRESSED_THRESHOLD = 1.0f;

        public string Key;
        public Text Letter;
        public GameObject Zoom;
        [SerializeField]
        private Text ZoomText;
        public AudioClip[] ClickSounds;
        private bool pressed;
        private float timePressedStarted;

        private bool IsExtension;

        private IKeyboardKeyClickHandler ClickHandler { get; set; }
        private Transform KeyboardKeyZoomContainer { get; set; }

        private KeyboardKeyController Extension;

        /// <summary>
        /// Once Setup has moved the zoom under another container, it no longer follows the key
        /// automatically, so its position is copied here each frame.
        /// </summary>
        private void LateUpdate()
        {
            if(Zoom != null && !IsExtension && Zoom.transform.position != this.transform.position)
            {
                Zoom.transform.position = this.transform.position;
            }
        }

        public void Setup(IKeyboardKeyClickHandler clickHandler, string key, Transform keyboardKeyZoomContainer = null)
        {
            ClickHandler = clickHandler;
            KeyboardKeyZoomContainer = keyboardKeyZoomContainer;
            Key = key;
            if (Letter != null)
            {
                // IsExtension is only set when the key has a Letter label, so keys without one are
                // never treated as extensions.
                IsExtension = key.Contains("EXTENSION");
                Letter.text = Key;
                ZoomText.text = Key;
            }

            bool isTablet = Device.IsTablet;
            if (isTablet)
            {
                // Destroying and nulling Zoom makes ShowZoom, HideZoom and LateUpdate skip the
                // preview on tablets.
                Destroy(Zoom);
                Zoom = null;
            }

            if (Zoom != null && keyboardKeyZoomContainer != null)
            {
                // Passing false keeps local values, so the next line places the zoom over the key
                // in world space.
                Zoom.transform.SetParent(keyboardKeyZoomContainer, false);
                Zoom.transform.position = this.transform.position;
            }
        }

        private void Start()
        {
            // "FILLER" keys only take up space: they are made non-interactable and transparent,
            // with alpha 0, and lose their zoom.
            if (Letter != null && Letter.text.Equals("FILLER"))
            {
                Letter.text = string.Empty;
                GetComponent<Button>().interactable = false;
                GetComponent<Image>().color = new Color(255f, 255f, 255f, 0f);
                Destroy(Zoom);
                Zoom = null;
            }

            if (IsExtension)
            {
                Letter.text = string.Empty;
                GetComponent<Image>().color = new Color(255f, 255f, 255f, 0f);
                Destroy(Zoom);
                Zoom = null;
            }
        }

        private void Update()
        {
            // Long press only applies to keys without a Letter label. After one second it calls
            // OnLongPress on every frame until the pointer is released.
            if (!pressed || Letter != null)
            {
                return;
            }

            if (Time.time - timePressedStarted > DURATION_PRESSED_THRESHOLD)
            {
                OnLongPress();
            }
        }

        private void OnDestroy()
        {
            ClickHandler = null;
        }

        public void Show()
        {
            GetComponent<CanvasGroup>().alpha = 1;
            GetComponent<CanvasGroup>().interactable = true;
        }

        public void Hide()
        {
            GetComponent<CanvasGroup>().alpha = 0;
            GetComponent<CanvasGroup>().interactable = false;
        }

        public void ShowZoom()
        {
            if (Zoom != null)
            {
                Zoom.SetActive(true);
            }
            
        }

        public void HideZoom()
        {
            if (Zoom != null)
            {
                Zoom.SetActive(false);
            }
            
        }

        public void SetExtension(KeyboardKeyController ext)
        {
            Extension = ext;
        }

        public void OnClick()
        {
            if (Extension != null)
            {
                // Extension keys carry no behaviour of their own and hand every event to the key
                // they were linked to.
                Extension.OnClick();
                return;
            }

            // Picks a random clip from ClickSounds through SoundManager, then passes Key to the
            // handler given in Setup.
            SoundManager.Instance.RandomizeSfx(ClickSounds);
            ClickHandler.OnKeyBoardKeyClick(Key);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Extension != null)
            {
                Extension.OnPointerDown(eventData);
                return;
            }

            pressed = true;
            // Records the start time that Update compares against the one-second threshold.
            timePressedStarted = Time.time;
            this.ShowZoom();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (Extension != null)
            {
                Extension.OnPointerUp(eventData);
                return;
            }

            pressed = false;
            this.HideZoom();
        }

        public void OnLongPress()
        {
            if (Extension != null)
            {
                Extension.OnLongPress();
                return;
            }

            ClickHandler.OnKeyBoardKeyClick(Key);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (Extension != null)
            {
                Extension.OnPointerExit(eventData);
                return;
            }


            // Sliding off a held key hides the preview but leaves pressed set, so coming back
            // restores it and the long press keeps counting.
            if (pressed)
            {
                this.HideZoom();
            }
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Extension != null)
            {
                Extension.OnPointerEnter(eventData);
                return;
            }

            if (pressed)
            {
                this.ShowZoom();
            }
        }

    }
}
