/*
 * Highlights a guided-play slot while a power-up is dragged over it, and reports a power-up
 * dropped on it. Each pointer handler reads the dragged object from the event and ignores drags
 * with no object or no PowerUpController. Enter swaps in the power-up sprite and exit restores the
 * normal one. A drop forwards to the assigned JogadaGuiadaController, which must be set in the
 * scene or inspector before any drop.
 */
using Velrolia.CodyCross.Controller.Puzzle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.JogadaGuiada
{
    public class SlotJogadaGuiadaController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler
    {
        [SerializeField]
        private Sprite SpriteNormal; 
        [SerializeField]
        private Sprite SpritePowerup; 

        private Image Image { get; set; }

        public JogadaGuiadaController JogadaGuiadaController;
        
        /// <summary>
        /// Caches the Image on the same GameObject, so the pointer handlers can swap its sprite;
        /// the object must carry an Image component.
        /// </summary>
        private void Awake()
        {
            Image = GetComponent<Image>();
        }

        public void OnDrop(PointerEventData eventData)
        {
            GameObject dragApp = eventData.pointerDrag;

            if (dragApp == null)
            {
                return;
            }
            
            var powerupController = dragApp.GetComponent<PowerUpController>();
            if (powerupController == null)
            {
                return;
            }
            
            // The slot only signals the drop here; whatever the drop means for the guided play is
            // up to JogadaGuiadaController.
            JogadaGuiadaController.OnPowerupDrop();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            GameObject dragApp = eventData.pointerDrag;
            if (dragApp == null)
            {
                return;
            }
            
            var powerupController = dragApp.GetComponent<PowerUpController>();
            if (powerupController == null)
            {
                return;
            }

            // No state is kept, so the sprite simply follows the last enter or exit event seen
            // during a power-up drag.
            Image.sprite = SpritePowerup;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GameObject dragApp = eventData.pointerDrag;
            if (dragApp == null)
            {
                return;
            }
            
            var powerupController = dragApp.GetComponent<PowerUpController>();
            if (powerupController == null)
            {
                return;
            }
            
            Image.sprite = SpriteNormal;
        }
    }
}
