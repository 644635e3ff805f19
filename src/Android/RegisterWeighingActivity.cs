/*
 * Records a weighing for one animal type and gender at a location. OnCreate finds the date, type,
 * gender, location and weight controls, sets their localized labels and wires the save button. A
 * change of location fills type and gender from that location, and an OK result with the type
 * picker's request code sets the type. Saving builds a Weighing from the controls and shows any
 * validation issues in a toast instead of saving. Otherwise it saves, uploads unsynced entities
 * when the server is reachable, and clears weight and location for the next entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using NordeRex.Android.Helpers;
using Android.Views;
using NordeRex.Android.Controls;
using Android.Content.PM;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]	
	public class RegisterWeighingActivity : FlBaseActivity
	{
		FLDatePicker _datePicker;
		FLAnimalTypePicker _animalTypePicker;
		FLGenderSelector _genderSelector;
		FLLocationBar _locationBar;
		EditText _weight;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("Weighing"), true);
			SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.Weighing));
			
			SetContentView (Resource.Layout.RegisterWeighingLayout);
			
			_datePicker = FindViewById<FLDatePicker>(Resource.Id.weighingDate);
			
			_animalTypePicker = FindViewById<FLAnimalTypePicker>(Resource.Id.weighingAnimalTypes);
			_genderSelector = FindViewById<FLGenderSelector>(Resource.Id.weighingGender);
			_locationBar = FindViewById<FLLocationBar>(Resource.Id.weighingLocationBar);
			
			_weight = FindViewById<EditText>(Resource.Id.weighingWeight);
			
			var buttonSave = FindViewById<Button>(Resource.Id.buttonSaveWeighing);
			var labelDate = FindViewById<TextView>(Resource.Id.weighingDateLabel);
			var labelAnimalType = FindViewById<TextView>(Resource.Id.weighingAnimalTypeLabel);
			var labelGender = FindViewById<TextView>(Resource.Id.weighingGenderLabel);
			var labelWeight = FindViewById<TextView>(Resource.Id.weighingWeightLabel);
			var labelLocation = FindViewById<TextView>(Resource.Id.weighingLocationLabel);

            labelDate.Text = LanguageHelper.SharedHelper.GetText("Date");
            labelAnimalType.Text = LanguageHelper.SharedHelper.GetText("Type");
            labelGender.Text = LanguageHelper.SharedHelper.GetText("Gender");
            labelWeight.Text = LanguageHelper.SharedHelper.GetText("Weight");
            labelLocation.Text = LanguageHelper.SharedHelper.GetText("Location");
            buttonSave.Text = LanguageHelper.SharedHelper.GetText("Save");

			_locationBar.AButtonEnabled(false);
			
			_locationBar.LocationChanged += delegate(object sender, EventArgs e) 
			{
				CheckLocation();
			};
			
			
			buttonSave.Click += delegate(object sender, EventArgs e)
			{	
				var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                // The new thread at once hands all of its work to the UI thread, so the controls
                // are read and the weighing saved there while the progress dialog shows.
                new Thread(new ThreadStart(delegate
                {
						RunOnUiThread(() => 
						{

                    var weighing = Core.Shared.DAL.Model.Weighing.Create();
                    weighing.Date = _datePicker.SelectedDate;
                    // Text that is not a whole number gives 0 instead of an exception; e.g. "75"
                    // gives 75, while "" or "7.5" give 0.
                    weighing.Weight = int.TryParse(_weight.Text, out var weight) ? weight : 0;
                    weighing.AnimalTypeID = _animalTypePicker.SelectedAnimalTypeId;
                    weighing.AnimalGenderID = _genderSelector.SelectedGender;
                    LocationHelper.SetLocationOnWeighing(_locationBar, weighing);
                    // The weighing's own issues (weight, location) and those of the type and gender
                    // pickers are joined with newlines, so only whitespace means every input passed.
                    var issues = weighing.GetIssues();
                    issues.AddRange(_animalTypePicker.BuildIssueString());
                    issues.AddRange(_genderSelector.BuildIssueString());
                    string issueString = issues.Aggregate(string.Empty, (current, issue) => current + issue + "\n");
					
					// With no issues the empty seed is the result, so the check passes; issues "a"
					// and "b" give "a\nb\n".
					if(!string.IsNullOrWhiteSpace(issueString))
					{
						progressDialog.Dismiss();
						Toast.MakeText(this, issueString, ToastLength.Short).Show();
						return;
					}
					
					// Weigh is told whether the server is reachable, and all unsynced entities are
					// uploaded only if it is.
					weighing.Weigh(Reachability.IsNordeRexReachable());
						if (Reachability.IsNordeRexReachable()) Core.Shared.DAL.EntityManager.Instance.UploadAllUnsyncedEntities();
						RunOnUiThread(() => 
						{
					progressDialog.Dismiss();
					ResetView();
						});
						Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
					

					});
                })).Start();
			};
		}
		
		/// <summary>
		/// Clears only weight and location, so date, type and gender stay as chosen for the next
		/// weighing.
		/// </summary>
		void ResetView()
		{
			_weight.Text = string.Empty;
			_locationBar.ClearLocation();
		}
		
		/// <summary>
		/// Copies the type and gender that the location maps to into the pickers; a part without a
		/// value leaves that picker's current choice as it is.
		/// </summary>
		void CheckLocation()
		{
			var location = LocationHelper.GetAnimalTypeAndGenderFromLocation(_locationBar.GetLocation());
			if(location.Type != null)
			{
				_animalTypePicker.SelectedAnimalType = location.Type;
			}
			if(location.GenderId.HasValue)
			{
				_genderSelector.SelectedGender = location.GenderId;
			}
		}
		
		/// <summary>
		/// Only an OK result with the type picker's request code and an id of 0 or more changes the
		/// type, so a missing extra (default -1) is ignored.
		/// </summary>
		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			
			if(resultCode == Result.Ok)
			{
				switch(requestCode)
				{
				case FLAnimalTypePicker.RequestCode:
					int animalTypeId = data.GetIntExtra("animalTypeId", -1);
					if(animalTypeId >= 0)
					{
						var animalType = NordeRex.Core.Shared.DAL.Model.AnimalType.GetAnimalType(animalTypeId);						
						_animalTypePicker.SelectedAnimalType = animalType;
					}
					break;
				}
			}
		}
		
	}
}
