/*
 * Controls the shop's top bar: a title and the player's coin count, which is refreshed on Awake
 * and whenever the object is enabled. On tablets, the center image and back button sprites,
 * including the pressed sprite, are swapped for tablet versions, and the images are resized to
 * them. The back button defers to ContextManager.
 */
using Velrolia.CodyCross.Service;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class ShopMenuTopController : MonoBehaviour
    {
        /* Unity Editor Reference*/
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text tokensText;
 
        [Header("Layout References")]
        [SerializeField] private Image CenterImage;
        [SerializeField] private Image BackButtonImage;
        [SerializeField] private Image CoinsHolderImage;
        [Header("Ipad Sprites")]
        [SerializeField] private Sprites TabletSprites;

        [System.Serializable]
        struct Sprites
        {
            public Sprite CenterSprite;
            public Sprite BackButtonSprite;
            public Sprite BackButtonPressedSprite;
        }

        void Awake()
        {
            UpdateLayoutIfNecessary();
            UpdateTokens();
        }

        public void SetTitle(string title)
        {
            titleText.text = title;
        }
        
        public void UpdateTokens()
        {
            tokensText.text = PlayerService.GetPlayer().Coins.ToString();
        }

        void UpdateLayoutIfNecessary()
        {
            if (Device.IsTablet)
            {
                CenterImage.sprite = TabletSprites.CenterSprite;
                // SetNativeSize resizes the image to the new sprite's pixel size.
                CenterImage.SetNativeSize();

                BackButtonImage.sprite = TabletSprites.BackButtonSprite;
                BackButtonImage.SetNativeSize();

                // SpriteState is a struct, so it is copied, changed and assigned back. Changing
                // only the copy would leave the button as it was.
                SpriteState spriteState = BackButtonImage.GetComponent<Button>().spriteState;
                spriteState.pressedSprite = TabletSprites.BackButtonPressedSprite;
                BackButtonImage.GetComponent<Button>().spriteState = spriteState;
            }
        }
        
        void OnEnable()
        {
            UpdateTokens();
        }

        public void OnBackClick()
        {
            ContextManager.Back();
        }
    }
}
