/*
 * Test scene that loads and shows interstitial and rewarded ads through their wrapper singletons
 * and writes each listener callback to an on-screen log. Each load button registers this
 * controller as that wrapper's listener before loading, so the callbacks for that load arrive
 * here. Log lines are prefixed [I] for interstitial and [R] for rewarded and name the ad unit
 * involved, and the clear button empties the log.
 */
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.Test;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Ad;
using UnityEngine;
using static Velrolia.CodyCross.Service.AdService;

namespace Velrolia.CodyCross.Controller.Test
{
    public class CascataTestController : SceneController<CascataTestSceneData>, IInterstitialWrapperListener, IRewardedWrapperListener
    {
        /// <summary>
        /// Accumulated text shown by OnGUI; it grows with each callback until cleared.
        /// </summary>
        private string log = string.Empty;

        public override void Init(CascataTestSceneData data)
        {
            SoundManager.Instance.SwitchMusic(SoundManager.Musics.NONE);

            AdService.Instance.OnRewardedAdAvailabilityChanged += OnRewardedAdAvailabilityChanged;

            SetReady();
        }

        public void OnLoadInterstitialClick()
        {
            // The listener is registered before Load, so callbacks raised by this load reach this
            // controller.
            InterstitialWrapper.Instance.SetListener(this);

            InterstitialWrapper.Instance.Load();

            DoLog("[I] Started");
        }

        public void OnShowInterstitialClick()
        {
            InterstitialWrapper.Instance.Show();
        }

        public void OnLoadRewardedClick()
        {
            RewardedWrapper.Instance.SetListener(this);

            RewardedWrapper.Instance.Load();

            DoLog("[R] Started");
        }

        public void OnShowRewardedClick()
        {
            RewardedWrapper.Instance.Show();
        }

        public void OnClearLogClick()
        {
            log = string.Empty;
        }

        /// <summary>
        /// Both listener interfaces are implemented explicitly. OnAllFailed has the same signature
        /// in each, and explicit implementation is what lets the two versions log different
        /// prefixes.
        /// </summary>
        void IInterstitialWrapperListener.OnAdLoaded(Interstitial interstitial)
        {
            DoLog("[I] Request Success: " + interstitial.AdUnit);
        }

        void IInterstitialWrapperListener.OnAdFailedToLoad(Interstitial interstitial)
        {
            DoLog("[I] Request Failed: " + interstitial.AdUnit);
        }

        void IInterstitialWrapperListener.OnAdOpened(Interstitial interstitial)
        {
            DoLog("[I] Show: " + interstitial.AdUnit);
        }

        void IInterstitialWrapperListener.OnAdClosed(Interstitial interstitial)
        {
            DoLog("[I] Closed: " + interstitial.AdUnit);
        }

        void IInterstitialWrapperListener.OnAdLeftApplication(Interstitial interstitial)
        {
            DoLog("[I] Left Application: " + interstitial.AdUnit);
        }

        void IInterstitialWrapperListener.OnAllFailed()
        {
            DoLog("[I] Rquest all failed.");
        }

        void IRewardedWrapperListener.OnAdLoaded(Rewarded rewarded)
        {
            DoLog("[R] Request Success: " + rewarded.AdUnit);
        }

        void IRewardedWrapperListener.OnAdFailedToLoad(Rewarded rewarded)
        {
            DoLog("[R] Request Failed: " + rewarded.AdUnit);
        }

        void IRewardedWrapperListener.OnAdOpened(Rewarded rewarded)
        {
            DoLog("[R] Show: " + rewarded.AdUnit);
        }

        /// <summary>
        /// The error text is received but not written to the log.
        /// </summary>
        void IRewardedWrapperListener.OnAdFailedToShow(Rewarded rewarded, string error)
        {
            DoLog("[R] Show Failed: " + rewarded.AdUnit);
        }

        void IRewardedWrapperListener.OnAdStarted(Rewarded rewarded)
        {
            DoLog("[R] Started: " + rewarded.AdUnit);
        }

        void IRewardedWrapperListener.OnAdClosed(Rewarded rewarded)
        {
            DoLog("[R] Closed: " + rewarded.AdUnit);
        }

        void IRewardedWrapperListener.OnAdLeftApplication(Rewarded rewarded)
        {
            DoLog("[R] Left Application: " + rewarded.AdUnit);
        }

        /// <summary>
        /// Logs the reward type and amount reported by the wrapper together with the ad unit.
        /// </summary>
        void IRewardedWrapperListener.OnAdRewarded(Rewarded rewarded, string type, double amount)
        {
            DoLog("[R] Rewarded type: " + type + ", amount: " + amount + ", adunit: " + rewarded.AdUnit);
        }

        void IRewardedWrapperListener.OnAllFailed()
        {
            DoLog("[R] Rquest all failed.");
        }

        /// <summary>
        /// Subscribed in Init and removed in OnDestroy; the handler body is empty.
        /// </summary>
        public void OnRewardedAdAvailabilityChanged(object sender, RewardedAdAvailabilityChangedEventArgs args)
        {
        }

        private void DoLog(string s)
        {
            // The appended newline gives each entry its own line in the box.
            log = log + s + "\n";
        }

        /// <summary>
        /// Redrawn on every GUI event, so the box always shows the current log.
        /// </summary>
        void OnGUI()
        {
            GUILayout.BeginVertical();

            GUILayout.Box(log);

            GUILayout.EndVertical();
        }

        void OnDestroy()
        {
            AdService.Instance.OnRewardedAdAvailabilityChanged -= OnRewardedAdAvailabilityChanged;
        }
    }

    public class CascataTestSceneData : GameManager.SceneData
    {
        public CascataTestSceneData() : base("CascataTest")
        {
        }
    }
}
