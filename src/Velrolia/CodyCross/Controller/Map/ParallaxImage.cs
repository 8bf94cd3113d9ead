/*
 * Moves a map image horizontally as a parallax layer, driven by the map's scroll position. Init
 * records start and end positions, and only the two-argument overload turns parallax on.
 * UpdatePosition maps how far the visible window has travelled across that span to an x offset.
 * The image size comes from the sprite's pixel rect, doubled when low-quality maps are in use.
 */
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Util.Device;

namespace Velrolia.CodyCross.Controller.Map
{
    public class ParallaxImage : MonoBehaviour
    {
        public Vector2 startPosition;
        public Vector2 endPosition;
        public Vector2 imageSize;
        [HideInInspector]
        public RectTransform imageTrans;

        public bool isParallax;
        
        public void Awake()
        {
            getImageProperties();
        }

        public void Init(Vector2 startPosition, Vector2 endPosition)
        {
            this.startPosition = startPosition;
            this.endPosition = endPosition;

            this.getImageProperties();
            this.isParallax = true;

            this.imageTrans.localPosition = startPosition;
        }
        
        public void Init(Vector2 startPosition)
        {
            this.startPosition = startPosition;
            
            this.getImageProperties();
            this.isParallax = false;
        }

        public void getImageProperties()
        {
            if (GetComponent<Image>().sprite != null)
            {
                // With low-quality maps the sprite rect is multiplied by 2, so a 512-wide sprite
                // counts as 1024 wide.
                int imageDivisionFactor = (Device.ShouldUseLowQualityMaps()) ? 2 : 1; 
                this.imageSize = GetComponent<Image>().sprite.rect.size * imageDivisionFactor;
            }

            this.imageTrans = GetComponent<RectTransform>();
        }
        
        /// <summary>
        /// Sums the sprite widths of every Image on this object and its children, giving the x
        /// offset where a following section can begin; y is always zero.
        /// </summary>
        public Vector2 GetNextChildStartPosition()
        {
            float width = 0.0f;
            Image[] imageComponents = GetComponentsInChildren<Image>();
            foreach (Image i in imageComponents)
            {
                if (i.sprite != null)
                {
                    width += i.sprite.rect.width;
                }
            }
            
            return new Vector2(width, 0.0f);
        }

        public void UpdatePosition(float posX, float screenWidth)
        {
            if (!isParallax) return;
            
            float left = posX;
            float right = posX + screenWidth;
            bool isReverse = startPosition.x > endPosition.x;
            
            // While the window [posX, posX + screenWidth] lies wholly before startPosition.x or
            // after endPosition.x, nothing moves and the image keeps its last position.
            if (right < startPosition.x || left > endPosition.x) return;
            // percent runs from 0, when the window's right edge reaches startPosition.x, to 1,
            // when its left edge passes endPosition.x. For example, start 0, end 1000, width 500
            // and posX 0 give 500 / 1500 ≈ 0.33. With a 400-wide image, x = 0 + 0.33 × 600 = 200.
            float percent = (right - startPosition.x) / Mathf.Abs(endPosition.x - startPosition.x + screenWidth);
            
            float x = startPosition.x + percent * (endPosition.x - startPosition.x - imageSize.x);
            float y = startPosition.y + percent * (endPosition.y - startPosition.y - imageSize.y);

            // Only x is applied; the image keeps its current local y.
            y = imageTrans.localPosition.y;

            imageTrans.localPosition = new Vector2(x, y);
        }
    }
}
