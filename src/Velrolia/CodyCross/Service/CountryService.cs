/*
 * Manages the country list stored in the local database and which country is marked current.
 * GetCountry resolves the current country from the stored rows or from the device locale.
 * UpdateCountries downloads the list when UserDefaultsService says it is due or when forced,
 * replaces the stored rows, and keeps the current flag on the country with the matching code.
 * RequireUpdateCountries sets a flag that makes CheckLocal return false until the next successful
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Util.Device;
using UniRx;

namespace Velrolia.CodyCross.Service {
	public class CountryService : BaseService {
		#region Constants

		static string CONTROLLER = "country";
		static string ACTION_LIST = CONTROLLER + "/list";

		private static bool ShouldUpdateCountries = false;
		#endregion

		#region API
		/// <summary>
		/// Resolution order: the row flagged Current, then the row whose code equals the device
		/// locale's country, then an unsaved Country built from the locale. For example, with no
		/// Current row and locale country FR missing from the list, the result is a new Country
		/// with code and name FR.
		/// </summary>
		public static Country GetCountry() {
			Country country;

			using (var session = new Session())
			{
				var repo = new CountryRepository(session);
				var all = repo.FindAll();

				var locale = DeviceInfo.GetLocale().Country;
				if (all == null || all.Count() == 0) {
					var newCountry = new Country () {
						CountryCode = locale,
						Name = locale
					};

					country = newCountry;
					return newCountry;
				}

				country = all.Where(c => c.Current).FirstOrDefault();
				if (country == null) {
					country = all.Where(c => c.CountryCode.Equals(locale)).FirstOrDefault();
				}
				if (country == null) {
					country = new Country () {
						CountryCode = locale,
						Name = locale
					};
				}
			}

			return country;
		}

		public static IEnumerable<Country> List() {
			IEnumerable<Country> countries;

			using (var session = new Session()) {
				var repo = new CountryRepository (session);
				countries = repo.FindAll ();
			}

			return countries;
		}

		/// <summary>
		/// The previous current country is unflagged and the new one flagged, both saved in one
		/// transaction before analytics is told of the change.
		/// </summary>
		public static void SetCurrentCountry(Country newCountry) {
			Country currentOldCountry = GetCountry ();
			currentOldCountry.Current = false;

			newCountry.Current = true;

			using (var session = new Session()) {
				using (var transaction = session.BeginTransaction()) {
					session.Save (currentOldCountry);
					session.Save (newCountry);

					transaction.Commit ();
				}
			}

			AnalyticsService.UpdateCountry ();
		}

		public static void RequireUpdateCountries() {
			ShouldUpdateCountries = true;
			UserDefaultsService.SetMinTimeForUpdateCountries ();
		}

		public static void ForceUpdateCountries(Action<bool> callback = null) {
			UpdateCountries (callback, true);
		}

		/// <summary>
		/// When an update is not due and not forced, the callback gets true at once and no request
		/// is sent.
		/// </summary>
		public static void UpdateCountries(Action<bool> callback = null, bool forceUpdate = false) {
			bool shouldUpdate = UserDefaultsService.ShouldUpdateCountries() || forceUpdate;
			if (!shouldUpdate) {
				if(callback != null) {
					callback(true);
				}

				return;
			}

			CountryService.Post(ACTION_LIST, null, response => {
				if(response != null && response.Ok) {
					var currentCountry = CountryService.GetCountry();
					// Stays -1 in the error log when the failure happens before the list is
					// counted.
					int countryCount = -1;
					// Parsing and replacing the table run off the main thread; the success and
					// error handlers run back on the main thread.
					Observable.ObserveOnMainThread(Observable.Start(() => {
						var countries = CountryService.ParseRecords(response).Select((countryJson) => {
							var country = new Country(countryJson);
							// The current flag is carried over by country code, so the chosen
							// country stays current after the list is replaced.
							if(currentCountry != null && currentCountry.CountryCode == country.CountryCode) {
								country.Current = true;
							}
							return country;
						}).ToList();
						countryCount = countries.Count();

						using (var session = new Session()) {
							using (var transaction = session.BeginTransaction()) {
								session.DeleteAll<Country>();
								session.SaveAll(countries);
								transaction.Commit();
							}
						}
					})).Subscribe(x => {
						// The update time is stored and the flag cleared only after a successful
						// write. The error handler logs and reports the exception and does not
						// call the callback.
						UserDefaultsService.SetTimeForUpdateCountries();
						ShouldUpdateCountries = false;
						if(callback != null) {
							callback(true);
						}
					}, exception => {
						AnalyticsService.CrashlyticsLog("[OBSERVABLE EXCEPTION] Something went wrong in the CountryService UpdateCountries observable.");
						AnalyticsService.CrashlyticsLog("[OBSERVABLE EXCEPTION]  - currentCountry: " + currentCountry + "; countries count: " + countryCount + " callback null? " + (callback == null));
						AnalyticsService.CrashlyticsCrash(exception);
					});
				} else {
					if(callback != null) {
						callback(false);
					}
				}
			});
		}

		public static bool CheckLocal() {
			IEnumerable<Country> list;

			using (var session = new Session()) {
				var repo = new CountryRepository(session);
				list = repo.FindAll();
			}

			// Returns false when no rows are stored, or when RequireUpdateCountries has been
			// called since the last successful update.
			if (list == null || list.Count() <= 0 || (ShouldUpdateCountries == true)) {
				return false;
			}

			return true;
		}
		#endregion
	}
}
