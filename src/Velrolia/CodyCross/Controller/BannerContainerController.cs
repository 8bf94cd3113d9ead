/*
 * Reserves a strip at the top of the screen for the puzzle banner ad and forwards the ad service's
 * load results to callbacks supplied by the owner. Initialize sizes the container from a dp height
 * and reports the remaining game area through OnShow. It then asks AdService to show the banner,
 * passing an offset when the app's screen height differs from the display height. DisplayState
 * remembers whether the banner should be visible, so OnBannerLoaded reapplies the last request.
 */
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using System;
using UnityEngine;

namespace Velrolia.CodyCross.Controller
{
    public class BannerContainerController : MonoBehaviour, AdService.IAdServiceBannerEventHandler
    {
        public enum State
        {
            DISPLAYED,
            HIDDEN
        }

        private Action<float> OnShow { get; set; }
        private Action OnHidden { get; set; }
        private Action<Action> OnNoFill { get; set; }
        private float GameContainerAnchorMax { get; set; }
        /// <summary>
        /// Defaults to DISPLAYED, the first enum value, so a banner that loads before any display
        /// or hide call is shown.
        /// </summary>
        private State DisplayState { get; set; }

        public void Initialize(Action<float> onShow, Action onHidden, Action<Action> onNoFill)
        {
            gameObject.SetActive(true);
            OnShow = onShow;
            OnHidden = onHidden;
            OnNoFill = onNoFill;
            float heightDp;
            if (Device.IsTablet)
            {
                heightDp = 60;
            }
            else
            {
                heightDp = 50;
            }

            // Example: a phone uses 50 dp; at 320 dpi that is 100 px, and on a 2000 px screen the
            // anchor is 0.05, so the banner starts at 0.95 and the game area ends there.
            var heightAnchor = ConvertDPToPixels(heightDp) / Screen.height;
            GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1 - heightAnchor);
            GameContainerAnchorMax = 1 - heightAnchor;
            DisplayContainer();
            // Pixels of the display not covered by the app's screen, converted to dp by dividing
            // by dpi/160, e.g. 96 px at 480 dpi gives 32.
            float screenHidden = Mathf.Abs(Screen.height - Display.main.systemHeight);
            if (screenHidden != 0)
            {
                int screenHiddenPointsConverted = (int) Math.Round(screenHidden / (Screen.dpi / 160), 0);
                AdService.Instance.ShowAdForPlacementPuzzleBanner(this, screenHiddenPointsConverted);
            }
            else
            {
                AdService.Instance.ShowAdForPlacementPuzzleBanner(this);
            }
        }

        /// <summary>
        /// Uses 160 dpi as the one-to-one baseline, so 50 dp at 320 dpi is 100 px.
        /// </summary>
        public float ConvertDPToPixels(float dp)
        {
            return dp * (Screen.dpi / 160);
        }

        public void DisplayBannerView()
        {
            DisplayState = State.DISPLAYED;
            AdService.Instance.DisplayAdForPlacementPuzzleBanner();
        }

        public void HideBannerView()
        {
            DisplayState = State.HIDDEN;
            AdService.Instance.HideAdForPlacementPuzzleBanner();
        }

        /// <summary>
        /// Without animate, only the ad is destroyed and the container stays active; with animate,
        /// the container is also hidden, OnHidden is invoked and the object destroyed.
        /// </summary>
        public void DestroyBanner(bool animate = false)
        {
            AdService.Instance.DestroyAdForPlacementPuzzleBanner();
            DisplayState = State.HIDDEN;
            if (!animate)
            {
                return;
            }

            HideContainer();
            Destroy(gameObject);
        }

        private void HideContainer()
        {
            gameObject.SetActive(false);
            if (OnHidden != null) OnHidden();
        }

        private void DisplayContainer()
        {
            gameObject.SetActive(true);
            if (OnShow != null) OnShow(GameContainerAnchorMax);
        }

        public void OnBannerLoaded()
        {
            switch (DisplayState)
            {
                case State.DISPLAYED:
                    DisplayBannerView();
                    break;
                case State.HIDDEN:
                    HideBannerView();
                    break;
            }
        }

        /// <summary>
        /// Destroys the ad without hiding the container, then gives the owner an action that
        /// destroys the container when it chooses.
        /// </summary>
        public void OnBannerFailedToLoad()
        {
            DestroyBanner(false);
            if (OnNoFill != null)
            {
                OnNoFill(() => { Destroy(gameObject); });
            }
        }

        private void OnDestroy()
        {
            OnShow = null;
            OnHidden = null;
            OnNoFill = null;
        }
    }
}
