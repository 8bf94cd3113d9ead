using Velrolia.CodyCross.Controller.MenuBottom;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.MenuBottom
{
    /// <summary>
    /// Shows one of four sprites for a bottom menu tab button. Select and DeSelect choose the
    /// selected or the normal pair, and pointer down and up switch between the pressed and resting
    /// sprite of the current pair.
    /// </summary>
    public class TabButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField]
        private Sprite NormalSprite;
        [SerializeField]
        private Sprite NormalPressedSprite;
        [SerializeField]
        private Sprite SelectedSprite;
        [SerializeField]
        private Sprite SelectedPressedSprite;

        private Image Image { get; set; }
        /// <summary>
        /// Chooses which sprite pair the pointer handlers use, so pressing a selected button shows
        /// the selected pressed sprite.
        /// </summary>
        private bool Selected { get; set; }
        
        private void Awake()
        {
            Image = GetComponent<Image>();
        }
        
        public void Select()
        {
            Selected = true;
            Image.sprite = SelectedSprite;
        }
        
        public void DeSelect()
        {
            Selected = false;
            Image.sprite = NormalSprite;
        }
        
        /// <summary>
        /// Restores the resting sprite of the current pair, whether or not the release happens over
        /// the button.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if(Selected)
            {
                Image.sprite = SelectedSprite;
            }
            else
            {
                Image.sprite = NormalSprite;
            }
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            if(Selected)
            {
                Image.sprite = SelectedPressedSprite;
            }
            else
            {
                Image.sprite = NormalPressedSprite;
            }
        }
    }
}
