/*
 * Shows a help page in a native web view inside a given parent. LoadFaq reparents and activates
 * the object, sets the static IsFaqOpen flag and sizes the native frame from the on-screen rect.
 * It then shows an invisible overlay until the page finishes loading and requests the page for the
 * current locale. OnWebViewFinishLoad removes the overlay, and HideFaq reverses the visibility and
 * the flag.
 */
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Service;
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Velrolia.CodyCross.Controller.Modal
{
	public class FaqPageController : MonoBehaviour
	{
		/// <summary>
		/// Static so other code can check it without a reference; set by LoadFaq and cleared by
		/// HideFaq.
		/// </summary>
		public static bool IsFaqOpen = false;

		public WebView WebView;

		private void Start()
		{
			// The view shows itself when loading finishes, so LoadFaq never calls Show.
			WebView.AutoShowOnLoadFinish = true;
		}

		public void LoadFaq(Transform parent)
		{
			base.transform.SetParent(parent, worldPositionStays: false);
			base.gameObject.SetActive(true);
			IsFaqOpen = true;
			SetWebViewSize();
			OverlayController.Instance.Show(OverlayRef.Invisible);
			string language;
			try
			{
				language = LanguageService.GetLanguage().Locale;
			}
			catch (NullReferenceException)
			{
				language = "en";
			}
			string url = "https://game.example/faq?lang=" + language + "&hidecontact=true";
			// The handler unsubscribes itself on the first finish event.
			WebView.DidFinishLoadEvent += OnWebViewFinishLoad;
			WebView.LoadRequest(url);
		}

		private void SetWebViewSize()
		{
			Rect rect = WebView.GetComponent<RectTransform>().rect;
			float canvasScaleFactor = SceneController.Current.GetCanvasScaleFactor();
			// The rect's y, in canvas units, is scaled to pixels; e.g. a screen height of 2000,
			// rect y of -800 and scale 2 give frameY 400 and a height of 1600.
			float frameY = (float)Screen.height + rect.position.y * canvasScaleFactor;
			WebView.Frame = new Rect(0f, frameY, Screen.width, (float)Screen.height - frameY);
			print("[FAQ BEGIN]");
			print("x:" + WebView.Frame.x);
			print("y:" + WebView.Frame.y);
			print("w:" + WebView.Frame.width);
			print("h:" + WebView.Frame.height);
			print("\n --- \n");
			print("r.x:" + rect.x);
			print("r.y:" + rect.y);
			print("r.w:" + rect.width);
			print("r.h:" + rect.height);
			print("\n --- \n");
			print("scale:" + canvasScaleFactor);
			print("s.h:" + Screen.height);
			print("[FAQ END]");
			WebView.ScalesPageToFit = true;
		}

		private void OnWebViewFinishLoad(WebView wv)
		{
			WebView.DidFinishLoadEvent -= OnWebViewFinishLoad;
			OverlayController.Instance.Hide(OverlayRef.Invisible);
		}

		public void HideFaq()
		{
			base.gameObject.SetActive(false);
			IsFaqOpen = false;
			WebView.Hide();
		}

		public void OnContactBtnClick()
		{
			AnalyticsService.ContactUs("faq");
			EmailService.SendContactEmail();
		}
	}
}
