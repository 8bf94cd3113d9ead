/*
 * Runs the world map scene: it loads the player's progress, fetches the world definition and its
 * asset bundle, and builds the dotted trail, group buttons, textures, borders and pins from a JSON
 * layout inside the bundle. Control runs Init → CarregarMundo → AskForBundleAndFinishBuild →
 * BuildMap, and then the caller's callback. From MasterInitResult that callback applies a
 * returning puzzle result and starts DelayedMapSetup, which places pins, scrolls the map and picks
 * one follow-up modal or ad. The fields mundo, Progresso, CurrentWorld, CurrentGroup,
 * groupToJumpTo and shouldMovePin are shared by these steps, so pin and button code relies on the
 * load chain having set them first. Switching worlds clears the built map, unloads the bundle and
 * reruns the same chain.
 */
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Subscription;
using Velrolia.CodyCross.Controller.MenuBottom;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util;
using Velrolia.CodyCross.Util.Localizable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Velrolia.CodyCross.Util.Ad;
using Fabric.Crashlytics;
using Firebase.Analytics;
using Debug = UnityEngine.Debug;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Map
{
    /// <summary>
    /// Besides the scene lifecycle, it receives ad callbacks for the ad shown when returning from a
    /// puzzle, and purchase callbacks from the subscription modals it opens, which it passes as
    /// their listener.
    /// </summary>
    public class MapSceneController : SceneController<MapSceneData>, AdService.IAdServiceEventHandler, IModalSubscriptionPurchaseListener
    {
        /// <summary>
        /// Set in Awake from the current language. It caps the world that can be loaded, marks the
        /// right border as coming soon, and decides when progress counts as past the last world.
        /// </summary>
        private static int NUMBER_OF_WORLDS;
        /// <summary>
        /// Folder inside StreamingAssets holding the world 1 bundle, which GetAssetBundleForWorld
        /// loads from here instead of from the world's remote URL.
        /// </summary>
        private static string AB_STREAMINGASSETS_URL_BASEPATH;

        #region References
        [Header("References")]
        [SerializeField] private Canvas mainCanvas;
        [SerializeField] private PinoTravadoController pinoTravadoController;
        [SerializeField] private PacksNagController packsNagController;
        
        public MenuBottomController menuBottomController;
        #endregion

        [Header("Prefabs")]
        public GameObject buttonPrefab;
        public GameObject parallaxImagePrefab;
        public GameObject pinPrefab;
        public GameObject borderPrefab;
        public GameObject tutorialHandPrefab;

        #region Modals
        [Header("Modals")]
        [SerializeField] private GameObject Modais;
        [SerializeField] private ModalFasesController ModalFasesPhone;
        [SerializeField] private ModalFasesController ModalFasesTablet;
        /// <summary>
        /// Picked in Awake between the phone and tablet variants. Init and later calls use it, so
        /// Awake must run first.
        /// </summary>
        private ModalFasesController CurrentModalFases;
        /// <summary>
        /// Created on demand by ShowModalPackComplete and destroyed by DoNextMapTransition, so a
        /// world switch does not leave the previous world's modal alive.
        /// </summary>
        private ModalPackCompleteController modalPackComplete;
        [SerializeField] private ModalPuzzleFeedbackController modalPuzzleFeedback;
        [SerializeField] private ModalFacebookFriends modalFacebookFriends;
        [SerializeField] private ModalDifficulty modalInvitePuzzlePacks;
        [SerializeField] private ModalNewPacks modalNewPacks;
        #endregion
        #region Holders
        [Header("Holders")]
        public RectTransform mapContentHolder;
        public RectTransform buttonHolder;
        public RectTransform dotsHolder;
        public RectTransform textureHolder;
        public RectTransform pinHolder;
        public RectTransform borderHolder;
        public RectTransform othersHolder;
        public RectTransform modalsHolder;
        public RectTransform MenuHolder;
        #endregion

        #region SFX
        [Header("SFX")]
        public MapSceneSounds sounds;

        [Serializable]
        public struct MapSceneSounds
        {
            public AudioClip modalFases;

            public void Clear()
            {
                modalFases = null;
            }
        }
        #endregion

        #region Private Fields (Debug)
        [Header("Private Fields (Debug)")]
        public Vector2 buttonOffset;

        /// <summary>
        /// Ratio of screen pixels to the canvas reference resolution, computed in BuildMap. For
        /// example, a 2560x1440 screen with a 1280x720 reference gives (2, 2). JumpToGroupIdx uses
        /// the x/y ratio when centring a button.
        /// </summary>
        [SerializeField] private Vector2 backgroundScale;
        /// <summary>
        /// Copied from the CanvasScaler at the start of CarregarMundo. Half its width is the edge
        /// margin used when scrolling and updating parallax.
        /// </summary>
        private Vector2 referenceScreenSize;

        /// <summary>
        /// Layout parsed from the bundle's mapaN.json. It is null when that asset is missing, in
        /// which case BuildMap stops before creating anything.
        /// </summary>
        private MapJson json;
        /// <summary>
        /// The player's own pin, kept so MovePinToGroup can tween it and OnFinishMovingToNewGroup
        /// can rebind it.
        /// </summary>
        private RectTransform userPin;
        /// <summary>
        /// Number of buttons built from json.coordinates. FinishedGroup uses it to avoid moving the
        /// pin past the last group.
        /// </summary>
        private int groupsInWorld;

        /// <summary>
        /// Group the map scrolls to after setup. CarregarMundo sets it from the progress, and
        /// InitResult may overwrite it with the group just played, or the group after it.
        /// </summary>
        private int groupToJumpTo;

        /// <summary>
        /// Set by InitResult when a returning puzzle finished a group and moved progress on. Pins
        /// are then placed one group back, and FinishedGroup animates the player pin forward.
        /// </summary>
        public bool shouldMovePin;
        /// <summary>
        /// Set by GoToWorld so that packsNagController.Init runs only on the scene's first map, not
        /// after an in-scene world switch.
        /// </summary>
        private bool changedMap;

        private Mundo mundo;

        /// <summary>
        /// Held so OnDestroy and DoNextMapTransition can unload the bundle completely.
        /// </summary>
        private AssetBundleCache AssetBundleCache { get; set; }

        private MapSceneData scenedata;
        /// <summary>
        /// Share artwork for a completed world, loaded from the bundle during the build and handed
        /// to the pack-complete modal.
        /// </summary>
        Sprite WorldCompleteArtworkShare { get; set; }
        /// <summary>
        /// Created lazily by ShowPromoMapNag. While it is non-null, no second nag is created, and a
        /// promo purchase hides it.
        /// </summary>
        PromoNagController promoNagController;

        /// <summary>
        /// Stays null until CheckFacebookFriends assigns a list. While it is null, CreateAllPins
        /// skips friend grouping and draws only the player pin.
        /// </summary>
        private List<FacebookFriend> facebookFriends = null;
        public Progresso Progresso
        {
            get { return _Progresso; }
            private set { _Progresso = value; }
        }
        private Progresso _Progresso = null;

        /// <summary>
        /// World being displayed, which may differ from Progresso.Mundo when the player browses
        /// earlier worlds.
        /// </summary>
        public int CurrentWorld { get; private set; }
        /// <summary>
        /// Group index within the displayed world that counts as current. MakeButtons unlocks
        /// buttons up to this index in the progress world.
        /// </summary>
        private int CurrentGroup { get; set; }
        /// <summary>
        /// One-based group number across all worlds, assuming 20 groups per world. The
        /// locked-button popup receives it.
        /// </summary>
        private int CurrentGroupNumber { get; set; }

        // MapTransition stopwatch
        private Stopwatch MapTransitionWatch;
        /// <summary>
        /// Set to true once the bundle download reports progress. Slow-load analytics are only sent
        /// when no download took place.
        /// </summary>
        private bool DidDownloadMap;
        #endregion

        /// <summary>
        /// Drops references to prefabs, clips and the share sprite. It also unloads the bundle with
        /// true, the same mode DoNextMapTransition uses before loading another world.
        /// </summary>
        void OnDestroy()
        {
            modalPackComplete = null;
            WorldCompleteArtworkShare = null;
            sounds.Clear();
            buttonPrefab = null;
            borderPrefab = null;
            pinPrefab = null;
            parallaxImagePrefab = null;
            tutorialHandPrefab = null;

            if (AssetBundleCache != null)
            {
                AssetBundleCache.Unload(true);
            }
        }

        /// <summary>
        /// Fills the static world count and base path, then picks and initialises the
        /// device-specific group modal. It runs before any Init path that uses CurrentModalFases.
        /// </summary>
        void Awake()
        {
            NUMBER_OF_WORLDS = LanguageService.GetNumberOfWorlds();
            AB_STREAMINGASSETS_URL_BASEPATH = Application.streamingAssetsPath + "/maps/";

            if (Device.IsTablet)
            {
                CurrentModalFases = ModalFasesTablet;
            }
            else
            {
                CurrentModalFases = ModalFasesPhone;
            }
            CurrentModalFases.Init(this);
        }

        void Start()
        {
        }

        /// <summary>
        /// First reconciles local state. It walks the first five puzzles of the player's current
        /// group, and for each puzzle that IsCorrect reports solved, it saves that index into local
        /// progress. It then asks PlayerService for progress asynchronously, chooses the world, and
        /// starts CarregarMundo with the callback.
        /// </summary>
        private void Init(MapSceneData data, Action callback)
        {
            scenedata = data;
            SoundManager.Instance.SwitchMusic(SoundManager.Musics.MAPS, true);

            DeactivateAllModals();

            DidDownloadMap = false;
            Language lang = LanguageService.GetLanguage();
            Progresso fromServer = PlayerService.CarregarProgressoLocal(lang.Id);
            Mundo clientMundo = PuzzleService.GetMundoLocal(fromServer.Mundo);
            
            if (clientMundo != null)
            {
                // Five is the number of puzzle slots checked per group in the loop below.
                var loop = 5;
                // Indexes the local world's groups with the progress group, so the checked puzzles
                // are always those of the group the player is on.
                GrupoDeFases clientGrupo = clientMundo.GruposDeFases[fromServer.GrupoDeFases];
                for (int x = 0; x < loop; x++)
                {
                    Domain.Puzzle puzzle;
                    try
                    {
                        puzzle = PuzzleService.GetPuzzle(clientGrupo.Fases[x].Puzzle);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // A group with fewer than five puzzles ends the loop here, because
                        // Fases[x] throws for the missing index.
                        break;
                    }
                    
                    if (puzzle == null) continue;
                    if (!puzzle.IsCorrect()) continue;
                    // A puzzle is skipped only when progress lists fewer than five finished
                    // puzzles and already contains this index. Otherwise a solved puzzle is saved
                    // again.
                    if (fromServer.Fases.Count < loop && fromServer.Fases.Contains(x)) continue;
                    AnalyticsService.BugMarilynFix(fromServer.Mundo, fromServer.GrupoDeFases, x);
                    PlayerService.SalvarProgresso(clientMundo, fromServer.GrupoDeFases, x);
                    // Progress is reloaded after each save so the next iteration checks against
                    // the updated Fases list.
                    fromServer = PlayerService.CarregarProgressoLocal(lang.Id);
                }
            }

            PlayerService.CarregarProgresso((Progresso progresso) =>
            {
                Crashlytics.SetKeyValue("Mundo", progresso.Mundo + "");
                Crashlytics.SetKeyValue("Grupo", progresso.GrupoDeFases + "");
                Crashlytics.SetKeyValue("NumeroDoPuzzle", progresso.NumeroDoPuzzle + "");

                Progresso = progresso;

                // mapId wins when it is not -1. Otherwise WorldToPlay is used when set, else the
                // progress world. For example, progress with Mundo = NUMBER_OF_WORLDS + 1, meaning
                // past the last world, is capped to the last world below.
                int worldToLoad = 1;
                if (scenedata.mapId == -1)
                {
                    if (data.WorldToPlay == -1)
                    {
                        worldToLoad = Progresso.Mundo;
                    }
                    else
                    {
                        worldToLoad = data.WorldToPlay;
                    }
                }
                else
                {
                    worldToLoad = scenedata.mapId;
                }

                if (worldToLoad > NUMBER_OF_WORLDS)
                {
                    worldToLoad = NUMBER_OF_WORLDS;
                }

                // Assigned before CarregarMundo so that method can compare the old value with the
                // loaded world's number.
                CurrentWorld = worldToLoad;

                CarregarMundo(worldToLoad, callback);
            });
        }

        /// <summary>
        /// Starts the load chain without a callback, so no DelayedMapSetup is started from this
        /// entry point.
        /// </summary>
        public override void Init(MapSceneData data)
        {
            Init(data, null);            
        }

        #region DADOS
        /// <summary>
        /// Fetches world data and maps its download progress onto the first 20% of the preloader
        /// bar. For example, 0.5 becomes 0.1, and the bundle download fills the remaining 80%. A
        /// null world shows a no-internet modal whose buttons either go back or retry this same
        /// call with the same callback.
        /// </summary>
        private void CarregarMundo(int numeroDoMundo, Action callback)
        {
            referenceScreenSize = mainCanvas.GetComponent<CanvasScaler>().referenceResolution;
            
            PuzzleService.CarregarMundo(numeroDoMundo, (Mundo mundo) =>
            {
                if (mundo == null)
                {
                    AlertModalManager.Instance.ShowNoInternetModalCustomText(() =>
                    {
                        OnBack();
                    }, () =>
                    {
                        CarregarMundo(numeroDoMundo, callback);
                    }, Localizable.GetTranslation("error_no_internet_change_world"), ErrorCode.MAPSCENE_LOADWORLD);
                    return;
                }

                // Still holds the world from before this load, since CurrentWorld is overwritten
                // on the next lines.
                int previousWorld = CurrentWorld;

                this.mundo = mundo;
                CurrentWorld = mundo.Numero;
                // The progress world starts at the player's group. Moving forward to another world
                // starts at group 0, and moving backward starts at group 19, the last of 20. For
                // example, going from world 3 to world 2 when progress is in world 4 selects group
                // 19.
                if (CurrentWorld == Progresso.Mundo)
                {
                    CurrentGroup = Progresso.GrupoDeFases;
                }
                else if (previousWorld < CurrentWorld)
                {
                    CurrentGroup = 0;
                }
                else
                {
                    CurrentGroup = 19;
                }

                groupToJumpTo = CurrentGroup;
                // For example, progress in world 2, group index 4 gives (1 * 20) + 4 + 1 = 25.
                CurrentGroupNumber = ((Progresso.Mundo - 1) * 20) + Progresso.GrupoDeFases + 1;
                GameManager.Instance.SetMenuTopTitle(mundo.Nome);
                AskForBundleAndFinishBuild(mundo.Numero, callback);
            }, (float downloadProgress) =>
            {
                PreloaderController.Instance.SetProgress(downloadProgress * 0.2f);
            });
        }

        /// <summary>
        /// After a successful fetch it stores the bundle, builds the map and loads the share
        /// artwork, then calls Unload(false) and checks Failed, which the cache sets when an asset
        /// load failed. Either failure path hides the canvas and reports the problem. A bad asset
        /// offers only an exit from the scene, while a fetch error offers back or retry. The
        /// callback runs only when everything succeeded.
        /// </summary>
        private void AskForBundleAndFinishBuild(int worldNumber, Action callback)
        {
            GetAssetBundleForWorld(worldNumber, (bundleCache, error) =>
            {
                if (error == null)
                {
                    AssetBundleCache = bundleCache;
                    BuildMap(bundleCache);

                    string worldAssetId = "artwork_share_map" + worldNumber + ".png";
                    WorldCompleteArtworkShare = bundleCache.LoadAsset<Sprite>(worldAssetId);

                    // Called only after BuildMap and the artwork load, so every asset the map
                    // needs has already been requested from the cache.
                    bundleCache.Unload(false);
                    if (!bundleCache.Failed)
                    {
                        AssetBundleDownloadService.SetBundleUsageSuccess(bundleCache);
                        mainCanvas.gameObject.SetActive(true);
                    }
                    else
                    {
                        mainCanvas.gameObject.SetActive(false);
                        // FailedFileName names the asset that could not be used, so the report
                        // identifies which file broke the build.
                        AnalyticsService.CrashlyticsCrash("Error using AssetBundle", "Problem with asset: " + bundleCache.FailedFileName, String.Empty);
                        AlertModalManager.Instance.ShowError(() =>
                        {
                            GameManager.Instance.ExitScene(scenedata, PreloaderController.LoadMode.EXIT);
                        }, ErrorCode.MAPSCENE_ASSETBUNDLE_UNABLETOBUILDMAP);

                        return;
                    }

                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    mainCanvas.gameObject.SetActive(false);
                    AnalyticsService.CrashlyticsCrash("Asset Bundle error", error, String.Empty);
                    AlertModalManager.Instance.ShowNoInternetModalCustomText(() =>
                    {
                        OnBack();
                    }, () =>
                    {
                        AskForBundleAndFinishBuild(worldNumber, callback);
                    }, Localizable.GetTranslation("error_no_internet_change_world"), ErrorCode.MAPSCENE_ASSETBUNDLELOAD);

                    return;
                }
            });
        }
        #endregion

        #region Methods
        private void DeactivateAllModals()
        {
            pinoTravadoController.Hide();
            CurrentModalFases.Deactivate();
        }
        #endregion

        #region MapInit
        /// <summary>
        /// Loads the text asset mapa{world}.json from the bundle, parses it with MiniJSON and wraps
        /// the result in MapJson. It returns null when the asset is absent.
        /// </summary>
        MapJson LoadMapFromJson(int world, AssetBundleCache assetBundleCache)
        {
            string mapFile;
            string mapaFile = "mapa" + world + ".json";
            TextAsset mapAsset = assetBundleCache.LoadAsset<TextAsset>(mapaFile);

            if (mapAsset != null)
            {
                mapFile = mapAsset.text;
                var jsonObject = MiniJSON.Json.DeserializeObject(mapFile);
                return new MapJson(jsonObject);
            }
            return null;
        }

        #region AssetBundle Download
        private void GetAssetBundleForWorld(int worldNumber, Action<AssetBundleCache, string> callback)
        {
            MundoAsset mundoAsset = PuzzleService.GetMundoAsset(worldNumber);
            bool shouldUseLowQualityMaps = Device.ShouldUseLowQualityMaps();
            string quality = (shouldUseLowQualityMaps ? "@1x" : String.Empty) + ".cody";
            string assetUrl = mundoAsset.Url + quality;
            string assetbundleName = "mundo" + worldNumber;
            string assetbundleCodyName = assetbundleName + (shouldUseLowQualityMaps ? "@1x" : String.Empty) + ".cody";
            string assetbundleLocalPath = assetbundleName + "/" + assetbundleCodyName;

            if (worldNumber == 1)
            {
                assetUrl = AB_STREAMINGASSETS_URL_BASEPATH + assetbundleCodyName;
            }

            AssetBundleDownloadService.LoadAssetBundle(assetbundleName, assetUrl, mundoAsset.Versao,
                callback,
                (float downloadProgress) =>
                {
                    // Set only when the download service reports progress. Progress p fills the
                    // bar from 0.2 to 1.0; for example, p = 0.5 gives 0.6.
                    DidDownloadMap = true;
                    PreloaderController.Instance.SetProgress(0.2f + (downloadProgress * 0.8f));
                });
        }
        #endregion

        /// <summary>
        /// The order matters. backgroundScale and json come first, buttons must exist before pins
        /// or JumpToGroupIdx index buttonHolder children, and borders are added last. It returns
        /// early without building anything when the layout JSON is missing.
        /// </summary>
        private void BuildMap(AssetBundleCache bundleCache)
        {
            backgroundScale = new Vector2(Screen.width / referenceScreenSize.x, Screen.height / referenceScreenSize.y);

            json = LoadMapFromJson(CurrentWorld, bundleCache);
            if (json == null) return;
            
            mapContentHolder.sizeDelta = new Vector2(json.background.size.width, json.background.size.height);

            //Pontilhado
            float anchored_X = 0f;
            // Dots are laid left to right, each starting where the previous sprite ended. For
            // example, two 512-wide sprites are placed at x = 0 and x = 512. An image without a
            // sprite does not advance the offset.
            foreach (string s in json.pontilhado)
            {
                GameObject pontilado = CreateImage(new Vector2(anchored_X, 0), s, dotsHolder, bundleCache);
                if (pontilado != null && pontilado.GetComponent<Image>().sprite)
                {
                    anchored_X += pontilado.GetComponent<Image>().sprite.rect.width;
                }
            }

            // The count returned equals the number of coordinates, and becomes the number of
            // groups used by FinishedGroup and InitResult.
            groupsInWorld = MakeButtons();

            MakeTextures(bundleCache);

            // Make second border
            GameObject borda = Instantiate(borderPrefab, new Vector2(mapContentHolder.sizeDelta.x, 0), Quaternion.identity, borderHolder);
            borda.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            borda.GetComponent<RectTransform>().anchorMax = Vector2.one;
            borda.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            borda.GetComponent<MapBorder>().Init(false, CurrentWorld, this);

            if (CurrentWorld >= NUMBER_OF_WORLDS)
            {
                borda.GetComponent<MapBorder>().MakeComingSoon();
            }

            // Make first border
            if (CurrentWorld > 1)
            {
                borda = Instantiate(borderPrefab, Vector3.zero, Quaternion.identity, borderHolder);
                borda.GetComponent<MapBorder>().Init(true, CurrentWorld, this);
            }
        }
        #endregion

#region WorldArrowControl
        /// <summary>
        /// Chooses the preloader animation direction by comparing with the current world, and
        /// starts the transition only once the preloader has been shown.
        /// </summary>
        public void GoToWorld(int newWorld)
        {
            changedMap = true;
            PreloaderController.LoadMode loadMode = (newWorld > CurrentWorld ? PreloaderController.LoadMode.NEXT_WORLD : PreloaderController.LoadMode.PREV_WORLD);
            PreloaderController.Instance.Show(loadMode, () =>
            {
                DoNextMapTransition(newWorld);
            }, 0f);

        }

        public void GoToNextWorld()
        {
            // Past the last world, a content-finished subscription modal is offered only when paid
            // packs are available for the player's group. Otherwise nothing happens beyond the
            // log.
            if (CurrentWorld + 1 <= NUMBER_OF_WORLDS)
            {
                AnalyticsService.CrashlyticsLog("[MAP] Wants to go to next world (World " + (CurrentWorld + 1) + ")");
                GoToWorld(CurrentWorld + 1);
            }
            else // If reached last world, coming soon
            {
		AnalyticsService.CrashlyticsLog("[MAP] Wants to go to next world (World " + (CurrentWorld + 1) + ") but already in last world");
		if (LanguageService.PacksPagosDisponiveisComGrupoAB()) {
			AnalyticsService.CrashlyticsLog("[MAP]  - Has PuzzlePacks, will show modal");
			ModalSubscriptionController.Load(this, ModalSubscriptionController.ModalSubscriptionType.CONTENT_FINISHED, (ModalSubscriptionController modalSubscription) =>
			{
				modalSubscription.transform.SetParent(Modais.transform, false);
				modalSubscription.Show();
			}, this);
		}
            }
        }

        public void GoToPrevWorld()
        {
            AnalyticsService.CrashlyticsLog("[MAP] Wants to go to previous world (World " + (CurrentWorld - 1) + ")");
            GoToWorld(CurrentWorld - 1);
        }

        /// <summary>
        /// Tears down in this order: map objects, the pack-complete modal, the share sprite, and
        /// the bundle with its loaded assets, followed by a sweep of unused assets. It then resets
        /// the scroll and reloads. The setup coroutine runs on GameManager with no scene data, so
        /// the collect modal is not shown after a switch.
        /// </summary>
        private void DoNextMapTransition(int newWorld)
        {
            MapTransitionWatch = Stopwatch.StartNew();

            ClearMap();
            if (modalPackComplete != null)
                Destroy(modalPackComplete.gameObject);
            WorldCompleteArtworkShare = null;

            AssetBundleCache.Unload(true);
            Resources.UnloadUnusedAssets();

            mapContentHolder.localPosition = Vector3.zero;

            CarregarMundo(newWorld, () =>
            {
                GameManager.Instance.StartCoroutine(DelayedMapSetup());
            });
        }
#endregion

        /// <summary>
        /// Of the ad callbacks, only closing an ad does anything, and it only records analytics.
        /// </summary>
        void AdService.IAdServiceEventHandler.OnAdOpening(Util.Ad.AdUnit adunit) { }
        void AdService.IAdServiceEventHandler.OnAdRewarded(Util.Ad.AdUnit adunit) { }
        void AdService.IAdServiceEventHandler.OnAdClosed(Util.Ad.AdUnit adunit) {
            AnalyticsService.InterPuzzleAdClose();
		}

        /// <summary>
        /// Waits until the end of the frame, resolves friends, creates pins and scrolls to
        /// groupToJumpTo. It then picks at most one modal or ad from the if/else chain, checked in
        /// priority order. Afterwards it may add a promo nag, and in the SetReady callback it runs
        /// pack nag, tick, collect modal, slow-load analytics and the reset of puzzle info.
        /// </summary>
        IEnumerator DelayedMapSetup(MapSceneData data = null)
        {
            yield return new WaitForEndOfFrame();

            CheckFacebookFriends(false, delegate
            {

                CreateAllPins();
                JumpToGroupIdx(groupToJumpTo);

                if (shouldMovePin)
                {
                    // When the pin will animate forward, the destination button is locked first,
                    // so OnFinishMovingToNewGroup can unlock it with an animation.
                    buttonHolder.GetChild(groupToJumpTo).GetComponent<LevelButton>().Lock();
                }

                // Progress bar and particles appear only on a normal arrival in the progress
                // world, not while a pin move is pending.
                if (!shouldMovePin && CurrentWorld == Progresso.Mundo)
                {
                    ShowGroupProgress(CurrentGroup);
                    buttonHolder.GetChild(CurrentGroup).GetComponent<LevelButton>().ShowParticles();
                }


                if (PlayerService.GetDevice().MostrarJogadaGuiadaMapa && CurrentWorld == 1 && Progresso.Mundo == 1)
                {
                    ShowTutorialClickingHand(Progresso.GrupoDeFases);
                }

                // Read and then cleared straight away, so the thresholds below match only on the
                // first map visit after that puzzle.
                int lastPuzzle = UserDefaultsService.GetLastPuzzleFinished();

                UserDefaultsService.ClearLastPuzzleFinished();

               
                // Highest priority: progress moved past the world stored before the puzzle began,
                // so the world is complete. The value -1 means the map was not reached from a
                // puzzle.
                if (scenedata.LastProgressWorld != -1 && Progresso.Mundo > scenedata.LastProgressWorld)
                {
                    AnalyticsService.CrashlyticsLog("[ALERTMODAL] Finished world " + mundo.Numero + " in " + LanguageService.GetLanguage().Nome);
                    AnalyticsService.WorldComplete(mundo.Numero, LanguageService.GetLanguage());
                    ShowModalPackComplete();
		    }
                else if ((lastPuzzle == 4  || lastPuzzle == 16 || lastPuzzle == 86) && UserDefaultsService.ShouldShowModal(UserDefaultsService.MapModals.FACEBOOKSPECIALS, lastPuzzle))
                {
                    if(!FacebookService.IsLoggedIn)
                    {
			UserDefaultsService.RememberModalWasShown(UserDefaultsService.MapModals.FACEBOOKSPECIALS, lastPuzzle);
                        AlertModalManager.Instance.ShowFacebookLoginSpecials(CurrentWorld);
                    }
                }
                else if (((lastPuzzle == 11) || (lastPuzzle == 26) || (lastPuzzle == 91)) && UserDefaultsService.ShouldShowModal(UserDefaultsService.MapModals.PUZZLEFEEDBACK, lastPuzzle))
                {
			UserDefaultsService.RememberModalWasShown(UserDefaultsService.MapModals.PUZZLEFEEDBACK, lastPuzzle);
                    // The answer is acted on only when hard mode exists. Asking for easier puzzles
                    // while on HARD invites to easy mode, and asking for harder while on REGULAR
                    // invites to hard mode. Any other answer does nothing.
                    modalPuzzleFeedback.Show((int option) =>
                    {
                        if (LanguageService.HardModeAvailable())
                        {
                            if (option == ModalPuzzleFeedbackController.EASIER_INDEX && PlayerService.GetDevice().PuzzleDifficulty == PuzzleDifficulty.HARD)
                            {
                                modalInvitePuzzlePacks.Show(ModalDifficulty.ModalPackType.EASYMODE);
                            }
                            else if (option == ModalPuzzleFeedbackController.HARDER_INDEX && PlayerService.GetDevice().PuzzleDifficulty == PuzzleDifficulty.REGULAR)
                            {
                                modalInvitePuzzlePacks.Show(ModalDifficulty.ModalPackType.HARDMODE);
                            }
                        }
                    });
                }
                else if (UserDefaultsService.HasUsedAtLeastPowerupsOnLast2Games(7) && (lastPuzzle == 2 || lastPuzzle == 6) && UserDefaultsService.ShouldShowModal(UserDefaultsService.MapModals.SUBSCRIPTION,lastPuzzle))
                {
                    UserDefaultsService.RememberModalWasShown(UserDefaultsService.MapModals.SUBSCRIPTION,lastPuzzle);
		    modalInvitePuzzlePacks.Show(ModalDifficulty.ModalPackType.EASYPACKS);
                }
                else if (!UserDefaultsService.GetRatePromptNeverShow() &&
                     ((lastPuzzle == 25 && !UserDefaultsService.GetRatePromptRemindLater()) || lastPuzzle == 125) && UserDefaultsService.ShouldShowModal(UserDefaultsService.MapModals.RATEMYAPP,lastPuzzle))
                {
		    UserDefaultsService.RememberModalWasShown(UserDefaultsService.MapModals.RATEMYAPP,lastPuzzle);
                    RateMyAppController.Start();
                }
                else if (Progresso.Mundo > NUMBER_OF_WORLDS && UserDefaultsService.ShouldShowPaidContentOffer() && LanguageService.PacksPagosDisponiveisComGrupoAB()) {
                    ModalSubscriptionController.Load(this, ModalSubscriptionController.ModalSubscriptionType.CONTENT_FINISHED, (ModalSubscriptionController modalSubscription) =>
                    {
                        modalSubscription.transform.SetParent(Modais.transform, false);
                        modalSubscription.Show();
                    }, this);
                    UserDefaultsService.SetPaidContentOfferShown();
                }

                else if (lastPuzzle > 25 && PuzzleService.ShouldShowModalNovosPacks())
                {
                    var newPacks = PuzzleService.ShowModalNovosPacks();
                    modalNewPacks.Show(newPacks);
                }
                else if (PromoService.ShouldStartPromo(lastPuzzle))
                {
                    PromoService.Iniciar((Promo promo) =>
                    {
                        promo = PromoService.ShouldShowPromo();
                        if (promo != null)
                        {
                            ShowPromoModal(promo);
                            ShowPromoMapNag(promo);
                        }
                    });
                }
                else
                {
                    // Fallback. The no-ads subscription modal is shown on the first map visit or
                    // at the listed puzzle counts. Otherwise an interstitial is requested only
                    // when returning from a puzzle, which is when FaseToPlay is not -1.
                    if (ModalSubscriptionController.CanSeeModal(ModalSubscriptionController.ModalSubscriptionType.NO_ADS))
                    {
                        if (!UserDefaultsService.HasSeenFirstAdSubscriptionModalOnMap() || lastPuzzle == 299 || lastPuzzle == 449 || lastPuzzle == 599)
                        {
                            ModalSubscriptionController.Load(this, ModalSubscriptionController.ModalSubscriptionType.NO_ADS, (ModalSubscriptionController modalSubscription) =>
                            {
                                modalSubscription.transform.SetParent(Modais.transform, false);
                                modalSubscription.Show();
                            }, this);
                            UserDefaultsService.SeeFirstAdSubscriptionModalOnMap();
                        }
                        else if (scenedata.FaseToPlay != -1)
                        {
                            AdService.Instance.ShowAdForPlacementBackFromPuzzle(this);
                        }
                    }
                    else if (scenedata.FaseToPlay != -1)
                    {
                        AdService.Instance.ShowAdForPlacementBackFromPuzzle(this);
                    }
                }

                // Runs after whichever branch was taken. The nag is created only if none exists
                // yet.
                var promoOnMap = PromoService.ShouldShowPromo();
                if (promoOnMap != null)
                {
                    ShowPromoMapNag(promoOnMap);
                }

                SetReady(() =>
                {
                    if (!changedMap)
                    {
                        // Skipped after an in-scene world switch, so the packs nag is initialised
                        // once per scene.
                        packsNagController.Init();
                    }

                    if (scenedata.RecentlyCompletedFase != -1)
                    {
                        CurrentModalFases.ShowTickFor(scenedata.RecentlyCompletedFase);
                    }

                    if (data != null && !data.CollectModalShown)
                    {
                        ShowCollectModal();
                        data.CollectModalShown = true;
                    }

                // Measures the in-scene world transition when one is running, otherwise the scene
                // load. Either one over 7000 ms is reported as slow, but only if no bundle was
                // downloaded.
                if (!DidDownloadMap)
                {
                    if (MapTransitionWatch != null && MapTransitionWatch.IsRunning)
                    {
                        MapTransitionWatch.Stop();
                        if (MapTransitionWatch.ElapsedMilliseconds > 7000L)
                        {
                            AnalyticsService.LoadingDemorado();
                        }
                    }
                    else if (GameManager.LoadSceneWatch.ElapsedMilliseconds > 7000L)
                    {
                        AnalyticsService.LoadingDemorado();
                    }
                }

                    // Runs last, after the tick has used RecentlyCompletedFase.
                    scenedata.ResetPuzzleInfo();
                });
            });
        }

        #region Modals
        /// <summary>
        /// Uses the static prefab on low-memory devices and the animated one otherwise, loaded
        /// asynchronously. Line breaks in the world name are replaced with spaces: the pattern
        /// matches \r\n, a lone \r or \n, so "A\r\nB" becomes "A B".
        /// </summary>
        private void ShowModalPackComplete()
        {
            string mapPackCompletePrefab = Device.IsLowMemory() ? ResourcesHash.Prefab.MapPackCompleteStatic : ResourcesHash.Prefab.MapPackCompleteAnimated;
            StartCoroutine(LoadResource(mapPackCompletePrefab, codyPrefab =>
            {
                modalPackComplete = Instantiate(codyPrefab).GetComponent<ModalPackCompleteController>();
                modalPackComplete.transform.SetParent(Modais.transform, false);
                modalPackComplete.Init(this, WorldCompleteArtworkShare);
                modalPackComplete.Show(mundo.Numero, Regex.Replace(mundo.Nome, @"\r\n?|\n", " "));
            }));
        }
        /// <summary>
        /// Without internet a no-internet notice is shown with an empty callback, and the promo
        /// modal is still loaded afterwards. The controller Load returns for PROMO is cast to the
        /// promo subclass so it can be prepared with the product and the map source.
        /// </summary>
        private void ShowPromoModal(Promo promo)
        {
            if (!InternetService.Instance.HasInternet())
            {
                AlertModalManager.Instance.ShowNoInternetModal(() =>
                {
                }, null, -9999);
            }

            ModalSubscriptionController.Load(this, ModalSubscriptionController.ModalSubscriptionType.PROMO, (ModalSubscriptionController modalPromo) =>
            {
                modalPromo.transform.SetParent(Modais.transform, false);
                ModalSubscriptionPromoController promoController = (ModalSubscriptionPromoController)modalPromo;
                promoController.Prepare(promo.ProductId, ModalSubscriptionPromoController.PromoSource.MAP);
                promoController.Show();
            }, this);
        }

        /// <summary>
        /// Loads the nag prefab into the menu holder. Its tap action reopens ShowPromoModal.
        /// </summary>
        private void ShowPromoMapNag(Promo promo)
        {
            if (promoNagController == null)
            {
                StartCoroutine(LoadResource(ResourcesHash.Prefab.MapPromoNag, nagPrefab =>
                {
                    GameObject nag = Instantiate(nagPrefab, MenuHolder);
                    promoNagController = nag.GetComponent<PromoNagController>();
                    promoNagController.Init(promo, ShowPromoModal);
                }));
            }
        }

        /// <summary>
        /// Yields on the asynchronous Resources request. onComplete receives null when the loaded
        /// asset is not a GameObject.
        /// </summary>
        IEnumerator LoadResource(string resource, Action<GameObject> onComplete)
        {
            var request = Resources.LoadAsync(resource);
            yield return request;

            onComplete(request.asset as GameObject);
        }
        #endregion

        #region Pins
        /// <summary>
        /// Groups friends by group index and merges the player's group into the player pin. Friends
        /// in other groups get friend-only pins, and the player pin is put last so it draws on top.
        /// When no friend list was requested, it falls back to a pin for the player alone.
        /// </summary>
        private void CreateAllPins()
        {
            if (pinHolder == null)
            {
                return;
            }

            ClearHolder(pinHolder);

            bool didRequestFBFriends = (facebookFriends != null);

            if (didRequestFBFriends)
            {
                Dictionary<int, List<FacebookFriend>> dict = new Dictionary<int, List<FacebookFriend>>();
                for (var i = 0; i < facebookFriends.Count; i++)
                {
                    FacebookFriend fbFriend = facebookFriends[i];
                    // Only friends on the displayed world with the same language as the player are
                    // counted.
                    if (fbFriend.Progresso.Mundo == CurrentWorld)
                    {
                        if (fbFriend.Progresso.LanguageId.Equals(Progresso.LanguageId))
                        {
                            int  localIndex = fbFriend.Progresso.GrupoDeFases;
                            // The clauses reduce to localIndex != 0 || CurrentWorld != 1 ||
                            // Fases.Count != 0. So only a friend on world 1, group 0 with no
                            // finished puzzles is left out.
                            if (localIndex > 0 || CurrentWorld != 1 || localIndex != 0 || fbFriend.Progresso.Fases.Count != 0) {
                                if (!dict.ContainsKey(localIndex)) {
                                    dict[localIndex] = new List<FacebookFriend>();
                                }
                                dict[localIndex].Add(fbFriend);
                            }

                        }
                    }
                    else if (CurrentWorld == NUMBER_OF_WORLDS && fbFriend.Progresso.Mundo > NUMBER_OF_WORLDS)
                    {
                        if (fbFriend.Progresso.LanguageId.Equals(Progresso.LanguageId))
                        {
                            var localIndex = 19;
                            if (!dict.ContainsKey(localIndex))
                            {
                                dict[localIndex] = new List<FacebookFriend>();
                            }
                            dict[localIndex].Add(fbFriend);
                        }
                    }
                }

                if (Progresso.Mundo == CurrentWorld) // Main pin
                {

                    int index = Progresso.GrupoDeFases;
                    int unlockedIdx = index;       
            
                    // Guarantees the key exists, so dict[index] below can be passed to CreatePin
                    // even without friends there.
                    if (!dict.ContainsKey(index))
                    {
                        dict[index] = new List<FacebookFriend>();
                    }
                    // With a pending move, friends at the new group keep their own pin and the
                    // player pin goes one group back. For example, group 5 puts friends at 5 and
                    // the player at 4, and the two are linked so they merge after the animation.
                    if (shouldMovePin)
                    {
                        RectTransform FriendOnlyPin = null;
                        if (dict.ContainsKey(index) && dict[index] != null && dict[index].Count > 0)
                        {

                            FriendOnlyPin = CreatePin(unlockedIdx, false, dict[index]);
                        }
                        unlockedIdx -= 1;
                        userPin = CreatePin(unlockedIdx, true, new List<FacebookFriend>());
                        if (FriendOnlyPin != null) {
                        	userPin.GetComponent<MapPin>().LinkedPin = FriendOnlyPin.GetComponent<MapPin>();
                        }
                    }
                    else
                    {
                        userPin = CreatePin(unlockedIdx, true, dict[index]);
                    }
                    // Removed so the loop below does not draw a second pin for the player's group.
                    dict.Remove(index);
                    
                }
                else if (Progresso.Mundo > NUMBER_OF_WORLDS && CurrentWorld == NUMBER_OF_WORLDS)
                {
                    // A player past the last world is shown on the last group of the last world,
                    // together with any friends grouped there.
                    int index = mundo.GruposDeFases.Count - 1;
                    List<FacebookFriend> playerAndFriends = new List<FacebookFriend>();
                    if (dict.ContainsKey(index))
                    {
                        playerAndFriends = dict[index];
                        dict.Remove(index);
                    }
                    userPin = CreatePin(index, true, playerAndFriends);
                }

                foreach (int groupIndex in dict.Keys)
                {
                    CreatePin(groupIndex, false, dict[groupIndex]);
                }

                if (userPin != null)
                {
                    userPin.SetAsLastSibling();
                }
            }
            else
            {
                // Not logged in, or no list assigned: only the player pin is made. No friend pins
                // are drawn.
                CreateSimpleUserPin();
            }
        }

        /// <summary>
        /// Same placement rules as CreateAllPins without friends. Viewing a world other than the
        /// progress world, or the last world for finished players, creates no pin.
        /// </summary>
        private void CreateSimpleUserPin()
        {
            if (Progresso.Mundo == CurrentWorld) // Main pin
            {
                int index = Progresso.GrupoDeFases;
                int unlockedIdx = index;
                if (shouldMovePin)
                {
                    unlockedIdx -= 1;
                }
                userPin = CreatePin(unlockedIdx, true, null);
            }
            else if (Progresso.Mundo > NUMBER_OF_WORLDS && CurrentWorld == NUMBER_OF_WORLDS)
            {
                int index = mundo.GruposDeFases.Count - 1;
                userPin = CreatePin(index, true, null);
            }
        }

        /// <summary>
        /// Places a pin on the button at that child index only when buttonHolder has at least
        /// groupToPutOn children. Otherwise it logs the arguments, reports a non-fatal crash and
        /// returns null. The Facebook id shown is the player's own, or else the first listed
        /// friend's.
        /// </summary>
        private RectTransform CreatePin(int groupToPutOn, bool isPlayer, List<FacebookFriend> additionalUsers)
        {
            if (buttonHolder.childCount >= groupToPutOn)
            {
                RectTransform pinTransform = Instantiate(pinPrefab, pinHolder).GetComponent<RectTransform>();

                string playerFacebookId = String.Empty;
                if (isPlayer)
                {
                    playerFacebookId = PlayerService.GetPlayer().FacebookId;

                }
                else if (additionalUsers != null && additionalUsers.Count > 0)
                {
                    playerFacebookId = additionalUsers[0].FacebookId;
                }

                AnalyticsService.CrashlyticsLog("Creating pin on group " + groupToPutOn + "/"+ (buttonHolder.childCount) + " for " + (isPlayer ? "player" : "friends") + " with " +(additionalUsers == null ? "null" : additionalUsers.Count.ToString()) + " friends");
                LevelButton pinButton = buttonHolder.GetChild(groupToPutOn).GetComponent<LevelButton>();
                pinTransform.GetComponent<MapPin>().Init(this, pinButton, isPlayer, additionalUsers, playerFacebookId);
                Vector2 pinPosition = pinButton.pinPosition;

                pinTransform.GetComponent<RectTransform>().localPosition = pinPosition;
                pinTransform.GetComponent<RectTransform>().localScale = Vector3.one;
                // Tablets shrink the pin to 0.75 and move it 25 units down, matching the scaled
                // buttons.
                if (Device.IsTablet)
                {
                    pinTransform.localScale = new Vector3(0.75f, 0.75f);
                    pinTransform.GetComponent<RectTransform>().localPosition = new Vector2(pinPosition.x, pinPosition.y - 25);
                }

                return pinTransform;
            }
            else
            {
                AnalyticsService.CrashlyticsLog("[CreatePin Error] buttonHolder.childCount: " + buttonHolder.childCount);
                AnalyticsService.CrashlyticsLog("[CreatePin Error] groupToPutOn: " + groupToPutOn);
                AnalyticsService.CrashlyticsLog("[CreatePin Error] isPlayer: " + isPlayer);
                AnalyticsService.CrashlyticsLog("[CreatePin Error] additionalUsers: " + additionalUsers);
                AnalyticsService.CrashlyticsCrash("Trying to put pin on unexistent button", String.Empty, String.Empty);
            }

            return null;
        }

        /// <summary>
        /// Only applies to the progress group in the progress world. The result is (finished
        /// puzzles + partial Progress of the rest) / puzzle count. For example, five puzzles with
        /// two finished and one at 0.5 give 2.5 / 5 = 0.5. Exceptions while setting the bar are
        /// swallowed.
        /// </summary>
        private void ShowGroupProgress(int groupIdx)
        {
            if (groupIdx != Progresso.GrupoDeFases || CurrentWorld != Progresso.Mundo)
            {
                return;
            }
            if (buttonHolder == null || buttonHolder.GetChild(groupIdx) == null || buttonHolder.GetChild(groupIdx).GetComponent<LevelButton>() == null)
            {
                return;
            }

            List<Fase> fases = mundo.GruposDeFases[groupIdx].Fases;
            if (fases.Count == 0)
            {
                return;
            }
            float percentScore = 0;
            Domain.Puzzle p;
            for (int i = 0; i < fases.Count; i++)
            {
                // Fases holds indexes within the current group, so membership means the puzzle at
                // position i counts as done.
                if (Progresso.Fases.Contains(i))
                {
                    percentScore += 1;
                    continue;
                }
                p = PuzzleService.GetPuzzle(fases[i].Puzzle);
                if (p == null) continue;
                percentScore += p.Progress;
            }

            percentScore /= fases.Count;

            try
            {
                buttonHolder.GetChild(groupIdx).GetComponent<LevelButton>().GroupProgress = percentScore;
                buttonHolder.GetChild(groupIdx).GetComponent<LevelButton>().ShowProgressBar();
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        #region Buttons and textures
        /// <summary>
        /// Pairs each coordinate with the group at the same position in mundo.GruposDeFases. A
        /// button is unlocked when the world is before the progress world, or is the progress world
        /// and its index is at most CurrentGroup. For example, progress world 2, group 3 unlocks
        /// buttons 0 to 3 on world 2 and all buttons on world 1.
        /// </summary>
        public int MakeButtons()
        {
            int x = 0;
            foreach (Vector2 position in json.coordinates)
            {
                Domain.GrupoDeFases grupo = mundo.GruposDeFases[x];

                float xpos = position.x;
                float ypos = position.y;

                bool unlocked = (CurrentWorld < Progresso.Mundo || (x <= CurrentGroup && CurrentWorld == Progresso.Mundo));
                CreateButton(new Vector2(xpos, ypos), grupo.Indice, grupo.Numero.ToString(), unlocked);
                x++;
            }
            return json.coordinates.Count;
        }

        /// <summary>
        /// The first name of each texture entry becomes the base image, parallax or static. Every
        /// following name is chained after it as a child continuation.
        /// </summary>
        public void MakeTextures(AssetBundleCache assetBundleCache)
        {
            foreach (MapJson.Textura textura in json.texturas)
            {
                string MainTexture = textura.names[0];
                GameObject firstSection;

                if (textura.parallaxable)
                {
                    firstSection = CreateParallaxImage(new Vector2(textura.startPosition.x, textura.startPosition.y), textura.endPosition, MainTexture, textureHolder, assetBundleCache);
                }
                else
                {
                    firstSection = CreateImage(new Vector2(textura.startPosition.x, textura.startPosition.y), MainTexture, textureHolder, assetBundleCache);
                }

                for (int i = 1; i < textura.names.Count; i++)
                {
                    MainTexture = textura.names[i];
                    CreateImageContinuation(firstSection, MainTexture, assetBundleCache);
                }

            }

        }

        /// <summary>
        /// The argument is overwritten with the holder's current local position, so each
        /// ParallaxImage receives the negated horizontal scroll and half the reference width.
        /// </summary>
        public void UpdateParallax(Vector2 position)
        {
            position = mapContentHolder.transform.localPosition;

            foreach (var p in mapContentHolder.GetComponentsInChildren<ParallaxImage>())
            {
                p.UpdatePosition(-position.x, referenceScreenSize.x);
            }
        }

        /// <summary>
        /// Sizes the image to its sprite and doubles the scale for low-quality maps. The start
        /// position goes to ParallaxImage.Init without an end position.
        /// </summary>
        private GameObject CreateImage(Vector2 startPosition, string spritePath, Transform parent, AssetBundleCache assetBundleCache)
        {
            GameObject tile = Instantiate(parallaxImagePrefab, parent, false);

            tile.GetComponent<Image>().sprite = assetBundleCache.LoadAsset<Sprite>(spritePath);
            tile.GetComponent<Image>().SetNativeSize();
            if (Device.ShouldUseLowQualityMaps())
            {
                tile.GetComponent<RectTransform>().localScale = new Vector3(2f, 2f, 1f);
            }
            tile.GetComponent<RectTransform>().localPosition = startPosition;
            tile.GetComponent<ParallaxImage>().Init(startPosition);

            return tile;
        }

        /// <summary>
        /// Like CreateImage but passes an end position too, and updates once with zero scroll so
        /// the tile starts where the unscrolled map expects it.
        /// </summary>
        private GameObject CreateParallaxImage(Vector2 startPosition, Vector2 endPosition, string spritePath, Transform parent, AssetBundleCache assetBundleCache)
        {
            GameObject tile = Instantiate(parallaxImagePrefab, parent, false);

            tile.GetComponent<Image>().sprite = assetBundleCache.LoadAsset<Sprite>(spritePath);
            tile.GetComponent<Image>().SetNativeSize();

            if (Device.ShouldUseLowQualityMaps())
            {
                tile.GetComponent<RectTransform>().localScale = new Vector3(2f, 2f, 1f);
            }

            tile.GetComponent<RectTransform>().localPosition = startPosition;
            tile.GetComponent<ParallaxImage>().Init(startPosition, endPosition);
            tile.GetComponent<ParallaxImage>().UpdatePosition(0f, referenceScreenSize.x);

            return tile;
        }

        /// <summary>
        /// Returns the parent unchanged when it has no ParallaxImage. Otherwise it makes a
        /// bottom-left anchored and pivoted image at the parent's next start position. The local
        /// position is set before SetParent with worldPositionStays false, so it is kept as a local
        /// offset.
        /// </summary>
        private GameObject CreateImageContinuation(GameObject parentObject, string spritePath, AssetBundleCache assetBundleCache)
        {
            ParallaxImage parentParallaxImage = parentObject.GetComponent<ParallaxImage>();

            if (parentParallaxImage == null)
            {
                return parentObject;
            }

            GameObject tile = new GameObject("ParallaxImageCont", typeof(RectTransform), typeof(Image));

            tile.GetComponent<Image>().sprite = assetBundleCache.LoadAsset<Sprite>(spritePath);
            tile.GetComponent<Image>().SetNativeSize();
            tile.GetComponent<RectTransform>().pivot = Vector2.zero;
            tile.GetComponent<RectTransform>().anchorMax = tile.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            tile.GetComponent<RectTransform>().localPosition = parentParallaxImage.GetNextChildStartPosition();

            tile.GetComponent<RectTransform>().SetParent(parentObject.GetComponent<Transform>(), false);

            return tile;
        }

        private void CreateButton(Vector2 position, int groupIdx, string groupName, bool isUnlocked)
        {
            GameObject clone = Instantiate(buttonPrefab, buttonHolder, false);
            RectTransform cloneRT = clone.GetComponent<RectTransform>();
            cloneRT.localPosition = position;

            clone.GetComponent<LevelButton>().Init(groupIdx, groupName, isUnlocked, this);

            // Tablet buttons are drawn at 0.75 scale. CreatePin applies the same scale to pins.
            if (Device.IsTablet)
            {
                cloneRT.localScale = new Vector3(0.75f, 0.75f);
            }
        }
        #endregion

        #region Clears
        /// <summary>
        /// Clears every generated layer but leaves the content holder, modals and menu untouched.
        /// </summary>
        private void ClearMap()
        {
            ClearHolder(buttonHolder);
            ClearHolder(borderHolder);
            ClearHolder(dotsHolder);
            ClearHolder(textureHolder);
            ClearHolder(pinHolder);
            ClearHolder(othersHolder);
        }

        /// <summary>
        /// Destroy is deferred by Unity until the end of the frame, so the children still count in
        /// childCount for the rest of the current frame.
        /// </summary>
        private void ClearHolder(Transform parent)
        {
            if (parent != null)
            {
                foreach (Transform child in parent)
                {
                    Destroy(child.gameObject);
                }
            }
        }
        #endregion
        
        #region Tutorial Hand
        /// <summary>
        /// Places the hand above the target button by a fraction of its height. For example, a
        /// 200-unit button on a phone gets an offset of 200 * 0.75 = 150.
        /// </summary>
        private void ShowTutorialClickingHand(int GroupToShowHandOn)
        {
            GameObject tutorialHand = Instantiate(tutorialHandPrefab, othersHolder);
            RectTransform tutorialHandTransform = tutorialHand.GetComponent<RectTransform>();
            RectTransform pinTransform = buttonHolder.GetChild(GroupToShowHandOn).GetComponent<RectTransform>();
            float offset = Device.IsTablet ? 0.5f : 0.75f;
            tutorialHandTransform.localPosition = pinTransform.localPosition + new Vector3(0,pinTransform.sizeDelta.y*offset,0);

        }
        #endregion

        #region SubMap (LevelsModal)
        private void OpenModalDeFase(int grupo)
        {
            CurrentModalFases.Show(mundo.GruposDeFases[grupo]);
        }
        #endregion


        /// <summary>
        /// Finds the button with the given GroupIdx and clamps its x to half a reference width from
        /// either edge. It scrolls to -(x - refWidth * (sx / sy) / 2). For example, with width 1280
        /// and ratio 1, x = 3000 scrolls to -2360, and x = 300 is clamped to 640, giving 0.
        /// Parallax is updated only when a button matched.
        /// </summary>
        private void JumpToGroupIdx(int groupIdx)
        {
            Vector2 jumpTo;
            jumpTo = new Vector2();
            bool relocate = false;
            foreach (LevelButton button in buttonHolder.GetComponentsInChildren<LevelButton>())
            {
                if (button.GroupIdx == groupIdx)
                {
                    float xToGoTo = button.GetComponent<RectTransform>().localPosition.x;
                    if (xToGoTo < referenceScreenSize.x / 2)
                    {
                        xToGoTo = referenceScreenSize.x / 2;
                    }
                    else if (xToGoTo > (mapContentHolder.rect.width - (referenceScreenSize.x / 2)))
                    {
                        xToGoTo = mapContentHolder.rect.width - (referenceScreenSize.x / 2);
                    }
                    jumpTo = new Vector2(-(xToGoTo - (referenceScreenSize.x * (backgroundScale.x / backgroundScale.y)) / 2), 0);
                    mapContentHolder.anchoredPosition = jumpTo;
                    relocate = true;
                    break;
                }
            }
            if (relocate)
            {
                UpdateParallax(jumpTo);
            }
        }

        /// <summary>
        /// Clears the completed-puzzle marker. The pin is animated only when a move is pending and
        /// the group is not the last one. The flag is reset either way, so the move happens at most
        /// once.
        /// </summary>
        public void FinishedGroup(int currentGroup)
        {
            scenedata.RecentlyCompletedFase = -1;

            if (currentGroup < groupsInWorld - 1 && shouldMovePin)
            {
                StartCoroutine(MovePinToGroup(currentGroup, currentGroup + 1));
            }
            shouldMovePin = false;
        }

        /// <summary>
        /// Finds the pin positions of the start and end buttons, waits 1.5 s, then tweens the
        /// player pin linearly for 0.5 s, but only when both buttons were found. The search and the
        /// tween sit in separate try blocks because C# does not allow a yield return inside a try
        /// that has a catch.
        /// </summary>
        private IEnumerator MovePinToGroup(int startGroup, int endGroup)
        {
            float animationDelay = 1.5f;
            Vector2 startPos = Vector3.zero;
            Vector2 endPos = Vector3.zero;

            LevelButton endButton = null;


            int found = 0;
            float duration = 0.5f;

            int debugCnt = 0;
            try
            {
                foreach (LevelButton lvlBtn in buttonHolder.GetComponentsInChildren<LevelButton>())
                {
                    if (lvlBtn.GroupIdx == startGroup)
                    {
                        startPos = lvlBtn.pinPosition;
                        found++;
                    }
                    if (lvlBtn.GroupIdx == endGroup)
                    {
                        endPos = lvlBtn.pinPosition;
                        found++;
                        endButton = lvlBtn;
                    }
                    debugCnt++;
                }
            }
            catch (NullReferenceException e)
            {
                AnalyticsService.CrashlyticsLog("[MovePinToGroup] Crashing in MovePinToGroup - First Try-Catch.");
                AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - DebugCnt: " + debugCnt);
                AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - buttonHolder: " + (buttonHolder == null ? "null" : "RectTransform"));
                if (buttonHolder != null)
                {
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - LevelButton component count in buttonHolder: " + buttonHolder.GetComponentsInChildren<LevelButton>().Length);
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - startPos: " + startPos);
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - endPos: " + endPos);
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - found: " + found);
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - endButton: " + endButton);
                }
                AnalyticsService.CrashlyticsCrash("Exception", e.Message, e.StackTrace.ToString());
            }

            yield return new WaitForSeconds(animationDelay);

            try
            {
                if (found == 2)
                {
                    userPin.localPosition = startPos;
                    userPin.DOLocalMove(endPos, duration)
                        .SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            if (endButton != null)
                            {
                                OnFinishMovingToNewGroup(endButton, endGroup);
                            }
                        });
                }
            }
            catch (NullReferenceException e)
            {
                AnalyticsService.CrashlyticsLog("[MovePinToGroup] Crashing in MovePinToGroup - Second Try-Catch.");
                AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - found (hopefully 2): " + found);
                AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - startGroup: " + startGroup);
                AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - endGroup: " + endGroup);
                AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - userPin: " + (userPin == null ? "null" : "RectTransform"));
                if (buttonHolder != null)
                {
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - userPin.localPosition: " + userPin.localPosition);
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - userPin startPos: " + startPos);
                    AnalyticsService.CrashlyticsLog("[MovePinToGroup]  - userPin endPos: " + endPos);
                }
                AnalyticsService.CrashlyticsCrash("Exception", e.Message, e.StackTrace.ToString());
            }

        }

        /// <summary>
        /// Unlocks the destination button with an animation, rebinds the player pin to it, and
        /// merges in the linked friend pin made by CreateAllPins.
        /// </summary>
        public void OnFinishMovingToNewGroup(LevelButton endButton, int endGroup)
        {
            if (endButton != null)
            {
                endButton.AnimatedUnlock();
            }

            userPin.GetComponent<MapPin>().ChangePinButton(endButton);
            userPin.GetComponent<MapPin>().MergeWithLinkedPin();
        }

        /// <summary>
        /// Not logged in, the callback runs at once. Having no local friends forces a refresh. A
        /// forced refresh calls back only after the remote result, storing the friends list unless
        /// the fetch failed with no list. An unforced call uses the local list and calls back
        /// immediately, while any refresh it starts updates the stored timestamp.
        /// </summary>
        private void CheckFacebookFriends(bool shouldRefreshPins, Action callback)
        {
            if (FacebookService.IsLoggedIn)
            {
                if (PlayerService.CountLocalFriends() == 0)
                {
                    shouldRefreshPins = true;
                }

                if (UserDefaultsService.ShouldUpdateFacebookFriends() || shouldRefreshPins)
                {
                    PlayerService.RefreshFacebookFriends((List<FacebookFriend> friends, object error) =>
                    {
                        if (friends == null && error != null)
                        {
                            callback();
                            return;
                        }
                        UserDefaultsService.SetUpdateTimeForFacebookFriends();
                        if (shouldRefreshPins)
                        {
                            facebookFriends = friends;
                            callback();
                        }
                    });
                }
                if (!shouldRefreshPins)
                {
                    facebookFriends = PlayerService.ListLocalFriends();
                    callback();
                }
            }
            else
            {
                callback();
            }
        }

        public void OnClickGrupoDeFase(int grupoIdx)
        {
            AnalyticsService.MapLevelGroup(grupoIdx);
            AnalyticsService.CrashlyticsLog("[MAP] Clicked button " + grupoIdx + " for world " + mundo.Numero + " in " + LanguageService.GetLanguage().Nome);
            OpenModalDeFase(grupoIdx);

            // The first group opened while the guided map tutorial is active completes it.
            if (PlayerService.GetDevice().MostrarJogadaGuiadaMapa)
            {
                PlayerService.CompletarJogadaGuiadaNoMapa();
            }
        }

        public void OnClickLockedGrupoDeFase(int grupo, Vector2 buttonPosition)
        {
            AnalyticsService.MapLevelGroupBlocked(grupo);
            AnalyticsService.CrashlyticsLog("[MAP] Clicked LOCKED button " + grupo + " for world " + mundo.Numero + " in " + LanguageService.GetLanguage().Nome);
            // The locked popup shows the player's overall group number, not the clicked group's
            // number.
            pinoTravadoController.Show(buttonPosition, CurrentGroupNumber);
        }

        public void OnPlayButton(Guid puzzleGUID, int group, int puzzleIndex)
        {
            string descricaoPuzzle = AnalyticsService.StringPuzzleDetalhada(mundo.Numero, group, puzzleIndex);
            AnalyticsService.MapPuzzle(descricaoPuzzle);
            AnalyticsService.CrashlyticsLog("[MAP] Clicked Play for " + descricaoPuzzle + " in " + LanguageService.GetLanguage().Nome);
            GoToPuzzleScene(puzzleGUID, group, puzzleIndex);
        }

        public override void OnBack()
        {
            AnalyticsService.MapBack();
            base.OnBack();
        }

        /// <summary>
        /// Forces a remote friend refresh and rebuilds the pins once it arrives.
        /// </summary>
        public override void OnReturningUserLogin()
        {
            CheckFacebookFriends(true, () =>
            {
                CreateAllPins();
            });
        
        }

        /// <summary>
        /// The progress world and group are stored before leaving. On return, InitResult and
        /// DelayedMapSetup compare them with fresh progress to detect a finished group or world.
        /// </summary>
        private void GoToPuzzleScene(Guid puzzleGUID, int group, int puzzleIndex)
        {
            Domain.Puzzle puzzle = PuzzleService.GetPuzzle(puzzleGUID);

            scenedata.LastProgressGroup = Progresso.GrupoDeFases;
            scenedata.LastProgressWorld = Progresso.Mundo;
            scenedata.GroupToPlay = group;
            scenedata.WorldToPlay = CurrentWorld;
            scenedata.FaseToPlay = puzzleIndex;

            GameManager.Instance.LoadScene(new PuzzleSceneData(puzzle, mundo, group, puzzleIndex));
        }

        private void GoToPuzzlePackCollection()
        {
            GameManager.Instance.LoadScene(new PuzzlePackCollectionSceneData());
        }

        /// <summary>
        /// Keeps the pin clear of the screen edges before opening the friends modal. The margin is
        /// 60 units per 1280 of canvas width, so a 1280 canvas gets 60. For example, a 40-wide pin
        /// at x = 30 has its left edge at 10, so the map moves 50 right, and the modal opens after
        /// the 0.5 s tween.
        /// </summary>
        public void ShowFacebookFriendsOn(MapPin pin)
        {
            AnalyticsService.CrashlyticsLog("[MAP] Clicked friends pin for " + pin.GroupIndex + " for world " + mundo.Numero + " in " + LanguageService.GetLanguage().Nome);
            AnalyticsService.CrashlyticsLog("[MAP]  - Pin friend count: " + (pin.Friends == null ? "null" : pin.Friends.Count.ToString()));
            if (pin.Friends == null)
            {
                return;
            }

            float scaleFactor = mainCanvas.GetComponent<RectTransform>().localScale.x;
            float physicalWidthOfCanvas = Screen.width / scaleFactor;

            float pinXPosition = pin.GetComponent<RectTransform>().position.x;
            float pinSizeDelta_x = pin.GetComponent<RectTransform>().sizeDelta.x;

            float moveStep = 0;
            float minMargin = (physicalWidthOfCanvas / 1280) * 60f;

            if (pinXPosition - (pinSizeDelta_x / 2) < minMargin)
            {
                moveStep = minMargin - (pinXPosition - (pinSizeDelta_x / 2));
            }
            else if (pinXPosition + (pinSizeDelta_x / 2) > (Screen.width / mainCanvas.GetComponent<RectTransform>().localScale.x) - minMargin)
            {
                moveStep = (Screen.width / mainCanvas.GetComponent<RectTransform>().localScale.x) - minMargin - (pinXPosition + (pinSizeDelta_x / 2));
            }

            if (moveStep != 0)
            {
                mapContentHolder.DOMoveX(mapContentHolder.position.x + moveStep, 0.5f).OnComplete(() =>
                {
                    modalFacebookFriends.ShowFor(pin);
                });
            }
            else
            {
                modalFacebookFriends.ShowFor(pin);
            }
        }

        /// <summary>
        /// Builds the share link from a fixed base followed by Share/Mundo/{language}/{world
        /// number}, and opens a link share with empty texts.
        /// </summary>
        public void SharePackComplete()
        {
            Uri mundoUriUnencodded = new Uri(string.Format("{0}Share/Mundo/{1}/{2}", "https://game.example/", mundo.Language, mundo.Numero));
            AnalyticsService.ShareWorldCompleteBt();
            FacebookService.ShowLinkShare(mundoUriUnencodded, "", "", null, null);
        }

        #region Scene Controller
        /// <summary>
        /// Applies the returning result before PostInit, so groupToJumpTo, shouldMovePin and
        /// RecentlyCompletedFase are set before DelayedMapSetup places pins and scrolls.
        /// </summary>
        public override void MasterInitResult(GameManager.SceneData data, GameManager.SceneData result)
        {
            Init((MapSceneData)data, () =>
            {
                if (result != null)
                {
                    InitResult(result);
                }

                PostInit((MapSceneData)data);
            });
        }

        /// <summary>
        /// Runs the setup coroutine on GameManager, passing the scene data so the collect modal can
        /// be shown once.
        /// </summary>
        public void PostInit(MapSceneData data)
        {
            GameManager.Instance.StartCoroutine(DelayedMapSetup(data));
        }

        /// <summary>
        /// Handles only puzzle results. A completed puzzle that also finished the world leaves the
        /// modal to the pack-complete path. A group that is now complete with progress moved on
        /// jumps to the next group and enables the pin move. In every puzzle case the group modal
        /// is reopened instantly and the map scrolls.
        /// </summary>
        public override void InitResult(GameManager.SceneData result)
        {
            if (result is PuzzleSceneData)
            {
                PuzzleSceneData puzzleData = (PuzzleSceneData)result;

                groupToJumpTo = puzzleData.IndiceDoGrupo;

                if (puzzleData.Complete)
                {
                    scenedata.RecentlyCompletedFase = puzzleData.IndiceDaFase;

                    if (scenedata.LastProgressWorld != -1 && Progresso.Mundo > scenedata.LastProgressWorld)
                    {
			}
		    else
                    {

                        if (CurrentModalFases.IsGroupComplete(mundo.GruposDeFases[puzzleData.IndiceDoGrupo]) && Progresso.GrupoDeFases != scenedata.LastProgressGroup)
                        {
                            AnalyticsService.CrashlyticsLog("[ALERTMODAL] Finished Group " + puzzleData.IndiceDoGrupo + " for world " + mundo.Numero + " in " + LanguageService.GetLanguage().Nome);
                            AnalyticsService.MapLevelGroupFinished(puzzleData.IndiceDoGrupo);
				
                            groupToJumpTo++;

                            // Caps at groupsInWorld. For example, finishing group 18 of 20 sets
                            // the jump target to 19.
                            if (groupToJumpTo > groupsInWorld)
                            {
                                groupToJumpTo = groupsInWorld;
                            }
                            // The enclosing condition already requires the progress group to
                            // differ from the stored one, so this always sets true here.
                            shouldMovePin = !(Progresso.GrupoDeFases == scenedata.LastProgressGroup);
                        }

                        CurrentModalFases.ShowInstant(mundo.GruposDeFases[puzzleData.IndiceDoGrupo], scenedata.RecentlyCompletedFase, shouldMovePin);
                    }
                }
                else
                {
                    CurrentModalFases.ShowInstant(mundo.GruposDeFases[puzzleData.IndiceDoGrupo]);
                }
                JumpToGroupIdx(groupToJumpTo);
            }
        }
        #endregion

        /// <summary>
        /// A content-finished purchase opens the puzzle pack collection. A promo purchase hides the
        /// map nag if one exists.
        /// </summary>
        public void OnModalSubscriptionPurchase(ModalSubscriptionController.ModalSubscriptionType type) {
            if (type == ModalSubscriptionController.ModalSubscriptionType.CONTENT_FINISHED)
            {
                GoToPuzzlePackCollection();
            }
            else if (type == ModalSubscriptionController.ModalSubscriptionType.PROMO && promoNagController != null)
            {
                promoNagController.Hide();
            }
        }
    }
}
