/*
 * Shared formatting and sizing for the Android controls: dates rendered with Danish culture (empty
 * for null), the black-on-light-grey colours of the editable fields, and conversion from
 * density-independent units to pixels.
 */
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace NordeRex.Android.Helpers
{
	public class UIHelper
	{
		public static string DateToString(System.DateTime? date)
		{
			if (date.HasValue)
			{
				return date.Value.ToString("d. MMM. yyyy", CultureInfo.CreateSpecificCulture("da-DK")); 
			}
			return System.String.Empty;
		}

		public static string DateAndTimeToString(System.DateTime? date)
		{
			if (date.HasValue)
			{
				return date.Value.ToString("d. MMM. yyyy H:mm", CultureInfo.CreateSpecificCulture("da-DK")); 
			}
			return System.String.Empty;
		}

		public static readonly Color EditTextColor = Color.Black;

		public static readonly Color EditBackgroundColor = new Color(242, 242, 242);

		public static int ConvertDpToPixel(Context context, int dp)
		{
			float density = context.Resources.DisplayMetrics.Density;
			// Adding 0.5 before truncating rounds to the nearest pixel: 36 dp at density 2.625 is
			// 94.5, plus 0.5 gives 95 pixels.
			return (int)(dp * density + 0.5f);
		}
	}
}
