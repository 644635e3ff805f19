/*
 * Provides the form for registering animal deaths: date, diagnosis, animal type, gender, location
 * and a count. Picking a location fills animal type and gender from it while those are still
 * empty. Diagnosis and animal-type choices come back from picker screens through OnActivityResult,
 * matched by the pickers' request codes. Save works on a worker thread: it gathers validation
 * messages from five controls and shows any as one toast. Otherwise it saves a Death through
 * SaveDeath and resets the form on success.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Controls;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using NordeRex.Core.Shared.SAL;
using Log = Android.Util.Log;
using Diagnose = NordeRex.Core.Shared.DAL.Model.Diagnose;
using System.Collections.Generic;

namespace NordeRex.Android
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterDeathActivity : FlBaseActivity
    {
        FLDatePicker _datePicker;
        FLDiagnosePicker _diagnosePicker;
        FLAnimalTypePicker _animalTypePicker;
        FLGenderSelector _genderSelector;
        FLLocationBar _locationBar;
        /// <summary>
        /// Free text, read only through GetAnimalCount.
        /// </summary>
        EditText _animalCount;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("RegisterDeath"), true);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.RegisterDeath));

            SetContentView(Resource.Layout.RegisterDeath);

            _datePicker = FindViewById<FLDatePicker>(Resource.Id.registerdead_datepicker);
            _diagnosePicker = FindViewById<FLDiagnosePicker>(Resource.Id.registerdead_diagnosepicker);
            _animalTypePicker = FindViewById<FLAnimalTypePicker>(Resource.Id.registerdead_animaltypepicker);
            _genderSelector = FindViewById<FLGenderSelector>(Resource.Id.registerdead_genderselector);
            _locationBar = FindViewById<FLLocationBar>(Resource.Id.registerdead_locationbar);
            _animalCount = FindViewById<EditText>(Resource.Id.registerdead_animalcount);

            var save = FindViewById<Button>(Resource.Id.registerdead_save);

            var labelDate = FindViewById<TextView>(Resource.Id.registerdead_date_label);
            var labelDiagnose = FindViewById<TextView>(Resource.Id.registerdead_diagnose_label);
            var labelType = FindViewById<TextView>(Resource.Id.registerdead_type_label);
            var labelGender = FindViewById<TextView>(Resource.Id.registerdead_gender_label);
            var labelLocation = FindViewById<TextView>(Resource.Id.registerdead_location_label);
            var labelCount = FindViewById<TextView>(Resource.Id.registerdead_count_label);

            labelDate.Text = LanguageHelper.SharedHelper.GetText("Date");
            labelDiagnose.Text = LanguageHelper.SharedHelper.GetText("Diagnose");
            labelType.Text = LanguageHelper.SharedHelper.GetText("Type");
            labelGender.Text = LanguageHelper.SharedHelper.GetText("Gender");
            labelLocation.Text = LanguageHelper.SharedHelper.GetText("Location");
            labelCount.Text = LanguageHelper.SharedHelper.GetText("Count");
            save.Text = LanguageHelper.SharedHelper.GetText("Save");

            _locationBar.AButtonEnabled(false);
            // Each location change may prefill type and gender through CheckLocation.
            _locationBar.LocationChanged += (e, a) =>
                {
                    CheckLocation();
                };

            save.Click += (e, a) =>
            {
                // The dialog covers the form while the worker validates and saves; it is dismissed
                // at the end of the delegate on both branches.
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                {
                    // get all text strings to strack how many issue occured
                    string issueString = "";

                    // date and time
                    IEnumerable<string> issues = _datePicker.BuildIssueString();      
                    // Each control returns its own messages, combined through AggregateOrDefault
                    // with a newline added in the lambda. The count field is not validated here,
                    // because GetAnimalCount corrects it.
                    issueString = issues.AggregateOrDefault((current, issue) => current + issue + "\n");

                    // diagnose issue string
                    issues = _diagnosePicker.BuildIssueString();
                    issueString += issues.AggregateOrDefault((current, issue) => current + issue + "\n");

                    // animal type issues
                    issues = _animalTypePicker.BuildIssueString();
                    issueString += issues.AggregateOrDefault((current, issue) => current + issue + "\n");

                    // gender issue string
                    issues = _genderSelector.BuildIssueString();
                    issueString += issues.AggregateOrDefault((current, issue) => current + issue + "\n");

                    // location issue string
                    issues = _locationBar.BuildIssueString();
                    issueString += issues.AggregateOrDefault((current, issue) => current + issue + "\n");

                    // write all issues to view
                    if( !string.IsNullOrWhiteSpace(issueString) ) 
                    {
                        // Any non-blank message blocks saving: the messages are shown and the form
                        // stays as filled in.
                        RunOnUiThread(() => {
                            Toast.MakeText(this, issueString, ToastLength.Short).Show();
                        });
                    }
                    else // everything is ok, save
                    {
                        // When SaveDeath returns false, no message is shown and the form is kept.
                        bool success = SaveDeath();

                        if(success)
                        {
                            // Reset and the saved toast run together on the UI thread, only after
                            // a successful save.
                            RunOnUiThread(() => {
                                ResetView();
                                Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                            });
                        }
                    }

                    progressDialog.Dismiss();
                })).Start();
            };
        }

        /// <summary>
        /// Clears type, gender and diagnosis, sets the count back to 1 and clears the location
        /// according to the RememberLocation setting; the date is kept.
        /// </summary>
        private void ResetView()
        {
            _genderSelector.SelectedGender = null;
            _animalTypePicker.SelectedAnimalType = null;
            _diagnosePicker.SelectedDiagnose = null;
            _animalCount.Text = "1";
            _locationBar.ClearLocation(Settings.GetSettings().RememberLocation);
        }

        /// <summary>
        /// Fills type and gender from the location only where nothing is chosen yet, so an earlier
        /// choice is never overwritten.
        /// </summary>
        private void CheckLocation()
        {
            var typeGender = LocationHelper.GetAnimalTypeAndGenderFromLocation(_locationBar.GetLocation());
            if(typeGender.Type != null && _animalTypePicker.SelectedAnimalType == null)
            {
                _animalTypePicker.SelectedAnimalType = typeGender.Type;
            }
            if(typeGender.GenderId != null)
            {
                if(_genderSelector.SelectedGender == null)
                {
                    _genderSelector.SelectedGender = typeGender.GenderId;
                }
            }
        }

        /// <summary>
        /// Empty, non-numeric, zero or negative text gives 1; for example "0" or "abc" saves one
        /// animal and "12" saves twelve.
        /// </summary>
        private int GetAnimalCount(EditText editText)
        {
            int animals;

            if(int.TryParse(editText.Text, out animals) && animals > 0)
                return animals;
            
            // Posted to the UI thread because this method is called from the save worker; the
            // field is rewritten to show the count actually used.
            RunOnUiThread(() => editText.Text = "1");
            return 1;
        }

        /// <summary>
        /// Saves one death for the counted animals at the location; true once it is stored.
        /// </summary>
        private bool SaveDeath()
        {
            var location = _locationBar.GetLocation();
            var death = Death.Create();
            death.DueOn = _datePicker.SelectedDate;
            death.DiagnoseID = _diagnosePicker.SelectedDiagnoseId;
            death.AnimalTypeID = _animalTypePicker.SelectedAnimalTypeId;
            death.AnimalGenderID = _genderSelector.SelectedGender;
            // Only a location with a cage range gives a CageRangeID; otherwise it is null.
            death.CageRangeID = location.CageRange != null ? location.CageRange.CageRangeID : (int?)null;
            death.CageNumber = location.CageNumber;
            death.AnimalCount = GetAnimalCount(_animalCount);
            // The save receives whether a network is up at that moment, and any non-null result
            // counts as success.
            return death.SaveDeath(Reachability.IsNordeRexReachable()) != null;
        }

        /// <summary>
        /// Only OK results are handled, and the two request codes come from the picker controls.
        /// GetIntExtra gives -1 for a missing id, so a missing or negative id leaves the selection
        /// unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if(resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case FLDiagnosePicker.RequestCode:
                        {
                            int diagnoseId = data.GetIntExtra("diagnoseId", -1);
                            if(diagnoseId < 0)
                                break;

                            // The picked diagnosis is looked up by id and shown in the picker;
                            // SaveDeath later reads it back through SelectedDiagnoseId.
                            var diag = Diagnose.GetDiagnose(diagnoseId);
                            _diagnosePicker.SelectedDiagnose = diag;
                            break;
                        }
                    case FLAnimalTypePicker.RequestCode:
                        {   
                            int animalTypeId = data.GetIntExtra("animalTypeId", -1);
                            if(animalTypeId >= 0)
                            {
                                var at = AnimalType.GetAnimalType(animalTypeId);
                                _animalTypePicker.SelectedAnimalType = at;
                            }
                            break;
                        }
                }
            }
        }

        private void ShowSavedToast()
        {
            Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
        }
    }
}
