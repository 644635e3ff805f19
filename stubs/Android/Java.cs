// Stands in for Mono.Android's Java bindings: Java.Lang.Object (what adapters' GetItem returns) and
// Java.Util.Locale (the device language, read from the LANG environment variable).
using System;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language)
        {
            Language = language ?? "";
        }

        public string Language { get; }

        /// <summary>The device locale: "da_DK.UTF-8" gives "da"; no LANG (or C/POSIX) gives "".</summary>
        public static Locale Default
        {
            get
            {
                var lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                lang = lang.Split('_', '.', '@')[0].ToLowerInvariant();
                return new Locale(lang == "c" || lang == "posix" ? "" : lang);
            }
        }
    }
}
