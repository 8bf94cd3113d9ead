/*
 * Shows a free-tokens rewarded-ad button, either in the bottom menu or as a shop slot, and moves
 * it through a small state machine. Setup asks AdService whether the placement may be shown, hides
 * the object if not, fills the token-count texts and calls UpdateMode. UpdateMode picks COOLDOWN
 * or AVAILABLE from the service's cooldown end time and starts the countdown coroutine when
 * needed. RefreshLayout then repaints the widgets for the chosen state. A click moves the state to
 * LOADING and shows the ad, and the claim modal that grants the tokens is opened from the ad
 * callback or from OnAdClosed.
 */
using System;
using System.Collections;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Ad;
using Velrolia.CodyCross.Util.Localizable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FreeRewardController : MonoBehaviour, AdService.IAdServiceEventHandler
{
    [SerializeField] GameObject FreeRewardBox;
    [SerializeField] Image FreeRewardToken;

    [SerializeField] TMP_Text RewardMainText;
    [SerializeField] TMP_Text RewardSecondaryText;
    [SerializeField] TMP_Text CountdownText;

    [SerializeField] TMP_Text ShopSlotTitle;
    [SerializeField] Image ShopSlotBgTitle;
    [SerializeField] Image ShopBtnSecondaryImage;
    [SerializeField] ShopMenuTopController ShopMenuTop;

    [SerializeField] GameObject WatchButton;

    [SerializeField] Sprite RegularBackground;
    [SerializeField] Sprite OnCooldownBackground;

    [SerializeField] GameObject LoadingIcon;

    /// <summary>
    /// Shop title background tints for the AVAILABLE, COOLDOWN and LOADING states, applied by
    /// RefreshLayout only in shop mode.
    /// </summary>
    private static readonly Color SHOP_TITLE_BG_AVAILABLE = new Color(1, 0.82f, 0.82f, 1f);
    private static readonly Color SHOP_TITLE_BG_COOLDOWN = new Color(0.31f, 0.18f, 0.65f, 1f);
    private static readonly Color SHOP_TITLE_BG_LOADING = new Color(0.411f, 0.235f, 0.541f, 1f);

    /// <summary>
    /// Title text color for AVAILABLE and LOADING in shop mode; COOLDOWN uses white instead.
    /// </summary>
    private static readonly Color SHOP_TITLE_REGULAR_TEXT = new Color(0.27f, 0.007f, 0.549f, 1f);

    /// <summary>
    /// INACTIVE is set only when Setup finds the placement hidden; RefreshLayout has no case for
    /// it, so it leaves the widgets as they are.
    /// </summary>
    public enum RewardState { INACTIVE, AVAILABLE, LOADING, COOLDOWN }

    /// <summary>
    /// Chooses between the shop-slot widgets and the bottom-menu widgets in RefreshLayout, and
    /// decides whether ShowClaimModal also refreshes ShopMenuTop; set by Setup.
    /// </summary>
    bool ShopMode = false;

    /// <summary>
    /// Handle of the running countdown, kept so UpdateMode can stop an earlier loop before starting
    /// a new one.
    /// </summary>
    Coroutine CountdownCR;

    /// <summary>
    /// Must run before UpdateMode or a click, since it sets ShopMode and, in shop mode, replaces
    /// the serialized ShopMenuTop with the argument even when that argument is null. The configured
    /// token count picks the singular key for one or fewer (so zero too) and the plural key
    /// otherwise; with 3 tokens the plural text is formatted with 3.
    /// </summary>
    public void Setup(bool isShop = false, ShopMenuTopController shopMenuTop = null)
    {
        var result = AdService.Instance.CanShowButtonForPlacementFreeTokens();
        ShopMode = isShop;
        if (result.CanSeePlacement)
        {
            gameObject.SetActive(true);
            if (ShopMode)
            {
                ShopMenuTop = shopMenuTop;
                if (ConfigService.GetAdConfig().FreeTokens.NrDeTokens <= 1)
                {
                    ShopSlotTitle.text = string.Format(Localizable.GetTranslation("store_product_token"), ConfigService.GetAdConfig().FreeTokens.NrDeTokens);
                }
                else
                {
                    ShopSlotTitle.text = string.Format(Localizable.GetTranslation("store_product_tokens"), ConfigService.GetAdConfig().FreeTokens.NrDeTokens);
                }
            }
            else
            {
                if (ConfigService.GetAdConfig().FreeTokens.NrDeTokens <= 1)
                {
                    RewardMainText.text = String.Format(Localizable.GetTranslation("free_tokens_placement_free_token"), ConfigService.GetAdConfig().FreeTokens.NrDeTokens);
                    RewardSecondaryText.text = String.Format(Localizable.GetTranslation("free_tokens_placement_free_token"), ConfigService.GetAdConfig().FreeTokens.NrDeTokens);
                }
                else
                {
                    RewardMainText.text = String.Format(Localizable.GetTranslation("free_tokens_placement_free_tokens"), ConfigService.GetAdConfig().FreeTokens.NrDeTokens);
                    RewardSecondaryText.text = String.Format(Localizable.GetTranslation("free_tokens_placement_free_tokens"), ConfigService.GetAdConfig().FreeTokens.NrDeTokens);
                }
            }
            UpdateMode();
        }
        else
        {
            // Hidden placements skip UpdateMode, so no countdown starts and RefreshLayout is not
            // called.
            AvailabilityState = RewardState.INACTIVE;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs while the state stays COOLDOWN and refreshes the label every half second; a state
    /// change made elsewhere ends it at the next check.
    /// </summary>
    IEnumerator CooldownCountdown(DateTime coolDownDate)
    {
        while (AvailabilityState == RewardState.COOLDOWN)
        {
            TimeSpan timeLeft = coolDownDate - DateTime.Now;
            // Once the end time has passed, control goes back to UpdateMode, which asks the
            // service again and shows AVAILABLE or a new cooldown.
            if (timeLeft.TotalMilliseconds <= 0)
            {
                UpdateMode();
                break;
            }
            // The remaining span becomes a DateTime built from its ticks so HH:mm:ss formatting
            // can be used; 1 h 5 min 3 s left gives "in 01:05:03". Only the time-of-day part is
            // printed, so whole days do not appear.
            string countdown = new DateTime(timeLeft.Ticks).ToString("HH:mm:ss");
            CountdownText.text = "in " + countdown;
            yield return new WaitForSeconds(0.5f);
        }
        CountdownCR = null;
    }

    /// <summary>
    /// Current button state; written only inside this class, by Setup, UpdateMode and
    /// OnCellBtnClick.
    /// </summary>
    public RewardState AvailabilityState { get; private set; }

    /// <summary>
    /// Repaints the widgets for AvailabilityState. Bottom-menu mode toggles the watch button and
    /// which reward text is visible, while shop mode recolors the title strip and dims the button
    /// images through alpha.
    /// </summary>
    void RefreshLayout()
    {
        switch (AvailabilityState)
        {
            case RewardState.AVAILABLE:
                {
                    FreeRewardBox.GetComponent<Image>().color = Color.white;

                    var tempColor = Color.white;
                    tempColor.a = 1;
                    FreeRewardToken.color = tempColor;
                    WatchButton.GetComponent<Image>().color = tempColor;

                    LoadingIcon.SetActive(false);
                    FreeRewardBox.GetComponent<Image>().sprite = RegularBackground;
                    CountdownText.gameObject.SetActive(false);

                    if (!ShopMode)
                    {
                        // Reports the button as appearing each time the AVAILABLE layout is drawn,
                        // with the menu-bottom origin here and UNDEFINED in shop mode.
                        AnalyticsService.AdPlcmtFreeTokensBtnAppeared(AnalyticsService.FreeTokensBtnOrigin.MENU_BOTTOM);
                        WatchButton.SetActive(true);
                        RewardMainText.gameObject.SetActive(true);
                        RewardSecondaryText.gameObject.SetActive(false);
                        // Restores full alpha on the main text, which the LOADING case lowers to
                        // 0.6.
                        tempColor = RewardMainText.color;
                        tempColor.a = 1;
                        RewardMainText.color = tempColor;
                    }
                    else
                    {
                        AnalyticsService.AdPlcmtFreeTokensBtnAppeared(AnalyticsService.FreeTokensBtnOrigin.UNDEFINED);
                        ShopSlotBgTitle.color = SHOP_TITLE_BG_AVAILABLE;
                        ShopSlotTitle.color = SHOP_TITLE_REGULAR_TEXT;
                        WatchButton.GetComponent<Image>().color = tempColor;
                        ShopBtnSecondaryImage.color = tempColor;
                    }

                    break;
                }
            case RewardState.COOLDOWN:
                {
                    FreeRewardBox.GetComponent<Image>().color = Color.white;

                    var tempColor = Color.white;
                    tempColor.a = 1;
                    FreeRewardToken.color = tempColor;

                    LoadingIcon.SetActive(false);
                    FreeRewardBox.GetComponent<Image>().sprite = OnCooldownBackground;
                    CountdownText.gameObject.SetActive(true);

                    if (!ShopMode)
                    {
                        // During cooldown the bottom-menu version hides the watch button and swaps
                        // to the secondary text, with the countdown label shown.
                        WatchButton.SetActive(false);
                        RewardMainText.gameObject.SetActive(false);
                        RewardSecondaryText.gameObject.SetActive(true);
                        tempColor = RewardMainText.color;
                        tempColor.a = 1;
                        RewardMainText.color = tempColor;
                    }
                    else
                    {
                        ShopSlotBgTitle.color = SHOP_TITLE_BG_COOLDOWN;
                        ShopSlotTitle.color = Color.white;
                        // Shop mode keeps the button visible but fades it to 24% alpha.
                        tempColor.a = 0.24f;
                        WatchButton.GetComponent<Image>().color = tempColor;
                        ShopBtnSecondaryImage.color = tempColor;
                    }

                    break;
                }
            case RewardState.LOADING:
                {
                    // Blocking overlay under the key FreeRewardNoFill; it stays up until the ad
                    // callback in OnCellBtnClick hides it with the same key.
                    OverlayController.Instance.Show("FreeRewardNoFill");

                    FreeRewardBox.GetComponent<Image>().color = new Color(0.41f, 0.27f, 0.56f);

                    var tempColor = Color.white;
                    tempColor.a = 0.24f;
                    FreeRewardToken.color = tempColor;
                    WatchButton.GetComponent<Image>().color = tempColor;

                    if (!ShopMode)
                    {
                        WatchButton.SetActive(true);
                        tempColor = RewardMainText.color;
                        tempColor.a = 0.6f;
                        RewardMainText.color = tempColor;
                    }
                    else
                    {
                        ShopSlotBgTitle.color = SHOP_TITLE_BG_LOADING;
                        ShopSlotTitle.color = SHOP_TITLE_REGULAR_TEXT;
                        ShopBtnSecondaryImage.color = tempColor;
                    }

                    break;
                }
        }
        return;
    }

    /// <summary>
    /// Asks the service for the cooldown end. DateTime.MinValue means no cooldown, so the state
    /// becomes AVAILABLE; any other value sets COOLDOWN and restarts the countdown toward that
    /// time. It always ends with RefreshLayout, so callers such as DidAppear and the ad callback
    /// get a repainted button.
    /// </summary>
    public void UpdateMode()
    {
        var canShow = AdService.Instance.CanShowButtonForPlacementFreeTokens();
        DateTime timeCooldownWillFinish = canShow.TimeCooldownWillFinish;
        if (timeCooldownWillFinish != DateTime.MinValue)
        {
            AvailabilityState = RewardState.COOLDOWN;
            if (CountdownCR != null)
            {
                StopCoroutine(CountdownCR);
            }
            CountdownCR = StartCoroutine(CooldownCountdown(timeCooldownWillFinish));
        }
        else
        {
            AvailabilityState = RewardState.AVAILABLE;
        }
        RefreshLayout();
    }

    /// <summary>
    /// Only an AVAILABLE button reacts; clicks in LOADING, COOLDOWN or INACTIVE are only logged.
    /// Without internet a no-internet modal appears and the state stays AVAILABLE.
    /// </summary>
    public void OnCellBtnClick()
    {
        if (AvailabilityState != RewardState.AVAILABLE)
        {
            AnalyticsService.AdPlcmtFreeTokensBtnInactive();
            return;
        }

        if (!InternetService.Instance.HasInternet())
        {
            AlertModalManager.Instance.ShowNoInternetModal(() => { }, null, ErrorCode.FREERWD_BTNCLICK_NOINTERNET);
            return;
        }

        AnalyticsService.AdPlcmtFreeTokensBtnClickedActive();

        // The state switches to LOADING before the ad request, so a second click during the
        // request falls into the inactive branch above.
        AvailabilityState = RewardState.LOADING;
        RefreshLayout();

        // Passing this as the event handler lets AdService call the ad event methods at the end of
        // the class, where OnAdClosed opens the claim modal.
        AdService.Instance.ShowAdForPlacementFreeTokens(this, (success) =>
        {
            OverlayController.Instance.Hide("FreeRewardNoFill");
            // When the ad fails, the tokens are still offered through the claim modal and logged
            // as a videoless reward. In both outcomes UpdateMode then recomputes the state from
            // the service.
            if (!success)
            {
                AnalyticsService.AdPlcmtFreeTokensRewardedVideoless();
                ShowClaimModal();
            }
            UpdateMode();
        });
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Claims the configured token amount through CollectModalManager behind its own overlay key.
    /// It then refreshes the token counters in the top menu and, in shop mode, in the shop header.
    /// On failure a no-internet modal offers two paths: one schedules the claim for later and
    /// destroys this object, and the other calls ShowClaimModal again, so retries repeat as often
    /// as the user picks them.
    /// </summary>
    private void ShowClaimModal()
    {
        OverlayController.Instance.Show("free_reward_controller_show_claim_modal");
        CollectModalManager.Instance.ClaimAndShow(ClaimType.REWARDED_AD_FREE_TOKEN, (success) =>
        {
            GameManager.Instance.UpdateMenuTopTokens();
            if (ShopMode) // reward given from shop
            {
                ShopMenuTop.UpdateTokens();
            }
            OverlayController.Instance.Hide("free_reward_controller_show_claim_modal");
            if (!success)
            {
                string message = Localizable.GetTranslation("error_no_internet_rewarded_claim");
                AlertModalManager.Instance.ShowNoInternetModalCustomText(() =>
                {
                    AdService.ScheduleClaimAdReward(ScheduledClaimAdReward.ClaimRewardType.FREE_TOKENS, 0);
                    Destroy(gameObject);
                }, () =>
                        {
                            ShowClaimModal();
                        }, message, ErrorCode.CLAIM_REWARD_FREE_TOKENS);
            }

        }, ConfigService.GetAdConfig().FreeTokens.NrDeTokens);
    }
    /// <summary>
    /// Opening and reward events need no action; the claim is driven from OnAdClosed and from the
    /// show callback.
    /// </summary>
    public void OnAdOpening(AdUnit adunit) { }
    public void OnAdRewarded(AdUnit adunit) { }
    public void OnAdClosed(AdUnit adunit)
    {
        ShowClaimModal();
    }
}
