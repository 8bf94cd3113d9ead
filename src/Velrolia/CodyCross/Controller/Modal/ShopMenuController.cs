/*
 * Runs the in-game shop modal. Start picks a phone or tablet layout and chooses the subscription
 * product ids from the A/B group. It then asks billing for store products; if there are none yet
 * it restarts billing with this controller as listener, or shows the internet error when offline.
 * BuildShopItems lays out the token packs and subscription prices, and sets up the social reward
 * items once Facebook is initialized. Purchases go through OnProductPurchase to BillingUtil, whose
 * callbacks close the shop or clear the purchase state. Closing runs Hide, then Unload, which
 * fades the modal out and destroys its GameObject.
 */
using System;
using System.Collections.Generic;
using Velrolia.CodyCross;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Controller.Modal.Subscription;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Service.Model;
using Velrolia.CodyCross.Util.Billing;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Product = UnityEngine.Purchasing.Product;
using Device = Velrolia.CodyCross.Util.Device.Device;

// ReSharper disable once CheckNamespace

namespace Velrolia.CodyCross.Controller.Modal
{
	/// <summary>
	/// Implements the billing listener so that Billing.Restart and BuyProductID can report back
	/// here, and the subscription modal listener so that a purchase made there closes this shop.
	/// </summary>
	public class ShopMenuController : BackableMonoBehaviour, IBillingListener, IModalSubscriptionPurchaseListener
	{
	    /// <summary>
	    /// Its parent's width is read once as FullWidth, and it is inset on tablets. Its own
	    /// CanvasGroup is faded in separately from the root in Show.
	    /// </summary>
	    [SerializeField]
	    private RectTransform MainContainer;
      
		    
	    [SerializeField]
	    private ShopMenuTopController ShopMenuTop;
        
	    /// <summary>
	    /// Turned on in Hide just before Unload starts the fade-out.
	    /// </summary>
	    [SerializeField]
	    private GameObject InputBlocker;

	    [SerializeField]
	    private FaqPageController FaqPageController;
        
	    [SerializeField]
	    private GameObject InternetErrorContainer;
        
	    [SerializeField]
	    private GameObject LoadingSpinner;

		[SerializeField]
		private GameObject RestorePurchaseSection;

	    /// <summary>
	    /// Kept hidden until BuildShopItems runs or the internet error is shown. On tablets its top
	    /// padding is set to 100.
	    /// </summary>
	    [SerializeField]
	    private GameObject ShopItensContainer;
	    

	    
	    /// <summary>
	    /// The Tablet variants are used instead of the phone ones whenever TabletMode is true.
	    /// </summary>
	    [Header("Prefabs")]
	    [SerializeField]
	    private GameObject FreeTokensShopItemPrefab;
		[SerializeField]
	    private GameObject TabletFreeTokensShopItemPrefab;
	    [SerializeField]
	    private GameObject TokensShopItemPrefab;
	    [SerializeField]
	    private GameObject TabletTokensShopItemPrefab;
		[SerializeField]
		private GameObject PromoButtonPrefab;
		
	    [Header("Holders")]
	    [SerializeField]
	    private RectTransform PromoSubscriptionButtonHolder;

	    /// <summary>
	    /// Only checked for null in OnBillingInitialized; items are placed in the two token line
	    /// holders.
	    /// </summary>
	    [SerializeField]
	    private RectTransform[] ProductHolders;

	    /// <summary>
	    /// Receives the free tokens item, if one is shown, and then token packs until it has three
	    /// children. Further packs go to TokensLineHolder2nd, and any pack after both rows are full
	    /// is not instantiated.
	    /// </summary>
	    [SerializeField]
	    private RectTransform TokensLineHolder1st;
	    
	    [SerializeField]
	    private RectTransform TokensLineHolder2nd;
	    
	    [SerializeField]
	    private TMP_Text GetTokensFooter;

		[SerializeField]
		private GameObject PremiumAccessContainer;

	    [SerializeField]
	    private TMP_Text WeeklyInfoText;

	    [SerializeField]
	    private TMP_Text MonthlyInfoText;

	    [SerializeField]
	    private TMP_Text AnnualInfoText;

	    [SerializeField]
	    private TMP_Text WeeklyBtnText;

	    [SerializeField]
	    private TMP_Text MonthlyBtnText;

	    [SerializeField]
	    private TMP_Text AnnualBtnText;

	    [SerializeField]
	    private TMP_Text TrialDetailsText;
	    
	    /// <summary>
	    /// Assigned in Start from the A/B group. Used to find the subscription products by
	    /// storeSpecificId and as the ids bought by the three subscription buttons.
	    /// </summary>
	    private string SubscriptionWeeklyProductId;
	    private string SubscriptionMonthlyProductId;
	    private string SubscriptionAnnuallyProductId;
	    /// <summary>
	    /// Read once in Start; it decides whether the weekly subscription shows trial texts or a
	    /// price.
	    /// </summary>
	    private bool TrialAvailable;
		
		[SerializeField]
		private ShopFacebookItemController FacebookConnectItemController;

		[SerializeField]
		private ShopFacebookItemController FacebookInviteItemController;

		[SerializeField]
		private ShopFacebookItemController FacebookShareItemController;

	    private BillingUtil Billing;

		/// <summary>
		/// Set when an app invite starts. If the app regains focus before the invite callback has
		/// cleared it, OnApplicationFocus re-enables the invite button.
		/// </summary>
		private bool FacebookInviteInit;

		/// <summary>
		/// True only for devices that are both tablet and wide.
		/// </summary>
		private bool TabletMode;
		/// <summary>
		/// Width of MainContainer's parent at Start. On tablets 6.5% of it is cut from each side;
		/// for example, a width of 1000 gives a 65 unit inset on the left and right.
		/// </summary>
		private float FullWidth;

		/// <summary>
		/// Set by a verified store purchase or a subscription-modal purchase. While false, Unload
		/// may show the daily invite friends prompt.
		/// </summary>
		public bool PurchaseMade { get; internal set; }

		public override ContextPriority Priority { get { return ContextPriority.MODAL; } }
    
		// Use this for initialization
		private void Start ()
		{
			// Must be known before the insets and prefab choices below, which all depend on it.
			TabletMode = Device.IsTablet && Device.IsWide;

			// Fills the static IconMap from the serialized sprites before any shop item is built.
			PopulateIconMap();

			FullWidth = MainContainer.parent.GetComponent<RectTransform>().rect.width;
			if (TabletMode)
			{
				MainContainer.offsetMin = new Vector2(FullWidth*0.065f, MainContainer.offsetMin.y);
				MainContainer.offsetMax = new Vector2(-FullWidth*0.065f, MainContainer.offsetMax.y);
				ShopItensContainer.GetComponent<VerticalLayoutGroup>().padding.top = 100;
			}
			
			TrialAvailable = PlayerService.GetPlayer().IsFreeTrialAvailable();
			// Restore purchases is offered only where LanguageService reports paid packs as
			// available.
			RestorePurchaseSection.SetActive(LanguageService.PacksPagosDisponiveis());
			InternetErrorContainer.SetActive(false);
			// The spinner stays on until the spinner fade in BuildShopItems completes or the error
			// layout replaces it.
			LoadingSpinner.SetActive(true);
			ShopItensContainer.SetActive(false);
			Billing = GameManager.Instance.GetBillingUtil();
	        	    
			if (GrupoABService.UseUSSubscriptionPrices())
			{
				SubscriptionWeeklyProductId = BillingUtil.kSubscriptionWeeklyA;
				SubscriptionMonthlyProductId = BillingUtil.kSubscriptionMonthlyA;
				SubscriptionAnnuallyProductId = BillingUtil.kSubscriptionAnnualA;
			}
			else
			{
				SubscriptionWeeklyProductId = BillingUtil.kSubscriptionWeeklyB;
				SubscriptionMonthlyProductId = BillingUtil.kSubscriptionMonthlyB;
				SubscriptionAnnuallyProductId = BillingUtil.kSubscriptionAnnualB;
			}
	    
	        // A null collection means the store products are not available yet. When online,
	        // Restart will call OnBillingInitialized or OnBillingInitializedError on this
	        // controller later.
	        ProductCollection products = Billing.RequestProducts();
	        if (products == null)
	        {
		        if (InternetService.Instance.HasInternet())
		        {
			        Billing.Restart (this);
		        }
		        else
		        {
			        ActivateInternetErrorLayout ();
		        }
	        }
	        else
	        {
		        BuildShopItems (products);
	        }
		}

		/// <summary>
		/// Inspector-assigned icons for the five token packs. Clear nulls them when the controller
		/// is destroyed.
		/// </summary>
		[Serializable]
	    public struct Sprites
	    {
		    public Sprite tokens_1;
		    public Sprite tokens_2;
		    public Sprite tokens_3;
		    public Sprite tokens_4;
		    public Sprite tokens_5;

		    public void Clear()
			{
				tokens_1 = null;
				tokens_2 = null;
				tokens_3 = null;
				tokens_4 = null;
				tokens_5 = null;
		    }
	    }

	    public Sprites IconSprites;
	    /// <summary>
	    /// Static, so it is shared by every instance. It is rebuilt on each Start and emptied in
	    /// OnDestroy.
	    /// </summary>
	    public static Dictionary<string, Sprite> IconMap;
        
        /// <summary>
        /// Keys are the token pack identifiers 1 to 5, each paired with the matching serialized
        /// sprite.
        /// </summary>
        private void PopulateIconMap()
        {
	        Sprites icons = IconSprites;
	        IconMap = new Dictionary<string, Sprite>
	        {
		        {"codycross.tokens.pack.1", icons.tokens_1},
		        {"codycross.tokens.pack.2", icons.tokens_2},
		        {"codycross.tokens.pack.3", icons.tokens_3},
		        {"codycross.tokens.pack.4", icons.tokens_4},
		        {"codycross.tokens.pack.5", icons.tokens_5},
	        };
        }

        private void ActivateInternetErrorLayout ()
        {
            InternetErrorContainer.SetActive (true);
            LoadingSpinner.SetActive (false);
            ShopItensContainer.SetActive (false);
        }
        
        /// <summary>
        /// Token packs come from ProductService.ListTokens. Each one is matched to its store
        /// product through WithID on its Identificador, while prodCollection.all supplies the
        /// subscription products.
        /// </summary>
        private void BuildShopItems (ProductCollection prodCollection)
        {
            List<Domain.Product> productList = ProductService.ListTokens();
	        Product[] assinaturasProduct = prodCollection.all;
            
	        int productListCount = productList.Count;
            ShopItensContainer.SetActive(true);
			CanShowButtonForPlcmtFreeTokensResult free = AdService.Instance.CanShowButtonForPlacementFreeTokens();
			// The free tokens item goes into the first row, so when it is shown only two packs fit
			// there.
			if (free.CanSeePlacement)
			{
				FreeRewardController freeTokenItem;
				if(TabletMode)
				{
					freeTokenItem = Instantiate(TabletFreeTokensShopItemPrefab, TokensLineHolder1st).GetComponent<FreeRewardController>();
				}
				else
				{
					freeTokenItem = Instantiate(FreeTokensShopItemPrefab, TokensLineHolder1st).GetComponent<FreeRewardController>();
				}
				freeTokenItem.Setup(true, ShopMenuTop);
			}

			GameObject TokensPrefabToSet = TabletMode ? TabletTokensShopItemPrefab : TokensShopItemPrefab;
			
			// Example with the free item and six packs: packs 1 and 2 fill the first row, packs 3
			// to 5 fill the second, and pack 6 is not instantiated. Instantiate parents the item
			// at once, so childCount grows on each pass.
			for (var i = 0; i < productListCount; i++)
	        {
		        if(TokensLineHolder1st.childCount < 3)
		        {
			        ShopItemController shopItemController = Instantiate(TokensPrefabToSet, TokensLineHolder1st).GetComponent<ShopItemController>();
			        shopItemController.Setup(productList[i], prodCollection.WithID(productList[i].Identificador), this, PlayerService.GetPlayer().IsSubscriber(), TabletMode);
		        }else if(TokensLineHolder2nd.childCount < 3)
		        {
			        ShopItemController shopItemController = Instantiate(TokensPrefabToSet, TokensLineHolder2nd).GetComponent<ShopItemController>();
			        shopItemController.Setup(productList[i], prodCollection.WithID(productList[i].Identificador), this, PlayerService.GetPlayer().IsSubscriber(), TabletMode);
		        }
		        
	        }
			
			///Setup padding and space based on a set of pixels calcutated by resolution from the prototype phone
			HorizontalLayoutGroup Tlh1stHLG = TokensLineHolder1st.GetComponent<HorizontalLayoutGroup>();
			HorizontalLayoutGroup Tlh2ndHLG = TokensLineHolder2nd.GetComponent<HorizontalLayoutGroup>();
			
			// The item width is read from the prefab's RectTransform and the container width from
			// MainContainer.
			float tokenItemWidth = TokensPrefabToSet.GetComponent<RectTransform>().rect.width;
			float containerWidth = MainContainer.GetComponent<RectTransform>().rect.width;
			
			// firstLine is the width left over after three items. Example on a phone: a container
			// of 1000 with items of 250 gives 250, so spacing is (int)82.5 = 82 and the left
			// padding is 40, which leaves 46 on the right. The int casts truncate.
			float firstLine = containerWidth - (tokenItemWidth * 3); // first line with 3 (THREE) items per line on idle
			
			if (TabletMode)
			{
				Tlh1stHLG.spacing = (int)(firstLine * 0.287); // FOR TABLET RESOLUTION
				Tlh2ndHLG.spacing = (int)(firstLine * 0.287); // FOR TABLET RESOLUTION
				Tlh1stHLG.padding.left = (int)(firstLine * 0.212); // FOR TABLET RESOLUTION
				Tlh2ndHLG.padding.left = (int)(firstLine * 0.212); // FOR TABLET RESOLUTION
				
				GetTokensFooter.margin = new Vector4(containerWidth*0.05f, 0, containerWidth*0.05f, 0);
			}
			else
			{
				Tlh1stHLG.spacing = (int)(firstLine * 0.33); // FOR ALL OTHER RESOLUTION
				Tlh2ndHLG.spacing = (int)(firstLine * 0.33); // FOR ALL OTHER RESOLUTION
				Tlh1stHLG.padding.left = (int)(firstLine * 0.16); // FOR ALL OTHER RESOLUTION
				Tlh2ndHLG.padding.left = (int)(firstLine * 0.16); // FOR ALL OTHER RESOLUTION
				
				GetTokensFooter.margin = new Vector4(containerWidth*0.0825f, 0, containerWidth*0.0825f, 0);
			}
			
			// Subscribers do not see the footer.
			GetTokensFooter.gameObject.SetActive(PlayerService.GetPlayer().IsSubscriber() == false);

		    // The subscription block is hidden for subscribers, or when paid packs are not
		    // available for the language and A/B group.
		    if (PlayerService.GetPlayer().IsSubscriber() || LanguageService.PacksPagosDisponiveisComGrupoAB() == false)
			{
				PremiumAccessContainer.SetActive(false);
			}
			else
			{
				Product weekly = null;
				Product monthly = null;
				Product annual = null;
				// Products are matched by storeSpecificId, not definition.id, against the ids
				// chosen in Start.
				foreach (var product in assinaturasProduct)
				{
					if (product.definition.storeSpecificId.Equals(SubscriptionWeeklyProductId))
					{
						weekly = product;
					} 
					else if (product.definition.storeSpecificId.Equals(SubscriptionMonthlyProductId))
					{
						monthly = product;
					}
					else if (product.definition.storeSpecificId.Equals(SubscriptionAnnuallyProductId))
					{
						annual = product;
					}
				}

				// All three products must be found. Otherwise the block is hidden, and the price
				// formatting below never reads a null product.
				if (weekly == null || monthly == null || annual == null)
				{
					PremiumAccessContainer.SetActive(false);
				}
				else
				{
					MonthlyInfoText.text = Localizable.GetTranslation("modal_subscription_button_2");
					AnnualInfoText.text = Localizable.GetTranslation("modal_subscription_button_3");
					// With a trial, the weekly button shows trial texts, and each info text gets a
					// smaller second line with that plan's token amount from the global settings.
					// Apostrophes are stripped from the combined text.
					if (TrialAvailable)
					{
						GlobalSettings settings = ConfigService.GetGlobalSettings();
						WeeklyInfoText.text = Localizable.GetTranslation("modal_subscription_button_1_trial") +
						                      "\n<size=62.5%>" + String.Format(Localizable.GetTranslation("full_subs_shop_free_tokens"), settings.SubscriptionWeeklyTokenAmount) + "</size>";
						WeeklyInfoText.text = WeeklyInfoText.text.Replace("'", string.Empty);
						WeeklyBtnText.text = Localizable.GetTranslation("modal_subscription_button_1_trial_time");

						MonthlyInfoText.text += "\n<size=62.5%>" + String.Format(Localizable.GetTranslation("full_subs_shop_free_tokens"), settings.SubscriptionMonthlyTokenAmount) + "</size>";
						MonthlyInfoText.text = MonthlyInfoText.text.Replace("'", string.Empty);

						AnnualInfoText.text += "\n<size=62.5%>" + String.Format(Localizable.GetTranslation("full_subs_shop_free_tokens"), settings.SubscriptionAnnualTokenAmount) + "</size>";
						AnnualInfoText.text = AnnualInfoText.text.Replace("'", string.Empty);
					}
					else
					{
						WeeklyInfoText.text = Localizable.GetTranslation("modal_subscription_button_1");
						WeeklyBtnText.text = String.Format(Localizable.GetTranslation("modal_subscription_button_1_price"), weekly.metadata.localizedPriceString);
						// Without a trial the details line is hidden, although its text is still
						// filled below.
						TrialDetailsText.gameObject.SetActive(false);
					}
					TrialDetailsText.text = String.Format(Localizable.GetTranslation("full_subs_weekly_detail"), weekly.metadata.localizedPriceString);
					MonthlyBtnText.text = String.Format(Localizable.GetTranslation("modal_subscription_button_2_price"), monthly.metadata.localizedPriceString);
					AnnualBtnText.text = String.Format(Localizable.GetTranslation("modal_subscription_button_3_price"), annual.metadata.localizedPriceString);
				}
			}
	        
	        
			// Deferred until Facebook is initialized. The connect item is checked if the user is
			// logged in. The invite item is clickable only while a cached app invite is active and
			// is checked otherwise. The share item is checked once its achievement is claimed. The
			// connect and share items get click handlers whether or not they are checked.
			System.Action showFreeTokenSection = () =>
			{
				Domain.Achievement achievement = AchievementService.FindByIdentificador("achievement.facebookconnect");
				string facebookConnectAmount = achievement.CoinsReward + " " + Localizable.GetTranslation("store_free_tokens");
				FacebookConnectItemController.Setup(facebookConnectAmount, achievement.Descricao, this, false, string.Empty);
				FacebookConnectItemController.SetOnClick(OnFacebookConnect);
				if (FacebookService.IsLoggedIn)
				{
					FacebookConnectItemController.ShowCheck();
				}

				int inviteAmount = ConfigService.GetGlobalSettings().FacebookAppInviteCoinsReward;
				string inviteDescription = String.Format(Localizable.GetTranslation("store_invite_text_android"), inviteAmount);
				inviteDescription = inviteDescription.Replace("'", string.Empty);
				FacebookInviteItemController.Setup(inviteAmount + " " + Localizable.GetTranslation("store_free_tokens"), Localizable.GetTranslation("store_invite"), this, true, inviteDescription);
				PlayerAppInvite playerAppInvite = ShareService.GetAppInviteFromCache();
				if (playerAppInvite != null && playerAppInvite.Active)
				{
					FacebookInviteItemController.SetOnClick(OnFacebookInvite);
				}
				else
				{
					FacebookInviteItemController.ShowCheck();
				}

				achievement = AchievementService.FindByIdentificador("achievement.facebookshare");
				string facebookShareAmount = achievement.CoinsReward + " " + Localizable.GetTranslation("store_free_tokens");
				FacebookShareItemController.Setup(facebookShareAmount, achievement.Descricao, this, false, string.Empty);
				FacebookShareItemController.SetOnClick(OnFacebookShare);
				if (achievement.Claimed)
				{
					FacebookShareItemController.ShowCheck();
				}
			};

			if (!FacebookService.IsInitialized)
			{
				FacebookService.Initialize(() =>
				{
					showFreeTokenSection();
				});
			}
			else
			{
				showFreeTokenSection();
			}
			
			// The spinner image fades over 0.4 s; only then are the spinner and the error
			// container hidden.
			LoadingSpinner.GetComponentInChildren<Image>().DOFade(0f, 0.4f).OnComplete(() =>
			{
				LoadingSpinner.SetActive(false);
				InternetErrorContainer.SetActive(false);
			});
	        
        }

		/// <summary>
		/// The root fades in over 0.75 s. At that point the overlay is hidden, the scene below is
		/// deactivated, and the content fades in over another 0.75 s. Input is enabled only at 1.5
		/// s, after both fades.
		/// </summary>
		public override void Show()
		{
			base.Show();

			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;
			canvasGroup.interactable = false;
			CanvasGroup contentCanvasGroup = MainContainer.GetComponent<CanvasGroup>();
			contentCanvasGroup.alpha = 0;

			gameObject.SetActive(true);

			Sequence sequence = DOTween.Sequence();
			sequence.Insert(0, canvasGroup.DOFade(1, 0.75f));
			sequence.InsertCallback(0.75f, () =>
			{
				OverlayController.Instance.Hide("modal_menu_manager");
				SceneController.Current.DeactivateScene();
				contentCanvasGroup.DOFade(1, 0.75f);
			});
			
			sequence.InsertCallback(1.5f, () =>
			{
				canvasGroup.interactable = true;
			});
			
			AnalyticsService.CrashlyticsLog("[MODAL] Load called for Shop");
			
			SceneController.Current.OnModalMenuOpened();
		}

		/// <summary>
		/// True from OnProductPurchase until a purchase result arrives. While it is set, regaining
		/// focus leaves the purchase overlay up.
		/// </summary>
		bool Purchasing { get; set; }

		void OnApplicationFocus(bool focus)
		{
			if (focus)
			{
				if (!Purchasing)
				{
					OverlayController.Instance.Hide("ShopMenuController");
				}

				if (FacebookInviteInit)
				{
					FacebookInviteInit = false;
					FacebookInviteItemController.EnableButton();
				}
			}
		}

		public void OnClickBuyItem(string productId)
		{
			OnProductPurchase (productId);
		}

		/// <summary>
		/// Shared by the token items, through OnClickBuyItem, and the three subscription buttons.
		/// The flag and overlay are set before BuyProductID so that the result callbacks can clear
		/// them.
		/// </summary>
		private void OnProductPurchase(string productId)
		{
			Purchasing = true;
			OverlayController.Instance.Show("ShopMenuController");
			SoundManager.Instance.PlayClickSound ();
			Billing.BuyProductID (productId, this);
		}

		public void OnClickWeekly()
		{
			OnProductPurchase (SubscriptionWeeklyProductId);
		}

		public void OnClickMonthly()
		{
			OnProductPurchase (SubscriptionMonthlyProductId);
		}

		public void OnClickAnnual ()
		{
			OnProductPurchase (SubscriptionAnnuallyProductId);
		}

		/// <summary>
		/// Reached after Billing.Restart. Products are requested again, now that billing reports it
		/// is initialized.
		/// </summary>
		public void OnBillingInitialized ()
		{
			if (ProductHolders == null)
			{
				return;
			}

			BuildShopItems (Billing.RequestProducts ());
		}

		public void OnBillingInitializedError (InitializationFailureReason error)
		{
			ActivateInternetErrorLayout ();
		}

		/// <summary>
		/// Refreshes the token counters and marks the purchase. When the second argument is true,
		/// it logs analytics by pack id with the localized price and currency, and logs
		/// subscriptions by the prefix in their id. In every case the shop is then closed.
		/// </summary>
		public void OnPurchaseVerified (Product product, bool comprouAlgo)
		{
			GameManager.Instance.UpdateMenuTopTokens ();
			ShopMenuTop.UpdateTokens ();

			PurchaseMade = true;

			if (comprouAlgo)
			{
				AnalyticsService.ShopPlan();
				if(product.definition.id.Equals(BillingUtil.kTokensPack1))
				{
					AnalyticsService.ShopPlanTier1(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
				}
				else if (product.definition.id.Equals(BillingUtil.kTokensPack2))
				{
					AnalyticsService.ShopPlanTier2(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
				}
				else if (product.definition.id.Equals(BillingUtil.kTokensPack3))
				{
					AnalyticsService.ShopPlanTier3(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
				}
				else if (product.definition.id.Equals(BillingUtil.kTokensPack4))
				{
					AnalyticsService.ShopPlanTier4(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
				}
				else if (product.definition.id.Equals(BillingUtil.kTokensPack5))
				{
					AnalyticsService.ShopPlanTier5(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
				}else if (product.definition.id.Contains(BillingUtil.kSubscriptionPrefix))
				{
					AnalyticsService.ModalSubsStore();
				}
			}

			HideAfterPurchase ();
		}

		/// <summary>
		/// The shop stays open. The overlay is removed after 1 s and a new purchase can start.
		/// </summary>
		public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
		{
			OverlayController.Instance.HideDelayed(1f, "ShopMenuController");
			Purchasing = false;
		}

		/// <summary>
		/// Closes the shop first and then restarts the game through GameManager.
		/// </summary>
		public void OnModalSubscriptionPurchase(ModalSubscriptionController.ModalSubscriptionType type)
		{
			PurchaseMade = true;
			HideAfterPurchase();
			
			GameManager.Instance.Restart();
		}

		/// <summary>
		/// Hide starts Unload, which destroys this object after its fade. The overlay is removed
		/// after a 1 s delay.
		/// </summary>
		private void HideAfterPurchase()
		{
			Hide ();
			Purchasing = false;
			OverlayController.Instance.HideDelayed(1f,"ShopMenuController");
		}

		/// <summary>
		/// The overlay covers the shop during login. On success the reward is claimed, and once its
		/// modal is shown the overlay is removed, the bottom menu is reloaded and the item is
		/// checked.
		/// </summary>
		public void OnFacebookConnect()
		{
			AnalyticsService.ShopFacebookLogin ();
			OverlayController.Instance.Show ("ShopMenuController");
			FacebookService.Login ((success, errorMessage) =>
			{
				if (success)
				{
					CollectModalManager.Instance.ClaimAndShow(ClaimType.FACEBOOK_LOGIN, onShown =>
					{
						OverlayController.Instance.Hide("ShopMenuController");
						GameManager.Instance.ReloadMenuBottom();
						FacebookConnectItemController.ShowCheck();
					});
				}
				else
				{
					OverlayController.Instance.Hide ("ShopMenuController");
				}
			});
		}

		/// <summary>
		/// The button stays disabled until the invite callback returns, or until the app regains
		/// focus while FacebookInviteInit is still set.
		/// </summary>
		public void OnFacebookInvite()
		{
			AnalyticsService.ShopFacebookInvite ();
			FacebookInviteInit = true;
			OverlayController.Instance.Show ("ShopMenuController");
			FacebookInviteItemController.DisableButton ();
			ShareService.AppInvite ((success) =>
			{
				FacebookInviteInit = false;
				FacebookInviteItemController.EnableButton ();
				OverlayController.Instance.Hide ("ShopMenuController");
			});
		}

		/// <summary>
		/// The overlay is removed on any result. On success the share reward is claimed and the
		/// item is checked.
		/// </summary>
		public void OnFacebookShare()
		{
			AnalyticsService.ShopFacebookShare ();
			OverlayController.Instance.Show ("ShopMenuController");
			FacebookService.ShareApp ((success) =>
			{
				OverlayController.Instance.Hide ("ShopMenuController");
				if (success)
				{
					CollectModalManager.Instance.ClaimAndShow(ClaimType.FACEBOOK_SHARE, onShown =>
					{
						FacebookShareItemController.ShowCheck();
					});
				}
				else
				{
					
					OverlayController.Instance.Hide ("ShopMenuController");
				}
			});
		}

		public void OnRestorePurchases()
		{
			Billing.RestoreSubscriptions (null, true);
		}

		/// <summary>
		/// With reactivateScene the scene below is reactivated and its token display refreshed.
		/// OnDestroy is called here to clear the icons and detach from billing. It runs again when
		/// Unity destroys the object at the end of the fade.
		/// </summary>
		public void Unload(bool reactivateScene)
		{
			base.Hide();
			SoundManager.Instance.DoFadeOut();
			SoundManager.Instance.SwitchToPreviousMusic ();

			if (reactivateScene)
			{
				SceneController.Current.ActivateScene();
				SceneController.Current.OnModalMenuClosed();
				
				GameManager.Instance.UpdateMenuTopTokens ();
			}

			OnDestroy ();

			// The invite friends prompt appears at most once per calendar day when nothing was
			// bought. The day is compared as a dd/MM/yyyy string with the stored one and saved
			// before the prompt is shown.
			if (!PurchaseMade)
			{
				if (DateTime.Now.ToString ("dd/MM/yyyy") !=
				    UserDefaultsService.GetLastDateInviteFriendsModalWasViewed ())
				{
					UserDefaultsService.SetLastDateInviteFriendsModalWasViewed (
						DateTime.Now.ToString (
							"dd/MM/yyyy"));
					AlertModalManager.Instance.ShowInviteFriends ();
				}
			}
			
			AnalyticsService.ShopClose ();
				
			// The root fades out from full alpha over 0.75 s, with input disabled, before the
			// GameObject is destroyed.
			var canvasGroup = GetComponent<CanvasGroup> ();
			canvasGroup.alpha = 1;
			canvasGroup.interactable = false;
			var sequence = DOTween.Sequence ();
			sequence.Insert (0, canvasGroup.DOFade (0f, 0.75f));
			sequence.InsertCallback (0.75f, () =>
			{
				Destroy (gameObject);
			});
			sequence.Play ();
		}

		public void OnClickFaq()
		{
			FaqPageController.LoadFaq(transform);
		}
	    
	    #region IBackable implementation
	    /// <summary>
	    /// Enables the input blocker and unloads with scene reactivation.
	    /// </summary>
	    public void Hide()
	    {
			InputBlocker.SetActive(true);
			Unload(true);
	    }
	    /// <summary>
	    /// An open FAQ page is closed, and the shop is closed too in the same call.
	    /// </summary>
	    public override void OnBack()
	    {
		    AnalyticsService.CrashlyticsLog("[MODAL] OnActionBarBackClick with ModalTemplateController open. Scene: ", SceneController.Current);
		    AnalyticsService.CrashlyticsLog("[MODAL] Back called for Shop");
		    
		    if(FaqPageController.gameObject.activeSelf)
		    {
			    FaqPageController.HideFaq ();
		    }
		    Hide();
	    }
	    #endregion
	    
	    
	    /// <summary>
	    /// Clears the static IconMap shared by all instances and removes this controller from
	    /// billing so no later callbacks reach it.
	    /// </summary>
	    private void OnDestroy()
	    {
		    IconSprites.Clear ();

			if (IconMap != null)
			{
				IconMap.Clear ();
			}

			if (Billing != null)
			{
				Billing.RemoveCallbackListener (this);
			}
		}
	}
}
