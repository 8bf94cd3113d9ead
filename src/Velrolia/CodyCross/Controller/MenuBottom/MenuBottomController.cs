/*
 * Drives a bottom sheet that slides up to show a horizontal strip of tab pages, each one canvas
 * width wide, chosen by tab buttons or by swiping. Start records the closed and open positions and
 * builds the pages in SetupTabs, whose set of pages depends on whether the player is logged into
 * Facebook. OnEnable rebuilds them through Reload when that login state has changed since the last
 * build. ShowTab serves both button clicks and swipes: it opens the sheet, closes it, or moves
 * between pages, tells each page when it appears or leaves, and keeps the button highlight in
 * step.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller.Sound;

namespace Velrolia.CodyCross.Controller.MenuBottom
{
    public class MenuBottomController : BackableMonoBehaviour, ITabButtonHandler
    {
        [Serializable]
        public enum MenuBottomTabOption
        {
            FACEBOOK_TAB,
            COLLECT_TAB,
            INVITE_TAB
        }
        
        [SerializeField]
        private TabScrollController TabScrollController;
        [SerializeField]
        private GameObject TabsContent;
        [SerializeField]
        private Image TabsButtonContainer;
        [SerializeField]
        private GameObject TabsButtonsHolder;
        [SerializeField]
        private Sprite TabsButtonsHolderSprites2Btn;
        [SerializeField]
        private Sprite TabsButtonsHolderSprites3Btn;
        [SerializeField]
        private GameObject Overlay;
        [SerializeField]
        private Button CloseButton;
        
        [SerializeField]
        private List<TabButton> TabButtons;
        [SerializeField]
        private List<GameObject> TabsPrefabs;
        
        /// <summary>
        /// Width of one tab page, read from the root canvas's size. Page n rests at content local x
        /// = -TabWidth * n.
        /// </summary>
        private float TabWidth;

        private List<MenuBottomTabController> Tabs { get; set; }
        private Vector2 ClosedPosition { get; set; }
        private Vector2 OpenPosition { get; set; }
        public bool IsOpen { get; private set; }
        /// <summary>
        /// Index into both Tabs and TabButtons of the page now shown. Hide and ShowTab index Tabs
        /// with it, so it must stay inside that list.
        /// </summary>
        private int CurrentTab { get; set; }
        
        /// <summary>
        /// Set at the end of Start so that OnEnable, which also runs once before the first Start,
        /// does not touch tabs or positions before they exist.
        /// </summary>
        private bool Started;
        /// <summary>
        /// Facebook login state when the tabs were last built, compared in OnEnable to decide
        /// whether to rebuild them.
        /// </summary>
        private bool WasFBLoggedIn;

        private void Awake()
        {
            IsOpen = false;
            CurrentTab = 0;
        }

        private void Start()
        {
            TabScrollController.SetOnEndDragCallback(OnScrollEndDrag);
            // Wherever the sheet sits when it first starts becomes its closed position. The open
            // position keeps that x and moves y to 0 in world space.
            ClosedPosition = transform.position;
            Rect ClosedRect = GetComponent<RectTransform>().rect;
            OpenPosition = new Vector2(transform.position.x, 0f );
            
            SetupTabs();

            Started = true;
        }

        private void OnEnable()
        {
            if(Started)
            {
                if(WasFBLoggedIn != FacebookService.IsLoggedIn)
                {
                    Reload();
                }
                
                if(IsOpen)
                {
                    transform.position = OpenPosition;
                }
                else
                {
                    transform.position = ClosedPosition;
                }
            }
        }

        private void SetupTabs()
        {
            Tabs = new List<MenuBottomTabController>();
            // Emptied here and refilled only through AddTabButton. ShowTab indexes this list with
            // the tab index, so buttons must be added in the same order as the tabs.
            TabButtons = new List<TabButton>();
            
            int i = 0;
            
            Canvas canvas = GetComponentInParent<Canvas>();
            RectTransform rect = canvas.GetComponent<RectTransform>();
            TabWidth = rect.sizeDelta.x;
            
            WasFBLoggedIn = FacebookService.IsLoggedIn;
            
			// Page order is: the Facebook login page (only while logged out), then invite, then
			// daily reward. The prefabs are taken out of list order: entries 0, 2, then 1.
			if(!FacebookService.IsLoggedIn)
			{
                GameObject facebookLoginTabContainer = Instantiate(TabsPrefabs[0]);
                facebookLoginTabContainer.transform.SetParent(TabsContent.transform, false);
                FacebookLoginTabController facebookLoginTabController = facebookLoginTabContainer.GetComponent<FacebookLoginTabController>();
                facebookLoginTabController.Setup(this, i);
                Tabs.Add(facebookLoginTabController);
                i++;
			}
        
            GameObject facebookInviteTabContainer = Instantiate(TabsPrefabs[2]);
            facebookInviteTabContainer.transform.SetParent(TabsContent.transform, false);
            FacebookInviteTabController facebookInviteTabController = facebookInviteTabContainer.GetComponent<FacebookInviteTabController>();
            facebookInviteTabController.Setup(this, i);
			Tabs.Add(facebookInviteTabController);
            i++;
            
            GameObject dailyRewardTabContainer = Instantiate(TabsPrefabs[1]);
            dailyRewardTabContainer.transform.SetParent(TabsContent.transform, false);
            DailyRewardTabController dailyRewardTabController = dailyRewardTabContainer.GetComponent<DailyRewardTabController>();
            dailyRewardTabController.Setup(this, i);
            Tabs.Add(dailyRewardTabController);
            i++;
            
            // i is the number of pages built: 2 when logged in and 3 when logged out. It picks the
            // matching background for the button holder.
            if(i == 2)
            {
                TabsButtonsHolder.GetComponent<Image>().sprite = TabsButtonsHolderSprites2Btn;
            }
            else if(i == 3)
            {
                TabsButtonsHolder.GetComponent<Image>().sprite = TabsButtonsHolderSprites3Btn;
            }
        }
        
        public void Reload()
        {
            foreach(MenuBottomTabController tab in Tabs)
            {
                // Destroy takes effect at the end of the frame, so the Hide call below can still
                // call DidLeave on the old current page.
                Destroy(tab.gameObject);
            }
            
            foreach(TabButton tabButton in TabButtons)
            {
                Destroy(tabButton.gameObject);
            }
            
            Hide();
            
            // Reset before SetupTabs so that the rebuilt list, which may be shorter, is never
            // indexed with an old index that is now out of range.
            CurrentTab = 0;
            SetupTabs();
        }
        
        public void SetTab(int index)
        {
            // Jumps without animation. For example, with TabWidth 1080 and index 2 the content's
            // local x becomes -2160. ScrollTo makes the same move animated.
            TabsContent.transform.localPosition = new Vector2(-TabWidth * index, TabsContent.transform.localPosition.y);
        }
        
        public void AddTabButton(TabButton tabButton)
        {
            tabButton.transform.SetParent(TabsButtonsHolder.transform);
            TabButtons.Add(tabButton);
        }

        private void OnDestroy()
        {
            TabButtons = new List<TabButton>();
            TabsPrefabs = new List<GameObject>();
            TabsButtonsHolderSprites2Btn = null;
            TabsButtonsHolderSprites3Btn = null;
        }

        public void OnTabButtonClick(int index)
        {
            SoundManager.Instance.PlayClickSound();
            ShowTab(index);
        }

        /// <summary>
        /// Shows or hides the tab based on bools
        /// </summary>
        /// <param name="index">The tab to be shown</param>
        private void ShowTab(int index)
        {
            // While closed, the content jumps straight to the chosen page before the sheet slides
            // up, so no scrolling is seen.
            if(!IsOpen)
            {
                CurrentTab = index;
                SetTab(CurrentTab);
                Tabs[index].DidAppear();
                Show();
            }
            else
            {
                if(CurrentTab == index) // Trying to open the same tab
                {
                    // Hide deselects every button itself, so returning here skips the selection
                    // update below.
                    Hide();
                    return;
                }
                else
                {
                    // The old page is told it is leaving before the index changes. The content
                    // then animates over to the new page.
                    Tabs[CurrentTab].DidLeave();
                    CurrentTab = index;
                    ScrollTo(CurrentTab);
                    Tabs[CurrentTab].DidAppear();
                }
            }
            
            foreach(TabButton tabButton in TabButtons)
            {
                tabButton.DeSelect();
            }
            
            TabButtons[index].Select();
        }
        
        public void OnTabContainerClick()
        {
            // makes sure we can only close clicking on the container if it's open
            if(IsOpen)
            {
                Hide();
            }
        }

        public override ContextPriority Priority
        {
            get
            {
                return ContextPriority.INTERNAL;
            }
        }
        
        private void Show()
        {
            base.Show();
            IsOpen = true;
            Overlay.SetActive(true);
            CloseButton.gameObject.SetActive(true);
            TabsButtonContainer.raycastTarget = true;
            
            // Show and Hide each start a 0.5 s tween. OnEnable snaps the sheet to the matching end
            // position, so a tween cut off by disabling does not leave the sheet halfway.
            gameObject.transform.DOMove(OpenPosition, 0.5f).SetEase(Ease.OutQuint);
        }
        
        public override void Hide()
        {
            base.Hide();
            // Needs at least one built page, because the current page is always told it is
            // leaving.
            Tabs[CurrentTab].DidLeave();
            IsOpen = false;
            Overlay.SetActive(false);
            CloseButton.gameObject.SetActive(false);
            TabsButtonContainer.raycastTarget = false;
            
            foreach(TabButton tabButton in TabButtons)
            {
                tabButton.DeSelect();
            }
            
            gameObject.transform.DOMove(ClosedPosition, 0.5f).SetEase(Ease.OutQuint);
        }
        
        /**
        * BackableMonoBehaviour
        */
        
        public override void OnBack()
        {
            AnalyticsService.CrashlyticsLog("[MenuBottom] Close Menu Bottom");
            
            Hide();
        }
        
        /**
        * TabScrollController
        */
        
        private void ScrollTo(int index)
        {
            TabsContent.transform.DOLocalMoveX(-TabWidth*index, 0.5f);
        }
    
        public void OnScrollEndDrag()
        {
            int tabToShow = -1;
            // Swipe threshold in content units. A shorter drag snaps back.
            int minOffset = 40;
            // diff is how far the content was dragged from the current page's resting x. For
            // example, with TabWidth 1080 and CurrentTab 1, a drag to -1150 gives diff -70, which
            // is past -40, so page 2 is chosen. A drag of 30 either way snaps back.
            float diff = TabsContent.transform.localPosition.x - (-TabWidth*CurrentTab);
            
            if(diff < -minOffset)
            {
                tabToShow = CurrentTab+1;
            }
            else if(diff > minOffset)
            {
                tabToShow = CurrentTab-1;
            }
            
            // A neighbour past either end, or no choice at all (-1), animates back to the current
            // page instead.
            if(tabToShow >= 0 && tabToShow < TabButtons.Count)
            {
                ShowTab(tabToShow);
            }
            else
            {
                ScrollTo(CurrentTab);
            }
        }
    }
}
