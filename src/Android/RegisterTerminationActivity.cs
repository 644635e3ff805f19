/*
 * Collects a culling record from a form (date, diagnose, animal type, gender, location, count) and
 * saves it as one or more Termination rows. Both action buttons show a progress dialog and then
 * work on a worker thread. The worker reads the widgets, checks that every field is filled, and
 * creates one Termination per animal with AnimalCount 1, either marked as already terminated or
 * saved as pending. Picking a location can prefill type and gender through CheckLocation, and the
 * diagnose and animal type pickers return their choice through OnActivityResult. After a full
 * save, ResetView clears the form for the next entry; the date picker is not reset.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using NordeRex.Android.Controls;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Android.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NordeRex.Android
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterTerminationActivity : FlBaseActivity
    {
        /// <summary>
        /// These widget fields are set in OnCreate and read later by the save threads,
        /// CheckLocation, ResetView and OnActivityResult, so nothing may use them before OnCreate
        /// has run.
        /// </summary>
        FLDatePicker _datePicker;
        FLDiagnosePicker _diagnosePicker;
        FLAnimalTypePicker _animalTypePicker;
        FLGenderSelector _genderSelector;

        FLLocationBar _locationBar;

        EditText _animalCount;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("RegisterTermination"), true);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.RegisterTermination));

            // The layout must be set before the FindViewById calls below, otherwise each lookup
            // returns null.
            SetContentView(Resource.Layout.RegisterTerminationLayout);

            _datePicker = FindViewById<FLDatePicker>(Resource.Id.date);
            _diagnosePicker = FindViewById<FLDiagnosePicker>(Resource.Id.diagnosePicker);
            _animalTypePicker = FindViewById<FLAnimalTypePicker>(Resource.Id.animalTypePicker);
            _genderSelector = FindViewById<FLGenderSelector>(Resource.Id.gender);
            _locationBar = FindViewById<FLLocationBar>(Resource.Id.locationBar);

            _animalCount = FindViewById<EditText>(Resource.Id.animalcount);

            var dateLabel = FindViewById<TextView>(Resource.Id.dateLabel);
            var diagnoseLabel = FindViewById<TextView>(Resource.Id.diagnoseLabel);
            var typeLabel = FindViewById<TextView>(Resource.Id.typeLabel);
            var genderLabel = FindViewById<TextView>(Resource.Id.gender_label);
            var locationLabel = FindViewById<TextView>(Resource.Id.locationLabel);
            var isTerminated = FindViewById<Button>(Resource.Id.isTerminatedButton);
            var shouldBeTerminated = FindViewById<Button>(Resource.Id.shouldBeTerminatedButton);
            var countLabel = FindViewById<TextView>(Resource.Id.countLabel);

            dateLabel.Text = LanguageHelper.SharedHelper.GetText("Date");
            diagnoseLabel.Text = LanguageHelper.SharedHelper.GetText("Diagnose");
            typeLabel.Text = LanguageHelper.SharedHelper.GetText("Type");
            genderLabel.Text = LanguageHelper.SharedHelper.GetText("Gender");
            locationLabel.Text = LanguageHelper.SharedHelper.GetText("Location");
            isTerminated.Text = LanguageHelper.SharedHelper.GetText("IsTerminated");
            shouldBeTerminated.Text = LanguageHelper.SharedHelper.GetText("ShouldBeTerminated");
            countLabel.Text = LanguageHelper.SharedHelper.GetText("Count");

            _locationBar.AButtonEnabled(false);
            // Each location change may fill in animal type and gender, but only the ones still
            // empty, so a value the user already picked is kept.
            _locationBar.LocationChanged += (e, r) => { CheckLocation(); };

            isTerminated.Click += (e, r) =>
            {
                // The dialog is shown on the UI thread before the worker starts. Each exit path of
                // the worker (invalid input, a failed row, success) dismisses it through
                // RunOnUiThread.
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new Thread(() =>
                {
                    var issueString = "";

                    // The widget values are read once at the start, so all rows get the same
                    // location, diagnose, type and count even if the form changes while saving.
                    var location = _locationBar.GetLocation();
                    var diagnose = _diagnosePicker.SelectedDiagnose;
                    var animalType = _animalTypePicker.SelectedAnimalType;
                    var animalCount = GetAnimalCount(_animalCount);


                    // Each entry maps a localized field name to whether its input is usable.
                    // GetAnimalCount never returns less than 1, so the Count entry is true here.
                    // The date counts as missing only while it equals DateTime.MinValue.
                    var validations = new Dictionary<string, bool> { { LanguageHelper.SharedHelper.GetText("DiagnoseCapitalized"), diagnose != null }, 
                                                                     { LanguageHelper.SharedHelper.GetText("Location"), location.IsValid },
                                                                     { LanguageHelper.SharedHelper.GetText("AnimalTypeCapitalized"), animalType != null },
                                                                     { LanguageHelper.SharedHelper.GetText("Gender"), _genderSelector.SelectedGender != null },
                                                                     { LanguageHelper.SharedHelper.GetText("Date"), _datePicker.SelectedDate != DateTime.MinValue},
                                                                     { LanguageHelper.SharedHelper.GetText("Count"), animalCount != 0}
                                                                   };

                    var invalidValidations = validations.Where(l => l.Value == false);
                    if (invalidValidations.Any())
                    {
                        // Worked example: with diagnose and gender missing, the fold starts from
                        // the localized header text plus ":\n" and appends each failing name
                        // followed by a newline, giving the header line, then the diagnose name
                        // line, then the gender name line.
                        issueString = invalidValidations.Select(l => l.Key).Aggregate(LanguageHelper.SharedHelper.GetText("FollowingFieldsMissingOrWrongInput") + ":\n", (current, issue) => current + issue + "\n");
                        // The dialog is dismissed and the toast shown through RunOnUiThread; the
                        // early return skips the save loop and the reset.
                        RunOnUiThread(() =>
                        {
                            progressDialog.Dismiss();
                            Toast.MakeText(this, issueString, ToastLength.Short).Show();
                        });
                        return;
                    }
               
                    // One row is created per animal, each with AnimalCount 1, so a count of 3
                    // gives three separate Termination rows. If a later row fails, the rows
                    // already saved stay saved, because the catch returns out of the loop.
                    for (var i = 0; i < animalCount; i++)
                    {
                        try
                        {
                            // End of the local day, as UTC. Local midnight today plus one day
                            // minus one tick is 23:59:59.9999999 local, so on a device at UTC+2
                            // the stored value is 21:59:59.9999999 UTC of the same day. It is used
                            // for both DueOn and CreatedOn.
                            var today = DateTime.Today.AddDays(1).AddTicks(-1).ToUniversalTime();
                            var termination = Termination.Create();
                            termination.CageNumber = location.CageNumber;
                            // A location without a cage range stores a null CageRangeID instead of
                            // reading from the null range.
                            termination.CageRangeID = location.CageRange == null ? (int?)null : location.CageRange.CageRangeID;
                            termination.HallID = location.Hall.HallID;
                            termination.AnimalTypeID = animalType.AnimalTypeID;
                            termination.DueOn = today;
                            termination.AnimalGenderID = _genderSelector.SelectedGender;
                            termination.AnimalCount = 1;
                            termination.CreatedOn = today;
                            termination.DiagnoseID = diagnose.DiagnoseID;
                            // Settings are read for each row, so the creator is the user stored in
                            // settings at save time.
                            termination.CreatedByUserID = Settings.GetSettings().UserID;
                            // Marks the new row as already terminated. The reachability check runs
                            // again for every row, and its result is passed in.
                            termination.HasBeenTerminated(Reachability.IsNordeRexReachable());
                        }
                        catch (Exception ex)
                        {
                            // The message and stack trace go to a long toast and to the Android
                            // log with an empty tag. Log and global::Android.Util.Log name the
                            // same class through the using directive, so the text is written
                            // twice.
                            var error = ex.Message + "\n\n" + ex.StackTrace;
                            issueString = "error ocurred: " + error;
                            RunOnUiThread(() => { Toast.MakeText(this, issueString, ToastLength.Long).Show(); });
                            global::Android.Util.Log.Error("", error);
                            Log.Error("", error);
                            // A failed row ends the save: no "Saved" toast, and the form is kept.
                            RunOnUiThread(progressDialog.Dismiss);
                            return;
                        }
                    }

                    // On success, the dismiss and the "Saved" toast are posted first and ResetView
                    // after them, so the form is cleared once the confirmation is queued.
                    RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                    });

                    RunOnUiThread(ResetView);


                }).Start();
            };

            // Same as the handler above, but the records are not marked terminated, so they stay
            // pending until handled on the action screen.
            shouldBeTerminated.Click += (e, r) =>
            {
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new Thread(() =>
                {
                    var issueString = "";

                    var location = _locationBar.GetLocation();
                    var diagnose = _diagnosePicker.SelectedDiagnose;
                    var animalType = _animalTypePicker.SelectedAnimalType;
                    var animalCount = GetAnimalCount(_animalCount);

                    var validations = new Dictionary<string, bool> { { LanguageHelper.SharedHelper.GetText("DiagnoseCapitalized"), diagnose != null }, 
                                                                     { LanguageHelper.SharedHelper.GetText("Location"), location.IsValid },
                                                                     { LanguageHelper.SharedHelper.GetText("AnimalTypeCapitalized"), animalType != null },
                                                                     { LanguageHelper.SharedHelper.GetText("Gender"), _genderSelector.SelectedGender != null },
                                                                     { LanguageHelper.SharedHelper.GetText("Date"), _datePicker.SelectedDate != DateTime.MinValue},
                                                                     { LanguageHelper.SharedHelper.GetText("Count"), animalCount != 0}
                                                                   };

                    var invalidValidations = validations.Where(l => l.Value == false);
                    if (invalidValidations.Any())
                    {
                        issueString = invalidValidations.Select(l => l.Key).Aggregate(LanguageHelper.SharedHelper.GetText("FollowingFieldsMissingOrWrongInput") + ":\n", (current, issue) => current + issue + "\n");
                        RunOnUiThread(() =>
                        {
                            progressDialog.Dismiss();
                            Toast.MakeText(this, issueString, ToastLength.Short).Show();
                        });
                        return;
                    }

                    // Same per-animal loop and end-of-day timestamp as in the handler above.
                    for (var i = 0; i < animalCount; i++)
                    {
                        try
                        {
                            Termination termination = Termination.Create();
                            var today = DateTime.Today.AddDays(1).AddTicks(-1).ToUniversalTime();

                            termination.CageNumber = location.CageNumber;
                            termination.CageRangeID = location.CageRange == null ? (int?)null : location.CageRange.CageRangeID;
                            termination.HallID = location.Hall.HallID;
                            termination.AnimalTypeID = animalType.AnimalTypeID;
                            termination.DueOn = today;
                            termination.AnimalGenderID = _genderSelector.SelectedGender;
                            termination.AnimalCount = 1;
                            termination.CreatedOn = today;
                            termination.DiagnoseID = diagnose.DiagnoseID;
                            termination.CreatedByUserID = Settings.GetSettings().UserID;
                            termination.Save(Reachability.IsNordeRexReachable());
                        }
                        catch (Exception ex)
                        {
                            // The toast shows the message and stack trace. Of the two log calls,
                            // the first writes only the stack trace and the second writes the
                            // message and the stack trace.
                            issueString = "error ocurred: " + ex.Message + "\n\n" + ex.StackTrace;
                            RunOnUiThread(() => { Toast.MakeText(this, issueString, ToastLength.Long).Show(); });
                            global::Android.Util.Log.Error("", ex.StackTrace);
                            Log.Error("", ex.Message + "\n" + ex.StackTrace);
                            // A failed row ends the save: no "Saved" toast, and the form is kept.
                            RunOnUiThread(progressDialog.Dismiss);
                            return;
                        }
                    }

                    RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                    });

                    RunOnUiThread(ResetView);

                }).Start();
            };
        }

        /// <summary>
        /// Prefills animal type and gender from the selected location through LocationHelper. Each
        /// one is set only when the location yields a value and the widget is still empty; for
        /// example, if the user picked a type first, only the gender can change here.
        /// </summary>
        void CheckLocation()
        {
            var typeGender = LocationHelper.GetAnimalTypeAndGenderFromLocation(_locationBar.GetLocation());
            if (typeGender.Type != null && _animalTypePicker.SelectedAnimalType == null)
                _animalTypePicker.SelectedAnimalType = typeGender.Type;
            if (typeGender.GenderId.HasValue && _genderSelector.SelectedGender.HasValue == false)
                _genderSelector.SelectedGender = typeGender.GenderId;
        }

        /// <summary>
        /// Runs on the UI thread after a successful save. It clears gender, type and diagnose and
        /// sets the count back to "1", while the date picker keeps its value. Whether the location
        /// is kept depends on the RememberLocation setting passed to ClearLocation.
        /// </summary>
        void ResetView()
        {
            _genderSelector.SelectedGender = null;
            _animalTypePicker.SelectedAnimalType = null;
            _diagnosePicker.SelectedDiagnose = null;
            _animalCount.Text = "1";
            _locationBar.ClearLocation(NordeRex.Core.Shared.DAL.Model.Settings.GetSettings().RememberLocation);
        }

        /// <summary>
        /// Returns the count typed in the field, or 1 when the text is not a whole number above
        /// zero. Examples: "5" gives 5, while "0", "-2", "" or "abc" give 1 and the field is
        /// rewritten to "1". The rewrite goes through RunOnUiThread because the save handlers call
        /// this from a worker thread, and the return value does not wait for it.
        /// </summary>
        int GetAnimalCount(EditText editText)
        {
            int animalCount;
            if (int.TryParse(editText.Text, out animalCount) && animalCount > 0)
                return animalCount;

            RunOnUiThread(() =>
                              {
                                  editText.Text = "1";
                              });

            return 1;
        }

        /// <summary>
        /// Receives the choice made on the diagnose or animal type picker screens, told apart by
        /// each picker's RequestCode. Results other than Ok are ignored, and any other request code
        /// passes through the switch with no effect.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, global::Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode != Result.Ok)
                return;
           
            switch(requestCode)
            {
                    case FLDiagnosePicker.RequestCode:
                    // A missing extra reads as -1, so a negative id means nothing was chosen and
                    // the current diagnose stays selected. The return here ends the method just as
                    // the break would.
                    var diagnoseId = data.GetIntExtra("diagnoseId", -1);
                    if (diagnoseId < 0)
                        return;
                    var diagnose = NordeRex.Core.Shared.DAL.Model.Diagnose.GetDiagnose(diagnoseId);
                    _diagnosePicker.SelectedDiagnose = diagnose;
                    break;
                    case FLAnimalTypePicker.RequestCode:
                    var animalTypeId = data.GetIntExtra("animalTypeId", -1);
                        if (animalTypeId >= 0)
                        {
                            // Looks the type up by id; a negative id leaves the current type in
                            // place.
                            var type = NordeRex.Core.Shared.DAL.Model.AnimalType.GetAnimalType(animalTypeId);
                            _animalTypePicker.SelectedAnimalType = type;
                        }
                    break;
            }

        }
    }
}
