/*
 * Lists the farm's preparations for a stock count or a waste entry, chosen by the Mode extra.
 * Tapping a row remembers it and opens PreparationAdjustmentActivity with the row's id, name,
 * amount and unit. OnActivityResult either overwrites the stored amount or saves a waste entry and
 * calls DecreaseAmountLocally, then rebuilds the list. Pull to refresh synchronizes on a worker
 * thread when the server is reachable and reloads the list on the UI thread, while _isRefreshing
 * keeps refreshes from overlapping.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using PullToRefresharp.Android.Widget;

using NordeRex.Android.Adapters;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using NordeRex.Android.ViewModels;
using NordeRex.Android.Helpers;

namespace NordeRex.Android 
{
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PreparationSelectListActivity : FlBaseActivity
    {
        PullToRefresharp.Android.Widget.ListView _listView;

        bool _isRefreshing;
        PreparationListAdapter _adapter;

        PreparationModel.AdjustMode _mode;
        /// <summary>
        /// Set on a row tap and cleared once the result is handled; results that arrive while it is
        /// null are only logged.
        /// </summary>
        FarmPreparation _selectedFarmPreparation;
        /// <summary>
        /// Request code for the adjustment screen, matched in OnActivityResult.
        /// </summary>
        private const int RequestCode = 4423;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            // Any Mode other than Waste, including a missing extra, falls back to Stock.
            if (Intent.GetIntExtra ("Mode", -1) == ((int)PreparationModel.AdjustMode.Waste)) {
                _mode = PreparationModel.AdjustMode.Waste;
                SetActionBarTitle (LanguageHelper.SharedHelper.GetText ("RegisterPreparationWaste"), false);
                SetHelpOverlay (OverlayHelper.GetOverlay (OverlayHelper.HelpScreen.RegisterWaste));
            } else {
                _mode = PreparationModel.AdjustMode.Stock;
                SetActionBarTitle (LanguageHelper.SharedHelper.GetText ("RegisterPreparationUsage"), false);
                SetHelpOverlay (OverlayHelper.GetOverlay (OverlayHelper.HelpScreen.RegisterStock));
            }

            SetContentView (Resource.Layout.PreparationSelectList);

            _listView = FindViewById<PullToRefresharp.Android.Widget.ListView> (Resource.Id.listView);
            _listView.RefreshActivated += (o, e) => {
                DownloadAndUpdateData ();
            };

            LoadList ();

            _listView.ItemClick += (sender, args) => 
			{
				// LoadList replaces the adapter on every reload, so the position indexes the list
				// currently shown.
				var farmPreparation = _adapter[args.Position];
				_selectedFarmPreparation = farmPreparation;

                var intent = new Intent(this, typeof(PreparationAdjustmentActivity));
                intent.PutExtra("Mode", (int)_mode);
                intent.PutExtra("FarmPreparationID", farmPreparation.FarmPreparationID);
                intent.PutExtra("FarmPreparationName", farmPreparation.PreparationName);
                // Sent as a double and cast back to decimal in OnActivityResult.
                intent.PutExtra("FarmPreparationAmount", (double)farmPreparation.Amount);
                intent.PutExtra("FarmPreparationUnit", farmPreparation.UnitName);
                StartActivityForResult(intent, RequestCode);
            };
        
            var registerUsageButton = FindViewById<Button>(Resource.Id.RegisterUsageButton);
            var registerWasteButton = FindViewById<Button>(Resource.Id.RegisterWasteButton);
            // Both register buttons in the layout are hidden on this screen.
            registerUsageButton.Visibility = ViewStates.Gone;
            registerWasteButton.Visibility = ViewStates.Gone;
        }

        List<FarmPreparation> BuildData()
        {
            return FarmPreparation.GetFarmPreparations();
        }

        void LoadList ()
        {
            _adapter = new PreparationListAdapter (this, BuildData());
            _listView.Adapter = _adapter;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case RequestCode:
                        if (_selectedFarmPreparation != null)
                        {
                            var mode = data.GetIntExtra("Mode", -1);
                            var farmPreparationId = data.GetIntExtra("FarmPreparationID", -1);
                            // -9999 marks a missing amount, and the check below then skips saving;
                            // the value passes through a double, so it carries a double's
                            // precision.
                            var amount = (decimal)data.GetDoubleExtra("FarmPreparationAmount", -9999.0);
                            var ticks = data.GetLongExtra ("FarmPreparationDate", -1);
                            // Ticks of -1 mean no date came back, and the current time is used
                            // instead.
                            var date = ticks == -1 ? DateTime.Now : new DateTime(ticks);
                            if (farmPreparationId == _selectedFarmPreparation.FarmPreparationID
                                && amount > -9999m)
                            {
                                // Stock mode replaces the amount with the counted value and date;
                                // any other mode saves a separate waste entry with that amount and
                                // then calls DecreaseAmountLocally with it.
                                if (mode == (int)PreparationModel.AdjustMode.Stock)
                                {
                                    _selectedFarmPreparation.Amount = amount;
                                    _selectedFarmPreparation.Date = date;
                                    _selectedFarmPreparation.Save (Reachability.IsNordeRexReachable ());
                                    Console.WriteLine("Stock saved! Amount: "+amount);
                                } else
                                {
                                    var fpWaste = FarmPreparationWaste.Create(_selectedFarmPreparation);
                                    fpWaste.Amount = amount;
                                    fpWaste.Date = date;
                                    fpWaste.Save (Reachability.IsNordeRexReachable ());
                                    _selectedFarmPreparation.DecreaseAmountLocally(amount);
                                    Console.WriteLine("Waste saved! Amount: "+amount);
                                }
                            }
                            // Cleared and reloaded even when the id or amount check failed, so a
                            // stale selection cannot take a later result.
                            _selectedFarmPreparation = null;
                            LoadList();
                        }
                        else
                        {
                            Console.WriteLine("_selectedFarmPreparation was null");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Any exception becomes false, so a failed sync takes the error branch instead of ending
        /// the refresh thread.
        /// </summary>
        public bool DownloadData()
        {
            try
            {
                var settings = Settings.GetSettings();
                return EntityManager.Instance.SynchronizeData (settings, true);
            } catch (Exception ex) 
            {
                Console.WriteLine ("Download preparations failed with exception: {0}", ex);
                return false;
            }
        }

        private void DownloadAndUpdateData()
        {
            // A pull while a refresh is running is dropped; every branch of the worker resets the
            // flag and completes the pull gesture.
            if (_isRefreshing)
                return;

            _isRefreshing = true;

            new System.Threading.Thread (new System.Threading.ThreadStart (() => {
                // When unreachable, the list is still reloaded from local data and a local sync
                // error toast is shown.
                if (Reachability.IsNordeRexReachable ()) {
                    if (DownloadData ()) {
                        RunOnUiThread (LoadList);
                        // if success, run load list again
                        _isRefreshing = false;

                        RunOnUiThread (() => {
                            _listView.OnRefreshCompleted ();
                        });
                    } else {
                        _isRefreshing = false;
                        RunOnUiThread (() => {
                            _listView.OnRefreshCompleted ();
                        });

                        // The error toast is posted to the main thread through the application's
                        // synchronization context.
                        global::Android.App.Application.SynchronizationContext.Post (_ => {
                            Toast.MakeText (this, LanguageHelper.SharedHelper.GetText ("DownloadPreparationsError"), ToastLength.Short).Show ();
                        }, null);
                    }
                } else {
                    RunOnUiThread (LoadList);
                    _isRefreshing = false;

                    RunOnUiThread (() => {
                        _listView.OnRefreshCompleted ();
                    });

                    global::Android.App.Application.SynchronizationContext.Post (_ => {
                        Toast.MakeText (this, LanguageHelper.SharedHelper.GetText ("LocalSyncError"), ToastLength.Short).Show ();
                    }, null);
                }
            })).Start ();
        }
    }
}
