/*
 * Records one day's fodder usage. On create it fills the labels and hint from the language helper.
 * The save button shows a progress dialog and then starts a background thread. That thread builds
 * a FodderUsage record from the picked date and the typed amount, stamps it with the farm and user
 * IDs from settings, and saves it. It then logs an analytics event with the amount and shows a
 * toast. Both branches of the thread dismiss the dialog themselves before they end.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using NordeRex.Android.Controls;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Xamarin;

namespace NordeRex.Android
{
	[global::Android.App.Activity (ScreenOrientation = ScreenOrientation.Portrait)]
	public class FodderUsageActivity : FlBaseActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.FodderUsageView);
			
			this.SetActionBarTitle(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("FodderUsage"), true);
			this.SetHelpOverlay(Helpers.OverlayHelper.GetOverlay(Helpers.OverlayHelper.HelpScreen.FodderUsage));

			var datePicker = FindViewById<FLDatePicker>(Resource.Id.datePicker);
			var dateLabel = FindViewById<TextView>(Resource.Id.dateLabel);
			var amountField = FindViewById<EditText>(Resource.Id.amountField);
			var amountLabel = FindViewById<TextView>(Resource.Id.amountLabel);
			var saveButton = FindViewById<Button>(Resource.Id.saveButton);

			amountLabel.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("FodderUsageKilo");
			dateLabel.Text = LanguageHelper.SharedHelper.GetText("Date");
			amountField.Hint = LanguageHelper.SharedHelper.GetText("FodderUsageTodaysTotal");
			saveButton.Text = LanguageHelper.SharedHelper.GetText("Save");

			// The save runs on a new thread so it does not block the UI thread; toasts from that
			// thread are posted back through RunOnUiThread.
			saveButton.Click += (e, f) => 
			{
				var dialog = ProgressDialog.Show (this, "", Core.Shared.Language.LanguageHelper.SharedHelper.GetText("Saving"), true);
				new System.Threading.Thread (new System.Threading.ThreadStart (delegate
					{
						FodderUsage feedUsage = FodderUsage.Create ();
						// Only the calendar date is kept, so a picker value of 14:30 on a given
						// day is stored as 00:00 on that day.
						feedUsage.CreatedOn = datePicker.SelectedDate.Date;
						// An amount that isn't a number toasts the error and saves nothing; a comma
						// is read as the decimal point, whatever the device's culture.
						decimal amount;
						if (!decimal.TryParse (amountField.Text.Replace (',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount))
						{
							RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Error"), ToastLength.Short).Show());
							dialog.Dismiss ();
							return;
						}
						feedUsage.Amount = amount;
						var settings = Settings.GetSettings ();
						feedUsage.FarmID = settings.FarmID;
						feedUsage.CreatedByUserID = settings.UserID;

						feedUsage.Save (Reachability.IsNordeRexReachable ());
						// The amount is sent to analytics as a string, formatted by
						// decimal.ToString in the device's current culture.
						Insights.Track ("Daily feed logged", new System.Collections.Generic.Dictionary<string, string> { { "Amount", feedUsage.Amount.ToString() } });
						RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show());
						dialog.Dismiss ();
					})).Start ();
			};
		}
	}
}
