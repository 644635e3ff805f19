/*
 * Shows one pending termination, found from the TerminationID or TerminationGUID intent extras,
 * and offers three outcomes. OnCreate loads the record, fills the date, location, diagnose and
 * animal icons, and wires the buttons. Each button shows a progress dialog and calls Well, Dead or
 * HasBeenTerminated on the loaded record on a worker thread, then confirms and closes the screen.
 * The Diagnose and Location properties load their data on first use and cache it in the fields
 * below.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Android.Helpers;
using System.Threading;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android
{
    /// <summary>
    /// Lets the user decide a pending culling as recovered, dead or culled; each choice is saved on
    /// the termination itself (and, for a treatment's culling, on the treatment).
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class TerminationActionActivity : FlBaseActivity
    {
        /// <summary>
        /// Loaded from the termination's DiagnoseID on first access. If the lookup gives null, the
        /// next access tries again.
        /// </summary>
        Diagnose Diagnose
        {
            get
            {
                if (_diagnose == null) _diagnose = Diagnose.GetDiagnose(_termination.DiagnoseID);
                return _diagnose;
            }
        }

        /// <summary>
        /// Same lazy pattern, built from the hall, cage range and cage number; the ?? assignment
        /// stores the looked-up value and returns it.
        /// </summary>
        Location Location
        {
            get
            {
                return _location ?? (_location = Location.GetLocation(_termination.HallID, _termination.CageRangeID,
                                              _termination.CageNumber)); 
            }
        }

        /// <summary>
        /// Set only in OnCreate. It stays null when neither a positive id nor a GUID was passed, or
        /// when no record was found.
        /// </summary>
        Termination _termination;
        Diagnose _diagnose;
        Location _location;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("ToBeTerminated"), false);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.Treatment));
            
            SetContentView(Resource.Layout.TerminationActionLayout);
            var dateLabel = FindViewById<TextView>(Resource.Id.dateLabel);
            var locationLabel = FindViewById<TextView>(Resource.Id.locationLabel);
            var diagnoseLabel = FindViewById<TextView>(Resource.Id.diagnoseLabel);
            var animalTypeImageView = FindViewById<ImageView>(Resource.Id.animalTypeImageView);
            var genderImageView = FindViewById<ImageView>(Resource.Id.genderImageView);
            
            var wellButton = FindViewById<Button>(Resource.Id.well);
            wellButton.Text = LanguageHelper.SharedHelper.GetText("Well");
            var deadButton = FindViewById<Button>(Resource.Id.dead);
            deadButton.Text = LanguageHelper.SharedHelper.GetText("Dead");
            var terminatedButton = FindViewById<Button>(Resource.Id.terminated);
            terminatedButton.Text = LanguageHelper.SharedHelper.GetText("IsTerminated");

            // A missing id reads as -1 and a missing GUID as null.
            var terminationID = Intent.GetIntExtra("TerminationID", -1);
            var terminationGuid = Intent.GetStringExtra("TerminationGUID");
            if (terminationID > 0 || !String.IsNullOrEmpty(terminationGuid))
            {
                // An id of 0 is sent as -1 together with the GUID, and any other id is passed as
                // given. For example, id 0 with a GUID looks up (-1, GUID), and id 12 looks up
                // (12, GUID).
                _termination = terminationID == 0 ? Termination.GetTermination(-1, terminationGuid) : Termination.GetTermination(terminationID, terminationGuid);
                if (_termination != null)
                {
                    // DateTime.MinValue means no due date, and the label then keeps its layout
                    // text.
                    if (_termination.DueOn != DateTime.MinValue)
                        dateLabel.Text = UIHelper.DateToString(_termination.DueOn);

                    if (Location != null)
                        locationLabel.Text = LocationHelper.GetLocationString(Location, _termination.AnimalCount);

                    if (Diagnose != null)
                        diagnoseLabel.Text = Diagnose.Name;

                    if (_termination.AnimalTypeID.HasValue)
                    {
                        // The icon is set only when the helper returns a bitmap for that type.
                        var typeIcon = AnimalTypeHelper.GetIcon(AnimalType.GetAnimalType(_termination.AnimalTypeID.Value));
                        if (typeIcon != null)
                            animalTypeImageView.SetImageBitmap(typeIcon);
                    }
                    if(_termination.AnimalGenderID.HasValue)
                    {
                        genderImageView.SetImageResource(GenderHelper.GetAnimalGenderImageResourceId(_termination.AnimalGenderID.Value));
                    }
                }
            }

            wellButton.Click += (e, r) =>
            {
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new Thread(() =>
                {
                    // The reachability result is passed to Well, and Dead and HasBeenTerminated in
                    // the handlers below receive it the same way.
                    _termination.Well(Reachability.IsNordeRexReachable());

                    RunOnUiThread(() =>
                                      {
                                          progressDialog.Dismiss();
                                          Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                                      });
                    // Finish is called from the worker thread, after the dismiss and the toast have
                    // been posted.
                    Finish();
                }).Start();
            };

            deadButton.Click += (e, r) =>
            {
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new Thread(() =>
                {
                    _termination.Dead(Reachability.IsNordeRexReachable());

                    RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                    });
                    Finish();
                }).Start();
            };
            terminatedButton.Click += (e, r) =>
            {
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new Thread(() =>
                {
                    // HasBeenTerminated is the same call the register screen makes when animals
                    // are registered as already terminated.
                    _termination.HasBeenTerminated(Reachability.IsNordeRexReachable());

                    RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show();
                    });
                    Finish();
                }).Start();
            };
        }
    }
}
