// Stands in for Xamarin.Insights (analytics): records what the app reports and sends nothing.
using System.Collections.Generic;
using Android.Content;

namespace Xamarin
{
    public static class Insights
    {
        public static bool IsInitialized { get; private set; }
        public static string ApiKey { get; private set; }
        /// <summary>Each tracked event with its data, in order.</summary>
        public static List<KeyValuePair<string, IDictionary<string, string>>> Tracked { get; } = new List<KeyValuePair<string, IDictionary<string, string>>>();

        public static void Initialize(string apiKey, Context context)
        {
            ApiKey = apiKey;
            IsInitialized = true;
        }

        public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
        {
            lock (Tracked) Tracked.Add(new KeyValuePair<string, IDictionary<string, string>>(trackIdentifier, table));
        }
    }
}
