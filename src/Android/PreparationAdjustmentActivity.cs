/*
 * Edits the usage or waste amount of one preparation. It is opened with intent extras that give
 * the mode, ID, name, current amount and unit. Those extras are copied into a PreparationModel,
 * which sets the title and help overlay and prefills the form. Save does not write any data
 * itself. It parses the amount and hands mode, ID, amount and the picked date (as ticks) back to
 * the calling activity through SetResult, then finishes.
 */
using System;
using Android.Content;
using Android.OS;
using NordeRex.Core.Shared.DAL.Model;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Android.Views;
using NordeRex.Android.ViewModels;
using NordeRex.Android.Controls;

namespace NordeRex.Android
{
	[global::Android.App.Activity (ScreenOrientation = ScreenOrientation.Portrait)]
	public class PreparationAdjustmentActivity : FlBaseActivity
	{
		/// <summary>
		/// Holds the values read from the intent extras for the whole life of the screen; the save
		/// handler reads its ID and Mode.
		/// </summary>
		private PreparationModel _preparationModel;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate(bundle);
			this._preparationModel = new PreparationModel();

			// Any Mode value other than Waste's, including a missing extra (the default -1), falls
			// through to Stock mode.
			if (Intent.GetIntExtra("Mode", -1) == (int)PreparationModel.AdjustMode.Waste) 
			{
				_preparationModel.Mode = PreparationModel.AdjustMode.Waste;
				SetActionBarTitle(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("RegisterPreparationWaste"), false);
				this.SetHelpOverlay(Helpers.OverlayHelper.GetOverlay(Helpers.OverlayHelper.HelpScreen.RegisterPreparationWaste));
			}
			else
			{
				_preparationModel.Mode = PreparationModel.AdjustMode.Stock;
				SetActionBarTitle(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("RegisterPreparationUsage"), false);
				this.SetHelpOverlay(Helpers.OverlayHelper.GetOverlay(Helpers.OverlayHelper.HelpScreen.RegisterPreparationUsage));
			}
			
			// A missing ID becomes -1, which the save handler treats as "no preparation" and
			// ignores clicks. A missing amount becomes -9999.
			_preparationModel.ID = Intent.GetIntExtra("FarmPreparationID", -1);
			_preparationModel.Name = Intent.GetStringExtra("FarmPreparationName");
			_preparationModel.Amount = Intent.GetDoubleExtra("FarmPreparationAmount", -9999);
			_preparationModel.Unit = Intent.GetStringExtra("FarmPreparationUnit");

			SetContentView(Resource.Layout.PreparationAdjustment);

			var preparationName = FindViewById<TextView>(Resource.Id.pa_preparationName);
			var preparationLabel = FindViewById<TextView>(Resource.Id.pa_preparationLabelText);

            EditText amountField = FindViewById<EditText>(Resource.Id.pa_usageField);
			
			var preparationUnit = FindViewById<TextView>(Resource.Id.pa_prepUnit);
           	var amountLabel = FindViewById<TextView>(Resource.Id.pa_amountLabelText);

            Button saveButton = FindViewById<Button>(Resource.Id.pa_SaveButton);

			var dateLabel = FindViewById<TextView>(Resource.Id.pa_dateLabelText);
			var dateField = FindViewById<FLDatePicker>(Resource.Id.pa_datePicker);

			preparationLabel.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("Preparation");
			amountLabel.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("AboutAmount");
			dateLabel.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("Date");
			saveButton.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("Save");

            // Names longer than 25 characters are cut to their first 25 characters plus "...", so
            // a 30-character name is shown as 28 characters.
            string name = _preparationModel.Name;
            if (name.Length > 25)
            {
                name = name.Remove(25) + "...";
            }

            preparationName.Text = name;
			preparationUnit.Text = _preparationModel.Unit;
			
			// Stock mode prefills the current amount for editing; waste mode starts at zero
			// because the user enters a new quantity.
			if (_preparationModel.Mode == PreparationModel.AdjustMode.Stock) 
				amountField.Text = _preparationModel.Amount.ToString ();
			else
				amountField.Text = "0";

            // The default date is today at 12:00 local time. The caller receives this value's
            // Ticks.
            dateField.SelectedDate = DateTime.Now.Date.AddHours(12);
            
            saveButton.Click += (e, f) =>
            {
                // Without a valid preparation ID the click does nothing and gives no feedback.
                if (_preparationModel.ID > -1)
                {
					decimal preparationAmount = -1;

					// A comma is read as the decimal point, so "2,5" parses to 2.5. Text that
					// still fails to parse shows an error toast and keeps the screen open.
					if (Decimal.TryParse (amountField.Text.Replace (',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out preparationAmount))
					{
						Intent result = new Intent (this, typeof(PreparationSelectListActivity));
						result.PutExtra ("Mode", (int)_preparationModel.Mode);
						result.PutExtra ("FarmPreparationID", _preparationModel.ID);
						// The amount goes back as a double, the same type this screen read the
						// incoming amount as.
						result.PutExtra ("FarmPreparationAmount", (double)preparationAmount);
						result.PutExtra ("FarmPreparationDate", dateField.SelectedDate.Ticks);

						// SetResult must come before Finish so the caller receives Result.Ok with
						// these extras.
						this.SetResult (Result.Ok, result);
						Finish ();
					} 
					else 
					{
						Toast.MakeText (this, Core.Shared.Language.LanguageHelper.SharedHelper.GetText ("Error"), ToastLength.Short).Show ();
					}
                }
            };
		}
	}
}
