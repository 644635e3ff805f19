/*
 * Lists the farms and switches the app to another one. A click on a farm other than the current
 * one first checks that the server can be reached. A background thread then points the settings at
 * the new farm, clears the latest sync time and runs two synchronizations, refreshing the list on
 * the UI thread after each. Only when both succeed does it show a confirmation and close; in every
 * other case it shows an error toast. The current farm ID field is both what the adapter is given
 * and what the click check compares against.
 */
using System;
using Android.App;
using Android.OS;
using System.Linq;
using System.Collections.Generic;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using NordeRex.Core.Shared.DAL;
using NordeRex.Android.Receivers;
using Android.Content;
using Android.Widget;
using NordeRex.Core.Shared.Language;
using System.Threading;
using Android.Views;
using NordeRex.Android.Adapters;
using NordeRex.Android.Helpers;
namespace NordeRex.Android
{
    [Activity(ScreenOrientation=global::Android.Content.PM.ScreenOrientation.Portrait)]			
	public class ChangeFarmActivity : FlBaseListActivity
	{
		private List<KeyValuePair<int,string>> _dataList;
		/// <summary>
		/// Stays -1 until OnCreate reads the stored current farm.
		/// </summary>
		private int _currentFarmID = -1;
		private FarmListAdapter _farmListAdapter;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetActionBarTitle(LanguageHelper.SharedHelper.GetText("ChangeFarm"), false);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.ChangeFarm));

			_currentFarmID = Farm.GetCurrentFarm().FarmID;

			_dataList = BuildData();

			_farmListAdapter = new FarmListAdapter(this, _dataList);
			_farmListAdapter.SetCurrentFarm(_currentFarmID);
			ListAdapter = _farmListAdapter;
		}


		/// <summary>
		/// Pairs each farm's ID with its name; the click handler reads the ID back by list
		/// position.
		/// </summary>
		private List<KeyValuePair<int, string>> BuildData()
		{	
			var data = new List<KeyValuePair<int, string>>();
			var currentList = Farm.GetFarms();

			foreach (var farm in currentList) 
			{
				data.Add(new KeyValuePair<int, string> (farm.FarmID, farm.Name));
			}

			return data;
			
		}

		/// <summary>
		/// Rebuilds the adapter from the farm now stored in settings, so after the first sync saves
		/// the new FarmID the adapter receives the new farm ID.
		/// </summary>
		private void UpdateCurrentFarm()
		{
			//Refresh adapter
			_currentFarmID = Farm.GetCurrentFarm().FarmID;
			_farmListAdapter = new FarmListAdapter(this, _dataList);
			_farmListAdapter.SetCurrentFarm(_currentFarmID);
			ListAdapter = _farmListAdapter;
		}

		protected override void OnListItemClick (global::Android.Widget.ListView l, global::Android.Views.View v, int position, long id)
		{
			base.OnListItemClick (l, v, position, id);

			var farmID = _dataList [position].Key;

			//change farm if that is not your current and do data sync when done
			if (farmID != _currentFarmID) 
			{
				// Changing farm needs the server; when it is offline the click only shows a toast
				// and nothing is changed.
				if (!Reachability.IsNordeRexReachable())
				{
					Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("ChangeFarmOnline"), ToastLength.Short).Show();
					return;
				}

				// Update settings data to new farm
				ProgressDialog progressDialog = ProgressDialog.Show (this, "", LanguageHelper.SharedHelper.GetText("ChangingFarm"), true);
				new Thread(new ThreadStart(delegate() {
					var farmChanged = false;

					try {
						var newFarm = Farm.GetFarms().FirstOrDefault(f => f.FarmID == farmID);
						var settings = Settings.GetSettings();

						settings.FarmID = newFarm.FarmID;
						settings.CHRNumber = newFarm.CHRNumber.ToString();
						settings.ResetLatestSync();

						// Settings are saved only after this first synchronization succeeds, so a
						// failure leaves the stored farm unchanged.
						if (EntityManager.Instance.SynchronizeData(settings, true))
						{
							settings.Save();

							//Update farm data
							RunOnUiThread(() => UpdateCurrentFarm());

							//Update progress
							RunOnUiThread(() => progressDialog.SetMessage(LanguageHelper.SharedHelper.GetText("DownloadingData")));

							//Download farm data
							if (EntityManager.Instance.SynchronizeData(settings, false))
							{
								//Update farm data
								RunOnUiThread(() => UpdateCurrentFarm());

								//Show farm screen
								RunOnUiThread(() => {
                                    Toast.MakeText(this, 
                                        string.Format(LanguageHelper.SharedHelper.GetText("ChangedFarmTo"), newFarm.Name), ToastLength.Short).Show();
								});

								// farmChanged stays false if either synchronization returns false,
								// which leads to the error toast instead of closing the screen.
								farmChanged = true;
							}
						}
						
						progressDialog.Dismiss ();

						if (farmChanged)
						{
							Finish();
						} 
						else 
						{
							RunOnUiThread (() => OnError());
						}
					} 
					catch(Exception exception) {
						//Problem during changing farm
						progressDialog.Dismiss ();
						// Any exception thrown inside the block is handled like a failed sync: the
						// dialog is dismissed and the error toast is shown.
						RunOnUiThread (() => OnError());
					}
				})).Start ();

			}
		}

		private void OnError()
		{
			Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("ErrorChangingFarm"), ToastLength.Short).Show();
		}
	}
}
