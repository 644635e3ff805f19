/*
 * Exposes the Xamarin Insights API key as a public constant.
 */
using Xamarin;

namespace NordeRex.Android
{
    class XamarinInsights
    {
		public const string ApiKey = "YOUR_XAMARIN_INSIGHTS_API_KEY";
    }
}
