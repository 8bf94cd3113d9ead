namespace Velrolia.CodyCross.Util.Device
{
    /// <summary>
    /// A device locale: Language "en", Country "US", Code "en_US".
    /// </summary>
    public class LocaleWrapper
    {
        public LocaleWrapper(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; private set; }
        public string Country { get; private set; }

        public string Code
        {
            get { return Language + "_" + Country; }
        }
    }
}
