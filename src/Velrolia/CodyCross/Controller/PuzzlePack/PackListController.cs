/*
 * Fills one collection row. It loads the collection badge, sets the title, passes the collection's
 * pack summaries and the progress map to the child scroll view, and links that inner scroll to the
 * page's main scroll. On tablets it tightens the row afterwards. Unlock animations go straight
 * through to the child scroll view, which Init must have found first.
 */
using System;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.UI.Image;
using Velrolia.CodyCross.Util.UI.Scroll;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
	public class PackListController : MonoBehaviour
	{
		[SerializeField]
		private LazyCacheImage PackListBadge;
		[SerializeField]
		private Text PackListTitle;
		[SerializeField]
		private ScrollRectNested ScrollRect;

		PackScrollViewController PackScrollViewController;

		public void Init(PuzzlePackCollectionSceneController sceneController, PackCollection collection, bool shouldShowBadge, Dictionary<Guid, PackProgresso> packProgress, ScrollRect parentScrollRect)
		{
			// The suffix is appended to the collection's badge URL: tablets get the "@2x~ipad.png"
			// variant and other devices get "@2x.png".
			string assetsPostfix = Device.IsTablet ? "@2x~ipad.png" : "@2x.png";
			PackListBadge.Prepare(collection.BadgeUrl, collection.BadgeUrl + assetsPostfix, (string error) =>
			{
				// A badge that fails to load is reported through analytics with the collection
				// name and the full URL that was tried.
				AnalyticsService.CrashlyticsCrash("Badge URL for pack collection '" + collection.Nome + "' missing image", "Unable to load badge url " + collection.BadgeUrl + assetsPostfix, string.Empty);
			}, null, true, true, true);

			PackListTitle.text = collection.Nome;

			PackScrollViewController = GetComponentInChildren<PackScrollViewController>();
			PackScrollViewController.Init(sceneController, shouldShowBadge, collection.PackResumos, packProgress);

			ScrollRect.SetParentScrollRect(parentScrollRect);

			FixLayoutForTablet();
		}

		private void FixLayoutForTablet()
		{
			if (Device.IsTablet)
			{
				float verticalPadding = 10f;

				RectTransform rectTransform = GetComponent<RectTransform>();
				RectTransform titleRectTransform = (RectTransform)transform.Find("Title");
				RectTransform scrollRectTransform = (RectTransform)transform.Find("PackScrollView");
				RectTransform badgeRectTransform = PackListBadge.GetComponent<RectTransform>();

				// The title and the whole row each lose 10 units of height, and the scroll view
				// moves up 10 so the row stays packed. The badge grows 20% taller, for example
				// from 100 to 120. This needs children named "Title" and "PackScrollView".
				titleRectTransform.sizeDelta = new Vector2(titleRectTransform.sizeDelta.x, titleRectTransform.sizeDelta.y - verticalPadding);
				scrollRectTransform.anchoredPosition = new Vector2(scrollRectTransform.anchoredPosition.x, scrollRectTransform.anchoredPosition.y + verticalPadding);

				rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y - verticalPadding);
				badgeRectTransform.sizeDelta = new Vector2(badgeRectTransform.sizeDelta.x, badgeRectTransform.sizeDelta.y * 1.2f);
			}
		}

		public void AnimateUnlock()
		{
			PackScrollViewController.AnimateUnlock();
		}
	}
}
