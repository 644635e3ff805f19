using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Util;
using Android.Graphics;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using System.Threading;
using NordeRex.Core.Shared.Webservice;
using NordeRex.Android.Controls;
using NordeRex.Core.Shared.Language;
using NordeRex.Android.Helpers;

namespace NordeRex.Android
{
	[Activity (ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class CreateTreatmentActivity : FlBaseActivity
	{
		private FLDatePicker _datePicker;
		private FLDiagnosePicker _diagnosePicker;
		private FLAnimalTypePicker _animalTypePicker;
		private FLGenderSelector _genderSelector;
		private FLLocationBar _locationBar;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.CreateTreatment);

			SetActionBarTitle (LanguageHelper.SharedHelper.GetText("RegisterTreatment"), true);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.RegisterTreatment));

			_datePicker = FindViewById<FLDatePicker> (Resource.Id.datePicker);
			_diagnosePicker = FindViewById<FLDiagnosePicker> (Resource.Id.diagnosePicker);
			_animalTypePicker = FindViewById<FLAnimalTypePicker> (Resource.Id.animalTypePicker);
			_genderSelector = FindViewById<FLGenderSelector> (Resource.Id.genderSelector);
			_locationBar = FindViewById<FLLocationBar> (Resource.Id.locationView);

			var login = FindViewById<Button> (Resource.Id.loginButton);
			var nextTreatment = FindViewById<Button> (Resource.Id.nextTreatmentButton);

			var dateLabel = FindViewById<TextView> (Resource.Id.dateLabel);
			var diagnoseLabel = FindViewById<TextView> (Resource.Id.diagnoseLabel);
			var typeLabel = FindViewById<TextView> (Resource.Id.typeLabel);
			var genderLabel = FindViewById<TextView> (Resource.Id.genderLabel);
			var locationLabel = FindViewById<TextView> (Resource.Id.locationLabel);

			dateLabel.Text = LanguageHelper.SharedHelper.GetText ("Date");
			diagnoseLabel.Text = LanguageHelper.SharedHelper.GetText ("Diagnose");
			typeLabel.Text = LanguageHelper.SharedHelper.GetText ("Type");
			genderLabel.Text = LanguageHelper.SharedHelper.GetText ("Gender");
			locationLabel.Text = LanguageHelper.SharedHelper.GetText ("Location");

			login.Text = LanguageHelper.SharedHelper.GetText ("TreatmentStarted");
			nextTreatment.Text = LanguageHelper.SharedHelper.GetText ("ToBeTreated");

			// Only diagnoses that can be treated are offered; Register still checks IsTreatable,
			// since a diagnose can also arrive through OnActivityResult.
			_diagnosePicker.ShowOnlyTreatable = true;
			login.Click += (sender, args) => {
				Register (isTreatmentStarted: true);
			};
			nextTreatment.Click += (sender, args) => {
				Register (isTreatmentStarted: false);
			};
			// Each location change may prefill animal type and gender, but CheckLocation never
			// overwrites a value the user already chose.
			_locationBar.LocationChanged += (sender, args) => {
				CheckLocation ();
			};
		}

		/// <summary>
		/// Validates every field, collects all problems into one message, and saves only when there
		/// are none. Runs on a worker thread, so every UI change must go through RunOnUiThread.
		/// </summary>
		private void Register(bool isTreatmentStarted)
		{
			var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText ("Saving"), true);
			new Thread( new ThreadStart ( () => {
				try{		
					var issues = new List<string>();

					// A missing date is reported once; the future check runs only when a date
					// exists, so GetDate().Value cannot throw here.
					if (_datePicker.GetDate() == null)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("EnterDateIssue"));
					}
					else if (_datePicker.GetDate().Value.ToUniversalTime() > DateTime.UtcNow)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("NoFutureDateIssue"));
					}
					if (_diagnosePicker.SelectedDiagnose == null)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("EnterDiagnoseIssue"));
					}
					else if (!_diagnosePicker.SelectedDiagnose.IsTreatable)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("NoTreatmentForDiagnoseIssue"));
					}
					if (_animalTypePicker.SelectedAnimalType == null)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("EnterTypeIssue"));
					}
					if (_genderSelector.SelectedGender == null)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("EnterGenderIssue"));
					}
					// Only fails when both coordinates are null; a single missing coordinate is
					// let through and saved as is.
					if (_locationBar.Latitude == null && _locationBar.Longitude == null)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("CoordinatesIssue"));
					}

					if (issues.Count == 0)
					{
						// The started flag comes from the button pressed: "TreatmentStarted"
						// passes true, "ToBeTreated" passes false.
						var treatment = Treatment.Create(isTreatmentStarted);
						treatment.Date = _datePicker.GetDate().Value;
						treatment.DiagnoseID = _diagnosePicker.SelectedDiagnose.DiagnoseID;
						treatment.GenderID = _genderSelector.SelectedGender;
						treatment.AnimalTypeID = _animalTypePicker.SelectedAnimalType.AnimalTypeID;
						treatment.Latitude = _locationBar.Latitude;
						treatment.Longitude = _locationBar.Longitude;
						treatment.Save();

						// The remember-location choice is stored before ResetView runs, because
						// ResetView reads it back from Settings.
						var settings = Settings.GetSettings();
						settings.RememberLocation = _locationBar.IsLocationRemembered;
						settings.Save();

						RunOnUiThread(ResetView);
						RunOnUiThread(() => {
							Toast.MakeText(this, LanguageHelper.SharedHelper.GetText ("Saved"), ToastLength.Short).Show();
						});
					}
					else
					{
						// Joins the issues one per line, with a trailing newline; for example two
						// issues give "A\nB\n".
						var issueString = issues.Aggregate(string.Empty, (current, issue) => current + issue + "\n");
						RunOnUiThread(() => {
							Toast.MakeText(this, issueString, ToastLength.Short).Show();
						});
					}
				} finally {
					// Runs on success, validation failure or exception, so the dialog never stays
					// open.
					progressDialog.Dismiss();
				}
			})).Start();
		}

		private void CheckLocation()
		{
			var typeGender = LocationHelper.GetAnimalTypeAndGenderFromLocation(_locationBar.GetLocation());
			if (typeGender.Type != null && _animalTypePicker.SelectedAnimalType == null)
			{
				_animalTypePicker.SelectedAnimalType = typeGender.Type;
			}
			if (typeGender.GenderId.HasValue)
			{
				if (!_genderSelector.SelectedGender.HasValue)
				{
					_genderSelector.SelectedGender = typeGender.GenderId;
				}
			}
		}

		/// <summary>
		/// Clears the location after a save; the flag decides whether the location is kept for the
		/// next entry.
		/// </summary>
		private void ResetView()
		{
			_locationBar.ClearLocation(Settings.GetSettings().RememberLocation);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Treat result of choose diagnose and animal type activities
			if (resultCode == Result.Ok)
			{
				switch (requestCode)
				{
				// Result from the diagnose chooser; DiagnoseListActivity returns the id under
				// "diagnoseId", and -1 means none was sent.
				case 7436:
					var diagnoseId = data.GetIntExtra("diagnoseId", -1);
					if (diagnoseId < 0) break;
					var diagnose = Diagnose.GetDiagnose(diagnoseId);
					_diagnosePicker.SelectedDiagnose = diagnose;
					break;
				case 7437:
					// Result from the animal type chooser; a negative id leaves the current
					// selection unchanged.
					var animalTypeId = data.GetIntExtra("animalTypeId", -1);
					if (animalTypeId < 0) break;
					var animalType = AnimalType.GetAnimalType(animalTypeId);
					_animalTypePicker.SelectedAnimalType = animalType;
					break;
				}
			}
		}
	}
}
