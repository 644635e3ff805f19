/*
 * Shows a pull-to-refresh log of ongoing and finished treatments, terminations and deaths, with
 * one section for each non-empty category. UpdateLog reads the four lists and builds CompleteLog,
 * and TitleForHeader derives each section title from the same emptiness checks in the same order.
 * LoadList feeds both into the sectioned adapter. A pull, or a resume when fresh data is due and
 * the server is reachable, starts a background download. Afterwards the list is reloaded on the UI
 * thread and the pull indicator is reset, with a toast when the download fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using NordeRex.Android.Adapters;
using NordeRex.Android.Helpers;
using NordeRex.Android.Receivers;
using NordeRex.Core.Shared.DAL.Model;
using Android.Views;
using NordeRex.Core.Shared.Language;
using NordeRex.Core.Shared.DAL;
using PullToRefresharp.Android.Widget;
using PullToRefresharp.Android.Views;

namespace NordeRex.Android
{
    [Activity(ScreenOrientation=global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class LogListActivity : FlBaseActivity
	{
		public List<Treatment> TreatmentsOngoing { get; set; }
		public List<Treatment> TreatmentsDone { get; set; }
		public List<Termination> Terminations { get; set; }
		public List<Death> Deaths { get; set; }
		public List<List<BaseEntity>> CompleteLog { get; set; }
		PullToRefresharp.Android.Widget.ListView _logListView;
		LogListSectionListAdapter _adapter;
		/// <summary>
		/// Set while a download thread runs, so that a second pull or resume does not start another
		/// one.
		/// </summary>
		bool _isRefreshing;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("LogList"), true);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.LogList));

			//Create PullToRefresh-view
			ViewWrapper refreshView = new ViewWrapper(this);
			refreshView.LayoutParameters = new global::Android.Views.ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			refreshView.SetBackgroundColor(global::Android.Graphics.Color.White);

			//Setup listview and adapter
			_adapter = new LogListSectionListAdapter(this);
			_logListView = new PullToRefresharp.Android.Widget.ListView(this)
			{
				Adapter = _adapter
			};
			// A pull gesture triggers the same download path that OnResume uses.
			_logListView.RefreshActivated += (object o, EventArgs e) => DownloadAndUpdateData();

			//Add controls
			_logListView.Clickable = false;
			refreshView.AddView(_logListView);
			SetContentView(refreshView);

			//LoadList() gets called in OnResume, ths is to avoid calling it twice at launch
        }


        /// <summary>
        /// Rebuilds the sections from scratch: CompleteLog is recomputed and the adapter is cleared
        /// before the sections are added again, so a reload never duplicates entries.
        /// </summary>
        private void LoadList()
        {
			UpdateLog();

			//Populate adapter
			_adapter.Clear();
			// Sections are numbered in CompleteLog order, which is the order TitleForHeader uses
			// for its titles.
			var i = 0;
			foreach (var logSection in CompleteLog) {
				var headerTitle = TitleForHeader(i++);
				_adapter.AddSection(headerTitle, logSection);
			}

			//Set adapter to listview
			_logListView.Adapter = _adapter;
        }


		/// <summary>
		/// Empty categories are left out entirely, so CompleteLog holds zero to four lists and the
		/// indexes shift; with no ongoing treatments, for example, index 0 holds the finished
		/// treatments.
		/// </summary>
		public void UpdateLog()
		{
            TreatmentsOngoing = Treatment.GetLog(false);
            TreatmentsDone = Treatment.GetLog(true);
            Terminations = Termination.GetLog();
            Deaths = Death.GetLog();

			//List of sorted list.
			CompleteLog = new List<List<BaseEntity>>();

			if (TreatmentsOngoing.Any())
			{
				CompleteLog.Add(TreatmentsOngoing.Cast<BaseEntity>().ToList());
			}
			if (TreatmentsDone.Any())
			{
				CompleteLog.Add(TreatmentsDone.Cast<BaseEntity>().ToList());
			}
			if (Terminations.Any())
			{
				CompleteLog.Add(Terminations.Cast<BaseEntity>().ToList());
			}
			if (Deaths.Any())
			{
				CompleteLog.Add(Deaths.Cast<BaseEntity>().ToList());
			}
		}

		/// <summary>
		/// Any exception during synchronization is logged and reported as false, so the caller
		/// shows the download error toast and the thread does not crash.
		/// </summary>
		public bool DownloadData()
		{
			try {
				var settings = Core.Shared.DAL.Model.Settings.GetSettings();
				return EntityManager.Instance.SynchronizeData(settings, true);
			} catch (Exception e) {
				Console.WriteLine("Download Logs failed with exception: {0}", e);
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the title list with the same checks as UpdateLog so that title index matches
		/// section index; with only finished treatments and deaths, section 0 gives
		/// "TreatmentDone", section 1 gives "Dead" and section 2 gives an empty string.
		/// </summary>
		private string TitleForHeader(int section)
		{
			var titles = new List<string>();
			if (TreatmentsOngoing.Any())
			{
				titles.Add(LanguageHelper.SharedHelper.GetText("TreatmentOngoing"));
			}
			if (TreatmentsDone.Any())
			{
				titles.Add(LanguageHelper.SharedHelper.GetText("TreatmentDone"));
			}
			if (Terminations.Any())
			{
				titles.Add(LanguageHelper.SharedHelper.GetText("IsTerminated"));
			}
			if (Deaths.Any())
			{
				titles.Add(LanguageHelper.SharedHelper.GetText("Dead"));
			}

			if (titles.Count <= section)
				return string.Empty;
			return titles[section];
		}

		protected override void OnResume ()
		{
			base.OnResume ();

            // CompleteLog is null only before the first load, so later resumes keep the shown list
            // unless a download refreshes it.
            if (CompleteLog == null)
                LoadList();

            if (Treatment.ShouldDownloadFreshData())
            {
                if (Reachability.IsNordeRexReachable())
                DownloadAndUpdateData();
            }
       	}

		/**
		 * Start thread to download and sync treatments, update when done. Notify if problem occur.
		 */
		private void DownloadAndUpdateData()
		{
			// avoid calling this when already working to update it
			if (_isRefreshing)
			{
				return;
			}

			// Setup as refreshing in progress
			_isRefreshing = true;

			new Thread(delegate () {
				// Reachability is checked again here because a pull reaches this path without the
				// check OnResume makes.
				if (Reachability.IsNordeRexReachable())
				{
					// Download treatments
					if (DownloadData())
					{
						// Refresh treatment list
						RunOnUiThread(LoadList);
						// Download and update treatments (status) completed, disable refresh
						_isRefreshing = false;

						RunOnUiThread(() => { _logListView.OnRefreshCompleted(); });
					}
					else // Download failed, notify user
					{
						_isRefreshing = false;
						RunOnUiThread(() => { _logListView.OnRefreshCompleted(); });
						// The toast is posted through the application's synchronization context so
						// that it is shown from the main thread.
						Application.SynchronizationContext.Post(_ =>
						{
							Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("DownloadTreatmentsError"), ToastLength.Short).Show();
						}, null);
					}
				}
				else
				{
					// When the server cannot be reached, local data is still reloaded and the pull
					// indicator is reset before the local sync error toast is shown.
					RunOnUiThread(LoadList);
					// Download and update treatments (status) completed, disable refresh
					_isRefreshing = false;

					RunOnUiThread(() => { _logListView.OnRefreshCompleted(); });
					Application.SynchronizationContext.Post(_ =>
					{
						Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("LocalSyncError"), ToastLength.Short).Show();
					}, null);
				}

			}).Start();
		}
    }
}
