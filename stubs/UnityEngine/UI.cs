// Stand-in for UnityEngine.UI: graphics, selectables (Button, Toggle), ToggleGroup, ScrollRect and layout components as plain state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// Does nothing, unlike Unity, where the graphic's rect is resized to the natural size of
        /// its content.
        /// </summary>
        public virtual void SetNativeSize() { }
        /// <summary>
        /// The action is dropped and never called, unlike Unity, which calls it each time the
        /// graphic's layout is marked dirty.
        /// </summary>
        public void RegisterDirtyLayoutCallback(UnityAction action) { }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public int resizeTextMaxSize { get; set; } = 40;
        public TextAnchor alignment { get; set; }
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public bool preserveAspect { get; set; }
    }
    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }
    public class Outline : UIBehaviour { public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f); }
    public class Mask : UIBehaviour { }
    public class RectMask2D : UIBehaviour { }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IMoveHandler
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void OnMove(AxisEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        void Press() { if (IsActive() && interactable) Builder.From(this, onClick.Invoke); }
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup grp;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group
        {
            get => grp;
            set { grp?.toggles.Remove(this); grp = value; if (value != null) { value.toggles.Add(this); if (on) value.NotifyToggleOn(this); } }
        }
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                if (!value && grp != null && !grp.allowSwitchOff && grp.ActiveToggles().All(t => t == this)) return;
                on = value;
                if (value) grp?.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }
        internal void SetOff() { on = false; onValueChanged.Invoke(false); }
        void Press() { if (IsActive() && interactable) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void NotifyToggleOn(Toggle toggle) { foreach (Toggle t in toggles.ToList()) if (t != toggle && t.isOn) t.SetOff(); }
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
    }

    /// <summary>
    /// StopMovement and the drag handlers do nothing, and the normalized positions are plain
    /// values, so content never moves, unlike Unity's ScrollRect.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1;
        public float horizontalNormalizedPosition { get; set; }
        public void StopMovement() { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }
    /// <summary>
    /// Layout groups only hold their settings and never place or size their children, as Unity's
    /// do.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour { public RectOffset padding { get; set; } = new RectOffset(); }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing { get; set; } }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize { get; set; } = new Vector2(100, 100); }
    public class AspectRatioFitter : UIBehaviour { public float aspectRatio { get; set; } = 1; }
    public class CanvasScaler : UIBehaviour { public Vector2 referenceResolution { get; set; } = new Vector2(1080, 1920); }
}
