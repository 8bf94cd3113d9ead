/*
 * Keeps a per-player PlayerDna record and per-puzzle DnaInfo counters, stored locally through
 * Session and synced with the Dna controller on the server. A small state machine, persisted
 * through UserDefaultsService so it survives restarts, follows the player leaving a puzzle scene
 * and coming back to it. The player can come back by resuming or by relaunching, and must do so
 * within the configured background limit. Answering within the answer limit after that return
 * increments the Googler counter for the puzzle. When a puzzle finishes, TrackPuzzleFinished saves
 * its counters and TrackDna posts them, or queues a ScheduledDnaInfoTrack when offline or on
 * failure. Each successful reply replaces the stored PlayerDna via RefreshDna.
 */
using System.Collections.Generic;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Util.Network;
using Velrolia.MiniJSON;
using LiteDB;
using System;
using UnityEngine;

namespace Velrolia.CodyCross.Service
{
    internal class DnaService : BaseService
    {
        /// <summary>
        /// Stored as an int in user defaults, so reordering these members would change the meaning
        /// of values already persisted. NORMAL is the reset state. BACK_FROM_GOOGLE is the only
        /// state in which TrackAnswer counts.
        /// </summary>
        private enum GooglerState
        {
            NORMAL,
            ON_BACKGROUND,
            BACK_FROM_GOOGLE,
            BOOTED_APP_AFTER_MINIMIZING
        }
        private static string CONTROLLER = "Dna";
        /// <summary>
        /// Static initializers run in textual order, so CONTROLLER is already set and these resolve
        /// to "Dna/Track" and "Dna/Get".
        /// </summary>
        private static string ACTION_TRACK = CONTROLLER + "/Track";
        private static string ACTION_GET = CONTROLLER + "/Get";

        /// <summary>
        /// Persisted as ticks. A negative stored value reads back as DateTime.MinValue, which makes
        /// any "Now minus timer" check exceed every configured limit.
        /// </summary>
        private static DateTime GooglerTimer
        {
            get
            {
                long time = UserDefaultsService.GetGooglerTimer();
                return time < 0 ? DateTime.MinValue : new DateTime(time);
            }
            set { UserDefaultsService.SetGooglerTimer(value.Ticks); }
        }
        /// <summary>
        /// Persisted rather than held in memory so that AppBoot can see an ON_BACKGROUND state left
        /// by the previous run of the app.
        /// </summary>
        private static GooglerState CurrentGoogleState
        {
            get { return (GooglerState)UserDefaultsService.GetGooglerState(); }
            set { UserDefaultsService.SetGooglerState((int)value); }
        }

        /// <summary>
        /// Kept as the Guid's string form and compared against puzzleId.ToString() in
        /// EnteredPuzzle. It is null after a reset, so no puzzle matches it.
        /// </summary>
        private static string PuzzleIdBeforeMinimize
        {
            get { return UserDefaultsService.GetLastPuzzleBeforeMinimize(); }
            set { UserDefaultsService.SetLastPuzzleBeforeMinimize(value); }
        }

        /// <summary>
        /// True only when a PlayerDna record is already stored locally.
        /// </summary>
        public static bool CheckLocal()
        {
            PlayerDna playerDna = Get();
            return playerDna != null;
        }

        /// <summary>
        /// Does nothing, and never calls back, when there is no local player. On an OK reply the
        /// first record becomes the new stored PlayerDna; otherwise the callback receives false.
        /// </summary>
        public static void Update(System.Action<bool> callback = null)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
                return;

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            Post(ACTION_GET, form, (Response response) =>
            {
                if (response != null && response.Ok)
                {
                    RefreshDna(new PlayerDna(response.Records[0].AsDictionary()));
                    if (callback != null)
                        callback(true);
                }
                else if (callback != null)
                {
                    callback(false);
                }
            }, 16);
        }

        public static PlayerDna Get()
        {
            PlayerDna playerDna;
            using (Session session = new Session())
            {
                PlayerDnaRepository playerDnaRepository = new PlayerDnaRepository(session);
                playerDna = playerDnaRepository.GetPlayerDna();
            }
            return playerDna;
        }

        /// <summary>
        /// Compares the five fields of the old and new records and sends an analytics event for
        /// each field that changed, tagged with the current language's local puzzle number. When
        /// nothing was stored before, no events are sent and the new record is just saved.
        /// </summary>
        public static void RefreshDna(PlayerDna newPlayerDna)
        {
            PlayerDna oldPlayerDna = Get();
            Language language = LanguageService.GetLanguage();
            int numeroDoPuzzle = PlayerService.CarregarProgressoLocal(language.Id).NumeroDoPuzzle;
            if (oldPlayerDna != null)
            {
				if (oldPlayerDna.Comprador != newPlayerDna.Comprador)
                    AnalyticsService.PlayerDnaComprador(newPlayerDna.Comprador, numeroDoPuzzle);
                if (oldPlayerDna.VeRwd != newPlayerDna.VeRwd)
                    AnalyticsService.PlayerDnaJaViuRewarded(Convert.ToInt32(newPlayerDna.VeRwd), numeroDoPuzzle);

                if (oldPlayerDna.VeInter != newPlayerDna.VeInter)
                    AnalyticsService.PlayerDnaVeInterstitial(Convert.ToInt32(newPlayerDna.VeInter), numeroDoPuzzle);

                if (oldPlayerDna.Assinante != newPlayerDna.Assinante)
                    AnalyticsService.PlayerDnaAssinante(newPlayerDna.Assinante, numeroDoPuzzle);
                if (oldPlayerDna.Googler != newPlayerDna.Googler)
                    AnalyticsService.PlayerDnaGoogler(Convert.ToInt32(newPlayerDna.Googler), numeroDoPuzzle);
            }
            using (Session session = new Session())
            {
                session.Save(newPlayerDna);
            }
        }

        /// <summary>
        /// If no DnaConfig is stored, a default one is created and saved so later calls reuse it.
        /// The value is read as seconds, e.g. TempoMaximoNoBackground of 90 gives 00:01:30.
        /// </summary>
        private static TimeSpan GetMaxBackgroundSeconds()
        {
            DnaConfig dnaConfig;
            using (Session session = new Session())
            {
                DnaConfigRepository dnaConfigRepository = new DnaConfigRepository(session);
                dnaConfig = dnaConfigRepository.Get();
                if (dnaConfig == null)
                {
                    dnaConfig = new DnaConfig();
                    session.Save(dnaConfig);
                }
            }
            return new TimeSpan(0, 0, dnaConfig.TempoMaximoNoBackground);
        }

        /// <summary>
        /// Same lookup-or-create as GetMaxBackgroundSeconds, but reads the answer window,
        /// TempoMaximoParaAcertarCifra, in seconds.
        /// </summary>
        private static TimeSpan GetMaxAnswerSeconds()
        {
            DnaConfig dnaConfig;
            using (Session session = new Session())
            {
                DnaConfigRepository dnaConfigRepository = new DnaConfigRepository(session);
                dnaConfig = dnaConfigRepository.Get();
                if (dnaConfig == null)
                {
                    dnaConfig = new DnaConfig();
                    session.Save(dnaConfig);
                }
            }
            return new TimeSpan(0, 0, dnaConfig.TempoMaximoParaAcertarCifra);
        }

        /// <summary>
        /// With no internet the info is queued immediately without a request. Otherwise two entries
        /// are posted: one with the Googler count, and one with tokens spent, token balance and
        /// puzzle number.
        /// </summary>
        private static void TrackDna(DnaInfo dnaInfo)
        {
            if (!InternetService.Instance.HasInternet())
            {
                ScheduleDnaInfoTracking(dnaInfo);
                return;
            }
            Player player = PlayerService.GetPlayer();
            List<Dictionary<string, string>> infos = new List<Dictionary<string, string>>
            {
                new Dictionary<string, string>
                {
                    {"dna", "gl"},
                    {"v", dnaInfo.GooglerCount.ToString()}
                },
                new Dictionary<string, string>
                {
                    {"dna","tg"},
                    {"v",dnaInfo.TokensSpent.ToString()},
                    {"st",dnaInfo.SaldoDeTokens.ToString()},
                    {"np",dnaInfo.NumeroPuzzle.ToString()}
                }
            };
            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("infos", infos);
            Post(ACTION_TRACK, form, (Response response) =>
            {
                if (response != null && response.Ok)
                {
                    RefreshDna(new PlayerDna(response.Records[0].AsDictionary()));
                    using (Session session = new Session())
                    {
                        // The local DnaInfo is deleted only after the server accepted it, so
                        // counters survive a failed request.
                        session.Delete<DnaInfo>(dnaInfo.PuzzleId);
                    }
                }
                else
                {
                    // A failed or empty reply re-queues the same info for TrackScheduledDnaInfos
                    // to retry.
                    ScheduleDnaInfoTracking(dnaInfo);
                }
            }, 16);
        }

        /// <summary>
        /// Loads the puzzle's DnaInfo by id, or starts a new one, then increments and saves it, so
        /// repeated calls accumulate on one record.
        /// </summary>
        private static void IncrementDnaGoogleCounter(Guid puzzleId)
        {
            using (Session session = new Session())
            {
                DnaInfo dna = session.Database.GetCollection<DnaInfo>().FindById(puzzleId);
                if (dna == null)
                {
                    dna = new DnaInfo(puzzleId);
                }
                dna.IncrementGooglerCount();
                session.Save(dna);
            }
        }

        /// <summary>
        /// Same load-or-create pattern as IncrementDnaGoogleCounter, applied to the tokens-spent
        /// count.
        /// </summary>
        private static void IncrementTokensSpent(Guid puzzleId)
        {
            using (Session session = new Session())
            {
                DnaInfo dna = session.Database.GetCollection<DnaInfo>().FindById(puzzleId);
                if (dna == null)
                {
                    dna = new DnaInfo(puzzleId);
                }
                dna.IncrementTokensSpentCount();
                session.Save(dna);
            }
        }

        private static void ScheduleDnaInfoTracking(DnaInfo dnaInfo)
        {
            using (Session session = new Session())
            {
                session.Save(new ScheduledDnaInfoTrack(dnaInfo));
            }
        }

        /// <summary>
        /// Every queued entry is deleted before any is resent. An entry that fails again therefore
        /// reappears only as the single new entry TrackDna schedules, rather than alongside its old
        /// copy.
        /// </summary>
        public static void TrackScheduledDnaInfos()
        {
            IEnumerable<ScheduledDnaInfoTrack> scheduledTracks;
            using (Session session = new Session())
            {
                ScheduledDnaInfoTrackRepository repository =
                    new ScheduledDnaInfoTrackRepository(session);
                scheduledTracks = repository.FindAll();
                foreach (ScheduledDnaInfoTrack scheduledTrack in scheduledTracks)
                {
                    if (scheduledTrack != null)
                        repository.Delete(scheduledTrack.Id);
                }
            }
            foreach (ScheduledDnaInfoTrack scheduledTrack in scheduledTracks)
            {
                if (scheduledTrack != null)
                    TrackDna(scheduledTrack.Info);
            }
        }


        /// <summary>
        /// On launch the tracking stays armed only if the previous run was minimized from a puzzle
        /// within the background limit. For example, with a 60-second limit, 40 seconds away arms
        /// it and 70 seconds resets it.
        /// </summary>
        public static void AppBoot()
        {
            if (CurrentGoogleState == GooglerState.ON_BACKGROUND &&
                (DateTime.Now - GooglerTimer) < GetMaxBackgroundSeconds())
            {
                CurrentGoogleState = GooglerState.BOOTED_APP_AFTER_MINIMIZING;
                return;
            }
            ResetGooglerState();
        }

        /// <summary>
        /// Completes the relaunch path only when the player re-enters the same, non-empty puzzle.
        /// The timer restarts so the answer window counts from re-entry; any other puzzle resets
        /// tracking.
        /// </summary>
        public static void EnteredPuzzle(Guid puzzleId)
        {
            if (CurrentGoogleState == GooglerState.BOOTED_APP_AFTER_MINIMIZING &&
                puzzleId.ToString().Equals(PuzzleIdBeforeMinimize) &&
                !Guid.Empty.Equals(puzzleId))
            {
                GooglerTimer = DateTime.Now;
                CurrentGoogleState = GooglerState.BACK_FROM_GOOGLE;
                return;
            }
            ResetGooglerState();
        }

        /// <summary>
        /// Overwrites any earlier state, so only the most recent minimize is tracked.
        /// </summary>
        public static void MinimizedFromPuzzleScene(Guid puzzleId)
        {
            GooglerTimer = DateTime.Now;
            CurrentGoogleState = GooglerState.ON_BACKGROUND;
            PuzzleIdBeforeMinimize = puzzleId.ToString();
        }

        /// <summary>
        /// The same time check as AppBoot, but a resume goes straight to BACK_FROM_GOOGLE with no
        /// puzzle id comparison, and the answer window starts now.
        /// </summary>
        public static void ResumedToPuzzleScene()
        {
            if (CurrentGoogleState == GooglerState.ON_BACKGROUND &&
                (DateTime.Now - GooglerTimer) < GetMaxBackgroundSeconds())
            {
                CurrentGoogleState = GooglerState.BACK_FROM_GOOGLE;
                GooglerTimer = DateTime.Now;
                return;
            }
            ResetGooglerState();
        }

        /// <summary>
        /// Counts only an answer given within the answer limit after returning. The state resets
        /// either way, so one trip away counts for at most one answer.
        /// </summary>
        public static void TrackAnswer(Guid puzzleId)
        {
            if (CurrentGoogleState == GooglerState.BACK_FROM_GOOGLE && (DateTime.Now - GooglerTimer) < GetMaxAnswerSeconds())
                IncrementDnaGoogleCounter(puzzleId);
            ResetGooglerState();
        }

        /// <summary>
        /// The reset means a power-up used after returning stops the next answer from counting as a
        /// Googler answer.
        /// </summary>
        public static void TrackPowerUpUsed(Guid puzzleId)
        {
            IncrementTokensSpent(puzzleId);
            ResetGooglerState();
        }

        /// <summary>
        /// Reuses an existing record so counts gathered during play are kept; the puzzle details
        /// passed in are always stored.
        /// </summary>
        public static void TrackPuzzleFinished(Guid puzzleId, bool packPuzzle, int puzzleNumber, int playerCoins)
        {
            DnaInfo dnaInfo;
            using (Session session = new Session())
            {
                DnaInfoRepository dnaInfoRepository = new DnaInfoRepository(session);
                // Searches all records by PuzzleId in memory, reusing the record the Increment
                // methods may have created during play.
                List<DnaInfo> list = dnaInfoRepository.FindAll();
                dnaInfo = list.Find(delegate (DnaInfo x)
                {
                    return x.PuzzleId == puzzleId;
                });
                if (dnaInfo == null)
                {
                    dnaInfo = new DnaInfo(puzzleId, packPuzzle, puzzleNumber, playerCoins);
                }
                else
                {
                    dnaInfo.PackPuzzle = packPuzzle;
                    dnaInfo.NumeroPuzzle = puzzleNumber;
                    dnaInfo.SaldoDeTokens = playerCoins;
                }
                session.Save(dnaInfo);
            }
            // Runs after the session is closed and sends the record just saved; TrackDna deletes
            // it locally only on success.
            TrackDna(dnaInfo);
        }

        private static void ResetGooglerState()
        {
            // Stores MinValue ticks (zero), so the elapsed-time checks in AppBoot,
            // ResumedToPuzzleScene and TrackAnswer all fail until a new minimize sets the timer.
            GooglerTimer = DateTime.MinValue;
            CurrentGoogleState = GooglerState.NORMAL;
            PuzzleIdBeforeMinimize = null;
        }
    }
}
