/*
 * Shows one purchasable product in the shop: its icon, description, localized store price and an
 * optional ad-free badge. Setup fills these and positions the icon, and the buy button hands the
 * product identifier back to the shop menu.
 */
using System;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class ShopItemController : MonoBehaviour
    {
        [SerializeField] private Image Icon;
        [SerializeField] private GameObject AdFreeImg;
        [SerializeField] private TMPro.TMP_Text AdFreeText;
        [SerializeField] private TMPro.TMP_Text Description;
        [SerializeField] private TMPro.TMP_Text BuyButtonPrice;

        /// <summary>
        /// Controller and Product are stored by Setup and read by OnClickBuy, so a buy click before
        /// Setup would find them unset.
        /// </summary>
        private ShopMenuController Controller;
        private Product Product;

        public void Setup(Product product, UnityEngine.Purchasing.Product shopProduct,
            ShopMenuController controller, bool playerIsSub, bool tabletMode)
        {
            gameObject.SetActive(true);

            Product = product;
            this.Controller = controller;
            Icon.sprite = ShopMenuController.IconMap[product.Identificador];
            Description.text = product.Descricao;
            // With no store product available, the price label is left empty.
            var price = shopProduct != null ? shopProduct.metadata.localizedPriceString : String.Empty;
            BuyButtonPrice.text = price;
            var iconRect = Icon.GetComponent<RectTransform>();
            // The ad-free badge appears only when the product grants ad-free time and the player
            // is not a subscriber. The icon moves up to make room for the badge.
            if (product.AdFreeTime > 0 && !playerIsSub)
            {
                AdFreeImg.SetActive(true);
                AdFreeText.gameObject.SetActive(true);
                // Setting min and max Y to the same value pins the icon's vertical anchor to a
                // single point, 58.5% of the way up its parent.
                iconRect.anchorMin = new Vector2(iconRect.anchorMin.x, .585f);
                iconRect.anchorMax = new Vector2(iconRect.anchorMax.x, .585f);
                // An AdFreeTime of 3 uses store_offer_no_ads, while 1 uses the singular key; the
                // time is passed in as the format argument.
                if (product.AdFreeTime > 1)
                    AdFreeText.text = String.Format(Localizable.GetTranslation("store_offer_no_ads"),
                        product.AdFreeTime);
                else
                    AdFreeText.text = String.Format(Localizable.GetTranslation("store_offer_no_ads_singular"),
                        product.AdFreeTime);
            }
            else
            {
                AdFreeImg.SetActive(false);
                AdFreeText.gameObject.SetActive(false);
                // Without the badge, the icon sits lower: at 0.56 on tablets and 0.54 otherwise.
                if (tabletMode)
                {
                    iconRect.anchorMin = new Vector2(iconRect.anchorMin.x, .56f);
                    iconRect.anchorMax = new Vector2(iconRect.anchorMax.x, .56f);
                }
                else
                {
                    iconRect.anchorMin = new Vector2(iconRect.anchorMin.x, .54f);
                    iconRect.anchorMax = new Vector2(iconRect.anchorMax.x, .54f);
                }
            }
        }

        public void OnClickBuy()
        {
            // Passes only the identifier of the product stored by Setup.
            Controller.OnClickBuyItem(Product.Identificador);
        }
    }
}
