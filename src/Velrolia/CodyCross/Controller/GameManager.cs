/*
 * Keeps one persistent game object that boots the app's services, drives scene navigation through
 * a static stack of SceneData, and reacts to the app going to and returning from background. On
 * first Start a coroutine waits one frame, runs the boot sequence, then builds the first scene's
 * data by reflection and pushes it. LoadScene, ClearStackAndLoadScene and ExitScene share the
 * SceneLoading flag, so a request made while a load is running is logged and dropped;
 * BeginLoadingScene clears the flag once Unity finishes loading and then calls the new
 * controller's MasterInitResult. Each resume flushes scheduled API calls when online and, at most
 * once per ten minutes, refreshes a broad set of server data. Every frame, Update runs queued
 * ThreadManager tasks and maps Escape to Back.
 */
using Velrolia.CodyCross.Controller.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Velrolia.CodyCross.Service;
using System;
using System.Collections;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Controller.Sound;
using DG.Tweening;
using System.Collections.Generic;
using Velrolia.CodyCross.Util.Billing;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine.EventSystems;
using Velrolia.CodyCross.Util;
using Velrolia.CodyCross.Controller.MenuTop;
using UniRx;
using Velrolia.CodyCross.Controller.Achievement;
using Velrolia.CodyCross.Controller.MenuBottom;
using System.Diagnostics;

namespace Velrolia.CodyCross.Controller {
	public class GameManager : MonoBehaviour {

		/// <summary>
		/// Set by the first instance's Awake; any later copy destroys its own game object.
		/// </summary>
		public static GameManager Instance { get; private set; }
		[Header ("External Prefabs")]
		[SerializeField] private SoundManager SoundManagerPrefab;
		[Header ("Prefabs")]
		public OverlayController Overlay;
		public PreloaderController Preloader;
		public AchievementNotificationListController RegularAchievementNotificationList;
		public AchievementNotificationListController PuzzleAchievementNotificationList;

		/// <summary>
		/// Set when a load or exit starts and cleared by BeginLoadingScene after the async load
		/// completes, or by ExitScene when it aborts.
		/// </summary>
		public bool SceneLoading;

		/// <summary>
		/// Static so it survives scene changes; its top entry is expected to describe the current
		/// scene, which ExitScene checks before popping.
		/// </summary>
		private static Stack<SceneData> SceneStack = new Stack<SceneData>();
		/// <summary>
		/// MinValue makes the first resume see a huge elapsed time, so the full background refresh
		/// runs; ForceBackgroundUpdate resets it to get the same effect.
		/// </summary>
		private static DateTime LastBackGroundUpdate = DateTime.MinValue;
		public static Stopwatch LoadSceneWatch;
		/// <summary>
		/// One-shot: the next resume returns before the internet check and the throttled refresh,
		/// then clears it.
		/// </summary>
		private bool SkipNextBackFromBackgroundAPICalls = false;
		/// <summary>
		/// OnApplicationPause ignores every event until OnApplicationStart clears this.
		/// </summary>
		private bool Booting = true;
		/// <summary>
		/// True from the first Awake until the first full background refresh; while true, resume
		/// skips AdService.Initialize.
		/// </summary>
		private bool JustBooted { get; set; }

		private void Awake (){
			InitInstance ();
		}

		private void Start (){
			StartCoroutine (OnApplicationStartCoroutine ());
		}

		/// <summary>
		/// Yielding defers the boot to the next frame, after other objects' Start calls have run.
		/// </summary>
		private IEnumerator OnApplicationStartCoroutine (){
			yield return 0;
			Instance.OnApplicationStart ();
			var type = SceneController.Current.GetType ();
			// The first scene is not loaded through LoadScene, so its data is made here;
			// FlattenHierarchy lets a GetDataType declared on a base controller class be found.
			var getDataTypeMethod = type.GetMethod ("GetDataType", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
			Type dataType = (Type) getDataTypeMethod.Invoke (null, null);
			try {
				// Activator.CreateInstance throws MissingMethodException when the data type has no
				// parameterless constructor; it is rethrown with a clearer message. Init is then
				// invoked with the same object that sits on the stack.
				SceneData data = (SceneData)Activator.CreateInstance (dataType);
				SceneStack.Push (data);
				var method = type.GetMethod ("Init");
				method.Invoke (SceneController.Current, new object[] { data });
			} catch (MissingMethodException e) {
				throw new MissingMethodException (
					"First scene's SceneData MUST have the default constructor (without parameters) implemented.\n  Original Error: " + e.Message);
			}
		}

		private void Update() {
			// Work queued from other threads through ThreadManager executes here, on the main
			// thread, once per frame.
			ThreadManager.RunTasks ();

			if (Input.GetKeyDown (KeyCode.Escape)) {
				// In Unity, Escape also reports the Android back button; navigation is handed to
				// ContextManager.
				Back ();
			}
		}

		public void Back() {
			ContextManager.Back ();
		}

		/// <summary>
		/// The first instance becomes the singleton and a duplicate destroys its game object;
		/// DontDestroyOnLoad runs in both cases.
		/// </summary>
		private GameManager InitInstance (){
			if (Instance == null) {
				Instance = this;
				Instance.JustBooted = true;
			} else if (Instance != this) {
				Destroy (gameObject);
			}

			DontDestroyOnLoad (gameObject);

			return Instance;
		}

		/// <summary>
		/// Stack updates happen right after Show is requested, before the scene loads: preStack
		/// entries are pushed in list order, then data on top. Example: preStack [A, B] with data C
		/// gives top C, B, A, so exiting C returns to B. Additive loads and skipStack leave data
		/// off the stack.
		/// </summary>
		public void LoadScene<T> (
			T data,
			LoadSceneMode mode = LoadSceneMode.Single,
			bool skipStack = false,
			List<SceneData> preStack = null,
			PreloaderController.LoadMode preloaderMode = PreloaderController.LoadMode.LOAD,
			float preloaderDelay = 0.0f) where T : SceneData{

			if (SceneLoading) {
				AnalyticsService.CrashlyticsLog ("[SCENE] Scene loading already in progress. Ignoring LoadScene: ", data);
				return;
			}

			SceneLoading = true;
			AnalyticsService.CrashlyticsLog ("[SCENE] Start LoadScene: ", data);
			AnalyticsService.CrashlyticsSetKey ("LastLoadedScene", data.SceneName);
			// Loading starts only when the preloader invokes its callback; once loaded, the new
			// controller's MasterInitResult gets the data and a null result.
			PreloaderController.Instance.Show (preloaderMode, delegate {
				StartCoroutine (BeginLoadingScene (data, null, mode, delegate {
					SceneController<T>.Current.MasterInitResult (data, null);
				}));
			}, preloaderDelay, true);

			if (preStack != null) {
				foreach (SceneData presData in preStack) {
					SceneStack.Push (presData);
				}
			}

			if (!skipStack && mode == LoadSceneMode.Single) {
				SceneStack.Push (data);
			}
		}

		/// <summary>
		/// Modals, overlay and alerts are torn down first, then the stack is cleared and the launch
		/// scene loads with the START preloader mode.
		/// </summary>
		public void Restart() {
			AnalyticsService.CrashlyticsLog ("[SCENE] Requested app restart");
			ModalMenuManager.Instance.Unload (false);
			OverlayController.Instance.Hide ("UNKNOWN");
			AlertModalManager.Instance.RemoveAll ();
			Instance.ClearStackAndLoadScene (new LaunchSceneData (), LoadSceneMode.Single, false, null, PreloaderController.LoadMode.START);
		}

		public void ClearStackAndLoadScene<T> (
			T data,
			LoadSceneMode mode = LoadSceneMode.Single,
			bool skipStack = false,
			List<SceneData> preStack = null,
			PreloaderController.LoadMode preloaderMode = PreloaderController.LoadMode.LOAD,
			float preloaderDelay = 0.0f) where T : SceneData{

			// Checked here too, so the stack is not cleared when LoadScene would ignore the
			// request.
			if (SceneLoading) {
				AnalyticsService.CrashlyticsLog ("[SCENE] Scene loading already in progress. Ignoring ClearStackAndLoadScene: ", data);
				return;
			}

			AnalyticsService.CrashlyticsLog ("[SCENE] Start ClearStackAndLoadScene: ", data);
			SceneStack.Clear ();
			LoadScene (data, mode, skipStack, preStack, preloaderMode, preloaderDelay);
		}

		/// <summary>
		/// Pops the current entry and reloads the one beneath it, passing result to its
		/// MasterInitResult. Needs at least two entries, since Peek on an empty Stack throws
		/// InvalidOperationException.
		/// </summary>
		public void ExitScene(SceneData result, PreloaderController.LoadMode preloaderMode = PreloaderController.LoadMode.EXIT, float preloaderDelay = 0.0f){

			if (SceneLoading) {
				AnalyticsService.CrashlyticsLog ("[SCENE] Scene loading already in progress. Ignoring ExitScene");
				return;
			}

			SceneLoading = true;
			AnalyticsService.CrashlyticsLog ("[SCENE] Start Scene Exit: ", SceneController.Current);
			SceneController currentController = SceneController.Current;
			SceneData fromScene = SceneStack.Peek ();
			// The top entry's type must equal the current controller's DataType; on mismatch the
			// stack is logged, a crash report is sent, the flag is reset and nothing is popped.
			if (fromScene.GetType () != currentController.DataType) {
				AnalyticsService.CrashlyticsLog ("Scenes on stack: ");
				foreach (SceneData data in SceneStack) {
					AnalyticsService.CrashlyticsLog (" - Scene", data);
				}
				AnalyticsService.CrashlyticsCrash ("ExitScene failed", "Trying to exit from Scene not on SceneStack", string.Empty);
				SceneLoading = false;
				return;
			}

			// The target scene is rebuilt from its saved SceneData and always loaded in Single
			// mode.
			SceneStack.Pop ();
			SceneData toScene = SceneStack.Peek ();
			AnalyticsService.CrashlyticsLog ("[SCENE]  - Returning to : ", toScene);

			PreloaderController.Instance.Show (preloaderMode, delegate {
				StartCoroutine (BeginLoadingScene (toScene, result, LoadSceneMode.Single, delegate {
					SceneController.Current.MasterInitResult(toScene, result);
				}));
			}, preloaderDelay, true);
		}

		/// <summary>
		/// Unloads unused assets, restarts the shared stopwatch and polls the async load each
		/// frame. SceneLoading is cleared before the callback, so the callback may itself start
		/// another load.
		/// </summary>
		private IEnumerator BeginLoadingScene<T>(T data, SceneData result, LoadSceneMode mode = LoadSceneMode.Single, Action callback = null) where T : SceneData {
			Resources.UnloadUnusedAssets ();
			LoadSceneWatch = Stopwatch.StartNew ();
			AsyncOperation async = SceneManager.LoadSceneAsync(data.SceneName, mode);
			while (!async.isDone) {
				yield return null;
			}
			Instance.SceneLoading = false;
			// Drag threshold is 20 pixels on wide tablets and 10 otherwise, reapplied after every
			// load.
			EventSystem.current.pixelDragThreshold = Device.IsTablet && Device.IsWide ? 20 : 10;
			AnalyticsService.CrashlyticsLog ("[SCENE] Scene Loaded. Will call load callback (possibly MasterInitResult): ", data);
			callback ();
		}

		/// <summary>
		/// Like the other menu helpers, this finds the tagged object on every call and does nothing
		/// when the current scene has none.
		/// </summary>
		public void UpdateMenuTopAchievements() {
			GameObject menuTop = GameObject.FindGameObjectWithTag ("MenuTop");
			if (menuTop != null) {
				menuTop.GetComponent<MenuTopController> ().UpdateAchievements ();
			}
		}

		public void UpdateMenuTopTokens() {
			GameObject menuTop = GameObject.FindGameObjectWithTag ("MenuTop");
			if (menuTop != null) {
				menuTop.GetComponent<MenuTopController> ().UpdateTokens ();
			}
		}

		public void SetMenuTopTitle(string title) {
			GameObject menuTop = GameObject.FindGameObjectWithTag ("MenuTop");
			if (menuTop != null) {
				menuTop.GetComponent<MenuTopController> ().SetTitle (title);
			}
		}

		/// <summary>
		/// Returns false when the scene has no MenuBottom object.
		/// </summary>
		private bool IsMenuBottomOpen() {
			GameObject menuBottom = GameObject.FindGameObjectWithTag ("MenuBottom");
			if (menuBottom == null) {
				return false;
			}
			return menuBottom.GetComponent<MenuBottomController> ().IsOpen;
		}

		public void CloseMenuBottom() {
			AnalyticsService.CrashlyticsLog ("[GameManager] Close Menu Bottom");
			GameObject menuBottom = GameObject.FindGameObjectWithTag ("MenuBottom");
			if (menuBottom == null) {
				return;
			}
			menuBottom.GetComponent<MenuBottomController> ().Hide ();
		}

		public void ReloadMenuBottom() {
			GameObject menuBottom = GameObject.FindGameObjectWithTag ("MenuBottom");
			if (menuBottom == null) {
				return;
			}
			menuBottom.GetComponent<MenuBottomController> ().Reload ();
		}

		/// <summary>
		/// Reads the BillingUtil component on the singleton's game object, the object passed to
		/// BillingUtil.PrepareBilling at boot.
		/// </summary>
		public BillingUtil GetBillingUtil() {
			return Instance.GetComponent<BillingUtil>();
		}

		public void SetSkipNextBackFromBackgroundAPICalls() {
			Instance.SkipNextBackFromBackgroundAPICalls = true;
		}

		/// <summary>
		/// Both callbacks only hide the modal; title, body and button text come from Localizable.
		/// </summary>
		public void ShowConnectToValidateSubscriptionModal() {
			AlertModalManager.Instance.ShowText (
				"Connect to Validate Subscription", 
				Localizable.GetTranslation ("modal_validate_subscription_title"), 
				Localizable.GetTranslation ("modal_validate_subscription_body"),
				(modal) => {
					modal.Hide ();
				}, true, 
				false,
				0,
				false,
				(modal) => {
					modal.Hide ();
				},
				null,
				null,
				Localizable.GetTranslation("modal_validate_subscription_button"),
				string.Empty,
				string.Empty,
				false
			);
		}

		/// <summary>
		/// SetMainThread runs early because it creates ThreadManager's task list, without which
		/// RunTasks does nothing. The sequence ends by clearing Booting and calling
		/// OnApplicationPause(false), so the first launch takes the same path as a return from
		/// background.
		/// </summary>
		private void OnApplicationStart(){
			AnalyticsService.CrashlyticsLog ("[GameManager] OnApplicationStart");

			Application.targetFrameRate = 60;

			// When connectivity returns to OK, the handler flushes scheduled API calls.
			InternetService.Instance.OnInternetStatusChanged += OnInternetStatusChanged;

			ThreadManager.SetMainThread ();
			MainThreadDispatcher.Initialize ();
			BaseService.Start ();
			Device.Setup ();
			UserDefaultsService.SetFirstRun ();
			BillingUtil.PrepareBilling (gameObject);
			AnalyticsService.Initialize ();
			AnalyticsService.DeviceAnalytics ();
			if (!FacebookService.IsInitialized) {
				FacebookService.Initialize (null);
			}
			NotificationService.Init ();
			UserDefaultsService.ResetDailyKeys ();
			UserDefaultsService.UpdateLastPlayedDate ();
			Instantiate <SoundManager> (SoundManagerPrefab).Init ();
			DnaService.AppBoot ();
			ImageDownloadService.Init ();
			ImageDownloadService.Verbose = false;
			AssetBundleDownloadService.Init ();
			AssetBundleDownloadService.Verbose = true;
			// At boot AdService is initialised only when CheckLastVersion is true; resumes after
			// the first full refresh initialise it again.
			if (UserDefaultsService.CheckLastVersion()) {
				AdService.Instance.Initialize ();
			}

			DOTween.Init ();
			AndroidJNIHelper.debug = false;

			AnalyticsService.CrashlyticsLog ("[GameManager] OnApplicationStart Finish");
			AnalyticsService.AppBoot ();
			Instance.Booting = false;
			Instance.OnApplicationPause (false);
		}

		private void OnApplicationFocus(bool focus){
		}

		/// <summary>
		/// Unity passes true on going to background and false on return.
		/// </summary>
		private void OnApplicationPause(bool pause){
			if (Instance.Booting) {
				return;
			}
			AnalyticsService.CrashlyticsLog ("[GameManager] OnApplication " + (pause ? "Pause" : "Resume"));

			if (pause) {
				NotificationService.ScheduleAll ();
				SceneController.Current.OnPause ();
			} else {
				// Read before the async PlayerService call, whose callback resets the flag; when
				// set, the powerup consumption and collect modal are skipped.
				bool backFromFacebookDialog = FacebookService.AppHiddenByFacebook;
				PlayerService.AppAberto((bool ok) => {
					if (backFromFacebookDialog) {
					} else {
						// Only call Collect Modal if came back from another App
						PlayerService.ConsumirPowerupsAgendados((bool okConsumirPwAgendados) => {
							SceneController.Current.ShowCollectModal(() => {
								UpdateMenuTopTokens();
							});
						});
					}
					FacebookService.AppHiddenByFacebook = false;
				});
				ShareService.CheckAppInvite (true);
				SceneController.Current.OnResume ();
				// Skipped until the first full background refresh has cleared JustBooted.
				if (!JustBooted) {
					AdService.Instance.Initialize ();
				}

				if (SkipNextBackFromBackgroundAPICalls) {
					SkipNextBackFromBackgroundAPICalls = false;
					return;
				}
				// Scheduled API calls are flushed only if the check reports a connection.
				InternetService.Instance.CheckInternetNow((available) => {
					if (available) {
						DoScheduledAPICalls ();
					}
				});

				// THE FOLLOW CODE WILL RUN FROM ANY BACKGROUND EXIT !! CAREFUL !!
				TimeSpan ElapsedTime = System.DateTime.Now.Subtract (LastBackGroundUpdate);
				// Throttle: after a refresh at minute 0, a resume at minute 5 returns here, while
				// one at minute 12 runs the refresh and moves the timestamp to minute 12. Uses
				// local DateTime.Now.
				if (ElapsedTime.TotalMinutes < 10) {
					return;
				}
				LastBackGroundUpdate = System.DateTime.Now;

				AchievementService.Update ();
				NotificationService.UnscheduleAll ();
				NotificationService.UpdateLocalNotifications ();
				ConfigService.CheckVersion ();
				ConfigService.UpdateGlobalSettings ();
				LanguageService.UpdateLanguages ();
				ServerStringService.UpdateServerStrings ();
				CountryService.UpdateCountries ();
				PuzzleService.UpdateMundosResumo ();
				PuzzleService.CarregarModalNovosPacks ();
				PlayerService.SincronizarProgressoComBackend ();
				ProductService.UpdateProducts ();
				DnaService.Update ();
				PromoService.Update ();
				GdprService.Update ();
				GrupoABService.UpdateHourly ();
				HomeTematicaService.Update ();
				// Cleared only once a full refresh has run, so every later resume reinitialises
				// AdService.
				JustBooted = false;
			}
		}

		/// <summary>
		/// Resetting the timestamp makes the resume path run the full refresh, unless Booting or
		/// the skip flag returns earlier.
		/// </summary>
		public void ForceBackgroundUpdate() {
			LastBackGroundUpdate = DateTime.MinValue;
			OnApplicationPause (false);
		}

		/// <summary>
		/// Only the OK state triggers the flush; other states are ignored.
		/// </summary>
		private void OnInternetStatusChanged(object sender, InternetService.InternetStatusChangedEventArgs args) {
			if (args.State == InternetService.InternetState.OK) {
				DoScheduledAPICalls ();
			}
		}

		internal PreloaderController InstantiatePreloader() {
			return Instantiate (Preloader);
		}

		internal OverlayController InstantiateOverlay() {
			return Instantiate (Overlay);
		}

		/// <summary>
		/// Reached both from resume after a successful internet check and from the connectivity
		/// handler.
		/// </summary>
		private void DoScheduledAPICalls() {
			AchievementService.TrackearAchievementsAgendados ();
			DnaService.TrackScheduledDnaInfos ();
			PuzzleService.TrackearCompletarPackFasesAgendados ();
			AdService.ClaimScheduledAdRewards ();
		}

		/// <summary>
		/// Per-scene parameters held on the stack; SceneName selects the Unity scene to load, and a
		/// first scene's subclass needs a parameterless constructor.
		/// </summary>
		public abstract class SceneData {
			
			public string SceneName { get; private set; }
			public SoundManager.Musics SceneTrack;

			public SceneData(string sceneName){
				SceneName = sceneName;
			}
		}
}

}
