using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Util.Localizable
{
    /// <summary>
    /// Texts of the game in the current language, read from the server strings that
    /// ServerStringService stores. A key with no stored text, e.g. before the first download,
    /// reads as "[key]".
    /// </summary>
    public class Localizable
    {
        private static Localizable _instance;

        public static Localizable Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Localizable();
                    _instance.LoadTranslations();
                }
                return _instance;
            }
        }

        private string Locale;

        /// <summary>
        /// Reads the current language again; call it after the language changes.
        /// </summary>
        public void LoadTranslations()
        {
            Locale = LanguageService.GetLanguage().Locale;
        }

        public static string GetTranslation(string key)
        {
            ServerString serverString;
            using (var session = new Session())
            {
                serverString = new ServerStringRepository(session).GetServerString(key);
            }

            string translation;
            if (serverString != null && serverString.TranslatedValues != null && serverString.TranslatedValues.TryGetValue(Instance.Locale, out translation))
            {
                return translation;
            }
            return "[" + key + "]";
        }
    }
}
