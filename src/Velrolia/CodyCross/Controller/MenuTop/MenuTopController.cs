/*
 * Runs the top bar: the title, the token count, the count of claimable achievements, a tablet
 * layout and an animated free-tokens badge. Awake applies the tablet sprites, fills the counters,
 * decides whether to animate the badge in, and subscribes UpdateBadgeFree to the ad service's
 * rewarded-ad availability event. OnDestroy removes that subscription. The counters are refreshed
 * again on every enable. Each button handler logs an analytics event chosen by the type of the
 * current scene controller, then opens a modal or hands the action to the puzzle scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Util.Device;

namespace Velrolia.CodyCross.Controller.MenuTop
{
    public class MenuTopController : MonoBehaviour
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text tokensText;
        [SerializeField]
        private Text achievementsText;
        [SerializeField]
        private GameObject achievementHangingCollectButton;
        [SerializeField]
        private Image achievementCollectImage;
        [SerializeField]
        private Image achievementHangingCollectImage;
        
        [Header("Layout References")]
        [SerializeField]
        private Image CenterImage;
        [SerializeField]
        private Image BackButtonImage;
        [SerializeField]
        private Image SettingsButtonImage;
        [SerializeField]
        private Image AchievementsHolderImage;
        [SerializeField]
        private Image CoinsHolderImage;
        
        [SerializeField]
        private GameObject BadgeHolder;
        [SerializeField]
        private Image BadgeFree;
        [SerializeField]
        private Image BadgePlay;
        [SerializeField]
        private Image Brightness;

        [Header("Ipad Sprites")]
        [SerializeField]
        private Sprites TabletSprites;
        
        [System.Serializable]
        private struct Sprites
        {
            public Sprite CenterSprite;
            
            public Sprite BackButtonSprite;
            public Sprite BackButtonPressedSprite;
            
            public Sprite SettingsButtonSprite;
            public Sprite SettingsButtonPressedSprite;
        }

        private static Color normalColor = Color.white;
        /// <summary>
        /// Tint applied to both achievement images while pressed: 200/255, about 78% grey, on each
        /// colour channel.
        /// </summary>
        private static Color pressedColor = new Color(200f/255f, 200f/255f, 200f/255f, 1f);

        private void Awake()
        {
            UpdateLayoutIfNecessary();
            UpdateTokens();
            UpdateAchievements();

            // Puzzle scenes use a different badge check from other scenes. UpdateBadgeFree makes
            // the same split when ad availability changes.
            if(SceneController.Current is PuzzleSceneController)
            {
                if(AdService.Instance.CanShowBadgeMenuTopGameplayForPlacementFreeTokens())
                {
                    AnimateFree();
                }
            }
            else if(AdService.Instance.CanShowBadgeMenuTopForPlacementFreeTokens())
            {
                AnimateFree();
            }

            // Balanced by the removal in OnDestroy. Without it, the event would keep a reference
            // to this controller after it is destroyed.
            AdService.Instance.OnRewardedAdAvailabilityChanged += 
                UpdateBadgeFree;
        }

        public void SetTitle( string title )
        {
            titleText.text = title;
        }
        
        public void UpdateTokens()
        {
            tokensText.text = PlayerService.GetPlayer().Coins.ToString();
        }
        
        public void UpdateAchievements()
        {
            // Number of achievements ready to claim across all worlds. Zero hides the hanging
            // collect button and blanks the counter.
            int claimableAchievements = AchievementService.CountClaimableAchievements(LanguageService.GetNumberOfWorlds());
            
            if(claimableAchievements > 0)
            {
                achievementHangingCollectButton.SetActive(true);

                achievementsText.text = claimableAchievements.ToString();
            }
            else
            {
                achievementHangingCollectButton.SetActive(false);
                
                achievementsText.text = string.Empty;
            }
        }
        
        private void UpdateLayoutIfNecessary()
        {
            if(Device.IsTablet == true)
            {
                CenterImage.sprite = TabletSprites.CenterSprite;
                // SetNativeSize resizes each image to the pixel size of its new sprite.
                CenterImage.SetNativeSize();
            
                BackButtonImage.sprite = TabletSprites.BackButtonSprite;
                BackButtonImage.SetNativeSize();
                // Button.spriteState is a struct, so it is copied, changed and assigned back.
                // Changing only the copy would not reach the button.
                var backButtonSpriteState = BackButtonImage.GetComponent<Button>().spriteState;
                backButtonSpriteState.pressedSprite = TabletSprites.BackButtonPressedSprite;
                BackButtonImage.GetComponent<Button>().spriteState = backButtonSpriteState;
            
                SettingsButtonImage.sprite = TabletSprites.SettingsButtonSprite;
                SettingsButtonImage.SetNativeSize();
                var settingsButtonSpriteState = SettingsButtonImage.GetComponent<Button>().spriteState;
                settingsButtonSpriteState.pressedSprite = TabletSprites.SettingsButtonPressedSprite;
                SettingsButtonImage.GetComponent<Button>().spriteState = settingsButtonSpriteState;

                AchievementsHolderImage.GetComponent<RectTransform>().sizeDelta = new Vector2(60f, 43f);

                titleText.resizeTextMaxSize = 24;
            }
        }
        
        private void OnEnable()
        {
            // Refreshed on every enable, so the values are current each time the bar is shown, not
            // only at Awake.
            UpdateTokens();
            UpdateAchievements();
        }

        public void OnBackClick()
        {
            ContextManager.Back();
        }

        public void OnShopClick()
        {
            // The first shop tap while the badge is visible outside a puzzle scene records a flag.
            // From then on, ActivateProperBadge shows the Play badge in every scene.
            if(!UserDefaultsService.GetSeesMapBadgeAsPlay() && BadgeHolder.activeSelf && !(SceneController.Current is PuzzleSceneController))
            {
                UserDefaultsService.SetSeesMapBadgeAsPlay();     
            }

            // Logs the shop tap together with whether the badge was visible, then records the
            // origin of the free-tokens placement by scene. Both pack scenes use the PACKS origin.
            AnalyticsService.BtStore(BadgeHolder.activeSelf);
            if (SceneController.Current is MapSceneController)
            {
                AnalyticsService.StatePlcmtFreeTokensBtnOrigin = AnalyticsService.FreeTokensBtnOrigin.MAP;
                AnalyticsService.MapStore();
            }
            else if (SceneController.Current is PuzzleSceneController)
            {
                AnalyticsService.StatePlcmtFreeTokensBtnOrigin = AnalyticsService.FreeTokensBtnOrigin.GAMEPLAY;
                AnalyticsService.GameplayStore();
            }
            else if (SceneController.Current is PuzzlePackSceneController)
            {
                AnalyticsService.StatePlcmtFreeTokensBtnOrigin = AnalyticsService.FreeTokensBtnOrigin.PACKS;
                AnalyticsService.PcDetailStore();
            }
            else if (SceneController.Current is PuzzlePackCollectionSceneController)
            {
                AnalyticsService.StatePlcmtFreeTokensBtnOrigin = AnalyticsService.FreeTokensBtnOrigin.PACKS;
                AnalyticsService.PcListStore();
            }
            ModalMenuManager.Instance.LoadShop();
        }

        public void OnSettingsClick()
        {
            if (SceneController.Current is PuzzlePackSceneController)
            {
                AnalyticsService.PcDetailSettings();
            }
            else if (SceneController.Current is PuzzlePackCollectionSceneController)
            {
                AnalyticsService.PcListSettings();
            }

            // Puzzle scenes handle settings themselves. Every other scene, pack scenes included,
            // logs the map settings event and opens the settings modal.
            if(SceneController.Current is PuzzleSceneController)
            {
                ((PuzzleSceneController)SceneController.Current).OnSettingsClick();
            }
            else
            {
                AnalyticsService.MapSettings();
                ModalMenuManager.Instance.LoadSettings();
            }
        }

        public void OnAchievementsClick()
        {
            // Clears the pressed tint here too, so the images are not left grey after the click.
            achievementCollectImage.color = normalColor;
            achievementHangingCollectImage.color = normalColor;

            if (SceneController.Current is MapSceneController){
                AnalyticsService.MapAchievements();
            }
            else if (SceneController.Current is PuzzleSceneController) 
            {
                AnalyticsService.GameplayAchievements();
            }
            else if (SceneController.Current is PuzzlePackCollectionSceneController) 
            {
                AnalyticsService.PcListAchievements();
            }
            else if (SceneController.Current is PuzzlePackSceneController) 
            {
                AnalyticsService.PcDetailAchievements();
            }

            ModalMenuManager.Instance.LoadAchievements();
        }

        public void OnAchievementMouseDown()
        {
            achievementCollectImage.color = pressedColor;
            achievementHangingCollectImage.color = pressedColor;
        }

        public void OnAchievementMouseUp()
        {
            achievementCollectImage.color = normalColor;
            achievementHangingCollectImage.color = normalColor;
        }

        public void ResetFreeObjects()
        {
            BadgeHolder.transform.localScale = Vector3.zero;
            BadgeHolder.SetActive(false);
            // -100 is the starting x of the shine sweep in AnimateFree.
            Brightness.transform.localPosition = new Vector3(-100f, 0f);
        }

        public void UpdateBadgeFree(object sender, AdService.RewardedAdAvailabilityChangedEventArgs args)
        {
            bool needToShowBadgeFree;
            // When no ad is available the badge is hidden. When one is, the same scene-dependent
            // check as in Awake decides.
            if (args.Available == true)
            {
                if (SceneController.Current is PuzzleSceneController){
                    needToShowBadgeFree = AdService.Instance.CanShowBadgeMenuTopGameplayForPlacementFreeTokens();
                }
                else
                {
                    needToShowBadgeFree = AdService.Instance.CanShowBadgeMenuTopForPlacementFreeTokens();
                }
            }
            else
            {
                needToShowBadgeFree = false;
            }

            // Only a hidden badge that should show is animated in. A visible badge stays as it is
            // if it should show, and is hidden if it should not.
            if (!BadgeHolder.activeSelf && needToShowBadgeFree)
            {
                AnimateFree();
            }
            else
            {
                BadgeHolder.SetActive(needToShowBadgeFree);
            }
        }

        // Play takes precedence over Free
        private void ActivateProperBadge()
        {
            // A puzzle scene, or the flag stored by OnShopClick, shows the Play badge. Otherwise
            // the Free badge shows.
            if(SceneController.Current is PuzzleSceneController || 
                    UserDefaultsService.GetSeesMapBadgeAsPlay())
            {
                BadgePlay.gameObject.SetActive(true);
                BadgeFree.gameObject.SetActive(false);
            }
            else
            {
                BadgePlay.gameObject.SetActive(false);
                BadgeFree.gameObject.SetActive(true);
            }
        }

        public void AnimateFree()
        {
            // Stops tweens targeting the holder and resets its scale and the shine position, so a
            // repeated call starts the animation from the beginning.
            BadgeHolder.transform.DOKill();
            BadgeHolder.transform.localScale = Vector3.zero;
            BadgeHolder.SetActive(true);
            ActivateProperBadge();
            Brightness.transform.localPosition = new Vector3(-100f, 0f);

            Sequence sequence = DOTween.Sequence();
            //BOUNCE
            if(BadgePlay.IsActive()){
                // BadgePlay was just activated or deactivated by ActivateProperBadge, so this
                // branch picks the Play scales. The Free badge follows the same curve at 0.6 times
                // the size, since 1.46 × 0.6 = 0.876.
                sequence.Insert(0.00f, BadgeHolder.transform.DOScale(new Vector3(1.00f, 1.00f), 0.5f).SetEase(Ease.OutExpo));
                sequence.Insert(1.95f, BadgeHolder.transform.DOScale(new Vector3(1.46f, 1.46f), 0.27f).SetEase(Ease.InExpo));
                sequence.Insert(2.97f, BadgeHolder.transform.DOScale(new Vector3(1.00f, 1.00f), 0.27f).SetEase(Ease.InExpo));
                
            }
            else{
                sequence.Insert(0.00f, BadgeHolder.transform.DOScale(new Vector3(0.60f, 0.6f), 0.5f).SetEase(Ease.OutExpo));
                sequence.Insert(1.95f, BadgeHolder.transform.DOScale(new Vector3(0.876f, 0.876f), 0.27f).SetEase(Ease.InExpo));
                sequence.Insert(2.97f, BadgeHolder.transform.DOScale(new Vector3(0.60f, 0.60f), 0.27f).SetEase(Ease.InExpo));
            }
            
            //BRIGHTNESS
            sequence.Insert(2.22f, Brightness.transform.DOLocalMoveX(100, 0.75f));

            // Delays the whole sequence by 2.5 s: scale-in starts at 2.5 s, the pulse peaks at
            // 4.72 s as the shine starts, and the shrink back starts at 5.47 s. No loops are set,
            // so it plays once.
            sequence.PrependInterval(2.50f);
            
            sequence.Play();
        }

        // *** Unity ***

        public void OnDestroy()
        {
            // Removes the handler added in Awake.
            AdService.Instance.OnRewardedAdAvailabilityChanged -=
                UpdateBadgeFree;
        }
    }
}
