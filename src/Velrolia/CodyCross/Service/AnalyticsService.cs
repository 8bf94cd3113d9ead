/*
 * Routes the game's analytics through one static class: each event method builds an AnalyticsEvent
 * (a name, string parameters and routing flags) and hands it to TrackEvent, which sends it to
 * Firebase, Flurry, AppsFlyer and/or the game backend according to those flags. Initialize must
 * run first, because TrackEvent drops every event except anonymous backend ones until Initialized
 * is true, and Initialize itself backs out while GdprService says the consent modal should show. A
 * shared AnalyticsParametersCache lazily holds puzzle number, difficulty, language and country
 * strings for the hard-mode events, refreshed through the Update methods. Crashlytics helpers add
 * log lines, keys and recorded exceptions. Two static properties hold the free-tokens button
 * origin and bottom-menu visibility, which the AdPlcmt methods read to choose which event to send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using Product = UnityEngine.Purchasing.Product;
using Firebase.Analytics;
using Fabric.Answers;
using Fabric.Crashlytics;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Network;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Service
{
    /// <summary>
    /// Every member is static, so the class holds one process-wide set of state: Initialized, the
    /// parameter cache and the free-tokens placement flags.
    /// </summary>
    class AnalyticsService : BaseService
    {
        #region Atributos

        /// <summary>
        /// Static field initializers run in declaration order, so CONTROLLER must stay above the
        /// three action paths. If it moved below them, they would be built from a null prefix and
        /// become "/track", "/TrackA" and "/device". With the current order, ACTION_TRACK is
        /// "analytics/track".
        /// </summary>
        private static string CONTROLLER = "analytics";
        /// <summary>
        /// Backend route for events that carry the player's token; TrackEvent picks it when the
        /// event is not Anonymous.
        /// </summary>
        private static string ACTION_TRACK = CONTROLLER + "/track";
        /// <summary>
        /// Backend route for Anonymous events. TrackEvent posts to it without a token, so it can be
        /// used before a player exists or before Initialize completes.
        /// </summary>
        private static string ACTION_TRACK_ANONYMOUS = CONTROLLER + "/TrackA";
        /// <summary>
        /// Used only by DeviceAnalytics to post the device description form.
        /// </summary>
        private static string ACTION_DEVICE = CONTROLLER + "/device";

        /// <summary>
        /// Passed to the settings switch events, where mudouPara.ToString() yields the member name,
        /// "OFF" or "ON", as the mudou_para value. Renaming a member changes the value sent.
        /// </summary>
        internal enum SwitchState
        {
            OFF,
            ON
        }

        /// <summary>
        /// A single instance is shared by every static method. The hard-mode and keyboard events
        /// read it, and the Update methods reload individual values in it.
        /// </summary>
        private static AnalyticsParametersCache ParametersCache = new AnalyticsParametersCache();

        #region Convensação de informações

        /// <summary>
        /// Mutable description of one event. The constructor sets the routing defaults, and each
        /// To* or IsTimed method changes one flag and returns the same instance, so calls chain as
        /// new AnalyticsEvent(name).ToAppsFlyer(true).ToBackend(true).
        /// </summary>
        internal class AnalyticsEvent
        {
            /// <summary>
            /// Event name used by Firebase, Flurry and the backend. AppsFlyer uses AppsFlyerName
            /// instead, which can differ.
            /// </summary>
            internal string Name;
            /// <summary>
            /// Never null after construction. Firebase receives each pair as a Parameter, Flurry
            /// and AppsFlyer receive the dictionary itself, and the backend receives it serialized
            /// to JSON.
            /// </summary>
            internal Dictionary<string, string> Parameters;
            internal bool Timed;

            /// <summary>
            /// TrackEvent checks the four destination flags independently, so one event can reach
            /// several destinations or, with all of them false, none.
            /// </summary>
            internal bool Firebase;
            internal bool Flurry;
            internal bool AppsFlyer;
            /// <summary>
            /// Name sent to AppsFlyer only. This lets an event such as
            /// achievements_solve_10_puzzles appear there as 10_puzzles while keeping its full name
            /// elsewhere.
            /// </summary>
            internal string AppsFlyerName;
            internal bool Backend;
            /// <summary>
            /// Only meaningful together with Backend. It switches TrackEvent to the anonymous route
            /// with no token and lets the event through before Initialized is true.
            /// </summary>
            internal bool Anonymous;

            /// <summary>
            /// Defaults: Firebase and Flurry on; AppsFlyer, Backend, Anonymous and Timed off. A
            /// null parameters argument is replaced by a new empty dictionary so TrackEvent can
            /// iterate and serialize without null checks. A non-null dictionary is stored by
            /// reference, so later changes by the caller would show in the event.
            /// </summary>
            internal AnalyticsEvent(string name, Dictionary<string, string> parameters = null)
            {
                this.Name = name;
                // Starting AppsFlyerName equal to Name means ToAppsFlyer(true) without a second
                // argument sends the event under its own name.
                this.AppsFlyerName = name;
                this.Parameters = parameters == null ? new Dictionary<string, string>() : parameters;
                this.Timed = false;

                this.Firebase = true;
                this.Flurry = true;
                this.AppsFlyer = false;
                this.Backend = false;
                this.Anonymous = false;
            }

            internal AnalyticsEvent IsTimed(bool timed)
            {
                this.Timed = timed;
                return this;
            }

            internal AnalyticsEvent ToFirebase(bool toFirebase)
            {
                this.Firebase = toFirebase;
                return this;
            }

            internal AnalyticsEvent ToFlurry(bool toFlurry)
            {
                this.Flurry = toFlurry;
                return this;
            }

            /// <summary>
            /// A null appsFlyerName keeps the current AppsFlyerName rather than clearing it. For
            /// example, ToAppsFlyer(true) on "0_coins" sends "0_coins", while ToAppsFlyer(true,
            /// "1_puzzle") renames the event for AppsFlyer only.
            /// </summary>
            internal AnalyticsEvent ToAppsFlyer(bool toAppsFlyer, string appsFlyerName = null)
            {
                this.AppsFlyer = toAppsFlyer;
                if (appsFlyerName != null)
                {
                    this.AppsFlyerName = appsFlyerName;
                }
                return this;
            }

            /// <summary>
            /// Both flags are written on every call, so a later ToBackend(true) resets Anonymous to
            /// false. Where an event needs the anonymous route, this call must set it and must not
            /// be followed by another ToBackend.
            /// </summary>
            internal AnalyticsEvent ToBackend(bool toBackend, bool anonymous = false)
            {
                this.Backend = toBackend;
                this.Anonymous = anonymous;
                return this;
            }
        }

        /// <summary>
        /// Holds four strings used as event parameters. Each getter returns the stored value unless
        /// it is null or empty; otherwise it calls the matching Load method, which asks the owning
        /// service and overwrites the field. The Load methods can also be called directly through
        /// the Update methods to refresh a value the getter would otherwise keep returning.
        /// </summary>
        private class AnalyticsParametersCache
        {

            private string _puzzleNumber;
            public string PuzzleNumber
            {
                get
                {
                    // An empty string counts as not loaded, just like null. A load that produces
                    // "" therefore runs again on every read instead of being cached.
                    if (!string.IsNullOrEmpty(this._puzzleNumber))
                        return this._puzzleNumber;

                    // The field is returned after the load even if the load left it null or empty,
                    // so callers can receive either.
                    this.LoadPuzzleNumber();
                    return this._puzzleNumber;
                }
                set
                {
                    this._puzzleNumber = value;
                }
            }

            private string _dificuldadeDoPuzzle;
            public string DificuldadeDoPuzzle
            {
                get
                {
                    // Same lazy pattern as PuzzleNumber: a cached non-empty value wins, otherwise
                    // LoadDificuldadeDoPuzzle runs first.
                    if (!string.IsNullOrEmpty(this._dificuldadeDoPuzzle))
                        return this._dificuldadeDoPuzzle;

                    this.LoadDificuldadeDoPuzzle();
                    return this._dificuldadeDoPuzzle;
                }
                set
                {
                    this._dificuldadeDoPuzzle = value;
                }
            }

            private string _language;
            public string Language
            {
                get
                {
                    // Same lazy pattern: a cached non-empty locale wins, otherwise LoadLanguage
                    // runs first.
                    if (!string.IsNullOrEmpty(this._language))
                        return this._language;

                    this.LoadLanguage();
                    return this._language;
                }
                set
                {
                    this._language = value;
                }
            }

            private string _country;
            public string Country
            {
                get
                {
                    // Same lazy pattern: a cached non-empty code wins, otherwise LoadCountry runs
                    // first.
                    if (!string.IsNullOrEmpty(this._country))
                        return this._country;

                    this.LoadCountry();
                    return this._country;
                }
                set
                {
                    this._country = value;
                }
            }

            /// <summary>
            /// Reads the local progress saved for the current language's Id, so the number is per
            /// language. For example, NumeroDoPuzzle 42 becomes "42". Because of this dependency,
            /// UpdateLanguage reloads it as well.
            /// </summary>
            public void LoadPuzzleNumber()
            {
                Language language = LanguageService.GetLanguage();
                int puzzleNumber = PlayerService.CarregarProgressoLocal(language.Id).NumeroDoPuzzle;
                this._puzzleNumber = puzzleNumber.ToString();
            }

            /// <summary>
            /// Casts the device's PuzzleDifficulty enum to its integer before formatting, so the
            /// parameter is a number such as "1" rather than the member's name.
            /// </summary>
            public void LoadDificuldadeDoPuzzle()
            {
                Domain.Device device = PlayerService.GetDevice();
                this._dificuldadeDoPuzzle = ((int)device.PuzzleDifficulty).ToString();
            }

            /// <summary>
            /// Stores the current language's Locale string as reported by LanguageService.
            /// </summary>
            public void LoadLanguage()
            {
                Language language =  LanguageService.GetLanguage();
                this._language = language.Locale;
            }

            /// <summary>
            /// Stores the CountryCode of the country CountryService currently returns.
            /// </summary>
            public void LoadCountry()
            {
                Country country =  CountryService.GetCountry();
                this._country = country.CountryCode;
            }
        }

        #endregion

        #endregion

        #region Inicialização

        /// <summary>
        /// The setter is private and only Initialize sets it, as its last step. TrackEvent checks
        /// it before each non-anonymous destination.
        /// </summary>
        internal static bool Initialized { get; private set; }
        /// <summary>
        /// Safe to call repeatedly: it returns at once after a completed run. While the GDPR modal
        /// should show, it returns before setting Initialized, so a later call can finish the setup
        /// once that changes.
        /// </summary>
        internal static void Initialize()
        {
            if (AnalyticsService.Initialized)
                return;

            // Returning here leaves Initialized false. Until a later call gets past this check,
            // TrackEvent sends only events marked for the anonymous backend route, such as the
            // GDPR modal events.
            if (GdprService.ShouldShowGdpr ())
                return;

            // The player may be null. In that case the Crashlytics and Flurry user ids and the
            // AppsFlyer setup are skipped, but the Flurry session still starts and Initialized
            // becomes true. Later calls then return at the first check, so the skipped steps are
            // not retried here.
            Player player = PlayerService.GetPlayer();

            if (player != null)
                AnalyticsService.SetPlayerId(player.Id);

            if (player != null)
                AnalyticsService.InitAppsFlyer(player.Id);

            // Flurry is reached through its MonoSingleton instance. The session is started with
            // one key per platform, and Flurry picks the one for the running platform.
            Flurry flurry = MonoSingleton<Flurry>.Instance;
            flurry.StartSession("FLURRY_IOS_API_KEY", "FLURRY_ANDROID_API_KEY");

            // Set only after every setup step has run, so no tracked event reaches the SDKs before
            // their session or user id is configured.
            AnalyticsService.Initialized = true;
        }

        /// <summary>
        /// Configures AppsFlyer in order: debug off, dev key, customer user id (the player Guid
        /// string), app id, then init. The AppsFlyer id is read only after init and passed to
        /// PlayerService.UpdateAppsflyerId, so the player record holds it.
        /// </summary>
        internal static void InitAppsFlyer(Guid playerId)
        {
            AppsFlyer.setIsDebug(false);
            AppsFlyer.setAppsFlyerKey("APPSFLYER_DEV_KEY");
            AppsFlyer.setCustomerUserID(playerId.ToString());
            AppsFlyer.setAppID("APPSFLYER_APP_ID");
            AppsFlyer.init("APPSFLYER_DEV_KEY");

            PlayerService.UpdateAppsflyerId(AppsFlyer.getAppsFlyerId());
        }

        /// <summary>
        /// Crashlytics and Flurry both receive the same player Guid in its default string form (hex
        /// groups 8-4-4-4-12), so both tools identify the player by the same value.
        /// </summary>
        internal static void SetPlayerId(Guid playerId)
        {
            Crashlytics.SetUserIdentifier(playerId.ToString());

            Flurry flurry = MonoSingleton<Flurry>.Instance;
            flurry.LogUserID(playerId.ToString());
        }

        /// <summary>
        /// Posts a device description to the backend. It does nothing without a player, because the
        /// form needs the player's token. The device record is fetched now, but the form is built
        /// inside the GetIdfa callback, so the post happens whenever the advertising identifier is
        /// delivered, using the captured player and device.
        /// </summary>
        internal static void DeviceAnalytics()
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
                return;

            Domain.Device device = PlayerService.GetDevice();

            DeviceInfo.GetIdfa(idfa => {
                WWWForm form = new WWWForm();
                form.AddField("token", player.Token);
                form.AddField("device", device.Id);
                form.AddField("model", DeviceInfo.GetDeviceModel());
                // Util.Device.Device is spelled out because Domain.Device, the device record
                // above, has the same short name. The field is "tablet" or "phone".
                form.AddField("type", Util.Device.Device.IsTablet ? "tablet" : "phone");
                form.AddField("osVersion", DeviceInfo.GetOSVersion());
                form.AddField("hardwareId", DeviceInfo.GetIdentifierForVendor());
                form.AddField("idfa", idfa);

                // The response callback is empty, so the result of the post is ignored and a
                // failure is not reported back. TrackEvent posts its backend events with the same
                // last argument.
                AnalyticsService.Post(ACTION_DEVICE, form, response => { }, 16);
            });
        }

        #endregion

        #region Crashlytics

        /// <summary>
        /// Every CrashlyticsLog overload below builds one string and ends here, so this is the only
        /// place that calls Crashlytics.Log.
        /// </summary>
        internal static void CrashlyticsLog(string msg)
        {
            Crashlytics.Log(msg);
        }

        /// <summary>
        /// Appends the puzzle Id directly to msg with no separator, so callers include their own. A
        /// null puzzle or an empty Guid gives a marker instead. For example, msg "Load: " with null
        /// gives "Load: UNKNOWN PUZZLE (Puzzle null? True)", and with Guid.Empty gives "... (Puzzle
        /// null? False)".
        /// </summary>
        internal static void CrashlyticsLog(string msg, Puzzle puzzle)
        {
            string finalMsg;
            if (puzzle == null || puzzle.Id == Guid.Empty)
            {
                finalMsg = msg + "UNKNOWN PUZZLE (Puzzle null? " + (puzzle == null) + ")";
            }
            else
            {
                finalMsg = msg + puzzle.Id;
            }
            CrashlyticsLog(finalMsg);
        }

        /// <summary>
        /// Same shape as the puzzle overload, keyed on the controller's name. The marker's True or
        /// False tells a null controller apart from one whose name is null.
        /// </summary>
        internal static void CrashlyticsLog(string msg, SceneController scene)
        {
            string finalMsg;
            if (scene == null || scene.name == null)
            {
                finalMsg = msg + "UNKNOWN SCENE (Scene null? " + (scene == null) + ")";
            }
            else
            {
                finalMsg = msg + scene.name;
            }
            CrashlyticsLog(finalMsg);
        }

        /// <summary>
        /// The null checks walk the product, its definition and the definition id in order, so none
        /// of these accesses can throw before the id is appended.
        /// </summary>
        internal static void CrashlyticsLog(string msg, Product product)
        {
            string finalMsg;
            // The marker reports only whether the product itself was null, so a product with a
            // missing definition or id shows "Product null? False".
            if (product == null || product.definition == null || product.definition.id == null)
            {
                finalMsg = msg + "UNKNOWN PRODUCT (Product null? " + (product == null) + ")";
            }
            else
            {
                finalMsg = msg + product.definition.id;
            }
            CrashlyticsLog(finalMsg);
        }

        /// <summary>
        /// The generic constraint limits this overload to GameManager.SceneData subclasses and uses
        /// their SceneName, with the same marker pattern when the data or its name is null.
        /// </summary>
        internal static void CrashlyticsLog<T>(string msg, T data) where T : GameManager.SceneData
        {
            string finalMsg;
            if (data == null || data.SceneName == null)
            {
                finalMsg = msg + "UNKNOWN SCENE (data null? " + (data == null) + ")";
            }
            else
            {
                finalMsg = msg + data.SceneName;
            }
            CrashlyticsLog(finalMsg);
        }

        /// <summary>
        /// Forwards straight to Fabric Answers without the Initialized check that TrackEvent
        /// applies, so it works before Initialize. The parameters may be null, which is the
        /// default.
        /// </summary>
        internal static void CrashlyticsCustomEvent(string eventName, Dictionary<string, object> eventParameters = null)
        {
            Answers.LogCustom(eventName, eventParameters);
        }

        /// <summary>
        /// Forwards straight to Crashlytics, which attaches the key and value to later reports. As
        /// with the other Crashlytics helpers, it does not check Initialized.
        /// </summary>
        internal static void CrashlyticsSetKey(string keyName, string keyVal)
        {
            Crashlytics.SetKeyValue(keyName, keyVal);
        }

        /// <summary>
        /// Records a custom exception with the given name, reason and stack text. It then writes a
        /// log line naming both, which runs only once the record call has returned.
        /// </summary>
        internal static void CrashlyticsCrash(string name, string reason, string stackTraceString = "")
        {
            Crashlytics.RecordCustomException(name, reason, stackTraceString);
            CrashlyticsLog("Return from custom crash (name: " + name + ", reason: " + reason + ")");
        }

        /// <summary>
        /// Splits the exception message at its first colon into a name and a reason. "IOException:
        /// disk full" gives "IOException" and "disk full". A message without a colon gives
        /// "Exception" and the whole message. The exception's own stack trace is passed along.
        /// </summary>
        internal static void CrashlyticsCrash(Exception e)
        {
            string message = e.Message;
            string stackTraceString = e.StackTrace.ToString();

            // The count of 2 keeps any later colons inside the reason, so "a: b: c" gives "a" and
            // "b: c". A leading colon, as in ":x", gives an empty name.
            string[] colonSplit = message.Split(new char[] { ':' }, 2);
            for (int i = 0; i < colonSplit.Length; i++)
                colonSplit[i] = colonSplit[i].Trim();

            // Only the no-colon case gives one element. The fallback uses the original message,
            // not the trimmed part.
            if (colonSplit.Length != 2)
                colonSplit = new string[] {"Exception", message};
            
            CrashlyticsCrash (colonSplit [0], colonSplit [1], stackTraceString);
        }

        #endregion

        #region Funções Genéricas

        /// <summary>
        /// Where a free-tokens button was shown. UNDEFINED makes every AdPlcmt method send nothing.
        /// The other members map to origin strings through GetFreeTokensBtnOriginName, and
        /// MENU_BOTTOM selects the bottom-menu events instead of the store events.
        /// </summary>
        public enum FreeTokensBtnOrigin
        {
            UNDEFINED,
            MODAL_OOT,
            GAMEPLAY,
            MAP,
            PACKS,
            MENU_BOTTOM
        }

        /// <summary>
        /// Written by callers before the free-tokens events fire. AdPlcmtFreeTokensBtnAppeared
        /// falls back to it when called without an origin, and the other AdPlcmt methods read only
        /// this. It starts as UNDEFINED, the enum's first and zero-valued member.
        /// </summary>
        internal static FreeTokensBtnOrigin StatePlcmtFreeTokensBtnOrigin { get; set; }
        /// <summary>
        /// Read only by AdPlcmtFreeTokensBtnAppeared for MENU_BOTTOM. It starts false, so
        /// bottom-menu appearances are not sent until a caller sets it true.
        /// </summary>
        internal static bool StatePlcmtFreeTokensBottomMenuVisible { get; set; }

        #endregion


        #region Atualizar Parâmetros

        /// <summary>
        /// Reloads the cached puzzle number at once. Without this call the cache keeps the first
        /// value it loaded, and later hard-mode events report outdated progress.
        /// </summary>
        internal static void UpdateProgress()
        {
            ParametersCache.LoadPuzzleNumber();
        }

        /// <summary>
        /// Reloads the cached difficulty from the device record, so the "track" parameter follows a
        /// change of difficulty.
        /// </summary>
        internal static void UpdateDificuldadeDoPuzzle()
        {
            ParametersCache.LoadDificuldadeDoPuzzle();
        }

        /// <summary>
        /// Both values are reloaded because LoadPuzzleNumber reads progress by language Id, so a
        /// language change makes the cached number stale. The order does not matter, since
        /// LoadPuzzleNumber asks LanguageService directly rather than reading the cache.
        /// </summary>
        internal static void UpdateLanguage()
        {
            ParametersCache.LoadLanguage();
            ParametersCache.LoadPuzzleNumber();
        }

        /// <summary>
        /// Reloads the cached country code, so the "country" parameter follows a change made in
        /// settings.
        /// </summary>
        internal static void UpdateCountry()
        {
            ParametersCache.LoadCountry();
        }

        #endregion

        #region Analytics e suas funções base
        /// <summary>
        /// Single dispatcher for every event in the class. Each destination is checked on its own
        /// flag, in the order Firebase, Flurry, AppsFlyer, backend, so an early return in the
        /// backend branch cannot undo the sends already made.
        /// </summary>
        private static void TrackEvent(AnalyticsEvent ev)
        {
            // Serialized once, before any check, although only the backend branch uses it. For
            // parameters {pin_id: "3"} the string is {"pin_id":"3"}.
            string eventParams = Json.Serialize(ev.Parameters);

            // Firebase, Flurry and AppsFlyer each require Initialized. An event fired before
            // Initialize completes is dropped for them, not queued.
            if (ev.Firebase && AnalyticsService.Initialized)
            {
                // Each dictionary pair becomes one Firebase Parameter with string key and value.
                // An empty dictionary gives an empty array, and the event is logged without
                // parameters.
                Firebase.Analytics.Parameter[] parameters = ev.Parameters.Select(x => new Firebase.Analytics.Parameter(x.Key, x.Value)).ToArray();

                FirebaseAnalytics.LogEvent(ev.Name, parameters);
            }

            if (ev.Flurry && AnalyticsService.Initialized)
            {
                Flurry flurry = MonoSingleton<Flurry>.Instance;
                // Flurry receives the dictionary itself under ev.Name.
                flurry.LogEvent(ev.Name, ev.Parameters);
            }

            if (ev.AppsFlyer && AnalyticsService.Initialized)
                AppsFlyer.trackRichEvent(ev.AppsFlyerName, ev.Parameters);

            // The second clause lets anonymous backend events through while Initialized is false.
            // Non-anonymous backend events still need Initialize to have completed.
            if ((ev.Backend && AnalyticsService.Initialized) || (ev.Backend && ev.Anonymous))
            {
                string action = string.Empty;
                WWWForm form = new WWWForm();
                form.AddField("eventName", ev.Name);
                form.AddField("eventParams", eventParams);

                // The anonymous route gets the form without a token, so no player is needed.
                if (ev.Anonymous)
                {
                    action = ACTION_TRACK_ANONYMOUS;
                }
                else
                {
                    action = ACTION_TRACK;
                    // Non-anonymous events carry the player's token. With no player the method
                    // returns without posting, after the other destinations have already been
                    // handled.
                    Player player = PlayerService.GetPlayer();
                    if (player == null)
                        return;

                    form.AddField("token", player.Token);
                }
                // Fire-and-forget: the response handler does nothing, so backend failures are not
                // seen here.
                AnalyticsService.Post(action, form, response => { }, 16);
            }
        }

        #endregion

        #region Asynchronous

        /// <summary>
        /// Builds the puzzle parameters used by the gameplay and cifra events. Pack puzzles give
        /// pack_id and pack_fase; story puzzles give a single puzzle_name from
        /// StringPuzzleDetalhada. A new dictionary is returned on each call, so callers may add
        /// keys to it. The puzzle must not be null.
        /// </summary>
        private static Dictionary<string, string> GetPuzzleParams(PuzzleController puzzle)
        {
            // Informações da Fase
            if (puzzle.PackPuzzle)
            {
                return new Dictionary<string, string>
                {
                    { "pack_id", puzzle.Pack.Id.ToString() },
                    { "pack_fase", puzzle.IndiceDaFase.ToString() }
                };
            }
            else
            {
                return new Dictionary<string, string>
                {
                    {
                        "puzzle_name",
                        AnalyticsService.StringPuzzleDetalhada (
                            puzzle.Mundo.Numero,
                            puzzle.IndiceDoGrupo,
                            puzzle.IndiceDaFase
                        )
                    }
                };
            }
        }

        /// <summary>
        /// D2 pads each number to at least two digits without cutting longer ones. (3, 7, 12) gives
        /// "M 03 | G 07 | F 12", and a world 105 stays "105".
        /// </summary>
        internal static string StringPuzzleDetalhada(int numeroMundo, int numeroGrupo, int numeroFase)
        {
            const string formato = "M {0:D2} | G {1:D2} | F {2:D2}";
            return string.Format(formato, numeroMundo, numeroGrupo, numeroFase);
        }

        #endregion

        #region Home

        /// <summary>
        /// AppBoot and the home events below use the constructor defaults. They reach Firebase and
        /// Flurry only, and only once Initialize has completed, so an app_boot fired earlier is
        /// dropped.
        /// </summary>
        internal static void AppBoot()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("app_boot")
            );
        }

        /// <summary>
        /// Default routing; no parameters, so Firebase logs it with an empty parameter array.
        /// </summary>
        internal static void HomeOpen()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_open")
            );
        }

        internal static void HomeStoryMode()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_story_mode")
            );
        }

        internal static void HomePackCollection()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_pack_collection")
            );
        }

        internal static void HomePlay()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_play")
            );
        }

        internal static void BmFacebookLogin()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_facebook_login")
            );
        }

        internal static void BmFacebookLoginConnectBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_facebook_login_connect_bt")
            );
        }

        /// <summary>
        /// Unlike its neighbours, this event is also posted to the backend with the player's token.
        /// It is skipped on the backend when there is no player.
        /// </summary>
        internal static void BmInviteFriends()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_invite_friends").ToBackend(true)
            );
        }

        /// <summary>
        /// Default routing: Firebase and Flurry only.
        /// </summary>
        internal static void BmInviteFriendsInviteBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_invite_friends_invite_bt")
            );
        }

        internal static void BmInviteFriendsClaimTokensBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_invite_friends_claim_tokens_bt")
            );
        }

        /// <summary>
        /// The bottom-menu daily-reward events carry no parameters and use default routing. Only
        /// the event name tells them apart.
        /// </summary>
        internal static void BmDailyRewardCountdown()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_daily_reward_countdown")
            );
        }

        internal static void BmDailyRewardCollectTokens()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_daily_reward_collect_tokens")
            );
        }

        internal static void BmDailyRewardCollectBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_daily_reward_collect_bt")
            );
        }

        internal static void BmDailyRewardGoToSettingsBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_daily_reward_go_to_settings_bt")
            );
        }

        internal static void BmDailyRewardEnablePushBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bm_daily_reward_enable_push_bt")
            );
        }

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void HomeMoreGames()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_more_games")
            );
        }

        internal static void HomeFacebookLogin()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_facebook_login")
            );
        }

        internal static void HomeFacebookShare()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_facebook_share")
            );
        }

        internal static void HomeFacebookInvite()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_facebook_invite")
            );
        }

        /// <summary>
        /// Default routing. PushClaimCoins below sends a separate name for the same claim reached
        /// from a push.
        /// </summary>
        internal static void HomeClaimCoins()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("home_claim_coins")
            );
        }

        internal static void PushClaimCoins()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("push_claim_coins")
            );
        }

        #endregion

        #region Map

        /// <summary>
        /// The world number is sent as its decimal string under world_number. The share and invite
        /// variants below use the same key.
        /// </summary>
        internal static void MapFacebookLogin(int numeroDoMundo)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_facebook_login", new Dictionary<string, string>
				{
					{ "world_number", numeroDoMundo.ToString() }
				})
            );
        }

        internal static void MapFacebookShare(int numeroDoMundo)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_facebook_share", new Dictionary<string, string>
				{
					{ "world_number", numeroDoMundo.ToString() }
				})
            );
        }

        internal static void MapFacebookInvite(int numeroDoMundo)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("map_facebook_invite", new Dictionary<string, string>
				{
					{ "world_number", numeroDoMundo.ToString() }
				})
            );
        }

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void MapClaimCoins()
        {
           AnalyticsService.TrackEvent(
				new AnalyticsEvent("map_claim_coins")
            );
        }

        /// <summary>
        /// The map navigation events below carry no parameters and use default routing.
        /// </summary>
        internal static void MapBack()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_back")
            );
        }

        internal static void MapSettings()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_settings")
            );
        }

        internal static void MapAchievements()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_achievements")
            );
        }

        internal static void MapStore()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_store")
            );
        }

        /// <summary>
        /// pin_id is the integer formatted as text, e.g. 3 becomes "3". The blocked and close
        /// variants use the same key, so they can be compared per pin.
        /// </summary>
        internal static void MapLevelGroup(int pinId)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("map_level_group", new Dictionary<string, string>
				{
					{ "pin_id", pinId.ToString() }
				})
            );
        }

        internal static void MapLevelGroupBlocked(int pinId)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("map_level_group_blocked", new Dictionary<string, string>
				{
						{ "pin_id", pinId.ToString() }
				})
            );
        }

        /// <summary>
        /// The puzzle name is passed through unchanged as puzzle_name, the same key GetPuzzleParams
        /// uses for story puzzles.
        /// </summary>
        internal static void MapPuzzle(string puzzleName)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("map_puzzle", new Dictionary<string, string>
                {
                    { "puzzle_name", puzzleName }
                })
            );
        }

        internal static void MapLevelGroupClose(int pinId)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_level_group_close", new Dictionary<string, string>
				{
					{ "pin_id", pinId.ToString() }
				})
            );
        }

        /// <summary>
        /// This variant sends group_id rather than pin_id, so it does not share a key with the
        /// other level-group events.
        /// </summary>
        internal static void MapLevelGroupFinished(int groupId)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("map_level_group_finished", new Dictionary<string, string>
				{
					{ "group_id", groupId.ToString() }
				})
            );
        }

        #endregion

        #region Modal Convidar Amigos automático

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void ModalInviteFriendsBt()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("modal_invite_friends_bt")
            );
        }

        internal static void ModalInviteFriendsLater()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_invite_friends_later")
            );
        }

        #endregion

        #region BT Amigos

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void BtInviteFriendsTotal()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bt_invite_friends_total")
            );
        }

        internal static void MapFacebookFriends()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_facebook_friends")
            );
        }

        #endregion

        #region Coins

        /// <summary>
        /// Also posted to the backend with the player's token, in addition to Firebase and Flurry.
        /// </summary>
        internal static void CoinsBelow10()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("coins_below_10").ToBackend(true)
            );
        }

        /// <summary>
        /// Sent to all four destinations. ToAppsFlyer(true) without a name keeps "0_coins" for
        /// AppsFlyer.
        /// </summary>
        internal static void ZeroCoins()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("0_coins")
					.ToAppsFlyer(true)
					.ToBackend(true)
            );
        }

        #endregion

        #region Gameplay

        /// <summary>
        /// Sends the world, group and stage numbers as three separate parameters, not the combined
        /// string StringPuzzleDetalhada builds. Routing is the default.
        /// </summary>
        internal static void BugMarilynFix(int mundo, int grupo, int fase)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "mundo", mundo.ToString() },
                { "grupo", grupo.ToString() },
                { "fase", fase.ToString() }
            };

            AnalyticsService.TrackEvent(
				new AnalyticsEvent("bug_marilyn_fix_2", parameters)
            );
        }

        /// <summary>
        /// Puzzle parameters from GetPuzzleParams, sent to Firebase, Flurry and the backend.
        /// </summary>
        internal static void GameplayOpen(PuzzleController puzzle)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_open", parameters)
                    .ToBackend(true)
            );
        }

        internal static void GameplayBack()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_back")
            );
        }

        internal static void GameplayAchievements()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_achievements")
            );
        }

        internal static void GameplayStore()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_store")
            );
        }

        /// <summary>
        /// Same puzzle parameters as GameplayOpen but default routing, so no backend post.
        /// </summary>
        internal static void GameplayShowLetter(PuzzleController puzzle)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_show_letter", parameters)
            );
        }

        /// <summary>
        /// Merges the puzzle parameters with six hint and cipher fields. ToDictionary throws on
        /// duplicate keys, but the puzzle keys (pack_id and pack_fase, or puzzle_name) never
        /// overlap the six added here, so the merge cannot collide.
        /// </summary>
        internal static void GameplayShowLetterUsed(PuzzleController puzzle, string indice_slot, string language, string cifra_dica, string cifra_resposta, string cifra_resposta_normalizada, string cifra_id)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);
            parameters = parameters.Concat(new Dictionary<string, string>
            {
                { "indice_slot", indice_slot },
                { "language", language }, // Talvez isto seja uma redundância. Deixar por via das dúvidas
                { "cifra_dica", cifra_dica },
                { "cifra_resposta", cifra_resposta },
                { "cifra_resposta_normalizada", cifra_resposta_normalizada },
                { "cifra_id", cifra_id }
            }).ToDictionary(x => x.Key, x => x.Value);

            // This variant, unlike GameplayShowLetter, also goes to the backend.
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_show_letter_used", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void GameplayQuestionZoom()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_question_zoom")
            );
        }

        internal static void GameplaySettings()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_settings")
            );
        }

        internal static void GameplaySettingsSettings()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_settings_settings")
            );
        }

        /// <summary>
        /// reasonIdx is zero-based and the label is one-based: 0 gives "game_play_report_1", 2
        /// gives "game_play_report_3". Also posted to the backend.
        /// </summary>
        internal static void GameplayReportOption(int reasonIdx)
        {
            string reportId = "game_play_report_" + (reasonIdx + 1);
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_report_option", new Dictionary<string, string>
                {
                    { "option_text", reportId }
                })
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Puzzle parameters, default routing.
        /// </summary>
        internal static void GameplayRestart(PuzzleController puzzle)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent ("gameplay_restart", parameters)
            );
        }

        /// <summary>
        /// Always sends puzzle_complete, including to the backend. When InternetService reports no
        /// connection at that moment, it also sends puzzle_complete_offline with the same
        /// dictionary to Firebase and Flurry. The shared dictionary is not changed in between, so
        /// both events carry identical parameters.
        /// </summary>
        internal static void PuzzleComplete(PuzzleController puzzle)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("puzzle_complete", parameters)
                    .ToBackend(true)
            );

            // Caso sem internet
            if (!InternetService.Instance.HasInternet())
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("puzzle_complete_offline", parameters)
                );
            }
        }

        /// <summary>
        /// Add throws if the key already exists. GetPuzzleParams returns a fresh dictionary without
        /// cifra_id, so the Add succeeds. CifraPrev and CifraSelect repeat this pattern.
        /// </summary>
        internal static void CifraNext(PuzzleController puzzle, string cifra_id)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);
            parameters.Add("cifra_id", cifra_id);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("cifra_next", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Same as CifraNext under a different event name; backend included.
        /// </summary>
        internal static void CifraPrev(PuzzleController puzzle, string cifra_id)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);
            parameters.Add("cifra_id", cifra_id);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("cifra_prev", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Same as CifraNext under a different event name; backend included.
        /// </summary>
        internal static void CifraSelect(PuzzleController puzzle, string cifra_id)
        {
            Dictionary<string, string> parameters = AnalyticsService.GetPuzzleParams(puzzle);
            parameters.Add("cifra_id", cifra_id);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("cifra_select", parameters)
                    .ToBackend(true)
            );
        }

        #endregion

        #region Configurações

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void SettingsFacebookLogin()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_facebook_login")
            );
        }

        internal static void SettingsFacebookLogout()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_facebook_logout")
            );
        }

        /// <summary>
        /// mudou_para carries the new state as "ON" or "OFF" from SwitchState's member names.
        /// </summary>
        internal static void SettingsSoundSwitch(SwitchState mudouPara)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_sound_switch", new Dictionary<string, string>
                {
                    { "mudou_para", mudouPara.ToString() }
                })
            );
        }

        internal static void SettingsMusicSwitch(SwitchState mudouPara)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_music_switch", new Dictionary<string, string>
                {
                    { "mudou_para", mudouPara.ToString() }
                })
            );
        }

        /// <summary>
        /// Same parameter as SettingsSoundSwitch. The gameplay_ prefix in the event name is all
        /// that separates a toggle made in the gameplay settings.
        /// </summary>
        internal static void GameSettingsSoundSwitch(SwitchState mudouPara)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_settings_sound_switch", new Dictionary<string, string>
                {
                    { "mudou_para", mudouPara.ToString() }
                })
            );
        }

        internal static void GameSettingsMusicSwitch(SwitchState mudouPara)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_settings_music_switch", new Dictionary<string, string>
                {
                    { "mudou_para", mudouPara.ToString() }
                })
            );
        }

        /// <summary>
        /// The sent name is the string literal, not the method name, so renaming the method leaves
        /// the event unchanged.
        /// </summary>
        internal static void SettingsSkipFilledSquaresSwitch(SwitchState mudouPara)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("settings_skip_filled_slot_switch", new Dictionary<string, string>
                {
                    { "mudou_para", mudouPara.ToString() }
                })
            );
        }

        internal static void SettingsEraseWrongWordSwitch(SwitchState mudouPara)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("settings_erase_wrong_word_switch", new Dictionary<string, string>
                {
                    { "mudou_para", mudouPara.ToString() }
                })
            );
        }

        internal static void SettingsSelectFirstSlotSwitch(SwitchState mudouPara)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("settings_select_first_tile_switch", new Dictionary<string, string>
                {
                    { "mudou_para", mudouPara.ToString() }
                })
            );
        }

        /// <summary>
        /// The country string is sent as given. It does not update ParametersCache; UpdateCountry
        /// does that.
        /// </summary>
        internal static void SettingsChangeCountry(string country)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_change_country", new Dictionary<string, string>
                {
                    { "country", country }
                })
            );
        }

        /// <summary>
        /// Sends the language string as given. The cached language is refreshed separately through
        /// UpdateLanguage.
        /// </summary>
        internal static void SettingsChangeLanguage(string language)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_change_language", new Dictionary<string, string>
                {
                    { "language", language }
                })
            );
        }

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void SettingsFaq()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_faq")
            );
        }

        internal static void SettingsClose()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("settings_close")
            );
        }
		#endregion

		#region Screenshots
		/// <summary>
		/// The three screenshot events differ only by the screen named in the event; default
		/// routing.
		/// </summary>
		internal static void ScreenshotTakenGamePlay()
		{
			AnalyticsService.TrackEvent(
					new AnalyticsEvent("screenshot_taken_game_play")
			);
		}

		internal static void ScreenshotTakenHome()
		{
			AnalyticsService.TrackEvent(
					new AnalyticsEvent("screenshot_taken_home")
			);
		}

		internal static void ScreenshotTakenMap()
		{
			AnalyticsService.TrackEvent(
					new AnalyticsEvent("screenshot_taken_map")
			);
		}
		#endregion

		#region Loja

		/// <summary>
		/// Shop social and close events use default routing with no parameters.
		/// </summary>
		internal static void ShopFacebookLogin()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("shop_facebook_login")
            );
        }

        internal static void ShopFacebookShare()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("shop_facebook_share")
            );
        }

        internal static void ShopFacebookInvite()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("shop_facebook_invite")
            );
        }

        internal static void ShopClose()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("shop_close")
            );
        }

        /// <summary>
        /// The explicit null parameters become an empty dictionary in the constructor. AppsFlyer
        /// receives the event under the same name.
        /// </summary>
        internal static void ShopPlan()
        {
           AnalyticsService.TrackEvent(
               new AnalyticsEvent("shop_plan", null)
                   .ToAppsFlyer(true)
            );
        }

        /// <summary>
        /// af_revenue comes from decimal.ToString(), which follows the current culture, so 4.99 can
        /// be sent as "4,99" on a comma-decimal device. The event goes to all four destinations.
        /// </summary>
        internal static void ShopPlanTier1(decimal price, string currency)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("shop_plan_tier1",
					new Dictionary<string, string>
					{
						{ "af_revenue", price.ToString() },
						{ "af_currency", currency }
					})
					.ToAppsFlyer(true)
					.ToBackend(true)
            );
        }

        /// <summary>
        /// Same shape as ShopPlanTier1; only the event name differs.
        /// </summary>
        internal static void ShopPlanTier2(decimal price, string currency)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("shop_plan_tier2",
					new Dictionary<string, string>
					{
						{ "af_revenue", price.ToString() },
						{ "af_currency", currency }
					})
					.ToAppsFlyer(true)
					.ToBackend(true)
            );
        }

        /// <summary>
        /// Same shape as ShopPlanTier1; only the event name differs.
        /// </summary>
        internal static void ShopPlanTier3(decimal price, string currency)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("shop_plan_tier3",
					new Dictionary<string, string>
					{
						{ "af_revenue", price.ToString() },
						{ "af_currency", currency }
					})
					.ToAppsFlyer(true)
					.ToBackend(true)
            );
        }

        /// <summary>
        /// Same shape as ShopPlanTier1; only the event name differs.
        /// </summary>
        internal static void ShopPlanTier4(decimal price, string currency)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("shop_plan_tier4",
					new Dictionary<string, string>
					{
						{ "af_revenue", price.ToString() },
						{ "af_currency", currency }
					})
					.ToAppsFlyer(true)
					.ToBackend(true)
			);
        }

        /// <summary>
        /// Same shape as ShopPlanTier1; only the event name differs.
        /// </summary>
        internal static void ShopPlanTier5(decimal price, string currency)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("shop_plan_tier5",
					new Dictionary<string, string>
					{
						{ "af_revenue", price.ToString() },
						{ "af_currency", currency }
					})
					.ToAppsFlyer(true)
					.ToBackend(true)
            );
        }

        #endregion

        #region Conquistas

        /// <summary>
        /// Maps an achievement identifier to its event by exact string match. An unmatched
        /// identifier sends nothing. The world identifiers 1 to 28 pass their number as text, so
        /// "achievement.world.[7]" sends achievements_complete_world with world_name "7".
        /// </summary>
        internal static void AchievementEarned(string achivementsIdentifier)
        {
            switch (achivementsIdentifier)
            {
                // The two social achievements send their own events with default routing.
                case "achievement.facebookconnect":
                    AnalyticsService.AchievementsFacebookLogin();
                    break;
                case "achievement.facebookshare":
                    AnalyticsService.AchievementsFacebookShare();
                    break;
                // The puzzle milestones 1, 10, 50, 150 and 500 go to methods that also send to
                // AppsFlyer under short names.
                case "achievement.puzzle.[1]":
                    AnalyticsService.AchievementsSolveFirstPuzzle();
                    break;
                case "achievement.puzzle.[10]":
                    AnalyticsService.AchievementsSolveTenthPuzzle();
                    break;
                case "achievement.puzzle.[50]":
                    AnalyticsService.AchievementsSolveFiftiethPuzzle();
                    break;
                case "achievement.puzzle.[150]":
                    AnalyticsService.AchievementsSolveHundredFiftiethPuzzle();
                    break;
                case "achievement.puzzle.[500]":
                    AnalyticsService.AchievementsSolveFiveHundredthPuzzle();
                    break;
                // Each world case passes only its number; AchievementsCompleteWorld adds it as the
                // world_name parameter.
                case "achievement.world.[1]":
                    AnalyticsService.AchievementsCompleteWorld("1");
                    break;
                case "achievement.world.[2]":
                    AnalyticsService.AchievementsCompleteWorld("2");
                    break;
                case "achievement.world.[3]":
                    AnalyticsService.AchievementsCompleteWorld("3");
                    break;
                case "achievement.world.[4]":
                    AnalyticsService.AchievementsCompleteWorld("4");
                    break;
                case "achievement.world.[5]":
                    AnalyticsService.AchievementsCompleteWorld("5");
                    break;
                case "achievement.world.[6]":
                    AnalyticsService.AchievementsCompleteWorld("6");
                    break;
                case "achievement.world.[7]":
                    AnalyticsService.AchievementsCompleteWorld("7");
                    break;
                case "achievement.world.[8]":
                    AnalyticsService.AchievementsCompleteWorld("8");
                    break;
                case "achievement.world.[9]":
                    AnalyticsService.AchievementsCompleteWorld("9");
                    break;
                case "achievement.world.[10]":
                    AnalyticsService.AchievementsCompleteWorld("10");
                    break;
                case "achievement.world.[11]":
                    AnalyticsService.AchievementsCompleteWorld("11");
                    break;
                case "achievement.world.[12]":
                    AnalyticsService.AchievementsCompleteWorld("12");
                    break;
                case "achievement.world.[13]":
                    AnalyticsService.AchievementsCompleteWorld("13");
                    break;
                case "achievement.world.[14]":
                    AnalyticsService.AchievementsCompleteWorld("14");
                    break;
                case "achievement.world.[15]":
                    AnalyticsService.AchievementsCompleteWorld("15");
                    break;
                case "achievement.world.[16]":
                    AnalyticsService.AchievementsCompleteWorld("16");
                    break;
                case "achievement.world.[17]":
                    AnalyticsService.AchievementsCompleteWorld("17");
                    break;
                case "achievement.world.[18]":
                    AnalyticsService.AchievementsCompleteWorld("18");
                    break;
                case "achievement.world.[19]":
                    AnalyticsService.AchievementsCompleteWorld("19");
                    break;
                case "achievement.world.[20]":
                    AnalyticsService.AchievementsCompleteWorld("20");
                    break;
                case "achievement.world.[21]":
                    AnalyticsService.AchievementsCompleteWorld("21");
                    break;
                case "achievement.world.[22]":
                    AnalyticsService.AchievementsCompleteWorld("22");
                    break;
                case "achievement.world.[23]":
                    AnalyticsService.AchievementsCompleteWorld("23");
                    break;
                case "achievement.world.[24]":
                    AnalyticsService.AchievementsCompleteWorld("24");
                    break;
                case "achievement.world.[25]":
                    AnalyticsService.AchievementsCompleteWorld("25");
                    break;
                case "achievement.world.[26]":
                    AnalyticsService.AchievementsCompleteWorld("26");
                    break;
                case "achievement.world.[27]":
                    AnalyticsService.AchievementsCompleteWorld("27");
                    break;
                case "achievement.world.[28]":
                    AnalyticsService.AchievementsCompleteWorld("28");
                    break;
            }
        }

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void AchievementsFacebookLogin()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_facebook_login")
            );
        }

        internal static void AchievementsFacebookShare()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_facebook_share")
            );
        }

        /// <summary>
        /// AppsFlyer receives this as "1_puzzle", while Firebase and Flurry keep the longer name.
        /// </summary>
        internal static void AchievementsSolveFirstPuzzle()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("achievements_solve_1o_puzzle")
					.ToAppsFlyer(true, "1_puzzle")
            );
        }

        /// <summary>
        /// Same pattern with the AppsFlyer name "5_puzzles".
        /// </summary>
        internal static void AchievementsSolveFivePuzzles()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("achievements_solve_5_puzzles")
					.ToAppsFlyer(true, "5_puzzles")
            );
        }

        /// <summary>
        /// Same pattern with the AppsFlyer name "10_puzzles".
        /// </summary>
        internal static void AchievementsSolveTenthPuzzle()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("achievements_solve_10_puzzles")
					.ToAppsFlyer(true, "10_puzzles")
            );
        }

        /// <summary>
        /// Same pattern with the AppsFlyer name "50_puzzles".
        /// </summary>
        internal static void AchievementsSolveFiftiethPuzzle()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("achievements_solve_50_puzzles")
					.ToAppsFlyer(true, "50_puzzles")
            );
        }

        /// <summary>
        /// Same pattern with the AppsFlyer name "150_puzzles".
        /// </summary>
        internal static void AchievementsSolveHundredFiftiethPuzzle()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("achievements_solve_150_puzzles")
					.ToAppsFlyer(true, "150_puzzles")
            );
        }

        /// <summary>
        /// Same pattern with the AppsFlyer name "500_puzzles".
        /// </summary>
        internal static void AchievementsSolveFiveHundredthPuzzle()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("achievements_solve_500_puzzles")
					.ToAppsFlyer(true, "500_puzzles")
            );
        }

        /// <summary>
        /// world_name holds the number as text, e.g. "12", so one event name covers every world.
        /// </summary>
        internal static void AchievementsCompleteWorld(string worldName)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_complete_world", new Dictionary<string, string>
				{
					{ "world_name", worldName }
				})
            );
        }

        /// <summary>
        /// The collected events below use default routing and mirror the earned events, marking the
        /// moment the reward is taken.
        /// </summary>
        internal static void AchievementsFacebookLoginCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_facebook_login_collected")
            );
        }

        internal static void AchievementsFacebookShareCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_facebook_share_collected")
            );
        }

        internal static void AchievementsFacebookInviteCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_facebook_invite_collected")
            );
        }

        internal static void AchievementsSolveFirstPuzzleCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_solve_1o_puzzle_collected")
            );
        }

        internal static void AchievementsSevenDaysPlayingCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_seven_days_playing_collected")
            );
        }

        internal static void AchievementsSolveFivePuzzlesCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_solve_5_puzzles_collected")
            );
        }

        internal static void AchievementsSolveTenthPuzzleCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_solve_10_puzzles_collected")
            );
        }

        internal static void AchievementsSolveFiftiethPuzzleCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_solve_50_puzzles_collected")
            );
        }

        internal static void AchievementsSolveHundredFiftiethPuzzleCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_solve_150_puzzles_collected")
            );
        }

        internal static void AchievementsSolveFiveHundredthPuzzleCollected()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_solve_500_puzzles_collected")
            );
        }

        /// <summary>
        /// Same world_name parameter as AchievementsCompleteWorld, under the collected event name.
        /// </summary>
        internal static void AchievementsCompleteWorldCollected(string worldName)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_complete_world_collected", new Dictionary<string, string>
				{
					{ "world_name", worldName }
				})
            );
        }

        /// <summary>
        /// Sends the generic achievements_collected with achievementId first. It then sends a
        /// specific collected event for the puzzle and world identifiers. Any other identifier gets
        /// only the generic event, and the identifier itself is never sent.
        /// </summary>
        internal static void AchievementsCollected(string achievementId, string achievementIdentifier)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_collected", new Dictionary<string, string>
				{
					{ "achievement_id", achievementId }
				})
            );

            switch (achievementIdentifier)
            {
                // Puzzle milestones map to their own collected events; no AppsFlyer routing on
                // this side.
                case "achievement.puzzle.[1]":
                    AnalyticsService.AchievementsSolveFirstPuzzleCollected();
                    break;
                case "achievement.puzzle.[10]":
                    AnalyticsService.AchievementsSolveTenthPuzzleCollected();
                    break;
                case "achievement.puzzle.[50]":
                    AnalyticsService.AchievementsSolveFiftiethPuzzleCollected();
                    break;
                case "achievement.puzzle.[150]":
                    AnalyticsService.AchievementsSolveHundredFiftiethPuzzleCollected();
                    break;
                case "achievement.puzzle.[500]":
                    AnalyticsService.AchievementsSolveFiveHundredthPuzzleCollected();
                    break;
                // World cases pass the number as text, as AchievementEarned does.
                case "achievement.world.[1]":
                    AnalyticsService.AchievementsCompleteWorldCollected("1");
                    break;
                case "achievement.world.[2]":
                    AnalyticsService.AchievementsCompleteWorldCollected("2");
                    break;
                case "achievement.world.[3]":
                    AnalyticsService.AchievementsCompleteWorldCollected("3");
                    break;
                case "achievement.world.[4]":
                    AnalyticsService.AchievementsCompleteWorldCollected("4");
                    break;
                case "achievement.world.[5]":
                    AnalyticsService.AchievementsCompleteWorldCollected("5");
                    break;
                case "achievement.world.[6]":
                    AnalyticsService.AchievementsCompleteWorldCollected("6");
                    break;
                case "achievement.world.[7]":
                    AnalyticsService.AchievementsCompleteWorldCollected("7");
                    break;
                case "achievement.world.[8]":
                    AnalyticsService.AchievementsCompleteWorldCollected("8");
                    break;
                case "achievement.world.[9]":
                    AnalyticsService.AchievementsCompleteWorldCollected("9");
                    break;
                case "achievement.world.[10]":
                    AnalyticsService.AchievementsCompleteWorldCollected("10");
                    break;
                case "achievement.world.[11]":
                    AnalyticsService.AchievementsCompleteWorldCollected("11");
                    break;
                case "achievement.world.[12]":
                    AnalyticsService.AchievementsCompleteWorldCollected("12");
                    break;
                case "achievement.world.[13]":
                    AnalyticsService.AchievementsCompleteWorldCollected("13");
                    break;
                case "achievement.world.[14]":
                    AnalyticsService.AchievementsCompleteWorldCollected("14");
                    break;
                case "achievement.world.[15]":
                    AnalyticsService.AchievementsCompleteWorldCollected("15");
                    break;
                case "achievement.world.[16]":
                    AnalyticsService.AchievementsCompleteWorldCollected("16");
                    break;
                case "achievement.world.[17]":
                    AnalyticsService.AchievementsCompleteWorldCollected("17");
                    break;
                case "achievement.world.[18]":
                    AnalyticsService.AchievementsCompleteWorldCollected("18");
                    break;
                case "achievement.world.[19]":
                    AnalyticsService.AchievementsCompleteWorldCollected("19");
                    break;
                case "achievement.world.[20]":
                    AnalyticsService.AchievementsCompleteWorldCollected("20");
                    break;
                case "achievement.world.[21]":
                    AnalyticsService.AchievementsCompleteWorldCollected("21");
                    break;
                case "achievement.world.[22]":
                    AnalyticsService.AchievementsCompleteWorldCollected("22");
                    break;
                case "achievement.world.[23]":
                    AnalyticsService.AchievementsCompleteWorldCollected("23");
                    break;
                case "achievement.world.[24]":
                    AnalyticsService.AchievementsCompleteWorldCollected("24");
                    break;
                case "achievement.world.[25]":
                    AnalyticsService.AchievementsCompleteWorldCollected("25");
                    break;
                case "achievement.world.[26]":
                    AnalyticsService.AchievementsCompleteWorldCollected("26");
                    break;
                case "achievement.world.[27]":
                    AnalyticsService.AchievementsCompleteWorldCollected("27");
                    break;
                case "achievement.world.[28]":
                    AnalyticsService.AchievementsCompleteWorldCollected("28");
                    break;
            }
        }

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void AchievementsClose()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("achievements_close")
            );
        }

        #endregion

        #region General

        /// <summary>
        /// The push type string is sent unchanged as push_type.
        /// </summary>
        internal static void GeneralPush(string pushType)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("general_push", new Dictionary<string, string>
				{
					{ "push_type", pushType }
				})
            );
        }

        internal static void GeneralGuideTour()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("general_guide_tour")
            );
        }

        /// <summary>
        /// The parameter key is numberOfCoins in camel case, unlike the snake-case keys elsewhere;
        /// renaming it changes what is reported.
        /// </summary>
        internal static void GeneralClaimBoxClaim(int numberOfCoins)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("general_claim_box_claim", new Dictionary<string, string>
				{
					{ "numberOfCoins", numberOfCoins.ToString() }
				})
            );
        }

        #endregion

        #region First Run

        /// <summary>
        /// Every Fr method checks IsFirstRun before building its event, so once the first run is
        /// over they send nothing. The explicit empty dictionary behaves like omitting the
        /// argument.
        /// </summary>
        internal static void FrOpenApp()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_open_app", new Dictionary<string, string>())
            );
        }

        /// <summary>
        /// First-run guard, then default routing.
        /// </summary>
        internal static void FrFirstLoading()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_first_loading")
            );
        }

        /// <summary>
        /// First-run guard, then default routing.
        /// </summary>
        internal static void FrStartIntro()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_start_intro")
            );
        }

        internal static void FrSkipIntro()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_skip_intro")
            );
        }

        internal static void FrFinishIntro()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_finish_intro")
            );
        }

        /// <summary>
        /// The guide-tour steps below are each guarded by IsFirstRun and carry no parameters.
        /// </summary>
        internal static void FrGuideTourStart()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_guide_tour_start")
            );
        }

        internal static void FrGuideTourFirstLetter()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_guide_tour_first_letter")
            );
        }

        internal static void FrGuideTourFirstWord()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_guide_tour_first_word")
            );
        }

        internal static void FrGuideTourPowerupClickFail()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_guide_tour_powerup_click_fail")
            );
        }

        internal static void FrGuideTourPowerupDroppedWrong()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_guide_tour_powerup_dropped_wrong")
            );
        }

        internal static void FrGuideTourPowerupComplete()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_guide_tour_powerup_complete")
            );
        }

        internal static void FrGuideTourFinish()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_guide_tour_finish")
            );
        }

        /// <summary>
        /// The count goes into the event name, not a parameter: 3 gives "fr_first_puzzle_3_words".
        /// Each distinct count is therefore a separate event name.
        /// </summary>
        internal static void FrFirstPuzzleXWords(int correctWords)
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_first_puzzle_" + correctWords + "_words")
            );
        }

        /// <summary>
        /// First-run guard, then default routing.
        /// </summary>
        internal static void FrGamePlayBackButton()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_game_play_back_button")
            );
        }

        internal static void FrFirstPuzzlePowerUpUsed()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_first_puzzle_power_up_used")
            );
        }

        internal static void FrFirstPuzzlePowerupClickFail()
        {
            // Valida se é o primeiro uso
            if (!UserDefaultsService.IsFirstRun())
                return;

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("fr_first_puzzle_powerup_click_fail")
            );
        }

        #endregion

        #region Rate

        /// <summary>
        /// Only this rate-popup answer is also posted to the backend; the others below use default
        /// routing.
        /// </summary>
        internal static void RatePopupEnjoyingYes()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_popup_enjoying_yes")
					.ToBackend(true)
            );
        }

        internal static void RatePopupEnjoyingNo()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_popup_enjoying_no")
            );
        }

        internal static void RatePopupRateYes()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_popup_rate_yes")
            );
        }

        internal static void RatePopupRateNo()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_popup_rate_no")
            );
        }

        internal static void RatePopupRateLater()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_popup_rate_later")
            );
        }

        internal static void RatePopupFeedbackYes()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_popup_feedback_yes")
            );
        }

        internal static void RatePopupFeedbackNo()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_popup_feedback_no")
            );
        }

        #endregion

        #region Final da World

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void ShareWorldCompleteBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("share_world_complete_bt")
            );
        }

        /// <summary>
        /// Locale and world number are built into the event name, e.g. locale "en" with world 5
        /// gives "world_complete_en_5". The language must not be null. The event is also posted to
        /// the backend.
        /// </summary>
        internal static void WorldComplete(int numeroDoMundo, Language language)
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent(
					string.Format("world_complete_{0}_{1}", language.Locale, numeroDoMundo)
				)
					.ToBackend(true)
			);
        }

        #endregion

        #region Last Invited

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void FacebookAppInviteRequest()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("facebook_app_invite_request")
            );
        }

        internal static void AlertDisconnectedFacebookAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("alert_disconnected_facebook_appeared")
            );
        }

        internal static void AlertDisconnectedFacebookConnectBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("alert_disconnected_facebook_connect_bt")
            );
        }

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void ShareYouWonBt()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("share_you_won_bt")
            );
        }

        #endregion

        #region Anúncios

        #region Anúncios Interiticiais

        /// <summary>
        /// The interstitial request event carries tier, impression, server and adUnit. The later
        /// stages below add the network as "ntw".
        /// </summary>
        internal static void InterRequest(int tier, int impression, string server, string adUnit)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_request", parameters)
            );
        }

        /// <summary>
        /// Same four fields plus ntw; default routing.
        /// </summary>
        internal static void InterRequestSuccess(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_request_success", parameters)
            );
        }

        /// <summary>
        /// Same fields as the success event; default routing.
        /// </summary>
        internal static void InterRequestFailed(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_request_failed", parameters)
            );
        }

        /// <summary>
        /// The interstitial show is the interstitial event here that also reaches the backend,
        /// besides InterShowCount.
        /// </summary>
        internal static void InterShow(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_show", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Same fields as InterShow but default routing only.
        /// </summary>
        internal static void InterShowSdk(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_show_sdk", parameters)
            );
        }

        /// <summary>
        /// No parameters, so the event says only that the show step was reached without an ad.
        /// </summary>
        internal static void InterShowFailedNull()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_show_failed_null")
            );
        }

        /// <summary>
        /// Same five fields; default routing.
        /// </summary>
        internal static void InterShowNotReady(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_show_not_ready", parameters)
            );
        }

        internal static void InterClicked(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_clicked", parameters)
            );
        }

        internal static void InterClosed(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_closed", parameters)
            );
        }

        /// <summary>
        /// Only a size count is sent, formatted as text.
        /// </summary>
        internal static void InterAllFailed(int size)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "size", size.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_all_failed", parameters)
            );
        }

        /// <summary>
        /// Same five fields; default routing.
        /// </summary>
        internal static void InterRequestTimedOut(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_request_timed_out", parameters)
            );
        }

        /// <summary>
        /// Backend counter event with no parameters.
        /// </summary>
        internal static void InterShowCount()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_show_count")
					.ToBackend(true)
            );
        }

        #endregion

        #region Anúncios Recompensados Genéricos

        /// <summary>
        /// Rewarded-ad request, same four fields as InterRequest; default routing.
        /// </summary>
        internal static void RwdRequest(int tier, int impression, string server, string adUnit)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_request", parameters)
            );
        }

        /// <summary>
        /// Same five fields; default routing.
        /// </summary>
        internal static void RwdRequestSuccess(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_request_success", parameters)
            );
        }

        internal static void RwdRequestFailed(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_request_failed", parameters)
            );
        }

        /// <summary>
        /// Goes to all four destinations, and AppsFlyer keeps the name rwd_show.
        /// </summary>
        internal static void RwdShow(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_show", parameters)
                    .ToBackend(true)
                    .ToAppsFlyer(true)
            );
        }

        /// <summary>
        /// Same five fields; default routing.
        /// </summary>
        internal static void RwdShowSdk(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_show_sdk", parameters)
            );
        }

        internal static void RwdShowSdkFailed(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_show_sdk_failed", parameters)
            );
        }

        /// <summary>
        /// No parameters; default routing.
        /// </summary>
        internal static void RwdShowFailedNull()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_show_failed_null")
            );
        }

        /// <summary>
        /// Same five fields; default routing.
        /// </summary>
        internal static void RwdStartedPlaying(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_started_playing", parameters)
            );
        }

        /// <summary>
        /// Same five fields; default routing.
        /// </summary>
        internal static void RwdRewarded(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_rewarded", parameters)
            );
        }

        internal static void RwdShowNotReady(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_show_not_ready", parameters)
            );
        }

        internal static void RwdClicked(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_clicked", parameters)
            );
        }

        internal static void RwdDidCompletePlaying(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_did_complete_playing", parameters)
            );
        }

        internal static void RwdClosed(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_closed", parameters)
            );
        }

        /// <summary>
        /// Only a size count is sent.
        /// </summary>
        internal static void RwdAllFailed(int size)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "size", size.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_all_failed", parameters)
            );
        }

        internal static void RwdRequestTimedOut(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_request_timed_out", parameters)
            );
        }

        /// <summary>
        /// Backend counter event with no parameters.
        /// </summary>
        internal static void RwdShowCount()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_show_count")
                    .ToBackend(true)
            );
        }

        #endregion

        #region Anúncios Recompensados Dicas

        /// <summary>
        /// Backend plus the default destinations; no parameters.
        /// </summary>
        internal static void AdRewardedClaimed()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("ad_rewarded_claimed")
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Same routing as AdRewardedClaimed under its own name.
        /// </summary>
        internal static void AdRewardedClaimedDdr()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("ad_rewarded_claimed_ddr")
                    .ToBackend(true)
            );
        }

        #endregion

        #region Anúncios Banner

        /// <summary>
        /// With refresh true the name gains "_refresh", e.g. "banner_all_failed_refresh". The same
        /// suffix rule applies to the banner events below that take a refresh flag.
        /// </summary>
        internal static void BannerAllFailed(int size, bool refresh)
        {
            string eventName = "banner_all_failed" + (refresh ? "_refresh" : string.Empty);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "size", size.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
            );
        }

        /// <summary>
        /// No refresh variant; five fields, default routing.
        /// </summary>
        internal static void BannerClicked(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("banner_clicked", parameters)
            );
        }

        /// <summary>
        /// Four fields, no network yet; name suffixed when refresh is true.
        /// </summary>
        internal static void BannerRequest(int tier, int impression, string server, string adUnit, bool refresh)
        {
            string eventName = "banner_request" + (refresh ? "_refresh" : string.Empty);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
            );
        }

        /// <summary>
        /// Five fields; suffixed name; default routing.
        /// </summary>
        internal static void BannerRequestFailed(int tier, int impression, string server, string adUnit, string network, bool refresh)
        {
            string eventName = "banner_request_failed" + (refresh ? "_refresh" : string.Empty);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
            );
        }

        /// <summary>
        /// Also posted to the backend, under the suffixed name when refresh is true.
        /// </summary>
        internal static void BannerRequestSuccess(int tier, int impression, string server, string adUnit, string network, bool refresh)
        {
            string eventName = "banner_request_success" + (refresh ? "_refresh" : string.Empty);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Same as BannerRequestSuccess under the "late" name; backend included.
        /// </summary>
        internal static void BannerRequestSuccessLate(int tier, int impression, string server, string adUnit, string network, bool refresh)
        {
            string eventName = "banner_request_success_late" + (refresh ? "_refresh" : string.Empty);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Five fields; suffixed name; default routing.
        /// </summary>
        internal static void BannerRequestTimedOut(int tier, int impression, string server, string adUnit, string network, bool refresh)
        {
            string eventName = "banner_request_timed_out" + (refresh ? "_refresh" : string.Empty);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
            );
        }

        /// <summary>
        /// Five fields; default routing.
        /// </summary>
        internal static void BannerReturnToApp(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("banner_return_to_app", parameters)
            );
        }

        internal static void BannerLeavingApp(int tier, int impression, string server, string adUnit, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "tier", tier.ToString() },
                { "impression", impression.ToString() },
                { "server", server },
                { "adUnit", adUnit },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("banner_leaving_app", parameters)
            );
        }

        #endregion

        #endregion

        #region Gameplay-Loja de Dicas

        /// <summary>
        /// The GameplayAdGoogler events below carry no parameters unless noted; default routing.
        /// </summary>
        internal static void GameplayAdGooglerAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_ad_googler_appeared")
            );
        }

        /// <summary>
        /// This one is also posted to the backend.
        /// </summary>
        internal static void GameplayAdGooglerButtonPlay()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_ad_googler_button_play")
                    .ToBackend(true)
            );
        }

        internal static void GameplayOpenGoogler()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_open_googler")
            );
        }

        internal static void GameplayOpenGooglerSkippingAds()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_open_googler_skipping_ads")
            );
        }

        internal static void GameplayOpenGooglerWatchedVideo()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_ad_googler_watched_video")
            );
        }

        /// <summary>
        /// Sends the specific failure, then the shared gameplay_ad_googler_fail, so every failure
        /// kind is also counted under one name.
        /// </summary>
        internal static void GameplayAdGooglerFailNoNet()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_ad_googler_fail_no_net")
            );

            AnalyticsService.GameplayAdGooglerFail();
        }

        /// <summary>
        /// net is sent as "True" or "False" from bool.ToString(), then the shared fail event
        /// follows.
        /// </summary>
        internal static void GameplayAdGooglerFailNotRdy(bool net)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "net", net.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_ad_googler_fail_not_rdy", parameters)
            );

            AnalyticsService.GameplayAdGooglerFail();
        }

        /// <summary>
        /// Private so that it is sent only as the second half of the two specific failure methods
        /// above.
        /// </summary>
        private static void GameplayAdGooglerFail()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_ad_googler_fail")
            );
        }

        /// <summary>
        /// Backend counter event with no parameters.
        /// </summary>
        internal static void GameplayAdGooglerShowCount()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("gameplay_ad_googler_show_count")
                    .ToBackend(true)
            );
        }

        #endregion

        #region Modal World Complete

        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void ModalYouWonContinue()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_continue")
            );
        }

        internal static void ModalYouWonAdAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_appeared")
            );
        }

        /// <summary>
        /// Also posted to the backend.
        /// </summary>
        internal static void ModalYouWonAdButtonPlay()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_button_play")
                    .ToBackend(true)
            );
        }

        internal static void ModalYouWonAdBack()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_back")
            );
        }

        internal static void ModalYouWonAdCollect()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_collect")
            );
        }

        /// <summary>
        /// Specific failure first, then the shared modal_you_won_ad_fail.
        /// </summary>
        internal static void ModalYouWonAdFailNoNet()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_fail_no_net")
            );

            AnalyticsService.ModalYouWonAdFail();
        }

        /// <summary>
        /// net is sent as "True" or "False", then the shared fail event follows.
        /// </summary>
        internal static void ModalYouWonAdFailNotRdy(bool net)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "net", net.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_fail_not_rdy", parameters)
            );

            AnalyticsService.ModalYouWonAdFail();
        }

        /// <summary>
        /// Private; sent only after one of the two specific failures above.
        /// </summary>
        private static void ModalYouWonAdFail()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_fail")
            );
        }

        /// <summary>
        /// Backend counter event with no parameters.
        /// </summary>
        internal static void ModalYouWonAdShowCount()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_ad_show_count")
                    .ToBackend(true)
            );
        }

        #endregion

        #region Anúncio Interstcial da Fase

        /// <summary>
        /// Sent to backend and AppsFlyer as well as the defaults; AppsFlyer keeps the same name.
        /// </summary>
        internal static void InterPuzzleAdShow()
        {
            AnalyticsService.TrackEvent(
				new AnalyticsEvent("inter_puzzle_ad_show")
					.ToBackend(true)
					.ToAppsFlyer(true)
            );
        }

        internal static void InterPuzzleAdClose()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_puzzle_ad_close")
            );
        }

        /// <summary>
        /// net is sent as "True" or "False", then InterPuzzleAdFail adds the shared failure event.
        /// </summary>
        internal static void InterPuzzleAdFailNotRdy(bool net)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_puzzle_ad_fail_not_rdy", new Dictionary<string, string>
                {
                    { "net", net.ToString() }
                })
            );

            AnalyticsService.InterPuzzleAdFail();
        }

        /// <summary>
        /// Private; sent only after InterPuzzleAdFailNotRdy.
        /// </summary>
        private static void InterPuzzleAdFail()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_puzzle_ad_fail")
            );
        }

        /// <summary>
        /// Backend counter event with no parameters.
        /// </summary>
        internal static void InterPuzzleAdShowCount()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("inter_puzzle_ad_show_count")
                    .ToBackend(true)
            );
        }

        #endregion

        #region Double Daily Reward

        /// <summary>
        /// The group number is sent as "grp"; default routing.
        /// </summary>
        internal static void DblRewardAppearedCount(int grupoDdr)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_appeared_count", parameters)
            );
        }

        /// <summary>
        /// Group plus network; also posted to the backend.
        /// </summary>
        internal static void DblRewardAppeared(int grupoDdr, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_appeared", parameters)
                    .ToBackend(true)
            );
        }

        internal static void DblRewardSkip(int grupoDdr)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_skip", parameters)
                    .ToBackend(true)
            );
        }

        internal static void DblRewardShow(int grupoDdr, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_show", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Private; sent only from the two failure methods below, each with the same grp.
        /// </summary>
        private static void DblRewardFail(int grupoDdr)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_fail", parameters)
            );
        }

        /// <summary>
        /// Here the shared fail event is sent before the specific one, the opposite order to the
        /// googler and modal failure pairs.
        /// </summary>
        internal static void DblRewardFailNoNet(int grupoDdr)
        {
            AnalyticsService.DblRewardFail(grupoDdr);

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_fail_no_net", parameters)
            );
        }

        /// <summary>
        /// Shared fail event first, then the not-ready event with the same grp.
        /// </summary>
        internal static void DblRewardFailNotRdy(int grupoDdr)
        {
            AnalyticsService.DblRewardFail(grupoDdr);

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_fail_not_rdy", parameters)
            );
        }

        /// <summary>
        /// Group plus network; also posted to the backend.
        /// </summary>
        internal static void DblRewardWatchedVideo(int grupoDdr, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_watched_video", parameters)
                    .ToBackend(true)
            );
        }

        internal static void DblRewardCloseVideo(int grupoDdr, string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "grp", grupoDdr.ToString() },
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("dbl_reward_close_video", parameters)
            );
        }

        #endregion

        #region Free Tokens Analytics
        
        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void MapShopAppearedCount()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_shop_appeared_count")
            );
        }

        /// <summary>
        /// Also posted to the backend.
        /// </summary>
        internal static void MapShopAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_shop_appeared")
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// The network is sent as ntw; also posted to the backend.
        /// </summary>
        internal static void MapShopShow(string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_shop_show", parameters)
                    .ToBackend(true)
            );
        }

        internal static void MapShopFailed()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_shop_failed")
            );
        }

        internal static void MapShopCloseVideo(string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_shop_close_video", parameters)
            );
        }

        /// <summary>
        /// The network is sent as ntw; also posted to the backend.
        /// </summary>
        internal static void MapShopWatchedVideo(string network)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_shop_watched_video", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Converts an origin to the lowercase text sent as "origin". UNDEFINED falls to the
        /// default and gives an empty string, but the AdPlcmt callers return before reaching it
        /// with UNDEFINED.
        /// </summary>
        private static string GetFreeTokensBtnOriginName(FreeTokensBtnOrigin origin)
        {
            switch (origin)
            {
                case FreeTokensBtnOrigin.GAMEPLAY:
                    return "gameplay";
                case FreeTokensBtnOrigin.MAP:
                    return "map";
                case FreeTokensBtnOrigin.MENU_BOTTOM:
                    return "menu_bottom";
                case FreeTokensBtnOrigin.MODAL_OOT:
                    return "modal_oot";
                case FreeTokensBtnOrigin.PACKS:
                    return "packs";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// An explicit origin overrides the stored state. Examples: PACKS sends
        /// rwd_store_bt_appeared with origin "packs"; no argument with state MAP sends origin
        /// "map"; MENU_BOTTOM sends rwd_bm_bt_appeared only while
        /// StatePlcmtFreeTokensBottomMenuVisible is true; UNDEFINED both ways sends nothing.
        /// </summary>
        internal static void AdPlcmtFreeTokensBtnAppeared(FreeTokensBtnOrigin origin = FreeTokensBtnOrigin.UNDEFINED)
        {
            FreeTokensBtnOrigin currentOrigin = origin != FreeTokensBtnOrigin.UNDEFINED ? origin : StatePlcmtFreeTokensBtnOrigin;
            if (currentOrigin == FreeTokensBtnOrigin.UNDEFINED)
                return;

            if (currentOrigin == FreeTokensBtnOrigin.MENU_BOTTOM)
            {
                if (StatePlcmtFreeTokensBottomMenuVisible)
                    RwdBmBtAppeared();
            }
            else {
                RwdStoreBtAppeared(GetFreeTokensBtnOriginName(currentOrigin));
            }
        }

        /// <summary>
        /// Reads only the stored origin. The store variant sends no origin parameter, so inactive
        /// clicks from different store screens share one event.
        /// </summary>
        internal static void AdPlcmtFreeTokensBtnInactive()
        {
            FreeTokensBtnOrigin currentOrigin = StatePlcmtFreeTokensBtnOrigin;
            if (currentOrigin == FreeTokensBtnOrigin.UNDEFINED)
                return;

            if (currentOrigin == FreeTokensBtnOrigin.MENU_BOTTOM)
            {
                RwdBmBtClickedInactive();
            }
            else
            {
                RwdStoreBtClickedInactive();
            }
        }

        /// <summary>
        /// Reads only the stored origin. Store clicks carry the origin name; bottom-menu clicks
        /// carry no parameters.
        /// </summary>
        internal static void AdPlcmtFreeTokensBtnClickedActive()
        {
            FreeTokensBtnOrigin currentOrigin = StatePlcmtFreeTokensBtnOrigin;
            if (currentOrigin == FreeTokensBtnOrigin.UNDEFINED)
                return;

            if (currentOrigin == FreeTokensBtnOrigin.MENU_BOTTOM)
            {
                RwdBmBtClickedActive();
            }
            else {
                RwdStoreBtClickedActive(GetFreeTokensBtnOriginName(currentOrigin));
            }
        }

        /// <summary>
        /// Reads only the stored origin and picks the store or bottom-menu videoless event in the
        /// same way.
        /// </summary>
        internal static void AdPlcmtFreeTokensRewardedVideoless()
        {
            FreeTokensBtnOrigin currentOrigin = StatePlcmtFreeTokensBtnOrigin;
            if (currentOrigin == FreeTokensBtnOrigin.UNDEFINED)
                return;

            if (currentOrigin == FreeTokensBtnOrigin.MENU_BOTTOM)
            {
                RwdBmRewardedVideoless();
            }
            else {
                RwdStoreRewardedVideoless(GetFreeTokensBtnOriginName(currentOrigin));
            }
        }

        /// <summary>
        /// Reads only the stored origin. Both branches send tryNumber as "try" but no origin.
        /// </summary>
        internal static void AdPlcmtFreeTokensVideoAfterLoading(int tryNumber)
        {
            FreeTokensBtnOrigin currentOrigin = StatePlcmtFreeTokensBtnOrigin;
            if (currentOrigin == FreeTokensBtnOrigin.UNDEFINED)
                return;

            if (currentOrigin == FreeTokensBtnOrigin.MENU_BOTTOM)
            {
                RwdBmVideoAfterLoading(tryNumber);
            }
            else {
                RwdStoreVideoAfterLoading(tryNumber);
            }
        }

        #region private

        /// <summary>
        /// Private helpers reached only through the AdPlcmt methods; each also posts to the
        /// backend.
        /// </summary>
        private static void RwdStoreBtAppeared(string origin)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "origin", origin }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_store_bt_appeared", parameters)
                    .ToBackend(true)
            );
        }

        private static void RwdStoreBtClickedActive(string origin)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "origin", origin }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_store_bt_clicked_active", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// No origin parameter, matching the call in AdPlcmtFreeTokensBtnInactive.
        /// </summary>
        private static void RwdStoreBtClickedInactive()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_store_bt_clicked_inactive")
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// The bottom-menu helpers carry no parameters and also post to the backend.
        /// </summary>
        private static void RwdBmBtAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_bm_bt_appeared")
					.ToBackend(true)
            );
        }

        private static void RwdBmBtClickedActive()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_bm_bt_clicked_active")
					.ToBackend(true)
            );
        }

        private static void RwdBmBtClickedInactive()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_bm_bt_clicked_inactive")
					.ToBackend(true)
            );
        }

        #endregion

        #region ModalOutOfTokens

        /// <summary>
        /// Backend plus defaults; no parameters.
        /// </summary>
        internal static void ModalOutOfTokens()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_out_of_tokens")
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// freeActive is sent as "1" or "0", not as bool text.
        /// </summary>
        internal static void ModalOutOfTokensClick(bool freeActive)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "free", freeActive ? "1" : "0" }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_out_of_tokens_click", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Same "1" or "0" encoding as ModalOutOfTokensClick.
        /// </summary>
        internal static void BtStore(bool freeActive)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "free", freeActive ? "1" : "0" }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("bt_store", parameters)
                    .ToBackend(true)
            );
        }

        #endregion

        #region private

        /// <summary>
        /// Private helper reached through AdPlcmtFreeTokensRewardedVideoless; origin from
        /// GetFreeTokensBtnOriginName.
        /// </summary>
        private static void RwdStoreRewardedVideoless(string origin)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "origin", origin }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_store_rewarded_videoless", parameters)
					.ToBackend(true)
            );
        }

        private static void RwdBmRewardedVideoless()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_bm_rewarded_videoless")
					.ToBackend(true)
            );
        }

        /// <summary>
        /// tryNumber sent as "try"; private, reached through AdPlcmtFreeTokensVideoAfterLoading.
        /// </summary>
        private static void RwdStoreVideoAfterLoading(int tryNumber)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "try", tryNumber.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_store_video_after_loading", parameters)
                    .ToBackend(true)
            );
        }

        private static void RwdBmVideoAfterLoading(int tryNumber)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "try", tryNumber.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rwd_bm_video_after_loading", parameters)
                    .ToBackend(true)
            );
        }

        #endregion

        #endregion

        #region Gameplay-Anúncios Banner na Tela

        /// <summary>
        /// Private shared failure event. Its name gains "_refresh" when refresh is true, and the
        /// public failure methods below send it first.
        /// </summary>
        private static void PlcmtPuzzleBannerFail(bool refresh)
        {
            string eventName = "plcmt_puzzle_banner_fail" + (refresh ? "_refresh" : string.Empty);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName)
            );
        }

        /// <summary>
        /// The shared failure is sent with refresh false, then the no-network event, which has no
        /// refresh variant.
        /// </summary>
        internal static void PlcmtPuzzleBannerFailNoNet()
        {
            PlcmtPuzzleBannerFail(false);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("plcmt_puzzle_banner_fail_no_net")
            );
        }

        /// <summary>
        /// The shared failure event is sent with the same refresh flag first, then the specific
        /// event with the network as ntw.
        /// </summary>
        internal static void PlcmtPuzzleBannerFailTooLate(string network, bool refresh)
        {
            string eventName = "plcmt_puzzle_banner_fail_too_late" + (refresh ? "_refres" : string.Empty);

            PlcmtPuzzleBannerFail(refresh);

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
            );
        }

        /// <summary>
        /// Shared failure with the same refresh flag, then the no-fill event under its suffixed
        /// name.
        /// </summary>
        internal static void PlcmtPuzzleBannerFailNoFill(bool refresh)
        {
            string eventName = "plcmt_puzzle_banner_fail_no_fill" + (refresh ? "_refresh" : string.Empty);

            PlcmtPuzzleBannerFail(refresh);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName)
            );
        }

        /// <summary>
        /// Goes to AppsFlyer and the backend as well as the defaults. AppsFlyer receives the
        /// suffixed name too.
        /// </summary>
        internal static void PlcmtPuzzleBannerShow(string network, bool refresh)
        {
            string eventName = "plcmt_puzzle_banner_show" + (refresh ? "_refresh" : string.Empty);

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "ntw", network }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, parameters)
                    .ToAppsFlyer(true)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Backend counter; name suffixed when refresh is true.
        /// </summary>
        internal static void PlcmtPuzzleBannerShowCount(bool refresh)
        {
            string eventName = "plcmt_puzzle_banner_show_count" + (refresh ? "_refresh" : string.Empty);

            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName)
                    .ToBackend(true)
            );
        }

        #endregion

        #region PlayerDNA

        /// <summary>
        /// The value goes into the name: valor 2 with puzzle 30 gives "player_dna_comprador_2" with
        /// puzzle "30", also posted to the backend. For valor 4 a second event is built with
        /// puzzle_num and dna_comprador, and its Firebase and Flurry flags are switched off.
        /// </summary>
        internal static void PlayerDnaComprador(int valor, int puzzle)
        {
            string eventName = "player_dna_comprador_" + valor;

            Dictionary<string, string> pzlEP = new Dictionary<string, string>();
            pzlEP.Add("puzzle", puzzle.ToString());
            AnalyticsService.TrackEvent(
                new AnalyticsEvent(eventName, pzlEP)
                    .ToBackend(true)
            );

            if (valor == 4)
            {
                Dictionary<string, string> fireEP = new Dictionary<string, string>();
                fireEP.Add("puzzle_num", puzzle.ToString());
                fireEP.Add("dna_comprador", valor.ToString());

                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("player_dna_comprador", fireEP)
                    .ToFirebase(false)
                    .ToFlurry(false)
                );
            }
        }

        /// <summary>
        /// Same pattern as PlayerDnaComprador without the extra event: valor in the name, puzzle as
        /// a parameter, backend included.
        /// </summary>
        internal static void PlayerDnaJaViuRewarded(int valor, int puzzle)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("player_dna_ja_viu_rewarded_" + valor, new Dictionary<string, string>
                    {
                        { "puzzle", puzzle.ToString() }
                    })
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Valor in the name, puzzle as a parameter, backend included.
        /// </summary>
        internal static void PlayerDnaVeInterstitial(int valor, int puzzle)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("player_dna_ve_interstitial_" + valor, new Dictionary<string, string>
                    {
                        { "puzzle", puzzle.ToString() }
                    })
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Valor in the name, puzzle as a parameter, backend included.
        /// </summary>
        internal static void PlayerDnaAssinante(int valor, int puzzle)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("player_dna_assinante_" + valor, new Dictionary<string, string>
                    {
                        { "puzzle", puzzle.ToString() }
                    })
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Valor in the name, puzzle as a parameter, backend included.
        /// </summary>
        internal static void PlayerDnaGoogler(int valor, int puzzle)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("player_dna_googler_" + valor, new Dictionary<string, string>
                    {
                        { "puzzle", puzzle.ToString() }
                    })
                    .ToBackend(true)
            );
        }
        #endregion

        #region Subscription: Weekly + Monthly + Annual
        /// <summary>
        /// When isFreeTrialUsed is false, the reported price becomes 0.00 and the AppsFlyer name
        /// gains "_trial". For example, 4.99 with false sends price "0.00" and name
        /// "shop_sub_weekly_done_trial"; with true it sends "4.99" as "shop_sub_weekly_done". Price
        /// text follows the current culture.
        /// </summary>
        internal static void SubscriptionWeeklySuccess(decimal price, string currency, bool isFreeTrialUsed)
        {
            string afEventName = "shop_sub_weekly_done";
            if (!isFreeTrialUsed)
            {
                price = 0.00M;
                afEventName += "_trial";
            }

            // price and af_revenue hold the same text; af_currency is passed through unchanged.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "price", price.ToString() },
                { "af_revenue", price.ToString() },
                { "af_currency", currency }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("subscription_weekly_success", parameters)
                    .ToAppsFlyer(true, afEventName)
            );
        }

        /// <summary>
        /// No trial branch here; the AppsFlyer name is fixed to "shop_sub_monthly" and the price is
        /// sent twice.
        /// </summary>
        internal static void SubscriptionMonthlySuccess(decimal price, string currency)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "price", price.ToString() },
                { "af_revenue", price.ToString() },
                { "af_currency", currency }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("subscription_monthly_success", parameters)
                    .ToAppsFlyer(true, "shop_sub_monthly")
            );
        }

        /// <summary>
        /// Same shape as the monthly event, with the AppsFlyer name "shop_sub_annual".
        /// </summary>
        internal static void SubscriptionAnnualSuccess(decimal price, string currency)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "price", price.ToString() },
                { "af_revenue", price.ToString() },
                { "af_currency", currency }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("subscription_annual_success", parameters)
                    .ToAppsFlyer(true, "shop_sub_annual")
            );
        }
        #endregion

        #region BetaGroup
        /// <summary>
        /// The group number is part of the event name, e.g. 2 gives "betagroup_pack_2".
        /// </summary>
        internal static void BetaGroupPack(int group)
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("betagroup_pack_" + group)
            );
        }
        #endregion

        #region Packs
        /// <summary>
        /// The pack-list events below use default routing; only PcListPack carries a parameter.
        /// </summary>
        internal static void PcListBack()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_list_back")
            );
        }

        internal static void PcListSettings()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_list_settings")
            );
        }

        internal static void PcListAchievements()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_list_achievements")
            );
        }

        internal static void PcListStore()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_list_store")
            );
        }

        /// <summary>
        /// The pack name is sent unchanged as pack_name.
        /// </summary>
        internal static void PcListPack(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_list_pack", parameters)
            );
        }

        internal static void PcListSubscription()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_list_subscription")
            );
        }

        /// <summary>
        /// The pack-detail navigation events use default routing with no parameters.
        /// </summary>
        internal static void PcDetailBack()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_back")
            );
        }

        internal static void PcDetailSettings()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_settings")
            );
        }

        internal static void PcDetailAchievements()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_achievements")
            );
        }

        internal static void PcDetailStore()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_store")
            );
        }

        /// <summary>
        /// Only the start of a try is posted to the backend; PcDetailTryMeFinished below is not.
        /// </summary>
        internal static void PcDetailTryMeStarted(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_try_me_started", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// pack_name, default routing.
        /// </summary>
        internal static void PcDetailTryMeFinished(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_try_me_finished", parameters)
            );
        }

        internal static void PcDetailPuzzle()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_puzzle")
            );
        }

        internal static void PcDetailPuzzleBlocked()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_puzzle_blocked")
            );
        }

        /// <summary>
        /// pack_name, default routing.
        /// </summary>
        internal static void PcDetailSubscription(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_detail_subscription", parameters)
            );
        }

        /// <summary>
        /// pack_name, default routing.
        /// </summary>
        internal static void PcPackFinished(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_pack_finished", parameters)
            );
        }



        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void ShareYouWonBtPack()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("share_you_won_bt_pack")
            );
        }

        internal static void ModalYouWonContinuePack()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_you_won_continue_pack")
            );
        }
        #endregion

        #region Packs - Modals
        /// <summary>
        /// The modal events below pair a pack-subscription version, which carries pack_name where a
        /// pack is involved, with a no-ads version without parameters.
        /// </summary>
        internal static void ModalPcSubscriptionClose()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_pc_subscription_close")
            );
        }

        internal static void ModalNoAdsClose()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_no_ads_close")
            );
        }

        internal static void ModalPcSubscriptionInformation()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_pc_subscription_information")
            );
        }

        internal static void ModalNoAdsInformation()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_no_ads_information")
            );
        }

        /// <summary>
        /// pack_name, default routing.
        /// </summary>
        internal static void ModalPcSubscriptionFreeTrial(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_pc_subscription_free_trial", parameters)
            );
        }

        internal static void ModalNoAdsSubscriptionFreeTrial()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_no_ads_subscription_free_trial")
            );
        }

        internal static void ModalPcSubscriptionWeekly(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_pc_subscription_weekly", parameters)
            );
        }

        internal static void ModalNoAdsSubscriptionWeekly()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_no_ads_subscription_weekly")
            );
        }

        internal static void ModalPcSubscriptionMonthly(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_pc_subscription_monthly", parameters)
            );
        }

        internal static void ModalNoAdsSubscriptionMonthly()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_no_ads_subscription_monthly")
            );
        }

        internal static void ModalPcSubscriptionAnnual(string packName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pack_name", packName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_pc_subscription_annual", parameters)
            );
        }

        internal static void ModalNoAdsSubscriptionAnnual()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_no_ads_subscription_annual")
            );
        }



        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void StoreRestorePurchase()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("store_restore_purchase")
            );
        }

        internal static void PcUserUnsubscribe()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("pc_user_unsubscribe")
            );
        }


        internal static void MapPackCollection()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("map_pack_collection")
            );
        }

        /// <summary>
        /// The button name is sent unchanged under "button".
        /// </summary>
        internal static void ModalNoAdsContinue(string buttonName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "button", buttonName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_no_ads_continue", parameters)
            );
        }

        internal static void StoreSubscriptionDetails()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("store_subscription_details")
            );
        }
        #endregion

        #region Modals Control Analytics

        /// <summary>
        /// The modal title is sent under titulo_modal. The not-now and close variants use the same
        /// key, so the three can be compared per modal.
        /// </summary>
        internal static void ModalPacksCheckItOut(string modalName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "titulo_modal", modalName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_packs_check_it_out", parameters)
            );
        }


        internal static void ModalPacksNotNow(string modalName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "titulo_modal", modalName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_packs_not_now", parameters)
            );
        }

        internal static void ModalPacksClose(string modalName)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "titulo_modal", modalName }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_packs_close", parameters)
            );
        }
        #endregion

        #region Deprecated Packs
        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void FullSubsModalWeeksUpdateAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("full_subs_modal_weeks_update_appeared")
            );
        }

        internal static void FullSubsModalWeeksUpdateTry()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("full_subs_modal_weeks_update_try")
            );
        }


        #endregion
        #region NoAds Offers
        /// <summary>
        /// Goes to backend and AppsFlyer as well as the defaults.
        /// </summary>
        internal static void ModalFreeTrialFirstRun()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_free_trial_first_run")
                    .ToBackend(true)
                    .ToAppsFlyer(true)
            );
        }
        /// <summary>
        /// world_number as text; also posted to the backend. The trial, monthly and annual variants
        /// below have the same shape.
        /// </summary>
        internal static void ModalWorldComplete(int  world_number)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "world_number", world_number.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_world_complete", parameters)
                    .ToBackend(true)
            );
        }

        internal static void ModalWorldCompleteTrial(int world_number)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "world_number", world_number.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_world_complete_trial", parameters)
                    .ToBackend(true)
            );
        }

        internal static void ModalWorldCompleteMonthly(int world_number)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "world_number", world_number.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_world_complete_monthly", parameters)
                    .ToBackend(true)
            );
        }

        internal static void ModalWorldCompleteAnnual(int world_number)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "world_number", world_number.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_world_complete_annual", parameters)
                    .ToBackend(true)
            );
        }
        /// <summary>
        /// Backend plus defaults; no parameters.
        /// </summary>
        internal static void ModalSubsNoads()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_subs_noads")
                    .ToBackend(true)
            );
        }
        internal static void ModalSubsStore()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_subs_store")
                    .ToBackend(true)
            );
        }
        internal static void ModalSubsPacks()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_subs_packs")
                    .ToBackend(true)
            );
        }
        #endregion
        #region AB Testing Analytics

        /// <summary>
        /// Group 2 sends the "_A" event and group 1 the "_B" event; any other value sends nothing.
        /// Both are posted to the backend.
        /// </summary>
        internal static void GroupABEarlyInt (int group)
        {
            if (group == 2)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_android_inter_adiantar_A")
                        .ToBackend(true)
                );
            }
            else if (group == 1)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_android_inter_statusquo_B")
                        .ToBackend(true)
                );
            }
        }

        /// <summary>
        /// Group 1 sends testeab_packs_yes, group 2 testeab_packs_no, any other value nothing.
        /// </summary>
        internal static void GroupABNoPacks (int group)
        {
            if (group == 1)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_packs_yes")
                        .ToBackend(true)
                );
            }
            else if (group == 2)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_packs_no")
                        .ToBackend(true)
                );
            }
        }

        /// <summary>
        /// Groups 1, 2 and 3 each map to one event; any other value sends nothing.
        /// </summary>
        internal static void GroupABDoubleDailyReward(int group)
        {
            if (group == 1)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_dbl_rwd_sempre_ve")
                        .ToBackend(true)
                );
            }
            else if (group == 2)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_dbl_rwd_nao_ve")
                        .ToBackend(true)
                );
            }
            else if (group == 3)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_dbl_rwd_ve_caso_ve_rwd")
                        .ToBackend(true)
                );
            }
        }

        /// <summary>
        /// Group 1 sends the "ve" event, group 2 the "nao_ve" event, other values nothing.
        /// </summary>
        internal static void GroupABHardModeToggle(int group)
        {
            if (group == 1)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_hm_toggle_ve")
                        .ToBackend(true)
                );
            }
            else if (group == 2)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_hm_toggle_nao_ve")
                        .ToBackend(true)
                );
            }
        }

        /// <summary>
        /// Here group 1 is the "nao_ve" event and group 2 the "ve" event, the reverse of
        /// GroupABHardModeToggle.
        /// </summary>
        internal static void GroupABBanner(int group)
        {
            if (group == 1)
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_banner_nao_ve")
                        .ToBackend(true)
                );
            }
            else if (group == 2) 
            {
                AnalyticsService.TrackEvent(
                    new AnalyticsEvent("testeab_banner_ve")
                        .ToBackend(true)
                );
            }
        }
        #endregion

        #region Website
        /// <summary>
        /// Default routing; no parameters.
        /// </summary>
        internal static void ModalOnetimeOffer()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_onetime_offer")
            );
        }

        /// <summary>
        /// from is sent as text; also posted to the backend.
        /// </summary>
        internal static void ModalOnetimeOfferSubscribed(int from)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "from", from.ToString() }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_onetime_offer_subscribed", parameters)
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Goes to all four destinations; revenue text follows the current culture.
        /// </summary>
        internal static void SubscriptionMonthlyPromoSuccess(decimal price, string currency)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "af_revenue", price.ToString() },
                { "af_currency", currency }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("subscription_monthly_promo_success", parameters)
                .ToBackend(true)
                .ToAppsFlyer(true)
            );
        }
        #endregion

        #region GDPR
        /// <summary>
        /// The GDPR events use the anonymous backend route with Firebase and Flurry off. The
        /// anonymous flag bypasses the Initialized check, so these events are sent while Initialize
        /// is still held back by the GDPR check. newUser is sent as "True" or "False".
        /// </summary>
        internal static void ModalGdprAppeared(bool newUser)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "newUser", newUser.ToString() }
            };

            // ToBackend(true, true) must be the only ToBackend call in the chain, because a later
            // ToBackend(true) would clear Anonymous and make the event wait for Initialize.
            AnalyticsService.AnalyticsEvent analyticsEvent = new AnalyticsService.AnalyticsEvent("modal_gdpr_appeared", parameters)
                .ToBackend(true, true)
                .ToFlurry(false)
                .ToFirebase(false);
            AnalyticsService.TrackEvent(analyticsEvent);
        }

        /// <summary>
        /// Same anonymous, backend-only routing as ModalGdprAppeared.
        /// </summary>
        internal static void ModalGdprAppearedFirstTime(bool newUser)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "newUser", newUser.ToString() }
            };

            AnalyticsService.AnalyticsEvent analyticsEvent = new AnalyticsService.AnalyticsEvent("modal_gdpr_appeared_first_time", parameters)
                .ToBackend(true, true)
                .ToFlurry(false)
                .ToFirebase(false);
            AnalyticsService.TrackEvent(analyticsEvent);
        }

        /// <summary>
        /// Same anonymous, backend-only routing; sent as the consent is given, before Initialize
        /// can complete.
        /// </summary>
        internal static void ModalGdprAccepted(bool newUser)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "newUser", newUser.ToString() }
            };

            AnalyticsService.AnalyticsEvent analyticsEvent = new AnalyticsService.AnalyticsEvent("modal_gdpr_accepted", parameters)
                .ToBackend(true, true)
                .ToFlurry(false)
                .ToFirebase(false);
            AnalyticsService.TrackEvent(analyticsEvent);
        }

        /// <summary>
        /// Same anonymous, backend-only routing.
        /// </summary>
        internal static void ModalGdprDeclined(bool newUser)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "newUser", newUser.ToString() }
            };

            AnalyticsService.AnalyticsEvent analyticsEvent = new AnalyticsService.AnalyticsEvent("modal_gdpr_declined", parameters)
                .ToBackend(true, true)
                .ToFlurry(false)
                .ToFirebase(false);
            AnalyticsService.TrackEvent(analyticsEvent);
        }

        /// <summary>
        /// Same anonymous, backend-only routing.
        /// </summary>
        internal static void ModalGdprDeclinedThenAccepted(bool newUser)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "newUser", newUser.ToString() }
            };

            AnalyticsService.AnalyticsEvent analyticsEvent = new AnalyticsService.AnalyticsEvent("modal_gdpr_declined_then_accepted", parameters)
                .ToBackend(true, true)
                .ToFlurry(false)
                .ToFirebase(false);
            AnalyticsService.TrackEvent(analyticsEvent);
        }
        #endregion

        #region Increase Session
        /// <summary>
        /// Backend plus defaults; no parameters.
        /// </summary>
        internal static void LoadingDemorado()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("loading_demorado")
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// The world number and the language string are sent as mundo and lang; backend included.
        /// </summary>
        internal static void FreeContentComplete(int numeroDoMundo, string lang)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "mundo", numeroDoMundo.ToString() },
                { "lang", lang }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("free_content_complete", parameters)
                    .ToBackend(true)
            );
        }
        
        /// <summary>
        /// The collect-modal events below use default routing with no parameters.
        /// </summary>
        internal static void ModalCollectDailyRewardAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_daily_reward_appeared")
            );
        }

        internal static void ModalCollectDailyRewardCollectBtn()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_daily_reward_collect_bt")
            );
        }

        internal static void ModalCollectFacebookLoginAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_facebook_login_appeared")
            );
        }

        internal static void ModalCollectFacebookLoginCollectBtn()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_facebook_login_collect_bt")
            );
        }

        internal static void ModalCollectFacebookShareAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_facebook_share_appeared")
            );
        }

        internal static void ModalCollectFacebookShareCollectBtn()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_facebook_share_collect_bt")
            );
        }

        internal static void ModalCollectInviteAcceptedAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_invite_accepted_appeared")
            );
        }

        internal static void ModalCollectInviteAcceptedCollectBtn()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_collect_invite_accepted_collect_bt")
            );
        }

        /// <summary>
        /// Backend plus defaults; no parameters.
        /// </summary>
        internal static void RateQuestionAppeared()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_question_appeared")
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// Picks one of two private events from the boolean answer, so callers report the answer
        /// through a single entry point.
        /// </summary>
        internal static void RateQuestion(bool fun)
        {
            if (fun)
            {
                AnalyticsService.RateQuestionFun();
            } else {
                AnalyticsService.RateQuestionBoring();
            }
        }

        private static void RateQuestionFun()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_question_fun")
                    .ToBackend(true)
            );
        }

        private static void RateQuestionBoring()
        {
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("rate_question_boring")
                    .ToBackend(true)
            );
        }

        /// <summary>
        /// The origin string is sent under "origem"; backend included.
        /// </summary>
        internal static void ContactUs(string origem)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "origem", origem }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("contact_us", parameters)
                    .ToBackend(true)
            );
        }
        #endregion
        #region Hard Mode Experiment
        /// <summary>
        /// Reads the four cached values. The first read of an empty value triggers a load through
        /// the services; after that, the value reflects the last load until an Update method
        /// refreshes it. A typical parameter set is puzzle "42", track "1" plus the current locale
        /// and country code. Backend included.
        /// </summary>
        internal static void ModalHardModeAppeared()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "puzzle", ParametersCache.PuzzleNumber },
                { "track", ParametersCache.DificuldadeDoPuzzle },
                { "language", ParametersCache.Language },
                { "country", ParametersCache.Country }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_hard_mode_appeared", parameters)
                .ToBackend(true)
            );
        }

        /// <summary>
        /// Same four cached parameters as ModalHardModeAppeared under its own event name.
        /// </summary>
        internal static void ModalHardModeAppearedClicked()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "puzzle", ParametersCache.PuzzleNumber },
                { "track", ParametersCache.DificuldadeDoPuzzle },
                { "language", ParametersCache.Language },
                { "country", ParametersCache.Country }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("modal_hard_mode_appeared_clicked", parameters)
                .ToBackend(true)
            );
        }

        /// <summary>
        /// Same four cached parameters. "track" may still show the previous difficulty unless
        /// UpdateDificuldadeDoPuzzle ran after the switch.
        /// </summary>
        internal static void HardModeOn()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "puzzle", ParametersCache.PuzzleNumber },
                { "track", ParametersCache.DificuldadeDoPuzzle },
                { "language", ParametersCache.Language },
                { "country", ParametersCache.Country }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("hard_mode_on", parameters)
                .ToBackend(true)
            );
        }

        /// <summary>
        /// Same four cached parameters, with the same caveat about "track" as HardModeOn.
        /// </summary>
        internal static void HardModeOff()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "puzzle", ParametersCache.PuzzleNumber },
                { "track", ParametersCache.DificuldadeDoPuzzle },
                { "language", ParametersCache.Language },
                { "country", ParametersCache.Country }
            };
            AnalyticsService.TrackEvent(
                new AnalyticsEvent("hard_mode_off", parameters)
                .ToBackend(true)
            );
        }

        /// <summary>
        /// Same four cached parameters; backend included.
        /// </summary>
        internal static void HardModeDesistiu()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "puzzle", ParametersCache.PuzzleNumber },
                { "track", ParametersCache.DificuldadeDoPuzzle },
                { "language", ParametersCache.Language },
                { "country", ParametersCache.Country }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("hard_mode_desistiu", parameters)
                .ToBackend(true)
            );
        }

        /// <summary>
        /// The keyboard events reuse the hard-mode parameter set, so keyboard choice can be read
        /// alongside puzzle, difficulty, language and country.
        /// </summary>
        internal static void KeyboardAzerty()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "puzzle", ParametersCache.PuzzleNumber },
                { "track", ParametersCache.DificuldadeDoPuzzle },
                { "language", ParametersCache.Language },
                { "country", ParametersCache.Country }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("keyboard_azerty", parameters)
                .ToBackend(true)
            );
        }

        /// <summary>
        /// Same parameter set as KeyboardAzerty under its own event name.
        /// </summary>
        internal static void KeyboardQwerty()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "puzzle", ParametersCache.PuzzleNumber },
                { "track", ParametersCache.DificuldadeDoPuzzle },
                { "language", ParametersCache.Language },
                { "country", ParametersCache.Country }
            };

            AnalyticsService.TrackEvent(
                new AnalyticsEvent("keyboard_qwerty", parameters)
                .ToBackend(true)
            );
        }
        #endregion
    }
}
