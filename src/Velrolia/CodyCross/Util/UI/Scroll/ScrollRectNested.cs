using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Util.UI.Scroll
{
    /// <summary>
    /// A scroll list inside another scroll, such as a row of packs on the scrolling page. Every drag
    /// also goes to the parent, so each scrolls along its own axis: a drag across the row moves the
    /// page.
    /// </summary>
    public class ScrollRectNested : ScrollRect
    {
        private ScrollRect ParentScrollRect;

        public void SetParentScrollRect(ScrollRect parentScrollRect)
        {
            ParentScrollRect = parentScrollRect;
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            if (ParentScrollRect != null)
            {
                ParentScrollRect.OnBeginDrag(eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            if (ParentScrollRect != null)
            {
                ParentScrollRect.OnDrag(eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            if (ParentScrollRect != null)
            {
                ParentScrollRect.OnEndDrag(eventData);
            }
        }
    }
}
