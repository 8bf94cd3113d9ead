/*
 * Keeps the local player, device settings and per-language puzzle progress in the local store
 * through Session and repositories, and keeps them in step with the backend through form posts
 * that carry the player's Token. Login fetches the backend player and compares it with the stored
 * one; a different account, once the user confirms, wipes the local entities and saves the new
 * player before analytics and restore steps run. Most backend answers carry a PlayerRefresh that
 * RefreshPlayer folds into the stored Player. Progress is loaded per language, changed locally,
 * pushed with a hash, and a changed version reported by the backend deletes worlds and puzzles and
 * restarts the game. Powerup consumptions that cannot reach the backend are stored as
 * ScheduledConsumable rows and sent again later in one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fabric.Crashlytics;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Util.Network;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Controller.Modal;

namespace Velrolia.CodyCross.Service
{
    /// <summary>
    /// All members are static, and the only static field is isRefreshingFriends; every other piece
    /// of state is read from or written to the local store or UserDefaultsService on each call, so
    /// results always reflect what was last saved.
    /// </summary>
    public class PlayerService : BaseService
    {
        /// <summary>
        /// Receives the local progress in every path that calls it: offline, after a failed
        /// request, or after a backend merge that left the version unchanged.
        /// </summary>
        public delegate void CarregarProgressoCallback(Progresso progresso);
        /// <summary>
        /// Receives true only after the backend confirmed the reset and the local store was
        /// rewritten; false when offline or when the request failed.
        /// </summary>
        public delegate void ResetarProgressoDelegate(Boolean ok);

        const string CONTROLLER = "Player";
        const string FACEBOOK_CONTROLLER = "Facebook";
        const string PRODUCT_CONTROLLER = "Product";

        /// <summary>
        /// Each action path is "Controller/Action", so this one resolves to "Player/login";
        /// CONTROLLER is also reused later as the key of the player sub-record inside some
        /// responses.
        /// </summary>
        const string ACTION_LOGIN = CONTROLLER + "/login";
        const string ACTION_APPABERTO = CONTROLLER + "/AppAberto";
        const string ACTION_PROGRESSO = CONTROLLER + "/Progresso";
        const string ACTION_SALVAR_PROGRESSO = CONTROLLER + "/SalvarProgresso";
        const string ACTION_RESETAR_PROGRESSO = CONTROLLER + "/ResetarProgresso";
        const string ACTION_CONSUME = CONTROLLER + "/Consume";
        const string ACTION_CONSUME_OFFLINE = CONTROLLER + "/ConsumeOffline";
        const string ACTION_ATUALIZAR_ALGORITMO_DE_PROPAGACAO = CONTROLLER + "/AtualizarAlgoritmoDePropagacao";
        const string ACTION_GET_ALGORITMO_DE_PROPAGACAO = CONTROLLER + "/GetAlgoritmoDePropagacao";
        const string ACTION_CLAIM_REWARD = CONTROLLER + "/ClaimReward";
        /// <summary>
        /// Purchases are posted to the Product controller, while the friend and invite actions
        /// below are posted to the Facebook controller.
        /// </summary>
        const string ACTION_PURCHASE = PRODUCT_CONTROLLER + "/Purchase";
        const string ACTION_SAVE_FACEBOOK_FRIENDS = FACEBOOK_CONTROLLER + "/Friends";
        const string ACTION_FACEBOOK_APPINVITE_REFRESH = FACEBOOK_CONTROLLER + "/AppInviteRefresh";
        const string ACTION_FACEBOOK_APPINVITE_ACCEPT = FACEBOOK_CONTROLLER + "/AppInviteAccept";
        const string ACTION_FACEBOOK_APPINVITE_CLAIM = FACEBOOK_CONTROLLER + "/AppInviteClaim";
        const string ACTION_RESPONDER_MODAL_FEEDBACK = CONTROLLER + "/ResponderModalFeedback";
        const string ACTION_GET_PUZZLE_SETTINGS = CONTROLLER + "/GetPuzzleSettings";

        /// <summary>
        /// Guards RefreshFacebookFriends so a second refresh is refused while a Facebook friends
        /// request is pending; it is cleared inside the Facebook callback, before the backend sync
        /// starts.
        /// </summary>
        private static Boolean isRefreshingFriends = false;

        /// <summary>
        /// Returns null when nothing is stored. Otherwise the stored player gets AjustarSaldo
        /// called with the count of pending scheduled powerups times PowerupPrice; this method does
        /// not save the adjusted player.
        /// </summary>
        public static Player GetPlayer()
        {
            Player player;
            using (Session session = new Session())
            {
                PlayerRepository playerRepository = new PlayerRepository(session);
                player = playerRepository.GetPlayer();
                ScheduledConsumableRepository scheduledConsumableRepository = new ScheduledConsumableRepository(session);
                int quantidadeDePowerupsAgendados = scheduledConsumableRepository.Count();
                GlobalSettingsRepository globalSettingsRepository = new GlobalSettingsRepository(session);
                GlobalSettings globalSettings = globalSettingsRepository.Get();
                if (player != null && globalSettings != null)
                {
                    // Example: 3 ScheduledConsumable rows and a PowerupPrice of 20 pass 60 to
                    // AjustarSaldo; when GlobalSettings is missing, the player is returned
                    // unadjusted.
                    player.AjustarSaldo(quantidadeDePowerupsAgendados * globalSettings.PowerupPrice);
                }
            }
            return player;
        }

        /// <summary>
        /// Loads the stored player, overwrites coins, buyer flag, reward and subscription fields
        /// from the refresh, optionally recomputes the subscription, saves, and then updates the
        /// two coin analytics flags kept in UserDefaults.
        /// </summary>
        public static Player RefreshPlayer(PlayerRefresh refresh, Boolean updateSubscription = false)
        {
            Player player;
            using (Session session = new Session())
            {
                PlayerRepository playerRepository = new PlayerRepository(session);
                player = playerRepository.GetPlayer();
                player.Refresh(
                    refresh.Coins, refresh.Buyer, refresh.NextReward, refresh.DailyRewardAmount,
                    refresh.SubscriptionExpiration, refresh.SubscriptionFreeTrialAvailable
                    );
                // Only Purchase passes true here; the other callers only copy fields from the
                // refresh.
                if (updateSubscription)
                {
                    player.UpdateSubscription();
                }
                session.Save(player);
            }
            if (player == null) return null;

            // The event fires when coins are under 10 and the flag is not set; the else branch
            // runs both when coins are 10 or more and when the flag was already set, and clears
            // the flag in both cases.
            if (player.Coins < 10 && !UserDefaultsService.GetTokensBelow10())
            {
                AnalyticsService.CoinsBelow10();
                UserDefaultsService.SetTokensBelow10(true);
            }
            else
            {
                UserDefaultsService.SetTokensBelow10(false);
            }

            // Same pattern for exactly zero coins: the event fires only when coins are 0 and the
            // flag is unset, and every other case clears the flag.
            if (player.Coins == 0 && !UserDefaultsService.GetZeroTokens())
            {
                AnalyticsService.ZeroCoins();
                UserDefaultsService.SetZeroTokens(true);
            }
            else
            {
                UserDefaultsService.SetZeroTokens(false);
            }

            return player;
        }

        /// <summary>
        /// Calls the player's own SetUltimoRefreshEraAssinante and saves. AppAberto later reads
        /// UltimoRefreshEraAssinante together with the expiration date to decide whether
        /// subscriptions must be restored.
        /// </summary>
        public static void SetUltimoRefreshEraAssinante()
        {
            using (Session session = new Session())
            {
                PlayerRepository playerRepository = new PlayerRepository(session);
                Player player = playerRepository.GetPlayer();
                player.SetUltimoRefreshEraAssinante();
                session.Save(player);
            }
        }

        /// <summary>
        /// Posts the Facebook token with device, push, country and AppsFlyer identifiers. On
        /// success it builds a Player from the record and compares it with the stored one. A
        /// different account id shows a confirmation modal before LoginFlow runs; a failed or null
        /// response calls callback(null, false).
        /// </summary>
        public static void Login(String facebookAccessToken, Action<Player, Boolean> callback)
        {
            AnalyticsService.CrashlyticsLog("[LOGIN] Login - Request");

            Country country = CountryService.GetCountry();
            Device device = GetDevice();
            // An empty or null token falls back to the saved one, which is how
            // FixLocalWithFirstLogin logs in without a fresh Facebook token.
            if (string.IsNullOrEmpty(facebookAccessToken))
                facebookAccessToken = UserDefaultsService.GetFacebookAt();

            WWWForm form = new WWWForm();
            form.AddField("fbAccessToken", facebookAccessToken);
            form.AddField("deviceId", device.Id);
            form.AddField("firebasePushId", device.FirebasePushId);
            form.AddField("country", country.CountryCode);
            form.AddField("appsflyerId", device.AppsflyerId);
            Post(ACTION_LOGIN, form, response =>
            {
                if (response != null && response.Ok)
                {
                    AnalyticsService.CrashlyticsLog("[LOGIN] Login - SUCCESS");

                    Player player = new Player(ParseRecord(response));
                    // Read before LoginFlow saves the new player, so the comparison is against the
                    // account that was on this device.
                    Player oldPlayer = GetPlayer();
                    if (oldPlayer != null && !oldPlayer.Id.Equals(player.Id))
                    {
                        // Hides the overlay before the modal is shown, because the flow pauses
                        // here until the user picks a button.
                        OverlayController.Instance.Hide("UNKNOWN");
                        AlertModalManager.Instance.ShowText(
                            modalIdentifier: "modal_will_lose_id_after_connect",
                            title: Localizable.GetTranslation("modal_will_lose_id_after_connect_title"),
                            contentText: Localizable.GetTranslation("modal_will_lose_id_after_connect"),
                            showBtnClose: false,
                            btn2Callback: modal =>
                            {
                                modal.Hide();
                                // Accepting continues with LoginFlow, which deletes all local data
                                // of the previous account.
                                LoginFlow(facebookAccessToken, oldPlayer, player, callback);
                            },
                            btn1Callback: modal =>
                            {
                                modal.Hide();
                                // Declining hides the modal and logs out of Facebook; in this
                                // branch the login callback is not invoked.
                                FacebookService.Logout(success =>
                                {
                                    
                                });
                            },
                            btn2Text: Localizable.GetTranslation("modal_restart_puzzle_left_button"),
                            btn1Text: Localizable.GetTranslation("modal_restart_puzzle_right_button")
                        );
                    }
                    else
                    {
                        // Runs without a prompt when nothing was stored yet or when the backend
                        // returned the same account.
                        LoginFlow(facebookAccessToken, oldPlayer, player, callback);
                    }
                }
                else
                {
                    AnalyticsService.CrashlyticsLog("[LOGIN] Login - FAILURE");

                    callback(null, false);
                }
            });
        }

        /// <summary>
        /// Saves the token, stores the player (replacing all local entities when the account
        /// changed), handles progress recovery diagnostics, registers the player id with analytics
        /// and history, restores subscriptions and checks app invites, then calls back with whether
        /// the player is new to this device.
        /// </summary>
        static void LoginFlow(string facebookAccessToken, Player oldPlayer, Player player, Action<Player, bool> callback)
        {
            UserDefaultsService.SetFacebookAt(facebookAccessToken);
            // Every local entity of the previous account is deleted and the new player saved
            // inside one transaction, so the store never holds a mix of the two accounts once it
            // commits.
            if (oldPlayer != null && !oldPlayer.Id.Equals(player.Id))
            {
                using (Session session = new Session())
                {
                    using (Transaction transaction = session.BeginTransaction())
                    {
                        session.DeleteAll<PackProgresso>();
                        session.DeleteAll<PackCollection>();
                        session.DeleteAll<Pack>();
                        session.DeleteAll<Player>();
                        session.DeleteAll<Progresso>();
                        session.DeleteAll<Puzzle>();
                        session.DeleteAll<Mundo>();
                        session.DeleteAll<Achievement>();
                        session.DeleteAll<ScheduledConsumable>();
                        session.DeleteAll<ScheduledAchievementTrack>();
                        session.DeleteAll<FacebookFriend>();
                        session.DeleteAll<Promo>();
                        session.DeleteAll<PlayerGrupoAB>();
                        session.DeleteAll<PlayerDna>();
                        session.Save(player);
                        transaction.Commit();
                    }
                }
                // These run after the commit because GetAlgoritmoDePropagacao and the other
                // updates read GetPlayer, which must already return the new account; the
                // difficulty goes back to UNKNOWN so CheckDificuldadeDoPuzzle reports false.
                ResetDificuldadeDoPuzzle();
                ProductService.UpdateProducts();
                AchievementService.Update(ok => { });
                GetAlgoritmoDePropagacao();
                PromoService.Update();
            }
            else
            {
                using (Session session = new Session())
                {
                    // Same account or first player on the device: the backend record is saved over
                    // the local one without touching other data.
                    session.Save(player);
                }
            }

            // No stored player although a login already happened on this device means local data
            // was lost; the block sends a progress_recover event and diagnostic logs before going
            // on.
            if (oldPlayer == null && UserDefaultsService.DidLoginOnce())
            {
                AnalyticsService.CrashlyticsCustomEvent("progress_recover", new Dictionary<string, object>()
                {
                    { "fb_login", (player.FacebookId != null && player.FacebookId != "").ToString() }
                });
                
                AnalyticsService.CrashlyticsLog("[PlayerService] is oldPlayer null? " + (oldPlayer == null));
                if (oldPlayer != null) AnalyticsService.CrashlyticsLog("[PlayerService] oldPlayer id: " + oldPlayer.Id);
                AnalyticsService.CrashlyticsLog("[PlayerService] player id: " + player.Id);
                AnalyticsService.CrashlyticsLog("[PlayerService] is facebookId null " + (player.FacebookId == null));

                AnalyticsService.CrashlyticsLog("[PlayerService] isfirstrun: " + UserDefaultsService.IsFirstRun());
                AnalyticsService.CrashlyticsLog("[PlayerService] last date played: " + UserDefaultsService.GetLastPlayedDate());
                AnalyticsService.CrashlyticsLog("[PlayerService] last opened version: " + UserDefaultsService.GetLastVersionOpened());
                // The log right after this call records whether execution continued past it.
                AnalyticsService.CrashlyticsCrash("progress_recover", "ProgressRecover", "");
                AnalyticsService.CrashlyticsLog("[PlayerService] Just returned from progress_recover");

                FacebookUser localFBUser = FacebookService.GetLocalUser();
                // When the backend knows a Facebook id but no local FacebookUser with an id
                // exists, the Facebook profile is fetched again.
                if (!string.IsNullOrEmpty(player.FacebookId) && (localFBUser == null || string.IsNullOrEmpty(localFBUser.Id)))
                {
                    AnalyticsService.CrashlyticsLog("[PlayerService] Recovering user facebook data");
                    FacebookService.GetUserData();
                }
            }

            // Set only after the recovery check above, so DidLoginOnce is false during the very
            // first login and no recovery event is sent then.
            UserDefaultsService.SetLoginOnce();

            AnalyticsService.SetPlayerId(player.Id);
            AnalyticsService.InitAppsFlyer(player.Id);
            AdicionarPlayerIdNoHistorico(player.Id);
            AnalyticsService.DeviceAnalytics();

            bool fbLoggedIn = !string.IsNullOrEmpty(player.FacebookId);
            Crashlytics.SetKeyValue("FacebookLoggedIn", fbLoggedIn.ToString());
            Crashlytics.SetKeyValue("FBIsLoggedIn", FacebookService.IsLoggedIn.ToString());

            GameManager.Instance.GetBillingUtil().RestoreSubscriptions();

            ShareService.CheckAppInvite(true);

            // Second argument is true when no player was stored or the account id changed, and
            // false for a repeat login of the same account.
            callback(player, oldPlayer == null || !oldPlayer.Id.Equals(player.Id));
        }

        /// <summary>
        /// Returns without calling callback when there is no stored player or no country. Otherwise
        /// it reports the app opening with device data, refreshes the player from the answer and,
        /// when a subscription looks lapsed, restores purchases before reporting.
        /// </summary>
        public static void AppAberto(Action<Boolean> callback = null)
        {
            Player player = GetPlayer();
            if (player == null) return;

            Country country = CountryService.GetCountry();
            if (country == null) return;

            Device device = GetDevice();

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("deviceId", device.Id);
            form.AddField("pushId", device.PushId);
            form.AddField("firebasePushId", device.FirebasePushId);
            form.AddField("country", country.CountryCode);
            form.AddField("appsflyerId", device.AppsflyerId);
            // The difficulty enum is sent as its integer value.
            form.AddField("dificuldadeDoPuzzle", (int)device.PuzzleDifficulty);
            Post(ACTION_APPABERTO, form, response =>
            {
                if (response != null && response.Ok)
                {
                    // Renovar informações do Player
                    PlayerRefresh refresh = new PlayerRefresh(ParseRecord(response));
                    // Reassigned so the check below uses the expiration date just returned by the
                    // backend rather than the stored one.
                    player = PlayerService.RefreshPlayer(refresh);
                    // Restaurar Subscriptions
                    if (player.SubscriptionExpirationDate < DateTime.Now && player.UltimoRefreshEraAssinante)
                    {
                        GameManager.Instance.GetBillingUtil().RestoreSubscriptions((ok) =>
                        {
                            if (!ok) GameManager.Instance.ShowConnectToValidateSubscriptionModal();

                            if (callback != null) callback(ok);
                        });
                    }
                    else
                    {
                        if (callback != null) callback(true);
                    }
                }
                else
                {
                    // Caso ficar offline: se subscriptionExpiredDate for expirado e último refresh for assinante, acende o modal
                    if (player.SubscriptionExpirationDate < DateTime.Now && player.UltimoRefreshEraAssinante)
                    {
                        GameManager.Instance.ShowConnectToValidateSubscriptionModal();
                    }
                    if (callback != null) callback(false);
                }
            });
        }

        /// <summary>
        /// Clears the Facebook link of the stored player, when one exists, and deletes all
        /// FacebookUser rows in one transaction, so it also works with no player stored.
        /// </summary>
        public static void LogoutLocalFacebook()
        {
            using (Session session = new Session())
            {
                PlayerRepository playerRepository = new PlayerRepository(session);
                Player player = playerRepository.GetPlayer();

                using (Transaction transaction = session.BeginTransaction())
                {
                    if (player != null)
                    {
                        player.FacebookLogout();
                        session.Save(player);
                    }

                    session.DeleteAll<FacebookUser>();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the stored device or creates one. A new device reuses the id saved in
        /// UserDefaults when present, otherwise Device() builds it, and it is saved at once so
        /// later calls find it; a saved id that is not a valid GUID makes new Guid throw
        /// FormatException.
        /// </summary>
        public static Device GetDevice()
        {
            Device device;
            using (Session session = new Session())
            {
                DeviceRepository deviceRepository = new DeviceRepository(session);
                device = deviceRepository.GetDevice();
                if (device == null)
                {
                    string savedDeviceId = UserDefaultsService.GetDeviceId();
                    if (string.IsNullOrEmpty(savedDeviceId)) device = new Device();
                    else device = new Device(new Guid(savedDeviceId));
                    session.Save(device);
                }
            }
            return device;
        }

        /// <summary>
        /// Like the other Update methods below, it reads the device, changes one field and saves
        /// only when the new value differs, so repeated calls with the same value do nothing.
        /// </summary>
        public static void UpdateFirebasePushId(String pushId)
        {
            Device device = GetDevice();
            if (device.FirebasePushId != pushId)
            {
                device.FirebasePushId = pushId;
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Same compare-then-save pattern for the AppsFlyer id that Login and AppAberto send to the
        /// backend.
        /// </summary>
        public static void UpdateAppsflyerId(String appsflyerId)
        {
            Device device = GetDevice();
            if (device.AppsflyerId != appsflyerId)
            {
                device.AppsflyerId = appsflyerId;
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Same compare-then-save pattern for the sound effects setting.
        /// </summary>
        public static void UpdateSoundsEfx(Boolean sounds)
        {
            Device device = GetDevice();
            if (device.Sounds != sounds)
            {
                device.Sounds = sounds;
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Same compare-then-save pattern for the music setting.
        /// </summary>
        public static void UpdateMusic(Boolean music)
        {
            Device device = GetDevice();
            if (device.Music != music)
            {
                device.Music = music;
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Besides saving, a changed layout sends one analytics event: "fr" in any letter case
        /// counts as Azerty, every other value as Qwerty. The argument must not be null when it
        /// differs from the stored value, because ToLower is called on it.
        /// </summary>
        public static void UpdatePreferedKeyboardLayout(String preferedKeyboardLayout)
        {
            Device device = GetDevice();
            if (device.PreferedKeyboardLayout != preferedKeyboardLayout)
            {
                device.PreferedKeyboardLayout = preferedKeyboardLayout;
                using (Session session = new Session())
                {
                    session.Save(device);
                }

                if (preferedKeyboardLayout.ToLower().Equals("fr"))
                {
                    AnalyticsService.KeyboardAzerty();
                }
                else
                {
                    AnalyticsService.KeyboardQwerty();
                }
            }
        }

        /// <summary>
        /// Same compare-then-save pattern for the skip-filled-slots setting.
        /// </summary>
        public static void UpdateSkipFilledSlot(Boolean skipFilledSlot)
        {
            Device device = GetDevice();
            if (device.SkipFilledSlots != skipFilledSlot)
            {
                device.SkipFilledSlots = skipFilledSlot;
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Same compare-then-save pattern for the erase-wrong-word setting.
        /// </summary>
        public static void UpdateEraseWrongWord(Boolean eraseWrongWord)
        {
            Device device = GetDevice();
            if (device.EraseWrongWord != eraseWrongWord)
            {
                device.EraseWrongWord = eraseWrongWord;
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Same compare-then-save pattern for the select-first-slot setting.
        /// </summary>
        public static void UpdateSelectFirstSlot(Boolean selectFirstSlot)
        {
            Device device = GetDevice();
            if (device.SelectFirstSlot != selectFirstSlot)
            {
                device.SelectFirstSlot = selectFirstSlot;
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Saves and sends the analytics update only when the difficulty actually changes;
        /// AppAberto later reports the stored value to the backend.
        /// </summary>
        public static void UpdateDificuldadeDoPuzzle(PuzzleDifficulty dificuldadeDoPuzzle)
        {
            Device device = GetDevice();
            if (device.PuzzleDifficulty != dificuldadeDoPuzzle)
            {
                device.PuzzleDifficulty = dificuldadeDoPuzzle;
                using (Session session = new Session())
                {
                    session.Save(device);
                }

                AnalyticsService.UpdateDificuldadeDoPuzzle();
            }
        }

        /// <summary>
        /// Unlike UpdateDificuldadeDoPuzzle it always saves and sends no analytics; LoginFlow calls
        /// it after an account switch.
        /// </summary>
        static void ResetDificuldadeDoPuzzle()
        {
            Device device = GetDevice();
            device.PuzzleDifficulty = PuzzleDifficulty.UNKNOWN;
            using (Session session = new Session())
            {
                session.Save(device);
            }
        }

        /// <summary>
        /// Returns without calling callback when no player is stored. On success the integer under
        /// "Dificuldade" is cast to PuzzleDifficulty and stored through UpdateDificuldadeDoPuzzle,
        /// which also sends analytics if the value changed.
        /// </summary>
        public static void GetPuzzleSettings(Action<Boolean> callback)
        {
            Player player = GetPlayer();
            if (player == null) return;

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            Post(ACTION_GET_PUZZLE_SETTINGS, form, response =>
            {
                if (response != null && response.Ok)
                {
                    Dictionary<string, object> settingsDictionary = ParseRecord(response);
                    // The record must contain "Dificuldade"; the enum cast accepts any integer
                    // without checking it.
                    PuzzleDifficulty dificuldade = (PuzzleDifficulty)settingsDictionary["Dificuldade"].AsInt();
                    UpdateDificuldadeDoPuzzle(dificuldade);
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }

        /**
         * Jogada guiada
         */

        public static void CompletarJogadaGuiada()
        {
            // Each guided-play method below saves the device only on the first completion, so
            // repeated calls cost nothing.
            Device device = GetDevice();
            if (!device.JogadaGuiadaCompleted)
            {
                device.CompletarJogadaGuiada();
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours, this step is guarded by MostrarJogadaGuiadaMapa being true rather
        /// than by a Completed flag being false.
        /// </summary>
        public static void CompletarJogadaGuiadaNoMapa()
        {
            Device device = GetDevice();
            if (device.MostrarJogadaGuiadaMapa)
            {
                device.CompletarJogadaGuiadaNoMapa();
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Marks the report-words guided step once, with the same check-then-save pattern.
        /// </summary>
        public static void CompletarJogadaGuiadaReportWords()
        {
            Device device = GetDevice();
            if (!device.JogadaGuiadaReportWordsCompleted)
            {
                device.CompletarJogadaGuiadaReportWords();
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Marks the next-clue arrow guided step once, with the same check-then-save pattern.
        /// </summary>
        public static void CompletarJogadaGuiadaSetaProximaCifra()
        {
            Device device = GetDevice();
            if (!device.JogadaGuiadaSetaProximaCifraCompleted)
            {
                device.CompletarJogadaGuiadaSetaProximaCifra();
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Marks the hint zoom guided step once, with the same check-then-save pattern.
        /// </summary>
        public static void CompletarJogadaGuiadaHintZoom()
        {
            Device device = GetDevice();
            if (!device.JogadaGuiadaHintZoomCompleted)
            {
                device.CompletarJogadaGuiadaHintZoom();
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Marks the PalavraMae guided step once, with the same check-then-save pattern.
        /// </summary>
        public static void CompletarJogadaGuiadaPalavraMae()
        {
            Device device = GetDevice();
            if (!device.JogadaGuiadaPalavraMaeCompleted)
            {
                device.CompletarJogadaGuiadaPalavraMae();
                using (Session session = new Session())
                {
                    session.Save(device);
                }
            }
        }

        /// <summary>
        /// Loads the local progress for the current language and returns it at once when offline.
        /// Online, it merges the backend progress into it and saves; when the merge reports a
        /// changed version, worlds and puzzles are deleted and the game restarts without calling
        /// callback.
        /// </summary>
        public static void CarregarProgresso(CarregarProgressoCallback callback)
        {
            Player player = GetPlayer();
            Language language = LanguageService.GetLanguage();
            Progresso progressoLocal = CarregarProgressoLocal(language.Id);
            if (!InternetService.Instance.HasInternet())
            {
                callback(progressoLocal);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("lang", language.Id);
            Post(ACTION_PROGRESSO, form, response =>
            {
                if (response != null && response.Ok)
                {
                    Progresso progressoBackend = new Progresso(ParseRecord(response));
                    // SincronizarComBackend changes progressoLocal in place and returns whether
                    // the version changed; the merged object is saved in both cases.
                    bool progressoAlterado = progressoLocal.SincronizarComBackend(progressoBackend);
                    using (Session session = new Session())
                    {
                        session.Save(progressoLocal);
                    }
                    if (progressoAlterado)
                    {
                        VersaoDoProgressoAlteradaVoltarParaHomeApagandoMundoEPuzzle();
                    }
                    else
                    {
                        callback(progressoLocal);
                    }
                }
                else
                {
                    callback(progressoLocal);
                }
            });
        }

        /// <summary>
        /// Advances the local progress of the world's language, marks a completed puzzle on the
        /// device, saves both in one transaction so they stay consistent, then sends analytics and
        /// pushes the progress to the backend.
        /// </summary>
        public static void SalvarProgresso(Mundo mundo, int indiceDoGrupo, int indiceDaFase)
        {
            Progresso progresso = CarregarProgressoLocal(mundo.Language);

            progresso.IncrementarProgresso(mundo, indiceDoGrupo, indiceDaFase);
            Device device = GetDevice();
            device.CompletePuzzle();

            using (Session session = new Session())
            {
                using (Transaction transaction = session.BeginTransaction())
                {
                    session.Save(device);
                    session.Save(progresso);
                    transaction.Commit();
                }
            }

            AnalyticsService.UpdateProgress();

            SincronizarProgressoComBackend();
        }

        /**
         * PRECISA DO INTERNET
         **/
        public static void SincronizarProgressoComBackend()
        {
            if (!InternetService.Instance.HasInternet()) return;

            Language language = LanguageService.GetLanguage();
            if (language == null) return;

            Player player = GetPlayer();
            if (player == null) return;

            // Concatenar as fases do grupo atual
            Progresso progressoLocal = CarregarProgressoLocal(language.Id);
            string fasesString = string.Empty;
            // Joins the phases with ";" and no trailing separator, e.g. phases 1, 2 and 3 give
            // "1;2;3".
            for (int t = 0; t < progressoLocal.Fases.Count(); t++)
            {
                fasesString += progressoLocal.Fases[t] + (t == progressoLocal.Fases.Count() - 1 ? string.Empty : ";");
            }
            // Time.time is seconds since the app started; the same string goes into both the hash
            // and the "ts" field, so the two always match.
            string ts = UnityEngine.Time.time.ToString();
            // Example hash input for phases 1, 2, 3: a space, the token, the language id, "fase=",
            // the Mundo value, "mundo:", ";1;2;3;", the ts string and the GrupoDeFases value,
            // concatenated in that order and MD5-hashed below.
            string toHash = " " + player.Token + language.Id + "fase=" + progressoLocal.Mundo + "mundo:" + String.Format(";{0};", fasesString) + ts + progressoLocal.GrupoDeFases;
            string hash = Util.Hash.MD5Helper.CalculateMD5Hash(toHash);

            // Fazer a chamada ao backend
            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("lang", language.Id);
            form.AddField("mundo", progressoLocal.Mundo);
            form.AddField("grupo", progressoLocal.GrupoDeFases);
            form.AddField("fases", progressoLocal.Fases);
            form.AddField("versao", progressoLocal.Versao);
            form.AddField("ts", ts);
            form.AddField("hsh", hash);

            Post(ACTION_SALVAR_PROGRESSO, form, response =>
            {
                if (response != null && response.Ok)
                {
                    Progresso progressoBackend = new Progresso(ParseRecord(response));
                    bool progressoAlterado = progressoLocal.SincronizarComBackend(progressoBackend);
                    using (Session session = new Session())
                    {
                        session.Save(progressoLocal);
                    }
                    // A changed version deletes worlds and puzzles and restarts, exactly as in
                    // CarregarProgresso.
                    if (progressoAlterado)
                    {
                        VersaoDoProgressoAlteradaVoltarParaHomeApagandoMundoEPuzzle();
                    }
                }
            });
        }

        /// <summary>
        /// Looks the progress up by language id; when none exists, a fresh Progresso for that
        /// language is returned without being saved, and callers save it.
        /// </summary>
        public static Progresso CarregarProgressoLocal(Guid language)
        {
            Progresso progresso = new Progresso();
            using (Session session = new Session())
            {
                ProgressoRepository progressoRepository = new ProgressoRepository(session);
                progresso = progressoRepository.Find(language);
            }
            if (progresso == null)
                progresso = new Progresso(language);

            return progresso;
        }

        /**
         * AO DETECTAR UMA REGRESSÃO DO PROGRESSO:
         * - Reiniciar o app levando o jogador para a Home
         * - Apagar versões do seu progresso antigas que estão salvas local
         * - Apagar as versões do mundo/puzzle (para forçar um download pesado para o novo progresso)
         **/
        private static void VersaoDoProgressoAlteradaVoltarParaHomeApagandoMundoEPuzzle()
        {
            // The deletion is committed before Restart so the restarted game finds no stored
            // worlds or puzzles to reuse.
            using (Session session = new Session())
            {
                using (Transaction transaction = session.BeginTransaction())
                {
                    // Históricos e progressos continuam, mas o mundo e o puzzle serão atualizados no restart
                    session.DeleteAll<Puzzle>();
                    session.DeleteAll<Mundo>();
                    transaction.Commit();
                }
            }

            // Reiniciar, levando para a Home
            GameManager.Instance.Restart();
        }

        /// <summary>
        /// Calls back false when offline. On success the current local progress gets Deletar, is
        /// synced with the reset record, and then worlds and puzzles are deleted and the reset
        /// record from the backend is what gets saved.
        /// </summary>
        public static void ResetarProgresso(ResetarProgressoDelegate callback)
        {
            Player player = GetPlayer();
            Language language = LanguageService.GetLanguage();

            if (!InternetService.Instance.HasInternet())
            {
                callback(false);
                return;
            }

            AnalyticsService.CrashlyticsLog("[PROGRESS] Reset Progress Call");
            
            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("lang", language.Id);
            Post(ACTION_RESETAR_PROGRESSO, form, response =>
            {
                if (response != null && response.Ok)
                {
                    AnalyticsService.CrashlyticsLog("[PROGRESS] Reset Progress SUCCESS");

                    Progresso progressoAtual = CarregarProgressoLocal(language.Id);
                    progressoAtual.Deletar();
                    Progresso progressoResetado = new Progresso(ParseRecord(response));
                    progressoAtual.SincronizarComBackend(progressoResetado);
                    using (Session session = new Session())
                    {
                        session.DeleteAll<Puzzle>();
                        session.DeleteAll<Mundo>();
                        session.Save(progressoResetado);
                    }
                    callback(true);
                }
                else
                {
                    AnalyticsService.CrashlyticsLog("[PROGRESS] Reset Progress FAILURE");

                    callback(false);
                }
            });
        }


        /// <summary>
        /// Spends one scheduled powerup online. It returns without calling back when there is no
        /// player and calls back false when offline or when consumeToken matches no
        /// ScheduledConsumable.
        /// </summary>
        public static void Consume(Guid puzzleId, Guid consumeToken, Action<Boolean> callback = null)
        {
            Player player = GetPlayer();
            if (player == null) return;

            if (!InternetService.Instance.HasInternet())
            {
                if (callback != null) callback(false);
                return;
            }

            ScheduledConsumable consumable = null;
            using (Session session = new Session())
            {
                ScheduledConsumableRepository scheduledConsumableRepository = new ScheduledConsumableRepository(session);
                consumable = scheduledConsumableRepository.FindById(consumeToken);
                // The row is deleted before the request, so a second call with the same token
                // finds nothing and calls back false.
                scheduledConsumableRepository.Delete(consumeToken);
            }
            if (consumable == null)
            {
                if (callback != null) callback(false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("puzzle", puzzleId);
            Post(ACTION_CONSUME, form, response =>
            {
                if (response != null && response.Ok)
                {
                    PlayerRefresh refresh = new PlayerRefresh(ParseRecord(response));
                    RefreshPlayer(refresh);

                    if (callback != null) callback(true);
                }
                else
                {
                    // On failure a new row is scheduled under a new id, not the old token;
                    // ConsumirPowerupsAgendados resends it later and GetPlayer counts it in the
                    // balance meanwhile.
                    AgendarConsumoDePowerup(puzzleId);

                    if (callback != null) callback(false);
                }
            });
        }

        /// <summary>
        /// Sends the store product id and receipt. The answer carries ComprouAlgo, a player
        /// sub-record and a Dna record; the player is refreshed with updateSubscription set,
        /// subscription analytics are sent by product id prefix, and the callback gets the product,
        /// whether the request worked and ComprouAlgo.
        /// </summary>
        public static void Purchase(UnityEngine.Purchasing.Product product, Action<UnityEngine.Purchasing.Product, Boolean, Boolean> callback = null)
        {
            Player player = GetPlayer();
            if (player == null) return;

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("playStoreProductId", product.definition.id);
            form.AddField("androidReceipt", product.receipt);
            Post(ACTION_PURCHASE, form, response =>
            {
                if (response != null && response.Ok)
                {
                    Dictionary<string, object> responseRecord = ParseRecord(response);

                    bool comprouAlgo = responseRecord["ComprouAlgo"].AsBoolean();
                    
                    // The player sub-record sits under the key "Player", the value of CONTROLLER.
                    PlayerRefresh refresh = new PlayerRefresh((Dictionary<string, object>)responseRecord[CONTROLLER]);
                    player = PlayerService.RefreshPlayer(refresh, true);
                    DnaService.RefreshDna(new PlayerDna((Dictionary<string, object>)responseRecord["Dna"]));

                    if (player.IsSubscriber())
                    {
                        string productId = product.definition.id;
                        // The trial-used flag is read for analytics before it is set to true, so
                        // the first weekly success reports the earlier stored value.
                        if (productId.StartsWith("codycross.subscription.weekly."))
                        {
                            AnalyticsService.SubscriptionWeeklySuccess(product.metadata.localizedPrice, product.metadata.isoCurrencyCode, UserDefaultsService.GetSubscriptionWeeklyTrialUsed());
                            UserDefaultsService.SetSubscriptionWeeklyTrialUsed(true);
                        }
                        else if (productId.StartsWith("codycross.subscription.monthly."))
                        {
                            AnalyticsService.SubscriptionMonthlySuccess(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                        }
                        else if (productId.StartsWith("codycross.subscription.annual."))
                        {
                            AnalyticsService.SubscriptionAnnualSuccess(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                        }
                    }

                    if (callback != null) callback(product, true, comprouAlgo);
                }
                else
                {
                    if (callback != null) callback(product, false, false);
                }
            }, 16);
        }

        /// <summary>
        /// Sends the chosen answer index and ignores the response; nothing is called back or
        /// stored.
        /// </summary>
        public static void ResponderModalFeedback(int indiceDaResposta)
        {
            Player player = GetPlayer();
            if (player == null) return;

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("resposta", indiceDaResposta);
            Post(ACTION_RESPONDER_MODAL_FEEDBACK, form, response =>
            {

            });
        }

        /// <summary>
        /// Saves a new ScheduledConsumable for the puzzle and returns its id; Consume takes that id
        /// as consumeToken.
        /// </summary>
        public static Guid AgendarConsumoDePowerup(Guid puzzleId)
        {
            Guid agendamentoId = Guid.Empty;
            using (Session session = new Session())
            {
                ScheduledConsumable consumable = new ScheduledConsumable(puzzleId);
                session.Save(consumable);
                agendamentoId = consumable.Id;
            }
            return agendamentoId;
        }
        /// <summary>
        /// Batch variant used when resending scheduled powerups fails; each id gets a new row with
        /// a new id.
        /// </summary>
        private static void AgendarConsumoDePowerups(List<Guid> puzzlesIds)
        {
            IEnumerable<ScheduledConsumable> scheduledConsumables = puzzlesIds.Select(id => new ScheduledConsumable(id));
            using (Session session = new Session())
            {
                session.SaveAll(scheduledConsumables);
            }
        }

        /// <summary>
        /// Calls back false with no player and true when nothing is scheduled. Otherwise every row
        /// is read and deleted before the post, and on failure the puzzle ids are scheduled again
        /// as new rows.
        /// </summary>
        public static void ConsumirPowerupsAgendados(Action<Boolean> callback = null)
        {
            Player player = GetPlayer();
            if (player == null)
            {
                if (callback != null) callback(false);
                return;
            }

            List<ScheduledConsumable> scheduledConsumables = null;
            using (Session session = new Session())
            {
                ScheduledConsumableRepository scheduledConsumableRepository = new ScheduledConsumableRepository(session);
                scheduledConsumables = scheduledConsumableRepository.FindAll();
                session.DeleteAll<ScheduledConsumable>();
            }
            if (scheduledConsumables == null || scheduledConsumables.Count == 0)
            {
                if (callback != null) callback(true);
                return;
            }

            // Duplicates are kept: two rows for the same puzzle put that puzzle id in the list
            // twice.
            List<Guid> scheduledPuzzleIds = new List<Guid>();
            for (int i = 0; i < scheduledConsumables.Count; i++)
            {
                scheduledPuzzleIds.Add(scheduledConsumables[i].Puzzle);
            }

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("puzzles", scheduledPuzzleIds);
            Post(ACTION_CONSUME_OFFLINE, form, response =>
            {
                if (response != null && response.Ok)
                {
                    PlayerRefresh refresh = new PlayerRefresh(ParseRecord(response));
                    RefreshPlayer(refresh);

                    if (callback != null) callback(true);
                }
                else
                {
                    AgendarConsumoDePowerups(scheduledPuzzleIds);

                    if (callback != null) callback(false);
                }
            });
        }

        /// <summary>
        /// Returns without calling back when no player is stored. On success the player sub-record
        /// refreshes the stored player and the amount under "Coins" is passed on; a failure calls
        /// back false with 0.
        /// </summary>
        public static void ClaimDailyReward(Action<Boolean, int> callback)
        {
            Player player = GetPlayer();
            if (player == null) return;

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            Post(ACTION_CLAIM_REWARD, form, response =>
            {
                bool ok = false;
                int dailyRewardAmount = 0;
                if (response != null && response.Ok)
                {
                    Dictionary<string, object> responseRecord = ParseRecord(response);
                    PlayerRefresh refresh = new PlayerRefresh(responseRecord[CONTROLLER].AsDictionary());
                    dailyRewardAmount = responseRecord["Coins"].AsInt();
                    RefreshPlayer(refresh);
                    ok = true;
                }
                callback(ok, dailyRewardAmount);
            });
        }

        /**
         * Algoritmo de propagação
         **/
        public static TestePropagacao GetTestePropagacao()
        {
            TestePropagacao testePropagacao;
            using (Session session = new Session())
            {
                TestePropagacaoRepository repository = new TestePropagacaoRepository(session);
                testePropagacao = repository.Get();
                if (testePropagacao == null)
                {
                    testePropagacao = new TestePropagacao();
                    session.Save(testePropagacao);
                }
            }
            return testePropagacao;
        }
        /// <summary>
        /// Returns silently offline. On success the first entry of response.Records, read as an
        /// integer, is passed to Atualizar and the record is saved.
        /// </summary>
        public static void GetAlgoritmoDePropagacao()
        {
            if (!InternetService.Instance.HasInternet()) return;

            Player player = GetPlayer();
            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            Post(ACTION_GET_ALGORITMO_DE_PROPAGACAO, form, response =>
            {
                if (response != null && response.Ok)
                {
                    TestePropagacao testePropagacao = GetTestePropagacao();
                    testePropagacao.Atualizar(response.Records[0].AsInt());
                    using (Session session = new Session())
                    {
                        session.Save(testePropagacao);
                    }
                }
            });
        }
        /// <summary>
        /// Sends the number of powerups spent; the answer holds the new index under
        /// Propagacao.IndiceAlgoritmoDePropagacao plus a player sub-record, and the player is
        /// refreshed before the test record is saved.
        /// </summary>
        public static void AtualizarAlgoritmoDePropagacao(int powerupsGastos)
        {
            if (!InternetService.Instance.HasInternet()) return;

            Player player = GetPlayer();
            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("powerupsGastos", powerupsGastos);
            Post(ACTION_ATUALIZAR_ALGORITMO_DE_PROPAGACAO, form, response =>
            {
                if (response != null && response.Ok)
                {
                    TestePropagacao testePropagacao = GetTestePropagacao();

                    Dictionary<string, object> responseRecord = ParseRecord(response);
                    testePropagacao.Atualizar(responseRecord["Propagacao"].AsDictionary()["IndiceAlgoritmoDePropagacao"].AsInt());
                    PlayerRefresh refresh = new PlayerRefresh(responseRecord[CONTROLLER].AsDictionary());
                    RefreshPlayer(refresh);

                    using (Session session = new Session())
                    {
                        session.Save(testePropagacao);
                    }
                }
            });
        }

        /**
         * Histórico de Identificadores enviados para o Backend
         **/
        public static HistoricoDeIdentificadores GetHistoricoDeIdentificadores()
        {
            // Reads the single history row under key 1; when absent, a new unsaved instance is
            // returned.
            using (Session session = new Session())
            {
                HistoricoDeIdentificadoresRepository repository = new HistoricoDeIdentificadoresRepository(session);
                HistoricoDeIdentificadores historico = repository.Find(1);
                if (historico == null)
                    historico = new HistoricoDeIdentificadores();
                return historico;
            }
        }
        /// <summary>
        /// Creates the key-1 history on first use and saves it with the player id added; LoginFlow
        /// calls it on every login.
        /// </summary>
        private static void AdicionarPlayerIdNoHistorico(Guid playerId)
        {
            using (Session session = new Session())
            {
                HistoricoDeIdentificadoresRepository repository = new HistoricoDeIdentificadoresRepository(session);
                HistoricoDeIdentificadores historico = repository.Find(1);
                if (historico == null)
                    historico = new HistoricoDeIdentificadores();
                historico.AdicionarIdentificador(playerId);
                session.Save(historico);
            }
        }

        /**
         * Histórico de Versões instaladas
         **/
        public static HistoricoDeVersoes GetHistoricoDeVersoes()
        {
            // Same key-1 lookup as the identifier history; an absent record gives a new unsaved
            // instance.
            using (Session session = new Session())
            {
                HistoricoDeVersoesRepository repository = new HistoricoDeVersoesRepository(session);
                HistoricoDeVersoes historico = repository.Find(1);
                if (historico == null)
                    historico = new HistoricoDeVersoes();
                return historico;
            }
        }
        public static void AdicionarVersaoNoHistorico()
        {
            // Adds Application.version only once: when it is already listed, the method returns
            // before saving anything.
            using (Session session = new Session())
            {
                HistoricoDeVersoesRepository repository = new HistoricoDeVersoesRepository(session);
                HistoricoDeVersoes historico = repository.Find(1);
                if (historico == null)
                    historico = new HistoricoDeVersoes();

                if (historico.Versoes.Contains(Application.version))
                    return;

                historico.AdicionarVersao(Application.version);
                session.Save(historico);
            }
        }

        /**
         * Friends
         **/
        public static int CountLocalFriends()
        {
            // Counts the cached friends that FacebookFriends last saved; no request is made.
            int friendsCount;
            using (Session session = new Session())
            {
                FacebookFriendRepository repository = new FacebookFriendRepository(session);
                friendsCount = repository.Count();
            }
            return friendsCount;
        }
        public static List<FacebookFriend> ListLocalFriends()
        {
            // Reads the cached friends list; both fallbacks in FacebookFriends return it.
            List<FacebookFriend> friends;
            using (Session session = new Session())
            {
                FacebookFriendRepository repository = new FacebookFriendRepository(session);
                friends = repository.FindAll();
            }
            return friends;
        }
        /**
         * Sincroniza os dados da lista do Facebook com o Backend:
         * - O Facebook retorna os detalhes do amigo
         * - O Backend retorna o progresso do amigo
         **/
        private static void FacebookFriends(List<object> facebookObjects, Action<List<FacebookFriend>> callback)
        {
            Player player = GetPlayer();
            Language language = LanguageService.GetLanguage();
            // A null Facebook list (for example after a Facebook error) or no connection gives the
            // cached list instead of a request.
            if (!InternetService.Instance.HasInternet() || facebookObjects == null)
            {
                List<FacebookFriend> friends = ListLocalFriends();
                callback(friends);
            }
            else
            {
                List<string> friendsFacebookIds = new List<string>();
                Dictionary<string, Dictionary<string, object>> facebookObjectsById = new Dictionary<string, Dictionary<string, object>>();
                foreach (object friendObj in facebookObjects)
                {
                    Dictionary<string, object> friend;
                    try
                    {
                        // Entries that are not string-keyed dictionaries are skipped.
                        friend = (Dictionary<string, object>)friendObj;
                    }
                    catch (InvalidCastException)
                    {
                        continue;
                    }
                    if (friend.ContainsKey("id") && friend["id"] != null && !friend["id"].Equals(string.Empty))
                    {
                        friendsFacebookIds.Add((string)friend["id"]);
                        // A repeated id keeps both copies in the id list, while the map keeps only
                        // the last object.
                        facebookObjectsById[(string)friend["id"]] = friend;
                    }
                }

                WWWForm form = new WWWForm();
                form.AddField("token", player.Token);
                form.AddField("facebookIds", friendsFacebookIds);
                form.AddField("lang", language.Id);
                Post(ACTION_SAVE_FACEBOOK_FRIENDS, form, response =>
                {
                    if (response != null && response.Ok)
                    {
                        List<FacebookFriend> requestFriends = new List<FacebookFriend>();
                        List<Dictionary<string, object>> friends = ParseRecords(response);
                        foreach (Dictionary<string, object> backendFriend in friends)
                        {
                            string facebookId = (string)backendFriend["FacebookId"];
                            // Every FacebookId the backend returns must be one of the ids sent; an
                            // unknown id makes the indexer throw KeyNotFoundException.
                            Dictionary<string, object> facebookObject = facebookObjectsById[facebookId];
                            requestFriends.Add(new FacebookFriend(backendFriend, facebookObject));
                        }
                        // Salvar em disco/cache
                        using (Session session = new Session())
                        {
                            // The whole cache is replaced inside one transaction, so readers see
                            // either the old list or the new one.
                            using (Transaction transaction = session.BeginTransaction())
                            {
                                session.DeleteAll<FacebookFriend>();
                                session.SaveAll(requestFriends);
                                transaction.Commit();
                            }
                        }
                        callback(requestFriends);
                    }
                    else
                    {
                        // Falha no request
                        List<FacebookFriend> friends = ListLocalFriends();
                        callback(friends);
                    }
                });
            }
        }
        /// <summary>
        /// Returns false without calling back when Facebook is not logged in or a refresh is
        /// already running, and true once the request has started; the callback gets either a
        /// friend list with a null error or a null list.
        /// </summary>
        public static bool RefreshFacebookFriends(Action<List<FacebookFriend>, object> callback)
        {
            if (!FacebookService.IsLoggedIn) return false;
            if (isRefreshingFriends) return false;
            isRefreshingFriends = true;
            FacebookService.GetUserFriends((friends, error) =>
            {
                // Cleared as soon as Facebook answers, so a new refresh may start while the
                // backend sync is still running.
                isRefreshingFriends = false;
                if (error != null) {
                    AnalyticsService.CrashlyticsLog("[FACEBOOK ERROR] Error retrieving friends: " + error);
                }

                FacebookFriends(friends, facebookFriends =>
                {
                    // Example: Facebook returns 5 friends but the result is empty, because the
                    // backend returned none or failed with an empty cache, so the callback gets
                    // null with Facebook's error, which may itself be null.
                    if (friends != null && facebookFriends.Count == 0)
                    {
                        // Se o retorno do Facebook foi com valores, mas backend retornou vazio, informar como erro  (retornar NULL) 
                        callback(null, error);
                    }
                    else
                    {
                        callback(facebookFriends, null);
                    }
                });
            });
            return true;
        }

        /*
         * Procura o Player local para todas as outras operações offline
         **/
        public static bool CheckLocal()
        {
            // True when a stored player exists; GetPlayer's balance adjustment does not affect the
            // result.
            Player player = GetPlayer();
            if (player == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs in with an empty token so Login falls back to the saved Facebook token; the
        /// callback gets true when a player came back. If the account differs and the user declines
        /// the modal, it is not called.
        /// </summary>
        public static void FixLocalWithFirstLogin(Action<bool> callback)
        {
            PlayerService.Login(string.Empty, (Player player, Boolean newPlayer) =>
            {
                callback(player != null);
            });
        }

        /// <summary>
        /// False only for UNKNOWN, for example right after ResetDificuldadeDoPuzzle runs during an
        /// account switch.
        /// </summary>
        public static bool CheckDificuldadeDoPuzzle()
        {
            Device device = GetDevice();
            if (device.PuzzleDifficulty == PuzzleDifficulty.UNKNOWN)
            {
                return false;
            }
            return true;
        }
    }
}
