/*
 * Syncs achievement state between the server and a local store. The list, track and claim calls
 * post the player token and, on success, hand the returned list to RefreshAchievements, which
 * shows notifications, numbers the items and replaces the whole local collection. Tracking
 * attempted offline, or rejected, is saved as a ScheduledAchievementTrack and later replayed one
 * entry at a time by TrackearAchievementsAgendados. Each local query opens its own short-lived
 * Session.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Network;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.DataMapper;
using Velrolia.MiniJSON;
using System;
using UnityEngine;

namespace Velrolia.CodyCross.Service
{
	public class AchievementService : BaseService
	{
		private static string CONTROLLER = "Achievement";

		private static string ACTION_LIST = CONTROLLER + "/List";
		private static string ACTION_TRACK = CONTROLLER + "/Track";
		private static string ACTION_CLAIM_REWARD = CONTROLLER + "/ClaimReward";

		public AchievementService()
		{
		}

		public static List<Achievement> ListLocal()
		{
			List<Achievement> list;
			using (Session session = new Session())
			{
				AchievementRepository repo = new AchievementRepository(session);
				list = repo.FindAll();
			}
			return list;
		}

		public static void DeleteAllAchievements()
		{
			DeleteAll<Achievement>();
		}

		/// <summary>
		/// Replaces the local list with the server's full list for the current language. Callback
		/// gets false when there is no player or the response is null or failed, and true once the
		/// store is rewritten.
		/// </summary>
		public static void Update(System.Action<bool> callback = null)
		{
			var player = PlayerService.GetPlayer();
			if (player == null)
			{
				if (callback != null) callback.Invoke(false);
				return;
			}

			var form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("androidLang", LanguageService.GetLanguage().Locale);

			Post(ACTION_LIST, form, delegate (Response response)
			{
				if (response != null && response.Ok)
				{
					List<Achievement> list = ParseRecords(response).Select(x => new Achievement(x)).ToList();
					RefreshAchievements(list);

					if (callback != null) callback.Invoke(true);
				}
				else
				{
					if (callback != null) callback.Invoke(false);
				}
			}, 16);
		}

		public static Achievement FindByIdentificador(string identificador)
		{
			Achievement achievement;
			using (Session session = new Session())
			{
				AchievementRepository repo = new AchievementRepository(session);
				achievement = repo.FindByIdentificador(identificador);
			}
			return achievement;
		}

		/// <summary>
		/// Always tracks achievement.puzzle. When local progress shows Mundo above 1, whatever
		/// GetMissingClaimableWorldAchievements returns for Mundo - 1 is appended; for example,
		/// Mundo 3 adds world 2's entries.
		/// </summary>
		public static void FinishPuzzle(Puzzle puzzle, System.Action<bool> callback)
		{
            var trackList = new List<string> { "achievement.puzzle" };

            var progresso = PlayerService.CarregarProgressoLocal(puzzle.Language);
            if (progresso.Mundo > 1) {
                var missingAchievements = GetMissingClaimableWorldAchievements(progresso.Mundo - 1);

                for (int i = 0; i < missingAchievements.Count; i++) {
                    trackList.Add(missingAchievements[i].Identificador);
                }
            }

			Track(trackList, callback);
        }

		/// <summary>
		/// Offline, the identifiers are queued and the method returns without invoking callback.
		/// Online, success refreshes the local list, and failure queues the identifiers before
		/// reporting false.
		/// </summary>
		private static void Track(List<string> raizesDosIdentificadores, System.Action<bool> callback)
		{
			if (!InternetService.Instance.HasInternet())
			{
				AgendarTrackingDeAchievement(raizesDosIdentificadores);
				return;
			}

			var player = PlayerService.GetPlayer();

			var form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("identificadores", (IList)raizesDosIdentificadores);

			Post(ACTION_TRACK, form, delegate (Response response)
			{
				if (response != null && response.Ok)
				{
					List<Achievement> list = ParseRecords(response).Select(x => new Achievement(x)).ToList();
					
					RefreshAchievements(list);
					callback(true);
				}
				else
				{
					AgendarTrackingDeAchievement(raizesDosIdentificadores);
					callback(false);
				}
			}, 16);
		}

		/// <summary>
		/// Record 0 of the reply holds both the updated achievement list and the player's state.
		/// Callback receives the entry whose Id matches achievementId, or null if the request
		/// failed or no entry matches.
		/// </summary>
		public static void ClaimReward(Guid achievementId, System.Action<Achievement> callback)
		{
			var player = PlayerService.GetPlayer();

			var form = new WWWForm();
			form.AddField("token", player.Token);
			form.AddField("achievement", achievementId);

			Post(ACTION_CLAIM_REWARD, form, delegate (Response response)
			{
				Achievement achievement = null;

				if (response != null && response.Ok)
				{
					var json = ParseRecord(response, 0);

					// achievement is set as a side effect inside Select; ToList forces the
					// enumeration before the callback reads it.
					var list = json["Achievements"].AsList().Select(x => {
						var a = new Achievement(x.AsDictionary());
						if (a.Id.Equals(achievementId))
						{
							achievement = a;
						}
						return a;
					}).ToList();

					var playerRefresh = new PlayerRefresh(json["Player"].AsDictionary());
					PlayerService.RefreshPlayer(playerRefresh, false);

					RefreshAchievements(list);
					callback(achievement);
				}
				else
				{
					callback(null);
				}
			}, 16);
		}

		/// <summary>
		/// Chains Track and then ClaimReward. It yields null when tracking fails, when the
		/// achievement is absent from the refreshed store, or when it is already claimed; offline,
		/// Track never calls back, so neither does this.
		/// </summary>
		public static void TrackAndClaimFacebookLogin(System.Action<Achievement> callback)
		{
			Track(new List<string> { "achievement.facebookconnect" }, delegate (bool success)
			{
				if (!success)
				{
					callback(null);
					return;
				}

				Achievement achievement = null;
				using (Session session = new Session())
				{
					AchievementRepository repo = new AchievementRepository(session);
					achievement = repo.FindByIdentificador("achievement.facebookconnect");
				}

				if (achievement == null || achievement.Claimed)
				{
					callback(null);
					return;
				}

				ClaimReward(achievement.Id, delegate(Achievement claimFacebookLoginAchv)
				{
					callback(claimFacebookLoginAchv);
				});
			});
		}

		/// <summary>
		/// Same chain as the login variant, for achievement.facebookshare.
		/// </summary>
		public static void TrackAndClaimFacebookShare(System.Action<Achievement> callback)
		{
			Track(new List<string> { "achievement.facebookshare" }, delegate (bool success)
			{
				if (!success)
				{
					callback(null);
					return;
				}

				Achievement achievement = null;
				using (Session session = new Session())
				{
					AchievementRepository repo = new AchievementRepository(session);
					achievement = repo.FindByIdentificador("achievement.facebookshare");
				}

				if (achievement == null || achievement.Claimed)
				{
					callback(null);
					return;
				}

				ClaimReward(achievement.Id, delegate (Achievement claimFacebookShareAchv)
				{
					callback(claimFacebookShareAchv);
				});
			});
		}

		/// <summary>
		/// Creates a new ScheduledAchievementTrack on each call, so repeated offline tracks queue
		/// as separate entries.
		/// </summary>
		private static void AgendarTrackingDeAchievement(List<string> raizesDosIdentificadores)
		{
			using (Session session = new Session())
			{
				ScheduledAchievementTrack agendamento = new ScheduledAchievementTrack(raizesDosIdentificadores);
				session.Save(agendamento);
			}
		}

		/// <summary>
		/// Deletes the first queued entry before sending it, so it is not sent twice; Track
		/// re-queues it on failure. Each success recurses to the next entry until none remain, and
		/// a failure ends the loop.
		/// </summary>
		public static void TrackearAchievementsAgendados()
		{
			ScheduledAchievementTrack agendamento = null;
			using (Session session = new Session())
			{
				var repo = new ScheduledAchievementTrackRepository(session);
				agendamento = repo.FindFirst();
				if (agendamento != null)
				{
					repo.Delete(agendamento.Id);
				}
			}

			if (agendamento == null)
			{
				return;
			}

			Track(agendamento.raizesDosIdentificadores, delegate(bool success) {
				if (success)
				{
					TrackearAchievementsAgendados();
				}
            });
		}

		/// <summary>
		/// Items flagged ShowNotification are reported to analytics, and all except the two
		/// Facebook achievements also get an on-screen notification. OrderId is the item's position
		/// in the server list, so the third item gets 2.
		/// </summary>
		private static List<Achievement> RefreshAchievements(List<Achievement> achievements)
		{
			var i = 0;
			foreach (var item in achievements)
			{
				if (item.ShowNotification)
				{
					AnalyticsService.AchievementEarned(item.Identificador);

					if (!item.Identificador.Equals("achievement.facebookconnect")
						&& !item.Identificador.Equals("achievement.facebookshare"))
					{
						Controller.Achievement.AchievementNotificationListController.Instance.ShowAchievement(item);
					}
				}
				item.OrderId = i;
				i++;
			}

			// Delete and save share one transaction so the replacement commits as a unit; any
			// local achievement absent from the server list is removed.
			using (Session session = new Session())
			{
				using (Transaction trx = session.BeginTransaction())
				{
					session.DeleteAll<Achievement>();
					session.SaveAll<Achievement>(achievements);
					trx.Commit();
				}
			}

			Controller.GameManager.Instance.UpdateMenuTopAchievements();
			return achievements;
		}

        /// <summary>
        /// World 0 returns an empty list without opening a session.
        /// </summary>
        public static List<Achievement> GetMissingClaimableWorldAchievements(int worldBeingCompleted) {
            if(worldBeingCompleted == 0) {
                return new List<Achievement>();
			}

            List<Achievement> achievements;
			using (Session session = new Session()) {
                AchievementRepository repo = new AchievementRepository(session);
                achievements = repo.GetMissingClaimableWorldAchievements(worldBeingCompleted);
			}
            return achievements;
		}

        public static int CountClaimableAchievements(int worldAmountForCurrentLanguage) {
			int count;
            using (Session session = new Session()) {
                var repo = new AchievementRepository(session);
                count = repo.CountClaimable(worldAmountForCurrentLanguage);
			}
            return count;
		}

		/// <summary>
		/// True when at least one achievement is stored locally; a null repository result gives
		/// false.
		/// </summary>
		public static bool CheckLocal()
		{
			IEnumerable<Achievement> list;
			using (Session session = new Session())
			{
				AchievementRepository repo = new AchievementRepository(session);
				list = repo.FindAll();
			}

			if (list != null && list.Count() > 0)
				return true;
			else
				return false;
		}
	}
}
