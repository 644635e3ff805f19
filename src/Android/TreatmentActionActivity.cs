/*
 * Shows the next steps of one treatment and lets the user record how it ended. OnCreate reads a
 * treatment id or GUID from the intent and loads the treatment. It then fills the date, location,
 * diagnosis with step status, one row per preparation with amount and unit, and the animal type
 * and gender icons. Steps, Diagnose and Location each look up their value from the treatment on
 * first read and keep it in a field. Each of the five buttons shows a progress dialog, records one
 * outcome, uploads unsynced entities when the server is reachable and confirms with a toast.
 * Treated and well are refused for a terminated treatment.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using Android.Graphics;

using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using NordeRex.Android.Helpers;
using NordeRex.Android.Adapters;

namespace NordeRex.Android
{
	[Activity (ScreenOrientation = ScreenOrientation.Portrait)]			
	public class TreatmentActionActivity : FlBaseActivity
	{
		/// <summary>
		/// Set once in OnCreate; stays null when the intent carries no usable id or GUID, or when
		/// the lookup finds nothing.
		/// </summary>
		Treatment _treatment;
		List<TreatmentStep> _steps;
		Diagnose _diagnose;
		Location _location;
		/// <summary>
		/// Asks the treatment for its next steps on the first read and keeps the list. While there
		/// is no treatment it returns null, and a null result is asked for again on the next read.
		/// </summary>
		public List<TreatmentStep> Steps
		{
			get 
			{
				if(_steps == null && _treatment != null)
				{
					_steps = _treatment.NextTreatmentSteps();
				}
				return _steps;
			}
		}
		/// <summary>
		/// Looked up by the treatment's diagnosis id and kept once found. Reads need _treatment
		/// set, as it is not checked for null here.
		/// </summary>
		Diagnose Diagnose
		{
			get
			{
				if(_diagnose == null)
				{
					_diagnose = Diagnose.GetDiagnose(_treatment.DiagnoseID);
				}
				return _diagnose;
			}
		}
		/// <summary>
		/// Looked up by the treatment's hall, cage range and cage number, and kept once a lookup
		/// returns a location.
		/// </summary>
		Location Location
		{
			get
			{
				if(_location == null)
				{
					_location = Location.GetLocation(_treatment.HallID, _treatment.CageRangeID, _treatment.CageNumber);
				}
				return _location;
			}
		}
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("Treatment"));

			SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.Treatment));
			
			SetContentView(Resource.Layout.TreatmentActionLayout);
			
			var textViewDate = FindViewById<TextView>(Resource.Id.treatmentDateLabel);
			var textViewLocation = FindViewById<TextView>(Resource.Id.treatmentLocationLabel);
			var textViewDiagnose = FindViewById<TextView>(Resource.Id.diagnoseLabel);
			var imageViewGender = FindViewById<ImageView>(Resource.Id.genderView);
			var imageViewAnimal = FindViewById<ImageView>(Resource.Id.animalView);
			var tableLayoutLeft = FindViewById<TableLayout>(Resource.Id.preparationTableLayout);
			var buttonTreated = FindViewById<Button>(Resource.Id.buttonTreated);
			var buttonWell = FindViewById<Button>(Resource.Id.buttonWell);
			var buttonDead = FindViewById<Button>(Resource.Id.buttonDead);
			var buttonShouldBeTerminated = FindViewById<Button>(Resource.Id.buttonShouldBeTerminated);
			var buttonIsTerminated = FindViewById<Button>(Resource.Id.buttonIsTerminated);

            buttonTreated.Text = LanguageHelper.SharedHelper.GetText("Treated");
            buttonWell.Text = LanguageHelper.SharedHelper.GetText("Well");
            buttonDead.Text = LanguageHelper.SharedHelper.GetText("Dead");
            buttonShouldBeTerminated.Text = LanguageHelper.SharedHelper.GetText("ShouldBeTerminated");
            buttonIsTerminated.Text = LanguageHelper.SharedHelper.GetText("IsTerminated");
				
  			// Missing extras give -1 and null. The lookup runs when the id is 0 or more or the
  			// GUID is non-empty. An id of 0 is passed on as -1 together with the GUID, while e.g.
  			// id 12 is passed as 12.
  			int treatmentId = Intent.GetIntExtra("TreatmentID", -1);
			string treatmentGuid = Intent.GetStringExtra("TreatmentGUID");
			if(treatmentId >= 0 || !string.IsNullOrEmpty(treatmentGuid))
			{
				_treatment = treatmentId == 0 ? Treatment.GetTreatment(-1, treatmentGuid) : Treatment.GetTreatment(treatmentId, treatmentGuid);
				if(_treatment != null)
				{
					var date = _treatment.NextTreatmentStepDateTime();
					// A date of DateTime.MinValue is not shown, so the label keeps its layout
					// text.
					if(date != DateTime.MinValue)
					{
						textViewDate.Text = UIHelper.DateToString(date);					
					}
						
					// Reading Location and Diagnose here fills their cached fields, which the next
					// lines reuse.
					if(Location != null)
					{
						textViewLocation.Text = LocationHelper.GetLocationString(Location);
					}
					
					if(Diagnose != null)
					{
						textViewDiagnose.Text = string.Format("{0} ({1})", Diagnose.Name, _treatment.StepStatusString(true));
					}
					
					foreach(var step in Steps)
					{
						var preparation = FarmPreparation.GetFarmPreparation(step.PreparationID);
						if(preparation != null)
						{
							string name = preparation.PreparationName;
							// Names longer than 30 characters are cut to the first 30 plus "...";
							// e.g. a 42-character name is shown as 33 characters.
							if(name.Length > 30)
							{
								name = string.Format("{0}...", name.Substring(0, 30));
							}
							
							var tableRow = new TableRow(this);
							// Each row reads "name: amount unit", for instance "Name: 5 ml".
							var textView = new TextView(this) { Text = string.Format("{0}: {1} {2}", name, step.Amount, preparation.UnitName) };
							textView.SetTextColor(Color.Black);
							// Puts the text into column index 1, the second column of the row.
							textView.LayoutParameters = new TableRow.LayoutParams(1); 
							tableRow.AddView(textView);
							tableLayoutLeft.AddView(tableRow);
						}
					}
					
					if(_treatment.AnimalTypeID.HasValue)	
					{
						AnimalType animalType = AnimalType.GetAnimalType(_treatment.AnimalTypeID.Value);
						if(animalType != null)
						{
							// When no icon exists for the type, the image view keeps the image
							// from the layout.
							var icon = AnimalTypeHelper.GetIcon(animalType);
							if(icon != null)
							{
								imageViewAnimal.SetImageBitmap(icon);
							}
						}
					}
					
					if(_treatment.AnimalGenderID.HasValue)
					{
						imageViewGender.SetImageResource(GenderHelper.GetAnimalGenderImageResourceId(_treatment.AnimalGenderID.Value));
					}
				}
			}
			
			// As in every button here, the worker thread at once posts all its work to the UI
			// thread, so the save and upload run there while the progress dialog shows.
			buttonTreated.Click += delegate(object e, EventArgs f) 
			{
				var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
	            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                {
					RunOnUiThread(() => 
					{
                    // A treatment already ended as terminated can't be marked treated; the dialog
                    // closes, a message says so and nothing is saved.
                    if(_treatment.TreatmentOutcomeID == (int)TreatmentOutcome.TreatmentOutcomes.Terminated)
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("AfterTerminationTreatmentCantBeComplete"), ToastLength.Short).Show();
                    }
                    else
                    {
						// Treated is told whether the server is reachable; a second check decides
						// whether all unsynced entities are uploaded right away.
						_treatment.Treated(Reachability.IsNordeRexReachable());
						if (Reachability.IsNordeRexReachable()) Core.Shared.DAL.EntityManager.Instance.UploadAllUnsyncedEntities();
                        progressDialog.Dismiss();
						Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                    }
						});
                })).Start();
			};
			
			// Same terminated check as the treated button, but the treatment is recorded as well.
			buttonWell.Click += delegate(object e, EventArgs f) 
			{
				var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                {
					RunOnUiThread(() => 
					{
                    if(_treatment.TreatmentOutcomeID == (int)TreatmentOutcome.TreatmentOutcomes.Terminated)
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("AfterTerminationTreatmentCantBeComplete"), ToastLength.Short).Show();
                    }
                    else
                    {
                        _treatment.Well(Reachability.IsNordeRexReachable());
						if (Reachability.IsNordeRexReachable()) Core.Shared.DAL.EntityManager.Instance.UploadAllUnsyncedEntities();
                        progressDialog.Dismiss();
                        Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                    }
						});
                })).Start();
			};
			
			buttonDead.Click += delegate(object e, EventArgs f) 
			{
				var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                {
					RunOnUiThread(() => 
					{
                    // No terminated check here: the treatment ends as dead and a death is saved.
                    _treatment.Dead(Reachability.IsNordeRexReachable());
						if (Reachability.IsNordeRexReachable()) Core.Shared.DAL.EntityManager.Instance.UploadAllUnsyncedEntities();
                    progressDialog.Dismiss();
					Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
						});
                })).Start();
			};
			
			// Like the dead button, this one and the culled button below do not check whether the
			// treatment is already terminated.
			buttonShouldBeTerminated.Click += delegate(object e, EventArgs f) 
			{
				var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                {
						RunOnUiThread(() => 
						{

                    // The treatment ends and an open termination is saved, which separates
                    // "should be culled" from the culled button.
                    _treatment.ToBeTerminated(Reachability.IsNordeRexReachable());
						if (Reachability.IsNordeRexReachable()) Core.Shared.DAL.EntityManager.Instance.UploadAllUnsyncedEntities();
                    progressDialog.Dismiss();
						Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();

					});
                })).Start();
			};

			
			buttonIsTerminated.Click += delegate(object e, EventArgs f) 
			{
				var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                {
						RunOnUiThread(() => 
						{
                    // The treatment ends and its termination is saved as done now.
                    _treatment.IsTerminated(Reachability.IsNordeRexReachable());
						if (Reachability.IsNordeRexReachable()) Core.Shared.DAL.EntityManager.Instance.UploadAllUnsyncedEntities();
                    progressDialog.Dismiss();
					Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();


					});
                })).Start();
			};
			

		}
	}
}
