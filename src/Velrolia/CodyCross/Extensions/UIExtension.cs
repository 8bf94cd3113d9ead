/*
 * Extension setters that change one part of a UI value: the alpha of a Graphic's colour or of an
 * Outline's effect colour, or one axis of a RectTransform's anchored position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Extensions
{
    /// <summary>
    /// Setters for one part of a UI value, leaving the other parts as they are.
    /// </summary>
    public static class UIExtension
    {
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            // Color is a struct, so a copy is changed and assigned back; writing color.a on the
            // property itself would not compile.
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        public static void SetAlpha(this Outline outline, float alpha)
        {
            Color color = outline.effectColor;
            color.a = alpha;
            outline.effectColor = color;
        }

        public static void SetAnchoredPositionX(this RectTransform rectTransform, float x)
        {
            rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
        }

        public static void SetAnchoredPositionY(this RectTransform rectTransform, float y)
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
        }
    }
}
