/*
 * Runs the pack collection screen. Init sets the title and music, then loads the collections and
 * pack progress. The load callback builds a progress map keyed by pack id, one pack list row per
 * collection, a subscribe or promo button for non-subscribers and an optional now-playing row, and
 * then marks the scene ready. A pack click either opens the subscription modal or loads the pack
 * scene. A successful purchase removes the subscribe button while every row plays its unlock
 * animation.
 */
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.MenuTop;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Controller.Modal.Subscription;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
	public class PuzzlePackCollectionSceneController : SceneController<PuzzlePackCollectionSceneData>, IModalSubscriptionPurchaseListener
	{
		private const int SUBSCRIBE_BUTTON_INDEX = 3;

		[Header("References")] 
		[SerializeField] private MenuTopController menuTopController;
		[SerializeField] private ScrollRect MainScroll;
		[SerializeField] private GameObject ScrollContent;
		[SerializeField] private GameObject Collection;
		[SerializeField] private RectTransform SubscriptionButtonHolder;
		[SerializeField] private Button SubscribeButton;
		[SerializeField] private GameObject SubscribeButtonBadge;

		[Header("Prefabs")] 
		public PackListController PackListPrefab;
		public GameObject PackScrollViewPrefab;
		[SerializeField] private GameObject PromoButtonPrefab;

		[Header("Debug")] 
		public GameObject DebugBtnPayAnimation;

		/// <summary>
		/// Set after the first click that starts a scene load, so further clicks do nothing while
		/// the load runs.
		/// </summary>
		private bool hasClickedPack = false;
		private bool ShouldShowCollection;
		private List<PackListController> PackListControllers;

		void Start()
		{
		}

		public override void Init(PuzzlePackCollectionSceneData data)
		{
			menuTopController.SetTitle(Localizable.GetTranslation("pack_content_title"));

			PackListControllers = new List<PackListController>();

			SoundManager.Instance.SwitchMusic(SoundManager.Musics.MAPS, true);

			// Everything below runs inside the load callback, so the list is built only after the
			// data arrives.
			PuzzleService.CarregarPackCollections((puzzlePackCollections, puzzlePackProgress) => {
				if (puzzlePackCollections.Count <= 0) {
					// When there are no collections, the no-internet modal appears: back leaves
					// the scene, and retry reruns Init with the same data object.
					AlertModalManager.Instance.ShowNoInternetModal(OnBack, () => Init(data), ErrorCode.PUZZLEPACKCOLL_NOCOLLECTIONS);
					return;
				}

				Dictionary<Guid, PackProgresso> packProgressById = new Dictionary<Guid, PackProgresso>();
				foreach (PackProgresso packProgresso in puzzlePackProgress) {
					// Add throws on a duplicate pack id, so each pack must appear only once in the
					// progress list.
					packProgressById.Add(packProgresso.Pack, packProgresso);
				}

				foreach (PackCollection collection in puzzlePackCollections) {
					PackListController packListCObj = Instantiate(PackListPrefab);
					packListCObj.transform.SetParent(ScrollContent.transform);
					packListCObj.transform.localScale = Vector3.one;
					packListCObj.Init(this, collection, false, packProgressById, MainScroll);
					PackListControllers.Add(packListCObj);
				}

				Player player = PlayerService.GetPlayer();
				if (!player.IsSubscriber()) {
					// The holder goes to sibling index 3 among the scroll content's children, or
					// index 4 when ShouldShowCollection is true.
					int finalSubscribeIndex = SUBSCRIBE_BUTTON_INDEX;
					if (ShouldShowCollection) {
						finalSubscribeIndex += 1;
					}
					SubscriptionButtonHolder.gameObject.SetActive(true);
					SubscriptionButtonHolder.transform.SetSiblingIndex(finalSubscribeIndex);

					Domain.Promo promo = PromoService.ShouldShowPromo();
					// A promo replaces the plain subscribe button with a promo button created
					// inside the same holder. Without a promo, the badge shows whether a free
					// trial is available.
					if (promo != null) {
						SubscribeButton.gameObject.SetActive(false);

						GameObject promoButtonGO = Instantiate(PromoButtonPrefab, SubscriptionButtonHolder);
						PromoButtonController promoButton = promoButtonGO.GetComponent<PromoButtonController>();

						promoButton.Init(promo, ModalSubscriptionPromoController.PromoSource.PACKS, SceneCanvas.transform, this);
					} else {
						SubscribeButton.gameObject.SetActive(true);
						SubscribeButtonBadge.SetActive(player.IsFreeTrialAvailable());
					}
				} else {
					SubscriptionButtonHolder.gameObject.SetActive(false);
				}


				// Now-playing packs also look up packProgressById, so each one needs a progress
				// entry. Unlike the collection rows, this row shows badges, and it is sized to
				// 188.4 high at y -20 inside Collection.
				List<PackResumo> nowPlayingPacks = PuzzleService.ListNowPlayingPacks();
				if (nowPlayingPacks.Count > 0) {
					Collection.SetActive(true);

					GameObject nowPlayingGO = Instantiate(PackScrollViewPrefab);
					RectTransform nowPlayingGORect = nowPlayingGO.GetComponent<RectTransform>();

					nowPlayingGORect.sizeDelta = new Vector2(nowPlayingGORect.sizeDelta.x, 188.4f);

					PackScrollViewController nowPlayingScrollView = nowPlayingGO.GetComponent<PackScrollViewController>();
					nowPlayingScrollView.Init(this, true, nowPlayingPacks, packProgressById);
					nowPlayingGO.GetComponent<Velrolia.CodyCross.Util.UI.Scroll.ScrollRectNested>().SetParentScrollRect(MainScroll);
					nowPlayingGORect.SetParent(Collection.transform, false);
					nowPlayingGORect.localScale = Vector3.one;
					nowPlayingGORect.anchoredPosition = new Vector3(nowPlayingGORect.anchoredPosition.x, -20f);
				} else {
					Collection.SetActive(false);
				}

				UserDefaultsService.SetPlayerEnteredPackCollectionScreen();
				FixLayoutForTablet();

				// CollectModalShown is stored on the scene data, so the collect modal appears only
				// once for a given data object, even if Init runs again.
				SetReady(() => {
					if (!data.CollectModalShown) {
						ShowCollectModal();
						data.CollectModalShown = true;
					}
				});
			});
		}

		private void FixLayoutForTablet()
		{
			if (Device.IsTablet) {
				// Takes 50 off the content's top padding. It runs once per successful load.
				ScrollContent.GetComponent<VerticalLayoutGroup>().padding.top -= 50;
			}
		}

		private void ShowSubscriptionModal()
		{
			ModalSubscriptionController.Load(this, ModalSubscriptionController.ModalSubscriptionType.PACKS, modalSubscription => {
				modalSubscription.transform.SetParent(SceneCanvas.transform, false);
				modalSubscription.Show();
			}, this);
		}

		public void OnClickPack(Guid packGUID, String packName, bool locked)
		{
			if (!hasClickedPack) {
				// For a non-subscriber, a locked pack only opens the subscription modal and leaves
				// the click latch unset, so the player can still pick another pack.
				if (!PlayerService.GetPlayer().IsSubscriber() && locked) {
					ShowSubscriptionModal();
				} else {
					hasClickedPack = true;
					AnalyticsService.PcListPack(packName);
					GoToPuzzlePackScene(packGUID);
				}
			}
		}

		public void OnClickSubscribe()
		{
			AnalyticsService.PcListSubscription();
			ShowSubscriptionModal();
		}

		public override void OnBack()
		{
			AnalyticsService.PcListBack();
			base.OnBack();
		}

		public void OnModalSubscriptionPurchase(ModalSubscriptionController.ModalSubscriptionType type)
		{
			// Checks the player again, so nothing animates unless the purchase actually made them
			// a subscriber.
			if (PlayerService.GetPlayer().IsSubscriber()) {
				AnimateSubscribed();
			}
		}

		private void AnimateSubscribed()
		{
			float moveX = Screen.width * 2;

			Sequence seq = DOTween.Sequence();
			// Slides the holder to x equal to twice the screen width (2160 on a 1080-wide screen)
			// in 0.3s. It then hides the holder, shrinks it to zero size in 0.3s so the layout
			// closes the gap, and destroys it. The rows' unlock animations start at the same time.
			seq.Append(SubscriptionButtonHolder.DOMoveX(moveX, .3f).SetEase(Ease.OutQuint)).AppendCallback(delegate { SubscriptionButtonHolder.GetComponent<CanvasGroup>().alpha = 0f; }).Append(SubscriptionButtonHolder.DOSizeDelta(Vector2.zero, .3f).SetEase(Ease.OutQuint)).AppendCallback(delegate { Destroy(SubscriptionButtonHolder.gameObject); });

			foreach (PackListController packListController in PackListControllers)
			{
				packListController.AnimateUnlock();
			}
		}

		private void GoToPuzzlePackScene(Guid packGUID)
		{
			// Single mode replaces this scene with the pack scene for the clicked id.
			GameManager.Instance.LoadScene(new PuzzlePackSceneData(packGUID), UnityEngine.SceneManagement.LoadSceneMode.Single, false, null, Loading.PreloaderController.LoadMode.LOAD, 0.0f);
		}

		private void OnDestroy()
		{
			PackListControllers = null;
		}
	}
}
