/*
 * Shows a timed in-puzzle offer that lets the player watch a rewarded ad for tokens. Init reads
 * the puzzle-start ad config. If the ad service allows the placement, Init schedules Show after a
 * random delay; otherwise the holder destroys itself. Show retries while the ad is not ready, then
 * loads the offer prefab, plays its show animation and starts a timer that treats the offer as
 * ignored. Watching the ad leads through OnAdClosed to ShowClaimModal, which claims the tokens
 * and, on failure, lets the player retry or schedule the claim for later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Coroutine;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;
using Localizable = Velrolia.CodyCross.Util.Localizable.Localizable;
using Object = UnityEngine.Object;
using Random = System.Random;

public class GooglerOfferHolderController : MonoBehaviour, AdService.IAdServiceEventHandler
{
    [SerializeField] private Velrolia.CodyCross.Controller.Puzzle.PuzzleController PuzzleController;

    private Animator Animator;
    private string AlertModalText;
    /// <summary>
    /// WatchingAd and WatchedAd together stop OnWatchClick from starting a second ad; the click
    /// sets WatchingAd, and ShowClaimModal turns it into WatchedAd.
    /// </summary>
    private bool WatchingAd;
    private bool WatchedAd;
    /// <summary>
    /// Holds the hide timer started in Show so OnCloseClick can stop it before ignoring the offer
    /// by hand.
    /// </summary>
    private IEnumerator HideCoroutine;
    /// <summary>
    /// Cached in Init and read later: Rwd is the token count, TdeMin and TdeMax bound the show
    /// delay, and Dnt is passed to Show as the time before the offer counts as ignored.
    /// </summary>
    private AdConfig.PlacementPuzzleStartAdConfig PuzzleStart;

    private void OnDestroy()
    {
        PuzzleController = null;
        Animator = null;
    }

    public void Init()
    {
        // Unity's overloaded equality reports a destroyed component as null, so this returns early
        // when the holder is already gone.
        if (this == null || gameObject == null)
        {
            AnalyticsService.CrashlyticsLog("[GooglerOfferController] Skipping Init since gameObject no longer exists");
            return;
        }

        PuzzleStart = ConfigService.GetAdConfig().PuzzleStart;
        // A reward of exactly one uses a text without a count; any other value is formatted into
        // the text.
        if (PuzzleStart.Rwd == 1)
        {
            AlertModalText = string.Format(Velrolia.CodyCross.Util.Localizable.Localizable.GetTranslation("modal_you_won_rewarded_back_modal_get_one_token"));
        }
        else
        {
            AlertModalText = string.Format(Velrolia.CodyCross.Util.Localizable.Localizable.GetTranslation("modal_you_won_rewarded_back_modal_got_tokens"), PuzzleStart.Rwd);
        }

        var rand = new Random();
        // Picks a uniform delay between TdeMin and TdeMax, e.g. TdeMin 5, TdeMax 15 and NextDouble
        // 0.3 give 5 + 0.3 * 10 = 8.
        double timeToShow = PuzzleStart.TdeMin + rand.NextDouble() * (PuzzleStart.TdeMax - PuzzleStart.TdeMin);
        if (DnaService.Get().Googler)
        {
            AnalyticsService.GameplayOpenGoogler();
        }

        // check if it's to show
        var canShow = AdService.Instance.CanShowPlacementPuzzleStart(PuzzleController);
        if (canShow)
        {
            StartCoroutine(CoroutineExtensions.RunDelayed(this, (float) timeToShow, () => { Show(PuzzleStart.Dnt); }));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Loads the offer prefab asynchronously and hands it to onComplete; the cast yields null if
    /// the asset is not a GameObject.
    /// </summary>
    private IEnumerator LoadResource(Action<GameObject> onComplete)
    {
        ResourceRequest request = Resources.LoadAsync(ResourcesHash.Prefab.PuzzleAdPlacementPuzzleStart);
        yield return request;
        onComplete((request.asset as GameObject));
    }

    /// <summary>
    /// The overlay stays up until the claim callback runs. On success the watch is recorded and the
    /// holder destroyed. On failure, the modal's first callback records the watch, schedules the
    /// same Rwd claim for later and destroys the holder; its second callback calls this method
    /// again to retry.
    /// </summary>
    private void ShowClaimModal()
    {
        WatchingAd = false;
        WatchedAd = true;

        OverlayController.Instance.Show("google_offer_controller_show_claim_modal");
        CollectModalManager.Instance.ClaimAndShow(ClaimType.REWARDED_AD, success =>
        {
            GameManager.Instance.UpdateMenuTopTokens();
            OverlayController.Instance.Hide("google_offer_controller_show_claim_modal");
            if (success)
            {
                UserDefaultsService.WatchRewardedAdForTokens();
                Destroy(gameObject);
            }
            else
            {
                var message = Velrolia.CodyCross.Util.Localizable.Localizable.GetTranslation("error_no_internet_rewarded_claim");
                AlertModalManager.Instance.ShowNoInternetModalCustomText(() =>
                {
                    UserDefaultsService.WatchRewardedAdForTokens();
                    AdService.ScheduleClaimAdReward(ScheduledClaimAdReward.ClaimRewardType.GOOGLER,
                        PuzzleStart.Rwd);
                    Destroy(gameObject);
                }, () =>
                {
                    ShowClaimModal();
                }, message, ErrorCode.CLAIM_REWARD_PUZZLE_START);
            }
        }, PuzzleStart.Rwd);
    }

    private void Show(int timeToHide, int currentAttempt = 1)
    {
        // While the puzzle-complete animation plays, the offer is dropped with no retry.
        if (PuzzleController.AnimandoPuzzleComplete == true)
        {
            return;
        }
        // The show count is logged only on the first attempt, so retries are not counted again.
        if (currentAttempt == 1)
        {
            AnalyticsService.GameplayAdGooglerShowCount();
        }

        var isAdReady = AdService.Instance.IsAdReadyForPlacementPuzzleStart();
        if (isAdReady == false)
        {
            // Attempts run at the initial delay, then 10 and 20 later; the third not-ready result
            // logs the failure and gives up.
            if (currentAttempt == 3)
            {
                AnalyticsService.GameplayAdGooglerFailNotRdy(InternetService.Instance.HasInternet());
            }
            else
            {
                StartCoroutine(CoroutineExtensions.RunDelayed(this, 10, () => { Show(timeToHide, currentAttempt + 1); }));
            }

            return;
        }

        if (!InternetService.Instance.HasInternet())
        {
            AnalyticsService.GameplayAdGooglerFailNoNet();
            return;
        }

        StartCoroutine(LoadResource(prefab =>
        {
            // The prefab is parented under the holder, and this local shadows the component's
            // gameObject, so the new instance is what gets configured below.
            var gameObject = Instantiate(prefab, transform);
            gameObject.GetComponent<GooglerOfferController>().Init(this);
            Animator = gameObject.GetComponent<Animator>();
            gameObject.transform.Find("OfferText").GetComponent<Text>().text =
                string.Format(Velrolia.CodyCross.Util.Localizable.Localizable.GetTranslation("game_play_ad_google_user"), PuzzleStart.Rwd);

            AnalyticsService.GameplayAdGooglerAppeared();
            Animator.SetTrigger("show");
            // Records that the offer was shown for this puzzle, keyed by pack id and puzzle index
            // for pack puzzles, or by world, group and puzzle index otherwise.
            if (PuzzleController.PackPuzzle)
            {
                UserDefaultsService.SetGooglerOfferShownInPackPuzzle(PuzzleController.Pack.Id, PuzzleController.IndiceDaFase);
            }
            else
            {
                UserDefaultsService.SetGooglerOfferShown(PuzzleController.Mundo.Numero, PuzzleController.IndiceDoGrupo,
                    PuzzleController.IndiceDaFase);
            }

            // If the player does nothing, Ignored runs after timeToHide.
            HideCoroutine = this.RunDelayed(timeToHide, Ignored);
            StartCoroutine(HideCoroutine);
        }));
    }

    public void Hide()
    {
        Animator.SetTrigger("hide");
    }

    /// <summary>
    /// Reports the placement as skipped to the ad service before playing the hide animation.
    /// </summary>
    public void Ignored()
    {
        AdService.Instance.SkippedPlacementPuzzleStart();
        Hide();
    }

    public void OnCloseClick()
    {
        // Stops the pending timer so Ignored does not run a second time.
        StopCoroutine(HideCoroutine);
        Ignored();
    }

    public void OnWatchClick()
    {
        if (WatchedAd || WatchingAd)
        {
            return;
        }
        AnalyticsService.GameplayAdGooglerButtonPlay();
        WatchingAd = true;
        // If the ad cannot be shown, the holder is destroyed instead of waiting for ad events.
        if (!AdService.Instance.ShowAdForPlacementPuzzleStart(this))
        {
            Destroy(gameObject);
        }
    }

    void AdService.IAdServiceEventHandler.OnAdOpening(Velrolia.CodyCross.Util.Ad.AdUnit adunit)
    {
    }

    void AdService.IAdServiceEventHandler.OnAdRewarded(Velrolia.CodyCross.Util.Ad.AdUnit adunit)
    {
    }

    /// <summary>
    /// The claim starts when the ad closes; OnAdRewarded is empty, so this callback alone drives
    /// the reward.
    /// </summary>
    void AdService.IAdServiceEventHandler.OnAdClosed(Velrolia.CodyCross.Util.Ad.AdUnit adunit)
    {
        AnalyticsService.GameplayOpenGooglerWatchedVideo();
        ShowClaimModal();
    }
}
