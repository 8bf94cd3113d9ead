/*
 * Reads and refreshes three config objects from the server (global settings, ad config and DNA
 * config), each stored as a row in the local database. UpdateGlobalSettings posts to the Config
 * action and replaces all three rows under one transaction. CheckLocal reports whether all three
 * rows are present, and CheckVersion shows a forced-update dialog when the server requires it.
 */
using System;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.MiniJSON;
using UnityEngine;

namespace Velrolia.CodyCross.Service {
	public class ConfigService : BaseService {
		#region Constants

		static string CONTROLLER = "Config";
		static string ACTION_GLOBAL_SETTINGS = CONTROLLER;
		static string ACTION_CHECK_VERSION = CONTROLLER + "/CheckVersion";

		#endregion

		#region API
		public static GlobalSettings GetGlobalSettings() {
			GlobalSettings globalSettings;

			using (var session = new Session()) {
				var globalSettingsRepo = new GlobalSettingsRepository(session);
				globalSettings = globalSettingsRepo.Get();
			}

			return globalSettings;
		}

		public static AdConfig GetAdConfig() {
			AdConfig adConfig;

			using (var session = new Session()) {
				var adConfigRepo = new AdConfigRepository(session);
				adConfig = adConfigRepo.Get();
			}

			return adConfig;
		}

		public static DnaConfig GetDnaConfig() {
			DnaConfig dnaConfig;

			using (var session = new Session()) {
				var dnaConfigRepo = new DnaConfigRepository(session);
				dnaConfig = dnaConfigRepo.Get();
			}

			return dnaConfig;
		}

		/// <summary>
		/// Reads the Global, Ad and Dna sections of the first record. callback(false) covers both a
		/// null response and a response that is not Ok.
		/// </summary>
		public static void UpdateGlobalSettings(Action<bool> callback = null) {
			ConfigService.Post(ACTION_GLOBAL_SETTINGS, null, response => {
				if (response != null && response.Ok) {
					var record = ConfigService.ParseRecord(response);

					var global = new GlobalSettings(record["Global"].AsDictionary());
					var ad = new AdConfig(record["Ad"].AsDictionary());
					var dna = new DnaConfig(record["Dna"].AsDictionary());

					using (var session = new Session()) {
						// All three tables are cleared and refilled under one transaction, which
						// is committed only after every save.
						using (var transaction = session.BeginTransaction()) {
							session.DeleteAll<GlobalSettings>();
							session.DeleteAll<AdConfig>();
							session.DeleteAll<DnaConfig>();

							session.Save(global);
							session.Save(ad);
							session.Save(dna);

							transaction.Commit();
						}
					}

					if (callback != null) {
						callback(true);
					}
				} else {
					if (callback != null) {
						callback(false);
					}
				}
			});
		}

		/// <summary>
		/// Does nothing on failure. When MustUpdate is true it shows the modal with the server's
		/// message, and the modal's button hides it and opens the store listing.
		/// </summary>
		public static void CheckVersion() {
			ConfigService.Post(ACTION_CHECK_VERSION, null, response => {
				if (response != null && response.Ok) {
					var checkVersion = new CheckVersion(ConfigService.ParseRecord(response));
					if (checkVersion.MustUpdate) {
						AlertModalManager.Instance.ShowText("force_update", "CodyCross", checkVersion.Message, null, true, false, 0, false,
							new Action<AlertModalController>(modal => {
								modal.Hide();
								Application.OpenURL("market://details?id=com.velrolia.cody");
							}),
							null, null, "Update");
					}
				}
			});
		}

		/// <summary>
		/// Returns true only when each of the three config rows exists.
		/// </summary>
		public static bool CheckLocal() {
			if (GetGlobalSettings() == null) {
				return false;
			}
			var ad = GetAdConfig();
			if (ad == null) {
				return false;
			}
			var dna = GetDnaConfig();
			if (dna == null) {
				return false;
			}

			return true;
		}
		#endregion
	}
}
