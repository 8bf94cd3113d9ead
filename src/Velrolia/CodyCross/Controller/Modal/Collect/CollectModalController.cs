/*
 * Shows the coin reward modal for a given claim type. Show fills the texts and starts the spinner.
 * A collect tap then either plays the "collect" animation directly or, for daily rewards, first
 * claims the reward through PlayerService. After a daily claim the modal can switch once to a
 * double daily reward layout. There, subscribers collect directly and other players watch an ad,
 * whose close callback claims the doubled reward. The BlockInput, DdrLayout and ShouldShowDdr
 * flags are shared by these steps. Hide starts a delayed fade, and FadeOutHide deactivates the
 * object and notifies CollectModalManager.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Ad;
using Velrolia.CodyCross.Util.Coroutine;
using Velrolia.CodyCross.Util.Localizable;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal.Collect
{
    public class CollectModalController : BackableMonoBehaviour, AdService.IAdServiceEventHandler
    {
        [Header("References")]
        [SerializeField] private AudioClip winCoinsSound;
        [SerializeField] private ParticleSystem StarBurst;
        public Animator Animator;
        [SerializeField] private GameObject Spinner;
        [SerializeField] private CollectButtonController BtnCollect;
        [SerializeField] private CollectButtonController BtnAcceptDoubleReward;
        [SerializeField] private CollectButtonController BtnRefuseDoubleReward;
        [SerializeField] private CollectButtonController BtnSubscriberCollect;
        [SerializeField] private Text TokensLabel;
        [SerializeField] private GameObject LoadingSpinner;
        [SerializeField] private GameObject CollectModalCanvas;
        [SerializeField] private GameObject RegularTexts;
        [SerializeField] private GameObject DoubleRewardTexts;

        [Header("Inner Text")]
        [SerializeField] private Text TokensGotTitle;
        [SerializeField] private Text TokensGotAmount;
        /// <summary>
        /// Set by Show and read by the click handlers and PlayStarBurst. Only DAILY_REWARD goes
        /// through the server claim and the double reward path.
        /// </summary>
        private ClaimType ClaimType;

        [SerializeField] private Text DoubleTokensGotTitle;
        [SerializeField] private Text DoubleTokensGotAmount;

        /// <summary>
        /// True once the double reward layout is on screen. OnBack then routes to the double reward
        /// handlers, and PlayStarBurst will not start the transition again.
        /// </summary>
        private bool DdrLayout { get; set; }
        private int DailyRewardAmount { get; set; }
        /// <summary>
        /// Decided after a successful daily claim and consumed by PlayStarBurst, which clears it
        /// before starting the double reward transition.
        /// </summary>
        private bool ShouldShowDdr { get; set; }
        /// <summary>
        /// Guards against repeated taps and back presses. Each click handler sets it, and in this
        /// class only ShowDoubleDailyReward clears it again, so input stays ignored while a request
        /// or animation is pending.
        /// </summary>
        private bool BlockInput;
        /// <summary>
        /// Handle of the endless background spin, so the double reward transition can kill it
        /// before starting its own rotation.
        /// </summary>
        private Tween SpinnerLoopSpin;

        public override ContextPriority Priority
        {
            get { return ContextPriority.MODAL; }
        }

        public void Show(ClaimType claim, int rwdAmount, int friends)
        {
            BtnCollect.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_you_got_coins_collect");
            // Shows the balance before the reward, so the label jumps up when PlayStarBurst writes
            // the real balance. For example, 150 coins with a reward of 20 shows 130 first. The
            // DAILY_REWARD case overwrites this with the full balance.
            TokensLabel.text = (PlayerService.GetPlayer().Coins - rwdAmount).ToString();
            this.ClaimType = claim;
            DdrLayout = false;
            ShouldShowDdr = false;

            BtnCollect.OnClick = OnCollectClick;

            // One full turn every 12 seconds with linear easing; SetLoops(-1) repeats it until the
            // tween is killed.
            SpinnerLoopSpin = Spinner.transform.Find("SpinnerBackground").transform.DORotate(new Vector3(0, 0, Spinner.transform.rotation.z - 360), 12, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
            
            // Picks the plural text for 2 or more coins and the singular text otherwise. For
            // example, 5 uses the "coins" key, while 1, 0 or a negative amount uses the "coin"
            // key.
            if (rwdAmount >= 2)
            {
                TokensGotAmount.text = String.Format(Localizable.GetTranslation("modal_collect_rewards_coins_text"), rwdAmount);
            }
            else
            {
                TokensGotAmount.text = String.Format(Localizable.GetTranslation("modal_collect_rewards_coin_text"), rwdAmount);
            }

            switch (this.ClaimType)
            {
                case ClaimType.DAILY_REWARD:
                    AnalyticsService.ModalCollectDailyRewardAppeared();
                    TokensLabel.text = PlayerService.GetPlayer().Coins.ToString();
                    // The double reward buttons are wired now but only shown later by
                    // ShowDoubleDailyReward. The subscriber button shares the accept handler,
                    // which branches on subscription itself.
                    BtnAcceptDoubleReward.OnClick = OnCollectDdrClick;
                    BtnRefuseDoubleReward.OnClick = OnSkipDdrClick;
                    BtnSubscriberCollect.OnClick = OnCollectDdrClick;
                    // Kept for the double reward texts, which are built after this call returns.
                    DailyRewardAmount = rwdAmount;
                    TokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_text");
                    break;

                case ClaimType.FACEBOOK_LOGIN:
                    AnalyticsService.ModalCollectFacebookLoginAppeared();
                    TokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_facebook_login_text");
                    break;

                case ClaimType.FACEBOOK_SHARE:
                    AnalyticsService.ModalCollectFacebookShareAppeared();
                    TokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_facebook_share_text");
                    break;

                case ClaimType.APP_INVITE:
                    AnalyticsService.ModalCollectInviteAcceptedAppeared();
                    // More than one friend uses the formatted text with the count; 0 or 1 uses the
                    // fixed text.
                    if (friends > 1)
                    {
                        TokensGotTitle.text = String.Format(Localizable.GetTranslation("modal_collect_rewards_invite_friends_text_2"), friends);
                    }
                    else
                    {
                        TokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_invite_friends_text");
                    }
                    break;

                case ClaimType.APP_INVITE_JOINED:
                    TokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_invited_text");
                    break;
                case ClaimType.REWARDED_AD:
                    TokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_rewarded_text");
                    break;
                case ClaimType.REWARDED_AD_FREE_TOKEN:
                    TokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_rewarded_text");
                    break;
            }

            // The object must be active before the trigger, or the Animator would not run the
            // fade-in.
            gameObject.SetActive(true);
            Animator.SetTrigger("fade_in");
            base.Show();

            SceneController.Current.OnCollectModalOpened();
        }

        /// <summary>
        /// Does not deactivate the modal. After a 1 second delay it notifies the scene and plays
        /// "fade_out", while the map's bottom menu reloads at once. FadeOutHide does the actual
        /// teardown.
        /// </summary>
        public override void Hide()
        {
            StartCoroutine(this.RunDelayed(1.0f, () =>
            {
                SceneController.Current.OnCollectModalClosed();
                Animator.SetTrigger("fade_out");
            }));

            if (SceneController.Current is MapSceneController)
            {
                ((MapSceneController)SceneController.Current).menuBottomController.Reload();
            }
        }

        /// <summary>
        /// Mirrors the visible button. In the double layout, a non-subscriber's back press refuses
        /// the offer and a subscriber's collects the double reward. Otherwise it acts as the
        /// collect button.
        /// </summary>
        public override void OnBack()
        {
            if (BlockInput)
                return;

            if (DdrLayout)
            {
                if (!PlayerService.GetPlayer().IsSubscriber())
                {
                    OnSkipDdrClick();
                }
                else
                {
                    OnCollectDdrClick();
                }
            }
            else
            {
                OnCollectClick();
            }
        }

        /// <summary>
        /// Analytics are sent only for four claim types; REWARDED_AD, REWARDED_AD_FREE_TOKEN and
        /// APP_INVITE_JOINED skip them. Only the daily reward needs the server claim before the
        /// "collect" animation.
        /// </summary>
        private void OnCollectClick()
        {
            if (BlockInput)
                return;

            BlockInput = true;

            switch (this.ClaimType)
            {
                case ClaimType.DAILY_REWARD:
                    AnalyticsService.ModalCollectDailyRewardCollectBtn();
                    break;

                case ClaimType.FACEBOOK_LOGIN:
                    AnalyticsService.ModalCollectFacebookLoginCollectBtn();
                    break;

                case ClaimType.FACEBOOK_SHARE:
                    AnalyticsService.ModalCollectFacebookShareCollectBtn();
                    break;

                case ClaimType.APP_INVITE:
                    AnalyticsService.ModalCollectInviteAcceptedCollectBtn();
                    break;
            }

            if (this.ClaimType == ClaimType.DAILY_REWARD)
            {
                ClaimDailyReward();
            }
            else
            {
                Animator.SetTrigger("collect");
            }
        }

        /// <summary>
        /// Subscribers claim the double reward at once. Other players get an ad with this object as
        /// event handler, and the claim runs from OnAdClosed. The loading spinner stays on until a
        /// claim succeeds.
        /// </summary>
        public void OnCollectDdrClick()
        {
            if (BlockInput)
                return;

            BlockInput = true;
            LoadingSpinner.SetActive(true);

            if (PlayerService.GetPlayer().IsSubscriber()) {
                HideButtonSequence(BtnSubscriberCollect.gameObject, 0.6f);
                CollectDoubleDailyReward();
            } else {
                HideButtonSequence(BtnAcceptDoubleReward.gameObject, 0.6f);
                HideButtonSequence(BtnRefuseDoubleReward.gameObject, 0.6f);

                AdService.Instance.ShowAdForPlacementDoubleDailyRwd(this);
            }
        }

        /// <summary>
        /// Tells AdService the offer was skipped. It hides both offer buttons at once instead of
        /// animating them, then closes the modal.
        /// </summary>
        public void OnSkipDdrClick()
        {
            if (BlockInput)
                return;

            BlockInput = true;

            AdService.Instance.SkippedPlacementDoubleDailyReward();

            BtnAcceptDoubleReward.gameObject.SetActive(false);
            BtnRefuseDoubleReward.gameObject.SetActive(false);
            Hide();
        }

        /// <summary>
        /// Resets the collect button so it can be pressed again the next time the modal opens.
        /// Deactivation and the manager call wait 0.5 seconds.
        /// </summary>
        public void FadeOutHide()
        {
            base.Hide();
            BtnCollect.Reset();

            StartCoroutine(this.RunDelayed(0.5f, () =>
            {
                gameObject.SetActive(false);
                CollectModalManager.Instance.Hide();
            }));
        }

        /// <summary>
        /// On failure, hides the modal canvas behind a no-internet alert. The first callback closes
        /// the modal, and the second restores the canvas and retries this same method. BlockInput
        /// stays set through retries.
        /// </summary>
        private void ClaimDailyReward()
        {
            HideButtonSequence(BtnCollect.gameObject, 0.6f);
            LoadingSpinner.SetActive(true);

            PlayerService.ClaimDailyReward((success, coins) =>
            {
                if (!success)
                {
                    LoadingSpinner.SetActive(false);
                    CollectModalCanvas.SetActive(false);

                    AlertModalManager.Instance.ShowNoInternetModalCustomText(() =>
                    {
                        Hide();
                    }, () =>
                    {
                        CollectModalCanvas.SetActive(true);
                        AnalyticsService.CrashlyticsLog("[CollectModalController | #38911] Retrying ClaimDailyReward()");
                        ClaimDailyReward();
                    }, Localizable.GetTranslation("error_no_internet_daily_reward"), ErrorCode.CLAIM_REWARD_DAILY);
                    return;
                }

                // On success, subscribers see the double offer only if their A/B group allows it.
                // Other players see it only if an ad placement is available. The "collect"
                // animation waits for that answer.
                if (PlayerService.GetPlayer().IsSubscriber()) {
                    if (GrupoABService.CanSeeDoubleDailyReward()) {
                        ShouldShowDdr = true;
                    }

                    LoadingSpinner.SetActive(false);
                    Animator.SetTrigger("collect");
                } else {
                    AdService.Instance.CanShowPlacementDoubleDailyRwd(placementSuccess => {
                        ShouldShowDdr = placementSuccess;

                        LoadingSpinner.SetActive(false);
                        Animator.SetTrigger("collect");
                    });
                }
            });
        }

        /// <summary>
        /// Subscribers already got their doubled texts in ShowDoubleDailyReward, so only
        /// non-subscribers have the texts rewritten here. A failed claim offers a retry. Closing
        /// the alert instead schedules a deferred claim for the double reward and hides the modal.
        /// </summary>
        private void CollectDoubleDailyReward()
        {
            if (!PlayerService.GetPlayer().IsSubscriber()) {
                DoubleTokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_double_doubled");
                if (DailyRewardAmount >= 2) {
                    DoubleTokensGotAmount.text = String.Format(Localizable.GetTranslation("modal_collect_rewards_coins_text"), DailyRewardAmount);
                } else {
                    DoubleTokensGotAmount.text = String.Format(Localizable.GetTranslation("modal_collect_rewards_coin_text"), DailyRewardAmount);
                }
            }

            AdService.ClaimDdr((success) => {
                if (success) {
                    LoadingSpinner.SetActive(false);
                    // Keeps input blocked so nothing can be tapped during the closing animation.
                    BlockInput = true;
                    Animator.SetTrigger("just_token_collect");
                } else {
                    CollectModalCanvas.SetActive(false);

                    string canvasMessage = Localizable.GetTranslation("error_no_internet_rewarded_claim");
                    AlertModalManager.Instance.ShowNoInternetModalCustomText(() =>
                    {
                        AdService.ScheduleClaimAdReward(ScheduledClaimAdReward.ClaimRewardType.DDR, 0);
                        Hide();
                    }, () =>
                    {
                        CollectModalCanvas.SetActive(true);
                        AnalyticsService.CrashlyticsLog("[CollectModalController | #39116] Retrying CollectDoubleDailyReward()");
                        CollectDoubleDailyReward();
                    }, canvasMessage, ErrorCode.CLAIM_REWARD_DDR);
                }
            });
        }

        /// <summary>
        /// Writes the real balance to the modal label and the top menu. The first time after a
        /// daily claim with the offer available, it runs the double reward transition. In every
        /// other case, including once DdrLayout is set, it hides the modal.
        /// </summary>
        private void PlayStarBurst()
        {
            StarBurst.Play();
            SoundManager.Instance.PlaySound(winCoinsSound);

            TokensLabel.text = PlayerService.GetPlayer().Coins.ToString();
            GameManager.Instance.UpdateMenuTopTokens();

            if (this.ClaimType == ClaimType.DAILY_REWARD && ShouldShowDdr && !DdrLayout)
            {
                ShouldShowDdr = false;
                AnimationDoubleDailyRewardTransition();
            }
            else
            {
                Hide();
            }
        }
        
        /// <summary>
        /// Clears BlockInput so the newly shown buttons respond, and swaps the regular texts for
        /// the double reward texts. Subscribers get a single collect button; other players get
        /// accept and refuse buttons.
        /// </summary>
        private void ShowDoubleDailyReward()
        {
            BlockInput = false;
            DdrLayout = true;
            
            RegularTexts.SetActive(false);
            DoubleRewardTexts.SetActive(true);

            BtnCollect.gameObject.SetActive(false);
            Spinner.transform.Find("DoubleRewardSymbol").gameObject.SetActive(true);

            if (PlayerService.GetPlayer().IsSubscriber())
            {
                DoubleTokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_double_subs");
                if (DailyRewardAmount >= 2)
                {
                    DoubleTokensGotAmount.text = String.Format(Localizable.GetTranslation("modal_collect_rewards_coins_text"), DailyRewardAmount);
                }
                else
                {
                    DoubleTokensGotAmount.text = String.Format(Localizable.GetTranslation("modal_collect_rewards_coin_text"), DailyRewardAmount);
                }

                BtnSubscriberCollect.gameObject.SetActive(true);
                BtnSubscriberCollect.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_double_subs_btn");
            }
            else
            {
                DoubleTokensGotTitle.text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_double_prompt");
                DoubleTokensGotAmount.text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_double_prompt_2");

                BtnAcceptDoubleReward.gameObject.SetActive(true);
                BtnRefuseDoubleReward.gameObject.SetActive(true);

                BtnAcceptDoubleReward.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_double_yes");
                BtnRefuseDoubleReward.GetComponentInChildren<Text>().text = Localizable.GetTranslation("modal_collect_rewards_daily_rewards_double_no");
            }
        }

        /// <summary>
        /// Runs three sequences in parallel. The content shrinks for 0.5 seconds, the layout swaps
        /// in the middle callback, and the content regrows for 0.5 seconds. The spinner pulses to
        /// 0.6 and back over 1 second. The background makes one fast turn and then restarts the 12
        /// second loop.
        /// </summary>
        private void AnimationDoubleDailyRewardTransition()
        {
            // Stops the endless spin so it does not fight the one-turn rotation below.
            SpinnerLoopSpin.Kill();

            Sequence contentScaleSequence = DOTween.Sequence();    
            contentScaleSequence.Append(Spinner.transform.Find("Content").transform.DOScale(0, 0.5f));
                contentScaleSequence.AppendCallback(delegate()
                {
                    ShowDoubleDailyReward();

                    Spinner.transform.Find("DoubleRewardSymbol").transform.DOScale(1.6f, 0.75f).SetEase(Ease.OutBack, 5);
                    Spinner.transform.Find("DoubleRewardSymbol").DORotate(new Vector3(0, 0, 0), 0.75f, RotateMode.Fast).SetEase(Ease.Linear);

                    // Subscriber
                    if (PlayerService.GetPlayer().IsSubscriber())
                    {
                        BtnSubscriberCollect.gameObject.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
                    }
                    // Common user
                    else
                    {
                        BtnAcceptDoubleReward.gameObject.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
                        BtnRefuseDoubleReward.gameObject.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
                    }
                });
            contentScaleSequence.Append(Spinner.transform.Find("Content").transform.DOScale(1, 0.5f));

            Sequence spinnerPulseSequence = DOTween.Sequence();
            spinnerPulseSequence.Append(Spinner.transform.DOScale(0.6f, 0.5f).SetEase(Ease.OutQuint));
            spinnerPulseSequence.Append(Spinner.transform.DOScale(1f, 0.5f).SetEase(Ease.InOutCubic));

            Sequence rotateSequence = DOTween.Sequence();
            rotateSequence.Append(Spinner.transform.Find("SpinnerBackground").transform.DORotate(
                new Vector3(0, 0, Spinner.transform.rotation.z - 360), 1,
                RotateMode.FastBeyond360).SetEase(Ease.OutBack));
                SpinnerLoopSpin = rotateSequence.AppendCallback(delegate()
                {
                    Spinner.transform.Find("SpinnerBackground").transform.DORotate(new Vector3(0, 0, Spinner.transform.rotation.z - 360), 12, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
                });


            contentScaleSequence.Play();
            spinnerPulseSequence.Play();
            rotateSequence.Play();
        }

        /// <summary>
        /// Disables the Button first so taps during the shrink are ignored. It scales to 0 with
        /// InBack easing and deactivates the object only after the scale finishes.
        /// </summary>
        private void HideButtonSequence(GameObject button, float duration)
        {
            button.GetComponent<Button>().interactable = false;

            Sequence animSequence = DOTween.Sequence();
            animSequence.Append(button.transform.DOScale(0, duration).SetEase(Ease.InBack));
                animSequence.AppendCallback(delegate()
                {
                    button.SetActive(false);
                });
            
            animSequence.Play();
        }
        
        /// <summary>
        /// Nothing needs to happen when the ad opens.
        /// </summary>
        void AdService.IAdServiceEventHandler.OnAdOpening(AdUnit adunit)
        {
        }

        /// <summary>
        /// Only records analytics; the reward itself is claimed when the ad closes.
        /// </summary>
        void AdService.IAdServiceEventHandler.OnAdRewarded(AdUnit adunit)
        {
            AnalyticsService.DblRewardWatchedVideo(GrupoABService.Get().DDRwd, adunit.MediationAdapterClassName);
        }

        /// <summary>
        /// Every ad close starts the double reward claim, with the same retry handling as the
        /// subscriber path.
        /// </summary>
        void AdService.IAdServiceEventHandler.OnAdClosed(AdUnit adunit)
        {
            AnalyticsService.DblRewardCloseVideo(GrupoABService.Get().DDRwd, adunit.MediationAdapterClassName);
            CollectDoubleDailyReward();
        }
    }
}
