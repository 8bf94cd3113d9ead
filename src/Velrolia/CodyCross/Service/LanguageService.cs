/*
 * Works out which language the game runs in and keeps the stored language list in step with the
 * server. GetLanguage is the central lookup: it reads the stored Language records and, if there
 * are none, builds a language from the device locale. SetLanguage, GetNumberOfWorlds, the pack and
 * hard-mode checks and UpdateLanguages all build on it. Each method opens its own Session to read
 * or write records. UpdateLanguages replaces every stored record in one transaction and copies the
 * Current flag across by Id, so the player's choice survives a refresh.
 */
using Velrolia.CodyCross.DataMapper;
using System;
using System.Linq;
using System.Collections.Generic;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;

namespace Velrolia.CodyCross.Service
{
	public class LanguageService : BaseService
	{
		static string CONTROLLER = "Language";
		static string ACTION_LIST = CONTROLLER + "/List";
		
		/// <summary>
		/// When records exist, the result is the first of these that is found: a record flagged
		/// Current, then one whose Locale equals the device language, then the Default one, then
		/// the first record. For example, with no Current flag, device language "fr" and stored en
		/// (Default) and fr, it returns fr.
		/// </summary>
		public static Language GetLanguage()
		{
			
			IEnumerable<Language> languages;
			
			using(Session session = new Session())
			{
				
				LanguageRepository repository = new LanguageRepository(session);
				
				languages = repository.FindAll();
				
			}
			
			// With no stored records, a new Language is built in memory and not saved. It is
			// flagged Current and picked from the device locale for pt, es, de, it, fr or nl; any
			// other locale gets English marked Default.
			if(languages == null || languages.Count() == 0)
			{
				if(DeviceInfo.GetLocale().Language.Equals("pt"))
				{
					return new Language{ Nome="Portuguese", Locale="pt", Default=false, Current=true};
				}
				else if(DeviceInfo.GetLocale().Language.Equals("es"))
				{
					return new Language{ Nome="Spanish", Locale="es", Default=false, Current=true};
				}
				else if(DeviceInfo.GetLocale().Language.Equals("de"))
				{
					return new Language{ Nome="Deutsch", Locale="de", Default=false, Current=true};
				}
				else if(DeviceInfo.GetLocale().Language.Equals("it"))
				{
					return new Language{ Nome="Italian", Locale="it", Default=false, Current=true};
				}
				else if(DeviceInfo.GetLocale().Language.Equals("fr"))
				{
					return new Language{ Nome="Français", Locale="fr", Default=false, Current=true};
				}
				else if(DeviceInfo.GetLocale().Language.Equals("nl"))
				{
					return new Language{ Nome="Dutch", Locale="nl", Default=false, Current=true};
				}
				return new Language{Nome="English", Locale="en", Default=true, Current=true};
			}
			else
			{
				Language current = languages.Where(l => l.Current).FirstOrDefault();
				if(current == null)
				{
					current = languages.Where(l => l.Locale.Equals(DeviceInfo.GetLocale().Language)).FirstOrDefault();
				}
				if(current == null)
				{
					current = languages.Where(l => l.Default).FirstOrDefault();
				}
				if(current == null)
				{
					current = languages.FirstOrDefault();
				}
				return current;
			}
			
		}
		
		/// <summary>
		/// Moves the Current flag from the language GetLanguage resolves to the given one. Both
		/// records are saved in a single transaction, so the two flags change together, and
		/// analytics is told only after the commit.
		/// </summary>
		public static void SetLanguage(Language newLanguage)
		{
			
			Language old = GetLanguage();
			old.Current = false;
			newLanguage.Current = true;
			
			using(Session session = new Session())
			{
				using(Transaction transaction = session.BeginTransaction())
				{
					session.Save(old);
					session.Save(newLanguage);
					transaction.Commit();
				}
			}
			AnalyticsService.UpdateLanguage();
		}
		
		public static IEnumerable<Language> List()
		{
			IEnumerable<Language> languages;
			using(Session session = new Session())
			{
				LanguageRepository repository = new LanguageRepository(session);
				languages = repository.FindAll();
			}
			return languages;
		}
		
		/// <summary>
		/// Maps the resolved locale to a fixed count, for example "de" gives 14 and any locale not
		/// listed gives 1. Each branch calls GetLanguage again, which reads storage again.
		/// </summary>
		public static int GetNumberOfWorlds() {
			
			if(
    			GetLanguage().Locale.Equals("en") 
    		) {
				return 28;
			} else if(
				GetLanguage().Locale.Equals("pt")
			) {
				return 25;
			} else if(
				GetLanguage().Locale.Equals("es")
			) {
				return 19;
			} else if(
				GetLanguage().Locale.Equals("de")
			) {
				return 14;
			} else if(
				GetLanguage().Locale.Equals("it")
			) {
				return 15;
			} else if(
				GetLanguage().Locale.Equals("fr")
			) {
				return 11;
			} else if(
				GetLanguage().Locale.Equals("nl")
			) {
				return 3;
			} else {
				return 1;
			}
			
		}
		
		/// <summary>
		/// Paid packs depend only on the locale being en or de.
		/// </summary>
		public static bool PacksPagosDisponiveis() {
			string[] languages = { "en", "de" };
			return languages.Contains(GetLanguage().Locale);
		}
		
		public static bool PacksPagosDisponiveisComGrupoAB() {
			// Also requires the player to be a subscriber or the A/B group to allow packs.
			return PacksPagosDisponiveis() && (PlayerService.GetPlayer().IsSubscriber() || GrupoABService.CanSeePacks());
		}
		
		/// <summary>
		/// Hard mode needs the A/B toggle first, then a HardModeEnabledCountries entry whose
		/// Language equals the current language's Id.
		/// </summary>
		public static bool HardModeAvailable()
		{
			if (!GrupoABService.CanSeeHardModeToggle()) {
				return false;
			}
			
			var lang = GetLanguage();
			GlobalSettings globalSettings = ConfigService.GetGlobalSettings();
			var country = CountryService.GetCountry();
			var langCountries = globalSettings.HardModeEnabledCountries
				.FirstOrDefault(x => x.Language == lang.Id);
			if (langCountries == null) {
				return false;
			}

			if (langCountries.Disabled.Contains(country.CountryCode)) {
				return false;
			}

			// A country on the Disabled list is always refused. An empty Enabled list allows every
			// other country; otherwise the country must be on it.
			return langCountries.Enabled.Count <= 0 || langCountries.Enabled.Contains(country.CountryCode);
		}
		
		public static void UpdateLanguages(Action<bool> callback = null)
		{
			
			// On a successful response the stored list is rebuilt and callback(true) runs. On a
			// null or failed response nothing is stored, and callback(false) runs if a callback
			// was given.
			Post(ACTION_LIST, null, response => {
				
				if(response != null && response.Ok)
				{
					
					// Read before DeleteAll, because GetLanguage reads the very records about to
					// be removed.
					Language current = LanguageService.GetLanguage();
					
					List<Language> languages = ParseRecords(response).Select(x => new Language(x)).ToList();
					
					foreach(var lang in languages) {
		    			if(current != null && current.Id == lang.Id) {
		    				lang.Current=true;
		    			}
		    		}
					
					using(Session session = new Session())
					{
						using(Transaction transaction = session.BeginTransaction())
						{
							session.DeleteAll<Language>();
							session.SaveAll<Language>(languages);
							transaction.Commit();
						}
					}
					
					if(callback != null) {
						callback(true);
					}
					
				}
				else if(callback != null)
				{
					callback(false);
				}
				
			}, 16);
		}
		
		/// <summary>
		/// Returns true when at least one Language record is stored locally.
		/// </summary>
		public static bool CheckLocal()
		{
			
			IEnumerable<Language> languages;
			
			using(Session session = new Session())
			{
				
				LanguageRepository repository = new LanguageRepository(session);
				
				languages = repository.FindAll();
				
			}

			if(languages == null || languages.Count() <= 0) {
				return false;
			}
			
			return true;
		}
	}
}
