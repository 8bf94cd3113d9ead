/*
 * Bottom-menu tab showing the daily reward state: a collect button when the reward is due,
 * otherwise a live countdown on both the tab button and the panel. Setup registers the tab button
 * with its handler and does the first layout pass. LateUpdate writes the countdown each frame and
 * calls UpdateRewardLayout once the time has run out. UpdateRewardLayout reads the next reward
 * date from the player, toggles the collect button, countdown and notification badge, and shows
 * the enable-notifications container only while notifications are not registered.
 */
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.MenuBottom
{
    public class DailyRewardTabController : MenuBottomTabController
    {
        [SerializeField] 
        private Text NextRewardText = null;
        
        [SerializeField] 
        private Text NextRewardTabButtonText = null;
        
        [SerializeField] 
        private GameObject CollectButton = null;

        private System.DateTime NextRewardDate { get; set; }

        private ITabButtonHandler TabButtonHandler { get; set; }

        private int Index { get; set; }

        [SerializeField] 
        private RewardReceive RewardReceive = null;
        
        [SerializeField] 
        private GameObject BtnDailyRewardsNotification = null;
        
        [SerializeField] 
        private GameObject NotificationContainer = null;
        
        [SerializeField] 
        private TabButton TabButton = null;

        private void LateUpdate()
        {
            var timeLeft = NextRewardDate - System.DateTime.Now;
            
            // Once the deadline passes, the layout is refreshed only while the countdown text is
            // still visible. The refresh hides that text, so this runs once per expiry rather than
            // every frame.
            if (timeLeft.TotalSeconds <= 0)
            {
                if (NextRewardText.gameObject.activeSelf)
                {
                    UpdateRewardLayout();                
                }
                
                return;
            }

            // Building a DateTime from the span's ticks lets the time be formatted as HH:mm:ss; 2
            // h, 5 min and 7 s shows 02:05:07.
            string hours = new System.DateTime(timeLeft.Ticks).ToString("HH:mm:ss");

            NextRewardTabButtonText.text = hours;
            NextRewardText.text = Localizable.GetTranslation("bottom_menu_daily_rewards_free_token_in") + " " + hours;
        }

        public void Setup(ITabButtonHandler tabButtonHandler, int tabIndex)
        {
            TabButtonHandler = tabButtonHandler;
            Index = tabIndex;
            tabButtonHandler.AddTabButton(TabButton);
            
            UpdateRewardLayout();
        }

        private void UpdateRewardLayout()
        {
            var canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            // Sizes this tab to the canvas width each time the layout is refreshed.
            GetComponent<LayoutElement>().preferredWidth = canvasRect.sizeDelta.x;

            NextRewardDate = PlayerService.GetPlayer().NextRewardDate;
            
            // A due date at or before now means the reward can be collected.
            if (NextRewardDate <= System.DateTime.Now)
            {
                CollectButton.SetActive(true);
                NextRewardText.gameObject.SetActive(false);
                // Restores the tab label's localized text in place of the last countdown that
                // LateUpdate wrote into it.
                NextRewardTabButtonText.GetComponent<LocalizableText>().RefreshString();
                ActivateIcon(BtnDailyRewardsNotification, true);
            }
            else
            {
                CollectButton.SetActive(false);
                NextRewardText.gameObject.SetActive(true);
                ActivateIcon(BtnDailyRewardsNotification, false);
            }

            // The container asking to enable notifications shows only while NotificationService
            // reports no registration.
            NotificationContainer.SetActive(!NotificationService.IsRegistered());
        }

        public void OnTabButtonClick()
        {
            AnalyticsService.BmDailyRewardCollectTokens();
            // Tab switching is left to the handler passed to Setup; this tab only reports its own
            // index.
            TabButtonHandler.OnTabButtonClick(Index);
        }

        public void OnCollectClick()
        {
            SoundManager.Instance.PlayClickSound();
            AnalyticsService.BmDailyRewardCollectBt();
            CollectModalManager.Instance.ShowDailyReward();
        }

        public void OnEnableNotificationClick()
        {
            SoundManager.Instance.PlayClickSound();
            AnalyticsService.BmDailyRewardEnablePushBt();
            NotificationService.Register();
        }

        /// <summary>
        /// No work on appear or leave, since LateUpdate keeps the state current while the tab is
        /// active.
        /// </summary>
        public override void DidAppear()
        {
        }

        public override void DidLeave()
        {
        }
        
        public void AnimarDailyRewardReceived(int coins)
        {
            RewardReceive.Animate(coins);
        }
    }
}
