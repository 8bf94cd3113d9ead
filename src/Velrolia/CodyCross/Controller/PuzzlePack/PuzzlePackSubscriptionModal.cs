/*
 * Shows a subscription offer modal in two layouts, a plain subscription offer and an ads variant
 * with a "not now" option, and starts store purchases for three subscription products. A Show
 * overload picks the layout and checks CanSeeModal unless forced. It then fills the discount
 * badges and the trial flag, and RequestProductInfo chooses A or B product ids. If billing already
 * has products, prices are drawn at once; otherwise billing is restarted and OnBillingInitialized
 * or OnBillingInitializedError later makes the modal visible. Clicks log analytics and go through
 * OnProductPurchase, which shows a blocking overlay; the purchase listener callbacks hide that
 * overlay, report to PurchaseCallback and close the modal on success.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Util.Billing;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Loading;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
	public class PuzzlePackSubscriptionModal : BackableMonoBehaviour, IBillingListener
	{
		#region Subscription and State

		[Header("Titles")]
		[SerializeField] GameObject TitleHolder;
		[SerializeField] GameObject OnePartTitle;
		[SerializeField] GameObject TwoPartTitle;

		[Header("Buttons")]
		[SerializeField] GameObject WeeklyButton;
		[SerializeField] GameObject MonthlyButton;
		[SerializeField] GameObject AnnualButton;

		[Header("Bullets")]
		[SerializeField] GameObject FirstBullet;
		[SerializeField] GameObject SecondBullet;
		[SerializeField] GameObject ThirdBullet;

		[Header("Bottom References")]
		[SerializeField] GameObject NotNowAdsButtonHolder;
		[SerializeField] Text NotNowAdsText;

		[Space(10)]
		[SerializeField] FaqPageController FaqPageController;

		public enum ModalType
		{
			NOTSET,
			SUBSCRIPTION,
			ADS_SUBSCRIPTION
		}

		/// <summary>
		/// Layout in use. Show turns NOTSET into SUBSCRIPTION, and UpdateLayoutForModal changes no
		/// title or bullet for NOTSET.
		/// </summary>
		ModalType type;

		public bool Opened { get; private set; }

		public override ContextPriority Priority { get { return ContextPriority.MODAL; } }

		Domain.Pack CurrentPack;

		/// <summary>
		/// Fractions, not percents: 0.25 shows a 25% badge. SetDiscount applies these to the three
		/// buttons on every Show.
		/// </summary>
		float WeeklyDiscount = 0;
		float MonthlyDiscount = 0;
		float AnnuaDiscount = 0;
		/// <summary>
		/// Read from the player in Show before products are requested, because UpdateLayoutForModal
		/// can run within that same call and picks the weekly button texts from it.
		/// </summary>
		bool TrialAvailable = false;

		#endregion

		#region Package implementation

		BillingUtil billing;
		bool purchaseMade;

		/// <summary>
		/// Store-specific ids, reset on each RequestProductInfo; DrawProducts matches products
		/// against them and the click handlers buy by them.
		/// </summary>
		private string SubscriptionWeeklyProductId;
		private string SubscriptionMonthlyProductId;
		private string SubscriptionAnnuallyProductId;

		/// <summary>
		/// Filled by DrawProducts; a product missing from the collection leaves its field at
		/// whatever value it held before.
		/// </summary>
		Product SubscriptionWeeklyProduct;
		Product SubscriptionMonthlyProduct;
		Product SubscriptionAnnuallyProduct;

		/// <summary>
		/// Set only by Show(Action&lt;bool&gt;) and cleared in OnDestroy; invoked with true after a
		/// verified purchase and with false after a failed one.
		/// </summary>
		private Action<bool> PurchaseCallback;

		#endregion

		/// <summary>
		/// Needs a child named DiscountBadge that holds a Text. The fraction is truncated to whole
		/// percent: 0.256 gives 25 and "25% OFF!", while 0.004 gives 0 and the badge is hidden.
		/// </summary>
		void SetDiscount(GameObject button, float discount)
		{
			var discountBadge = button.transform.Find("DiscountBadge").gameObject;
			if ((int)(discount * 100) > 0)
			{
				discountBadge.SetActive(true);
				discountBadge.GetComponentInChildren<Text>().text = string.Format("{0}% OFF!", (int)(discount * 100));
			}
			else
			{
				discountBadge.SetActive(false);
			}
		}

		/// <summary>
		/// Sets titles, bullet texts, the not-now button and price labels for one layout. Each
		/// button needs ButtonContent/TextLeft and ButtonContent/TextRight children. hidePrices is
		/// true only on the billing initialization error path, where no product metadata exists.
		/// </summary>
		private void UpdateLayoutForModal(ModalType modalType, bool hidePrices)
		{
			if (modalType == ModalType.SUBSCRIPTION)
			{
				OnePartTitle.SetActive(true);
				TwoPartTitle.SetActive(false);
				TitleHolder.GetComponent<LayoutElement>().preferredHeight = 150f;

				// The third bullet gets its alternate wording only for players who can be shown
				// interstitials; otherwise it keeps its current text.
				if (AdService.Instance.CanSeeInterstitials())
				{
					ThirdBullet.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_subscription_bullet_3_no_ads");
				}

				NotNowAdsButtonHolder.SetActive(false);
			}
			else if (modalType == ModalType.ADS_SUBSCRIPTION)
			{
				OnePartTitle.SetActive(false);
				TwoPartTitle.SetActive(true);
				TitleHolder.GetComponent<LayoutElement>().preferredHeight = 200f;

				FirstBullet.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_subscription_ads_bullet_1");
				SecondBullet.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_subscription_ads_bullet_2");
				ThirdBullet.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_subscription_ads_bullet_3");

				NotNowAdsButtonHolder.SetActive(true);

				// Until the first ads modal has been seen on the map, the option reads as playing
				// on with ads; after that it reads as not now.
				if (!UserDefaultsService.HasSeenFirstAdSubscriptionModalOnMap())
				{
					NotNowAdsText.text = Localizable.GetTranslation("modal_subscription_ads_play_with_ads");
				}
				else
				{
					NotNowAdsText.text = Localizable.GetTranslation("modal_subscription_ads_not_now_btn");
				}
			}

			var weekText = WeeklyButton.transform.Find("ButtonContent/TextLeft").GetComponent<Text>();
			var weekPriceText = WeeklyButton.transform.Find("ButtonContent/TextRight").GetComponent<Text>();
			var monthPriceText = MonthlyButton.transform.Find("ButtonContent/TextRight").GetComponent<Text>();
			var annualPriceText = AnnualButton.transform.Find("ButtonContent/TextRight").GetComponent<Text>();

			// A free trial puts trial texts on the weekly button even when prices are hidden; the
			// monthly and annual labels follow hidePrices alone.
			if (TrialAvailable)
			{
				weekText.text = Localizable.GetTranslation("modal_subscription_button_1_trial");
				weekPriceText.text = Localizable.GetTranslation("modal_subscription_button_1_trial_time");
				weekPriceText.gameObject.SetActive(true);
			}
			else
			{
				weekText.text = Localizable.GetTranslation("modal_subscription_button_1");

				if (hidePrices)
				{
					weekPriceText.gameObject.SetActive(false);
				}
				else
				{
					weekPriceText.gameObject.SetActive(true);
					// The localized format string takes the store's localized price string as its
					// single argument.
					weekPriceText.text = string.Format(Localizable.GetTranslation("modal_subscription_button_1_price"), SubscriptionWeeklyProduct.metadata.localizedPriceString);
				}
			}

			if (hidePrices)
			{
				monthPriceText.gameObject.SetActive(false);
				annualPriceText.gameObject.SetActive(false);
			}
			else
			{
				monthPriceText.gameObject.SetActive(true);
				annualPriceText.gameObject.SetActive(true);
				monthPriceText.text = string.Format(Localizable.GetTranslation("modal_subscription_button_2_price"), SubscriptionMonthlyProduct.metadata.localizedPriceString);
				annualPriceText.text = string.Format(Localizable.GetTranslation("modal_subscription_button_3_price"), SubscriptionAnnuallyProduct.metadata.localizedPriceString);
			}
		}

		/// <summary>
		/// Static so callers can check before opening. It returns false when the paid-pack group
		/// check fails or the player already subscribes. The ads layout also requires that
		/// interstitials are allowed for this player.
		/// </summary>
		public static bool CanSeeModal(ModalType modalType, Domain.Pack pack = null)
		{
			if (!LanguageService.PacksPagosDisponiveisComGrupoAB())
			{
				return false;
			}
			if (PlayerService.GetPlayer().IsSubscriber())
			{
				return false;
			}
			if (modalType == ModalType.ADS_SUBSCRIPTION && !AdService.Instance.CanSeeInterstitials())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// force skips only CanSeeModal and does not change the layout. In this class, the
		/// GameObject is activated later by DrawProducts or OnBillingInitializedError, once
		/// products are known or have failed to load.
		/// </summary>
		public void Show(bool force = false)
		{
			if (type == ModalType.NOTSET)
			{
				type = ModalType.SUBSCRIPTION;
			}

			if (!force && !CanSeeModal(type, CurrentPack))
			{
				return;
			}

			SetDiscount(WeeklyButton, WeeklyDiscount);
			SetDiscount(MonthlyButton, MonthlyDiscount);
			SetDiscount(AnnualButton, AnnuaDiscount);

			TrialAvailable = PlayerService.GetPlayer().IsFreeTrialAvailable();

			RequestProductInfo();
			base.Show();
			Opened = true;
			// Reset on each opening so that a purchase from an earlier opening is not carried
			// over.
			purchaseMade = false;
		}

		/// <summary>
		/// Always uses the plain subscription layout and clears the pack, so pack-related analytics
		/// get an empty name.
		/// </summary>
		public void Show(Action<bool> purchaseCallback)
		{
			type = ModalType.SUBSCRIPTION;
			PurchaseCallback = purchaseCallback;
			CurrentPack = null;
			Show(false);
		}

		public void ShowFromNoAds(bool force = false)
		{
			type = ModalType.ADS_SUBSCRIPTION;
			CurrentPack = null;
			Show(force);
		}

		public override void Hide()
		{
			base.Hide();
			Opened = false;
			// Fades out over 0.5 seconds, then restores full alpha before deactivating, so the
			// next opening starts opaque.
			GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(() =>
			{
				GetComponent<CanvasGroup>().alpha = 1f;
				gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// Receives a ready collection either straight from RequestProductInfo or from
		/// OnBillingInitialized; products are matched by exact store-specific id.
		/// </summary>
		private void DrawProducts(ProductCollection prodCollection)
		{
			Product[] products = prodCollection.all;
			foreach (var product in products)
			{
				if (product.definition.storeSpecificId.Equals(SubscriptionWeeklyProductId))
				{
					SubscriptionWeeklyProduct = product;
				}
				else if (product.definition.storeSpecificId.Equals(SubscriptionMonthlyProductId))
				{
					SubscriptionMonthlyProduct = product;
				}
				else if (product.definition.storeSpecificId.Equals(SubscriptionAnnuallyProductId))
				{
					SubscriptionAnnuallyProduct = product;
				}
			}

			gameObject.SetActive(true);

			UpdateLayoutForModal(type, false);
		}

		/// <summary>
		/// Unregisters from the shared billing utility so it cannot call back into a destroyed
		/// modal.
		/// </summary>
		private void OnDestroy()
		{
			PurchaseCallback = null;
			if (billing != null)
			{
				billing.RemoveCallbackListener(this);
			}
		}

		#region OnClick

		public void OnClickSubscribeWeek()
		{
			// With no pack, the pack-related analytics events get an empty name.
			string packName = CurrentPack == null ? string.Empty : CurrentPack.Nome;
			if (type == ModalType.ADS_SUBSCRIPTION)
			{
				if (TrialAvailable)
				{
					AnalyticsService.ModalNoAdsSubscriptionFreeTrial();
				}
				else
				{
					AnalyticsService.ModalNoAdsSubscriptionWeekly();
				}
			}
			else
			{
				if (TrialAvailable)
				{
					AnalyticsService.ModalPcSubscriptionFreeTrial(packName);
				}
				else
				{
					AnalyticsService.ModalPcSubscriptionWeekly(packName);
				}
			}

			OnProductPurchase(SubscriptionWeeklyProductId);
		}

		public void OnClickSubscribeMonth()
		{
			string packName = CurrentPack == null ? string.Empty : CurrentPack.Nome;
			if (type == ModalType.ADS_SUBSCRIPTION)
			{
				AnalyticsService.ModalNoAdsSubscriptionMonthly();
			}
			else
			{
				AnalyticsService.ModalPcSubscriptionMonthly(packName);
			}

			OnProductPurchase(SubscriptionMonthlyProductId);
		}

		public void OnClickSubscribeYear()
		{
			string packName = CurrentPack == null ? string.Empty : CurrentPack.Nome;
			if (type == ModalType.ADS_SUBSCRIPTION)
			{
				AnalyticsService.ModalNoAdsSubscriptionAnnual();
			}
			else
			{
				AnalyticsService.ModalPcSubscriptionAnnual(packName);
			}

			OnProductPurchase(SubscriptionAnnuallyProductId);
		}

		public void OnClickClose()
		{
			if (type == ModalType.ADS_SUBSCRIPTION)
			{
				AnalyticsService.ModalNoAdsClose();
			}
			else
			{
				AnalyticsService.ModalPcSubscriptionClose();
			}
			Hide();
		}

		public void OnClickFaq()
		{
			if (type == ModalType.ADS_SUBSCRIPTION)
			{
				AnalyticsService.ModalNoAdsInformation();
			}
			else
			{
				AnalyticsService.ModalPcSubscriptionInformation();
			}

			FaqPageController.LoadFaq(this.transform);
		}

		public void OnClickNotNow()
		{
			if (type == ModalType.ADS_SUBSCRIPTION)
			{
				AnalyticsService.ModalNoAdsContinue("not_now");
			}
			else
			{
				AnalyticsService.ModalPcSubscriptionClose();
			}

			Hide();
		}

		/// <summary>
		/// Back first closes an open FAQ page; only a further back hides the modal.
		/// </summary>
		public override void OnBack()
		{
			if (FaqPageController.gameObject.activeSelf)
			{
				FaqPageController.HideFaq();
			}
			else
			{
				Hide();
			}
		}

		#endregion

		private void RequestProductInfo()
		{
			// The A/B group decides which of two product id sets is offered; price display and
			// purchases both use the chosen set.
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

			billing = GameManager.Instance.GetBillingUtil();
			var collection = billing.RequestProducts();
			// A null collection means billing is not ready. Restart is handed this modal as
			// listener, and drawing continues in OnBillingInitialized or
			// OnBillingInitializedError.
			if (collection == null)
			{
				billing.Restart(this);
			}
			else
			{
				DrawProducts(collection);
			}
		}

		void OnProductPurchase(string productId)
		{
			// This overlay key must match the one hidden in OnPurchaseVerified and
			// OnPurchaseFailed.
			OverlayController.Instance.Show("PuzzlePackSubscriptionModal");
			billing.BuyProductID(productId, this);
		}

		void OnPackProductPurchase(string packProductId, Guid packId)
		{
			OverlayController.Instance.Show("PuzzlePackSubscriptionModal");
			billing.BuyProductID(packProductId, this, packId);
		}

		#region Listener

		public void OnBillingInitialized()
		{
			DrawProducts(billing.RequestProducts());
		}

		public void OnBillingInitializedError(InitializationFailureReason error)
		{
			UpdateLayoutForModal(type, true);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Runs the caller's callback before the overlay and the modal are hidden.
		/// </summary>
		public void OnPurchaseVerified(Product product, bool comprouAlgo)
		{
			purchaseMade = true;
			if (PurchaseCallback != null)
			{
				PurchaseCallback(true);
			}
			OverlayController.Instance.Hide("PuzzlePackSubscriptionModal");
			Hide();
		}

		/// <summary>
		/// The modal stays open so another plan can be chosen; only the overlay is removed.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			if (PurchaseCallback != null)
			{
				PurchaseCallback(false);
			}
			OverlayController.Instance.Hide("PuzzlePackSubscriptionModal");
		}

		#endregion
	}
}
