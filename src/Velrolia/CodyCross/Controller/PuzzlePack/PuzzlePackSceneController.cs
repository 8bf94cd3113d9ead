/*
 * Runs the screen for a single puzzle pack: it loads the pack and its progress, sizes the
 * scrolling grid, and creates one button per puzzle marked as locked, unlocked or free preview.
 * Clicks either open the puzzle scene or show the subscription modal. On return from a puzzle,
 * MasterInitResult calls Init again; Init's callback then calls InitResult to record the
 * just-completed index and PostInit to run a coroutine that handles ticks, the trial-puzzle
 * subscription offer and the pack-complete modal. Pack, PackProgress, allPuzzlesFree,
 * JustCompletedPuzzleIndex and sceneData.lastPuzzleIndex carry state between these steps, and a
 * subscription purchase refreshes PackProgress and re-animates every cell.
 */
using Velrolia.CodyCross.Controller.MenuTop;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Subscription;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Velrolia.CodyCross.Controller.PuzzlePack {
    public class PuzzlePackSceneController : SceneController<PuzzlePackSceneData>, IModalSubscriptionPurchaseListener {
        /// <summary>
        /// Kept from Init so later steps can read and write lastPuzzleIndex. GoToPuzzleScene writes
        /// it, and InitResult reads it to find which puzzle just finished.
        /// </summary>
        PuzzlePackSceneData sceneData;

        [Header("Modals")]
        [SerializeField] private ModalPuzzlePackComplete modalPackComplete;

        [Header("References")]
        [SerializeField] private MenuTopController menuTopController;
        [SerializeField] private Text packNameLabel;
        [SerializeField] private Image packTypeImage;
        [SerializeField] private RectTransform gridTransform;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject bottomFadeGO;
        [SerializeField] private GameObject topFadeGO;
        [SerializeField] private Image holderBGImage;
        [SerializeField] private Text TextPackPrice;
        [SerializeField] private CanvasGroup BottomButtonsContainer;

        [Header("Bottom Buttons")]
        [SerializeField] private GameObject LargeSubscriptionButtonGO;

        [Header("Pack Type")]
        [SerializeField] private Sprite EasyPackSprite;
        [SerializeField] private Sprite RegularPackSprite;
        [SerializeField] private Sprite HardPackSprite;
        [SerializeField] private Sprite KidsPackSprite;

        [Header("Prefabs")]
        public GameObject buttonPrefab;

        [Header("Debug")]
        public GameObject DebugBtnPayAnimation;

        private Pack Pack;
        private PackProgresso PackProgress;
        private bool allPuzzlesFree = false;
        private string badgeImageKey;
        private string largeIconImageKey;
        /// <summary>
        /// -1 means no puzzle was completed on the last visit. InitResult sets it only when the
        /// returning puzzle result reports Complete.
        /// </summary>
        private int JustCompletedPuzzleIndex = -1;
        /// <summary>
        /// Blocks repeat taps once a puzzle has been opened. Nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool hasClickedPuzzle = false;
        /// <summary>
        /// One entry per created cell, in sorted order, so AnimateUnlockPack can reach every button
        /// after a purchase.
        /// </summary>
        private List<PackInternoButton> PuzzlesCells;

        void Start() {
        }

        public override void Init(PuzzlePackSceneData data) {
            // Passes no callback, so nothing runs after loading beyond the cell setup.
            Init(data, null);
        }

        public void Init(PuzzlePackSceneData data, Action callback) {
            sceneData = data;

            menuTopController.SetTitle(Localizable.GetTranslation("pack_content_title"));

            // Everything below runs asynchronously, once the service returns the pack or null.
            PuzzleService.CarregarPack(data.packId, (pack, packProgress) => {
                if(pack == null) {
                    // A null pack offers two choices: leave the screen, or retry the whole Init
                    // with the same data and callback.
                    AlertModalManager.Instance.ShowNoInternetModal(() => {
                        this.OnBack();
                    }, () => {
                        Init(data, callback);
                    }, ErrorCode.PUZZLEPACK_NULLPACK);
                } else {
                    Pack = pack;
                    PackProgress = packProgress;
                    Player player = PlayerService.GetPlayer();

                    badgeImageKey = Pack.BadgeUrl;
                    largeIconImageKey = "pack_large_icon_" + Pack.Id;

                    // Taken before the sort below. Sorting does not change the count.
                    int puzzleCount = Pack.Fases.Count;

                    //Enable ou Disable ScrollRect dependendo do tamanho da lista
                    if(puzzleCount > 20) {
                        scrollRect.enabled = true;
                        scrollRect.GetComponent<RectMask2D>().enabled = true;
                        bottomFadeGO.SetActive(true);
                        topFadeGO.SetActive(true);
                    } else {
                        scrollRect.enabled = false;
                        scrollRect.GetComponent<RectMask2D>().enabled = false;
                        bottomFadeGO.SetActive(false);
                        topFadeGO.SetActive(false);
                    }

                    //Configura Tamanho da Janela
                    Sprite packHolderSprite = holderBGImage.sprite;

                    float packCellSize = gridTransform.GetComponent<GridLayoutGroup>().cellSize.y;

                    RectTransform holderBGRectTransform = holderBGImage.GetComponent<RectTransform>();
                    float holderBGY = -holderBGRectTransform.localPosition.y - holderBGRectTransform.rect.height;
                    float holderBGAnchorY = holderBGRectTransform.anchoredPosition.y;

                    // Content height is the sprite's top border (border.w), plus half its bottom
                    // border (border.y), plus one cell height per row of four, plus the holder
                    // offsets. For example, 22 puzzles with a cell height of 100 give Ceil(22/4) =
                    // 6 rows, which adds 600.
                    scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, packHolderSprite.border.w +
                        (packHolderSprite.border.y / 2f) +
                        (Mathf.Ceil(puzzleCount / 4.0f) * packCellSize) +
                        holderBGY + holderBGAnchorY
                    );

                    //Carrega Badge do Pack
                    ImageDownloadService.LoadImage(badgeImageKey, Pack.BadgeUrl + "@2x.png", (sprite, error) => {
                        // A missing badge is reported and the image is hidden rather than left
                        // showing a stale sprite.
                        if(error != null) {
                            AnalyticsService.CrashlyticsCrash(@"Badge URL for pack '" + Pack.Nome + "' missing image", @"Unable to load badge url " + Pack.BadgeUrl + "@2x.png", String.Empty);
                            packTypeImage.enabled = false;
                        } else {
                            packTypeImage.sprite = sprite;
                            packTypeImage.enabled = true;
                        }
                    });

                    //Configura Título do Pack
                    packNameLabel.text = Pack.Nome;

                    //Verifica se todos são gratis
                    allPuzzlesFree = true;
                    // Starts true and ANDs each Free flag, so a single paid puzzle makes it false.
                    // An empty pack leaves it true.
                    for(int i = 0; i < puzzleCount; i++) {
                        allPuzzlesFree &= Pack.Fases[i].Free;
                    }

                    //Ordena as fases pelo indice
                    pack.Fases.Sort((f1, f2) => {
                        return f1.Indice - f2.Indice;
                    });

                    PuzzlesCells = new List<PackInternoButton>();

                    //Configura cada botão das fases
                    for(int i = 0; i < puzzleCount; i++) {
                        GameObject newPuzzleCell = Instantiate(buttonPrefab);

                        Domain.Puzzle puzzle = PuzzleService.GetPuzzle(pack.Fases[i].Puzzle);
                        // A cell is playable if the player subscribes, the pack was bought, or the
                        // puzzle itself is free.
                        bool phaseIsUnlocked = player.IsSubscriber() || PackProgress.Comprado || pack.Fases[i].Free;
                        // Only the first cell can be the free preview: it must be free, the pack
                        // must contain paid puzzles, and the player must have neither bought nor
                        // subscribed.
                        bool isFreePreviewPhase = (i == 0
                                                       && pack.Fases[i].Free
                                                       && !allPuzzlesFree
                                                       && !(PackProgress.Comprado || PlayerService.GetPlayer().IsSubscriber()));

                        // Shows i + 1 as the cell's number, while completion is looked up by the
                        // puzzle's own Indice.
                        newPuzzleCell.GetComponent<PackInternoButton>().Init(this, puzzle.Id, i, i + 1, puzzle.Progress, PackProgress.CompletouFase(pack.Fases[i].Indice), isFreePreviewPhase, phaseIsUnlocked);

                        PuzzlesCells.Add(newPuzzleCell.GetComponent<PackInternoButton>());

                        // SetParent keeps the world transform by default, so localScale is reset
                        // to one afterwards to undo any scale change made to the prefab.
                        newPuzzleCell.GetComponent<RectTransform>().SetParent(gridTransform);
                        newPuzzleCell.GetComponent<RectTransform>().localScale = Vector3.one;

                        // Only fires if JustCompletedPuzzleIndex was already set before Init runs.
                        // On the MasterInitResult path, InitResult sets it only after this loop.
                        if(JustCompletedPuzzleIndex == i)
                            newPuzzleCell.GetComponent<PackInternoButton>().HideTick();
                    }

                    // Loads the large icon with the same key that CheckIfPackComplete uses later.
                    // No callback is needed here.
                    if(!PackProgress.Completo)
                        ImageDownloadService.LoadImage(largeIconImageKey, Pack.IconeGrandeUrl + "@2x.png", null);

                    if(callback != null)
                        callback();
                }
            });
        }

        public override void InitResult(GameManager.SceneData result) {
            // Ignores any result that is not from the puzzle scene, as well as puzzles left
            // incomplete.
            if(result is Velrolia.CodyCross.Controller.Puzzle.PuzzleSceneData) {
                Velrolia.CodyCross.Controller.Puzzle.PuzzleSceneData puzzleSceneResult = (Velrolia.CodyCross.Controller.Puzzle.PuzzleSceneData) result;

                if(puzzleSceneResult.Complete) {
                    JustCompletedPuzzleIndex = sceneData.lastPuzzleIndex;
                }
            }
        }

        public override void MasterInitResult(GameManager.SceneData data, GameManager.SceneData result) {

            // Order matters: InitResult must run after the pack has loaded, and PostInit after
            // JustCompletedPuzzleIndex is known.
            Init((PuzzlePackSceneData) data, () => {
                if(result != null)
                    InitResult(result);
                PostInit((PuzzlePackSceneData)data, result);
            });

        }

        public void PostInit(PuzzlePackSceneData data, GameManager.SceneData result) {
            // Started on GameManager.Instance, so it follows that object's lifetime rather than
            // this controller's.
            GameManager.Instance.StartCoroutine (PostInitCoroutine (data,result));
        }

        public IEnumerator PostInitCoroutine(PuzzlePackSceneData data, GameManager.SceneData result) {
            // A null result means first entry from elsewhere. All buttons start hidden so
            // AnimateEntry can reveal them one by one.
            if(result == null) {
                //Esconde Botões
                for(int i = 0; i < gridTransform.childCount; i++) {
                    gridTransform.GetChild(i).GetComponent<PackInternoButton>().Hide();
                }
            }


            if(result != null) {
                if(result is Velrolia.CodyCross.Controller.Puzzle.PuzzleSceneData) {

                    // The offer is only considered after the free first puzzle of a pack that has
                    // paid puzzles, when that puzzle was just completed and the player has neither
                    // bought the pack nor subscribed.
                    bool shouldTryToShowSubscriptionModal = (!allPuzzlesFree
                                                             && sceneData.lastPuzzleIndex == 0
                                                             && Pack.Fases[sceneData.lastPuzzleIndex].Free
                                                             && JustCompletedPuzzleIndex > -1
                                                             && !(PackProgress.Comprado || PlayerService.GetPlayer().IsSubscriber()));

                    if(shouldTryToShowSubscriptionModal) {
                        AnalyticsService.PcDetailTryMeFinished(Pack.Nome);

                        // The analytics event always fires, but whether the modal appears is up to
                        // the stored user-defaults rule.
                        if(UserDefaultsService.ShouldShowSubscribeModalAfterTrialPuzzle()) {
                            ShowModalSubscription();
                        }
                    }
                }
            }

            //Hide last played puzzle tick
            if(JustCompletedPuzzleIndex > -1) {
                // The tick is hidden first so ShowTickOnLastPlayedPuzzle can animate it in after
                // SetReady.
                HideTickOnLastPlayedPuzzle();
            }

            // Turns the title's layout group off and back on across one frame, which makes it
            // rebuild after the pack name text has changed.
            packNameLabel.gameObject.GetComponentInParent<HorizontalLayoutGroup>().enabled = false;
                  
            yield return new WaitForEndOfFrame();

            packNameLabel.gameObject.GetComponentInParent<HorizontalLayoutGroup>().enabled = true;

                // The map music starts unless the player is returning from a just-completed puzzle
                // that finished the whole pack.
                if(result == null || JustCompletedPuzzleIndex <= -1 || !PackProgress.Completo) {
                  SoundManager.Instance.SwitchMusic(SoundManager.Musics.MAPS, true);
                }

                // On return the tick animation runs first, and its callback then checks for pack
                // completion. On first entry the cells animate in instead.
                SetReady(() => {
                    ShowBottomButtons();
   

                    if(result != null) {
                        if(JustCompletedPuzzleIndex > -1) {
                            ShowTickOnLastPlayedPuzzle(() => {
                                CheckIfPackComplete();
                            });
                        }
                    } else {
                        AnimateEntry();
                    }
                });
            

        }

        private void ShowModalSubscription() {
            // The controller passes itself as the purchase listener, so a purchase calls
            // OnModalSubscriptionPurchase. The modal is parented to the scene canvas without
            // keeping world position.
            ModalSubscriptionController.Load(this, ModalSubscriptionController.ModalSubscriptionType.PACKS, (modalSubscription) => {
                modalSubscription.transform.SetParent(SceneCanvas.transform, false);
                modalSubscription.Show();
            }, this);
        }

        private void ShowBottomButtons() {
            // Subscribers don't see the large subscribe button. The container then fades in over
            // 0.5 seconds.
            if(PlayerService.GetPlayer().IsSubscriber()) {
                LargeSubscriptionButtonGO.SetActive(false);
            } else {
                LargeSubscriptionButtonGO.SetActive(true);
            }

            BottomButtonsContainer.DOFade(1.0f, 0.5f);
        }

        public void PlayButtonClickSound() {
            SoundManager.Instance.PlayClickSound();
        }

        public void OnClickPuzzleButton(Guid puzzleGuid, int puzzleIndex, bool puzzleLocked) {
            // A locked tap opens the subscription modal and never opens the puzzle.
            if(puzzleLocked) {
                AnalyticsService.PcDetailPuzzleBlocked();
                ShowModalSubscription();
            } else {
                if(!hasClickedPuzzle) {
                    hasClickedPuzzle = true;

                    //Atualiza Data de Ultima Interação
                    bool isSubscriber = PlayerService.GetPlayer().IsSubscriber();
                    // The service decides whether the interaction time should change. The local
                    // Pack copy is updated only when it reports true.
                    bool shouldUpdateData = PuzzleService.UpdatePackLastInteractionTime(Pack.Id, PackProgress.Completo, allPuzzlesFree,
                                                                                            Pack.Fases[puzzleIndex].Free, puzzleIndex,
                                                                                            PackProgress.Comprado, isSubscriber);
                    if(shouldUpdateData) {
                        Pack.UpdateLastInteractionTime();
                    }

                    AnalyticsService.PcDetailPuzzle();
                    // Opening the puzzle also stores puzzleIndex in sceneData for the return trip.
                    GoToPuzzleScene(puzzleGuid, puzzleIndex);
                }
            }
        }

        public void OnClickBuySubscription() {
            ShowModalSubscription();
            AnalyticsService.PcDetailSubscription(Pack.Nome);
        }

        public void OnPackCompleteContinue() {
            GoToPackCollectionScene();
        }

        public void OnModalSubscriptionPurchase(ModalSubscriptionController.ModalSubscriptionType type) {
            // Reloads progress from local storage so Comprado reflects the purchase before the
            // cells unlock.
            PackProgress = PuzzleService.GetPackProgressoLocal(Pack.Id);
            AnimateUnlockPack();
        }

        public override void OnBack() {
            AnalyticsService.PcDetailBack();
            base.OnBack();
        }

        private void GoToPuzzleScene(Guid puzzleGUID, int puzzleIndex) {
            sceneData.lastPuzzleIndex = puzzleIndex;

            //Analytics
            bool shouldTryToShowSubscriptionModal = (!allPuzzlesFree
                                                        && puzzleIndex == 0
                                                        && Pack.Fases[puzzleIndex].Free
                                                        && !(PackProgress.Comprado || PlayerService.GetPlayer().IsSubscriber()));

            if(shouldTryToShowSubscriptionModal) {
                AnalyticsService.PcDetailTryMeStarted(Pack.Nome);
            }

            //Troca de Cena
            Domain.Puzzle puzzle = PuzzleService.GetPuzzle(puzzleGUID);
            // The pack is passed along with the puzzle and its position in the sorted list.
            GameManager.Instance.LoadScene(new PuzzleSceneData(puzzle, Pack, puzzleIndex));
        }

        private void GoToPackCollectionScene() {
            GameManager.Instance.ExitScene(sceneData);
        }

        public void AnimateEntry() {
            StartCoroutine(AnimateEntryCoroutine());
        }

        /// <summary>
        /// Waits 0.2 seconds, then reveals one button every 0.06 seconds. With 10 buttons, the last
        /// one starts at 0.2 + 9 × 0.06 = 0.74 seconds.
        /// </summary>
        public IEnumerator AnimateEntryCoroutine() {
            yield return new WaitForSeconds(0.2f);
            for(int i = 0; i < gridTransform.childCount; i++) {
                gridTransform.GetChild(i).GetComponent<PackInternoButton>().ShowAnimated();

                yield return new WaitForSeconds(0.06f);

                // Unity's overloaded null check stops the loop if the controller or grid was
                // destroyed during a wait.
                if(this == null || this.gameObject == null || gridTransform == null) {
                    break;
                }
            }
        }

        private void HideTickOnLastPlayedPuzzle() {
            // Depends on grid child order matching the sorted cell order, so the completed
            // puzzle's index selects its own cell.
            gridTransform.GetChild(JustCompletedPuzzleIndex).GetComponent<PackInternoButton>().HideTick();
        }

        private void ShowTickOnLastPlayedPuzzle(Action callback) {
            gridTransform.GetChild(JustCompletedPuzzleIndex).GetComponent<PackInternoButton>().ShowTick(callback);
        }

        private void AnimateUnlockPack() {
            // Runs the unlock animation on every cell, whether or not it was already unlocked.
            foreach(PackInternoButton packInternoButton in PuzzlesCells) {
                packInternoButton.AnimarUnlock();
            }

            ReloadBottomButtons();

        }

        private void ReloadBottomButtons() {
            // Fades out over 0.3 seconds, then ShowBottomButtons checks subscription status again
            // and fades back in.
            BottomButtonsContainer.DOFade(0.0f, 0.3f).OnComplete(ShowBottomButtons);
        }

        public void CheckIfPackComplete() {
            // Does nothing until the progress reports the pack as complete.
            if(PackProgress.Completo) {
                AnalyticsService.PcPackFinished(Pack.Nome);

                // The modal is shown even if the icon fails to load. The failure is only reported,
                // and the modal gets whatever sprite the service passed.
                ImageDownloadService.LoadImage(largeIconImageKey, Pack.IconeGrandeUrl + "@2x.png", (sprite, error) => {
                    if(error != null) {
                        AnalyticsService.CrashlyticsCrash(@"Large Icon URL for pack '" + Pack.Nome + "' missing image", @"Unable to load icon url " + Pack.IconeGrandeUrl + "@2x.png", String.Empty);
                    }

                    modalPackComplete.Show(Pack.Nome, sprite, this);
                });
            }
        }
    }

    /// <summary>
    /// Scene parameters for this screen. lastPuzzleIndex stays -1 until a puzzle is opened from it.
    /// </summary>
    public class PuzzlePackSceneData : GameManager.SceneData {
        public Guid packId;
        public int lastPuzzleIndex;

        public PuzzlePackSceneData(Guid packId) : base("PuzzlePack") {
            this.packId = packId;
            this.lastPuzzleIndex = -1;
        }

        /// <summary>
        /// The parameterless form leaves packId as Guid.Empty, so the pack to load must be set
        /// before Init.
        /// </summary>
        public PuzzlePackSceneData() : base("PuzzlePack") {
            this.packId = Guid.Empty;
            this.lastPuzzleIndex = -1;
        }
    }
}
