/*
 * Reads the device's language code and feeds it to the shared LanguageHelper. An empty code falls
 * back to "en".
 */
using System;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android.Helpers
{
    public static class LocaleHelper
    {
        /**
         * Returns a 2-digit language code (e.g. da, en, de).
         **/
        public static string GetLocale()
        {
            var default_locale = "en";
            var current_locale = Java.Util.Locale.Default.Language;

            // An empty Language string leaves "en" in place; otherwise the code is lowercased.
            if (current_locale.Length > 0)
            {
                default_locale = current_locale.ToLower();
            }

            return default_locale;
        }

        public static void UpdateLocale()
        {
            // The locale is saved before SetLanguage is called, so the language is applied after
            // the new setting is stored.
            LanguageHelper.SaveLocaleSettings(LocaleHelper.GetLocale());
            LanguageHelper.SharedHelper.SetLanguage();
        }
    }
}
