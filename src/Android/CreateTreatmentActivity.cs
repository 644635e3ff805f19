/*
 * Screen for registering a treatment. It sets localized labels and wires two buttons that both
 * call Register with a different started flag, and each location change may prefill animal type
 * and gender. Register checks the input on a worker thread and builds a Treatment from the five
 * pickers. It then saves the treatment, optionally marks it treated, and posts a toast and a
 * location reset back to the UI thread. Diagnose and animal type choices come back through
 * OnActivityResult, keyed by each picker's request code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using System.Threading;
using NordeRex.Android.Controls;
using NordeRex.Core.Shared.Language;
using NordeRex.Android.Helpers;

namespace NordeRex.Android
{
	[Activity (ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class CreateTreatmentActivity : FlBaseActivity
	{
		/// <summary>
		/// The picker fields are looked up once in OnCreate and read later by Register on the
		/// worker thread, by CheckLocation and by OnActivityResult, so OnCreate must have run
		/// before any of them.
		/// </summary>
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

			// The layout id loginButton is the button that saves the treatment as already started.
			var treatmentStartedButton = FindViewById<Button> (Resource.Id.loginButton);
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

			treatmentStartedButton.Text = LanguageHelper.SharedHelper.GetText ("TreatmentStarted");
			nextTreatment.Text = LanguageHelper.SharedHelper.GetText ("ToBeTreated");

			// Limits the picker to treatable diagnoses; Register still refuses a non-treatable
			// one, since OnActivityResult sets whatever diagnose id comes back.
			_diagnosePicker.ShowOnlyTreatable = true;
			treatmentStartedButton.Click += (sender, args) => {
				Register (isTreatmentStarted: true);
			};
			nextTreatment.Click += (sender, args) => {
				Register (isTreatmentStarted: false);
			};
			// Each location change may fill an empty animal type or gender through CheckLocation.
			_locationBar.LocationChanged += (sender, args) => {
				CheckLocation ();
			};
		}

		private void Register(bool isTreatmentStarted)
		{
			// The spinner is shown on the UI thread before the work starts, and the finally block
			// below dismisses it whether saving succeeds, reports issues or throws.
			var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText ("Saving"), true);
			// Validation and saving run on a new background thread, so the toasts and the view
			// reset below are sent through RunOnUiThread.
			new Thread( new ThreadStart ( () => {
				try{		
					var issues = new List<string>();

					// The picker always holds a date (noon of the day); only a later day is refused.
					if (_datePicker.SelectedDate.Date > DateTime.Today)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("NoFutureDateIssue"));
					}
					// A missing diagnose, type, gender or location is among the treatment's own
					// issues below.
					if (_diagnosePicker.SelectedDiagnose != null && !_diagnosePicker.SelectedDiagnose.IsTreatable)
					{
						issues.Add(LanguageHelper.SharedHelper.GetText ("NoTreatmentForDiagnoseIssue"));
					}
					var treatment = Treatment.Create();
					treatment.ShouldStartOn = _datePicker.SelectedDate;
					treatment.DiagnoseID = _diagnosePicker.SelectedDiagnoseId;
					treatment.AnimalGenderID = _genderSelector.SelectedGender;
					treatment.AnimalTypeID = _animalTypePicker.SelectedAnimalTypeId;
					LocationHelper.SetLocationOnTreatment(_locationBar, treatment);
					// Form-level issues come first, then the treatment's own, so every problem
					// found is shown together in one toast.
					issues.AddRange(treatment.GetIssues());

					if (issues.Count == 0)
					{
						// The started flag comes from the button pressed: "TreatmentStarted"
						// completes the steps due now, "ToBeTreated" leaves them open.
						treatment = Treatment.InitializeAndSaveTreatment(treatment, Reachability.IsNordeRexReachable());
						// Reachability is queried again rather than reused, so the treated step
						// gets its own online check.
						if (isTreatmentStarted)
							treatment.Treated(Reachability.IsNordeRexReachable());

						// Only the location bar is reset after a save; date, diagnose, type and
						// gender keep their values for the next registration.
						RunOnUiThread(ResetView);
						RunOnUiThread(() => {
							Toast.MakeText(this, LanguageHelper.SharedHelper.GetText ("Saved"), ToastLength.Short).Show();
						});
					}
					else
					{
						// Each issue is followed by a newline, so two issues A and B give
						// "A\nB\n".
						var issueString = issues.Aggregate(string.Empty, (current, issue) => current + issue + "\n");
						RunOnUiThread(() => {
							Toast.MakeText(this, issueString, ToastLength.Short).Show();
						});
					}
				} finally {
					// Runs even when saving throws, so the spinner does not stay up, though the
					// exception still ends the worker thread.
					progressDialog.Dismiss();
				}
			})).Start();
		}

		private void CheckLocation()
		{
			// A location may yield an animal type, a gender id, both or neither.
			var typeGender = LocationHelper.GetAnimalTypeAndGenderFromLocation(_locationBar.GetLocation());
			// Only empty fields are filled, so a type or gender the user already chose is never
			// overwritten by the location.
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

		private void ResetView()
		{
			// The RememberLocation setting is passed on to ClearLocation; the location bar is the
			// only field reset after a save.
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
				case FLDiagnosePicker.RequestCode:
					// A missing extra gives -1, and any negative id leaves the current selection
					// unchanged; the key matches the extra DiagnoseListActivity puts in its
					// result.
					var diagnoseId = data.GetIntExtra("diagnoseId", -1);
					if (diagnoseId < 0) break;
					var diagnose = Diagnose.GetDiagnose(diagnoseId);
					_diagnosePicker.SelectedDiagnose = diagnose;
					break;
				case FLAnimalTypePicker.RequestCode:
					// Same handling for the animal type picker's result: a negative or missing id
					// changes nothing.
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
