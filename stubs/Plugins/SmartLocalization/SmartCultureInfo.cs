// Stand-in for the SmartLocalization plugin: a language that the game has text for.
namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        /// <summary>
        /// The code that names the language file, e.g. "en".
        /// </summary>
        public string languageCode;
        public string englishName;

        public SmartCultureInfo(string languageCode, string englishName)
        {
            this.languageCode = languageCode;
            this.englishName = englishName;
        }
    }
}
