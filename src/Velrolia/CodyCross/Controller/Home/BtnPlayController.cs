/*
 * Gives a UI button a pressed look: while the pointer is held down and still over the button, its
 * child Text slides down 5 units and darkens to half its colour. The pointer callbacks only set
 * two flags, and Update reapplies position and colour every frame from values captured once in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Velrolia.CodyCross.Controller.Home
{
    public class BtnPlayController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        bool Pressed;
        bool On;

        Text Text;
        RectTransform Rect;
        float OffsetMin;
        float OffsetMax;

        Color TextColor;

        Color TextPressedColor;

        void Start()
        {
            SetupText();

            this.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        void Update()
        {
            UpdateText();
        }

        void SetupText()
        {
            Text = GetComponentInChildren<Text>();
            Rect = Text.GetComponent<RectTransform>();

            OffsetMin = Rect.offsetMin.y;
            OffsetMax = Rect.offsetMax.y;

            // Alpha is forced to 1, so a translucent starting colour becomes opaque.
            TextColor = new Color(Text.color.r, Text.color.g, Text.color.b, 1f);
            // Each channel is halved, e.g. (0.8, 0.6, 0.4) becomes (0.4, 0.3, 0.2).
            TextPressedColor = new Color(Text.color.r / 2f, Text.color.g / 2f, Text.color.b / 2f, 1f);
        }

        void UpdateText()
        {
            // Needs both flags, so dragging off while still held restores the normal look until
            // the pointer returns.
            if (Pressed && On)
            {
                // Both edges shift by 5 from the stored originals, so the text moves without
                // resizing and never drifts over repeated frames.
                Rect.offsetMax = new Vector2(Rect.offsetMax.x, OffsetMax - 5f);
                Rect.offsetMin = new Vector2(Rect.offsetMin.x, OffsetMin - 5f);
                Text.color = TextPressedColor;
            }
            else
            {
                Rect.offsetMax = new Vector2(Rect.offsetMax.x, OffsetMax);
                Rect.offsetMin = new Vector2(Rect.offsetMin.x, OffsetMin);
                Text.color = TextColor;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Pressed = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Pressed = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            On = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            On = false;
        }
    }
}
