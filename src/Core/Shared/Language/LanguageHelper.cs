/*
 * Chooses the display language from the saved Settings locale, holds it in a static field shared
 * by all instances, and turns text keys into strings.
 */
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Core.Shared.Language
{
    public class LanguageHelper
    {
        static Language _language;
        static LanguageHelper _helper;

        /// <summary>
        /// Created on first access and set from the locale at that moment; later locale changes
        /// need an explicit SetLanguage call.
        /// </summary>
        public static LanguageHelper SharedHelper
        {
            get
            {
                if (_helper == null)
                {
                    _helper = new LanguageHelper();
                    _helper.SetLanguage();
                }
                return _helper;
            }
        }

        public void SetLanguage()
        {
            var settings = Settings.GetSettings();
            string locale = settings.Locale;

            // Only exactly "da" selects Danish; any other value, including null or "en", gives
            // English.
            if (locale == "da")
            {
                _language = new Danish();
            }
            else
            {
                _language = new English();
            }     
        }

        public string GetText(string key)
        {
            return _language.LanguageDictionary[key];
        }

        public static void SaveLocaleSettings(string locale)
        {
            var settings = Settings.GetSettings();
            if (locale == "da")
            {
                settings.Locale = "da";
            }else
            {
                settings.Locale = "en";
            }
            settings.Save();
        }

    }
}
