/*
 * Lists the farm's preparations with pull-to-refresh. Two buttons open
 * PreparationSelectListActivity for a result, one in waste mode and one in stock mode. On resume,
 * the list is either synced from the server first or loaded from local storage straight away.
 * Syncing runs on a worker thread guarded by _isRefreshing. The list reload and the end of the
 * refresh spinner are marshalled back to the UI thread, and failure or no connection is reported
 * with a toast. Each load wraps the result of FarmPreparation.GetFarmPreparations in a new
 * adapter.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using NordeRex.Android.Adapters;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using Android.App;
using Android.Content.PM;
using PullToRefresharp.Android.Widget;
using Android.Widget;
using Android.Content;
using Android.Views;

namespace NordeRex.Android
{
	[global::Android.App.Activity (ScreenOrientation = ScreenOrientation.Portrait)]
	public class PreparationListActivity : FlBaseActivity
	{
		PullToRefresharp.Android.Widget.ListView _listView;
		/// <summary>
		/// This flag is set on the UI thread and cleared on the worker thread. It stops a pull
		/// gesture and a resume from starting two syncs at once.
		/// </summary>
		bool _isRefreshing;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			this.SetActionBarTitle(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("PreparationUsage"), true);
			this.SetHelpOverlay(Helpers.OverlayHelper.GetOverlay(Helpers.OverlayHelper.HelpScreen.PreparationUsage));
			SetContentView(Resource.Layout.PreparationListView);

			_listView = FindViewById<PullToRefresharp.Android.Widget.ListView>(Resource.Id.PreparationListView);
			// A pull that arrives while a sync is already running returns early; the running sync
			// still ends the spinner.
			_listView.RefreshActivated += (object o, System.EventArgs e) => { this.DownloadAndUpdateData(); };

			var wasteButton = FindViewById<Button> (Resource.Id.wasteButton);
			var estimatedUsageButton = FindViewById<Button>(Resource.Id.estimatedUsageButton);
			var preparationLabel = FindViewById<TextView>(Resource.Id.preparationLabelText);
			var estimatedUsageLabel = FindViewById<TextView>(Resource.Id.estimatedUsageLabelText);
			preparationLabel.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("Preparation");
			estimatedUsageLabel.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("AboutAmount");
			wasteButton.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("RegisterPreparationWaste");
			estimatedUsageButton.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("RegisterPreparationUsage");

			wasteButton.Click += (e, f) =>
			{	
				var intent = new Intent (this, typeof(PreparationSelectListActivity));
				intent.PutExtra ("Mode", (int)ViewModels.PreparationModel.AdjustMode.Waste);
				// The request codes tell the two launches apart: 4421 for waste, 4422 for usage.
				this.StartActivityForResult (intent, 4421);
			};

			estimatedUsageButton.Click += (e, f) =>
			{	
				var intent = new Intent (this, typeof(PreparationSelectListActivity));
				intent.PutExtra ("Mode", (int)ViewModels.PreparationModel.AdjustMode.Stock);
				this.StartActivityForResult (intent, 4422);
			};

			wasteButton.Visibility = ViewStates.Visible;
			estimatedUsageButton.Visibility = ViewStates.Visible;
		}

		private List<FarmPreparation> BuildData()
		{
			return FarmPreparation.GetFarmPreparations();
		}
	
		/// <summary>
		/// Returns SynchronizeData's result. Any exception is written to the console and reported
		/// as false, so callers only ever see a bool.
		/// </summary>
		public bool DownloadData()
		{
			try
			{
				var settings = Settings.GetSettings();
				return EntityManager.Instance.SynchronizeData(settings, true);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Download preparations failed with exception: {0}", ex);
			}
			return false;
		}

		void LoadList()
		{
			// A new adapter is built on every load instead of updating the existing one.
			_listView.Adapter = new PreparationListAdapter (this, BuildData());
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (_listView != null)
			{
				// The server is contacted only when it is reachable and the entity manager reports
				// stale data; otherwise local data is shown at once. If that sync then fails, the
				// list is left as it was.
				if (Reachability.IsNordeRexReachable() && EntityManager.Instance.ShouldDownloadFreshData())
					DownloadAndUpdateData();
				else
					LoadList();
			}
		}

		private void DownloadAndUpdateData()
		{
			// Ignores the call while another sync is in progress.
			if (_isRefreshing)
				return;

			_isRefreshing = true;

			new System.Threading.Thread(
				new System.Threading.ThreadStart(
					() =>
					{
						// Reachability is checked again on the worker thread, because a
						// pull-to-refresh reaches this method without the check that OnResume
						// makes.
						if (Reachability.IsNordeRexReachable())
						{
							if (DownloadData())
							{
								//Reload list on UI thread
								RunOnUiThread(LoadList);
								_isRefreshing = false;
								RunOnUiThread(() => _listView.OnRefreshCompleted());
							}
							else
							{
								_isRefreshing = false;
								RunOnUiThread(() => _listView.OnRefreshCompleted());
								
								// The error toast is posted through the application's
								// synchronization context so it is shown on the main thread.
								global::Android.App.Application.SynchronizationContext.Post(_ =>Toast.MakeText(this, Core.Shared.Language.LanguageHelper.SharedHelper.GetText("DownloadPreparationsError"), ToastLength.Short).Show(), null);
							}
						}
						else
						{
							// Offline, the list is still reloaded from local data before the
							// spinner stops and the LocalSyncError toast appears.
							RunOnUiThread(LoadList);
							_isRefreshing = false;
							RunOnUiThread(() => _listView.OnRefreshCompleted());
							global::Android.App.Application.SynchronizationContext.Post(_ =>Toast.MakeText(this, Core.Shared.Language.LanguageHelper.SharedHelper.GetText("LocalSyncError"), ToastLength.Short).Show(), null);
						}
					})).Start();
		}
	}
}
