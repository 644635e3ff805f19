/*
 * Lists the treatments and terminations of one hall in up to three sections: overdue, today and
 * tomorrow. OnCreate builds a pull-to-refresh list in code. OnResume fills the list from local
 * data and starts a download when fresh data is due and the server is reachable. A pull on the
 * list also starts a download, and a flag lets only one run at a time. After a successful
 * download, or when the server is unreachable, the list is reloaded from local data; in every case
 * the refresh indicator is stopped. Tapping an entry opens the treatment or termination screen
 * with that entry's id and GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;

using NordeRex.Android.Adapters;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using PullToRefresharp.Android.Widget;
using PullToRefresharp.Android.Views;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]					
	public class TreatmentListActivity : FlBaseActivity
	{
		PullToRefresharp.Android.Widget.ListView _treatmentListView;
		TreatmentListSectionListAdapter _adapter;
		/// <summary>
		/// Set on the UI thread before the worker starts and cleared by the worker, so a pull or
		/// resume during a download starts no second one.
		/// </summary>
		bool _isRefreshing = false;
		int _hallID;
		
		public List<ITreatment> OverDue { get; set; }
		public List<ITreatment> Today { get; set; }
		public List<ITreatment> Tomorrow { get; set; }

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("TreatmentList"));
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.TreatmentList));

			// Without a HallID extra, hall 0 is used.
			_hallID = Intent.GetIntExtra("HallID", 0);			

			var layout = new ViewWrapper(this);
			layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);			
			layout.SetBackgroundColor(Color.White);

			_adapter = new TreatmentListSectionListAdapter(this);

			_treatmentListView = new PullToRefresharp.Android.Widget.ListView(this) 
			{ 
				Adapter = this._adapter,
			};
			_treatmentListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(listView_ItemClick);			
			_treatmentListView.RefreshActivated += delegate { DownloadAndUpdateData(); };

			layout.AddView(_treatmentListView);
			SetContentView (layout);
		}


		void listView_ItemClick (object sender, AdapterView.ItemClickEventArgs e) 
		{
			var treatment = _adapter.GetTreatment(e.Position);
			if(treatment != null)
			{
				// Every entry whose type is not Treatment is cast to Termination.
				if(treatment.Type == TreatmentType.Treatment)
				{
					var t = (Treatment)treatment;
					var intent = new Intent(this, typeof(TreatmentActionActivity));
					intent.PutExtra("TreatmentID", t.TreatmentID);
					intent.PutExtra("TreatmentGUID", t.TreatmentGUID);
					this.StartActivity(intent);
				}
				else
				{
					var termination = (Termination)treatment;
					var intent = new Intent(this, typeof(TerminationActionActivity));
					intent.PutExtra("TerminationID", termination.TerminationID);         
					intent.PutExtra("TerminationGUID", termination.TerminationGUID);         
					this.StartActivity(intent);
				}
			}
		}

		/// <summary>
		/// Reloads the three lists, then adds only the non-empty ones as sections with matching
		/// titles. It is called directly from OnResume and through RunOnUiThread from the download
		/// worker, so it runs on the UI thread.
		/// </summary>
		void LoadList()
		{
			UpdateTreatments();
			
			_adapter.Clear();
			
			int section = 0;
			foreach (var list in this.CompleteTreatmentList())
			{
				var title = TitleForHeader(section++);
				_adapter.AddSection(title, list);
			}
			
			_treatmentListView.Adapter = _adapter;
		}
		
		/// <summary>
		/// Keeps the order overdue, today, tomorrow and skips empty lists, so the section indexes
		/// match those of TitleForHeader.
		/// </summary>
		IEnumerable<List<ITreatment>> CompleteTreatmentList()
		{
			var sections = new List<List<ITreatment>>();
			
			if(OverDue.Any())
			{			
				sections.Add(OverDue);
			}
				
			if(Today.Any())
			{
				sections.Add(Today);
			}
			
			if(Tomorrow.Any())
			{
				sections.Add(Tomorrow);
			}
				
			return sections;
		}
		
		public void UpdateTreatments()
		{
			OverDue = Treatment.GetTreatmentListOverDue(_hallID);
			Today = Treatment.GetTreatmentListToday(_hallID);
			Tomorrow = Treatment.GetTreatmentListTomorrow(_hallID);
		}
		
		/// <summary>
		/// Builds the titles with the same emptiness checks as CompleteTreatmentList. E.g. with
		/// only today and tomorrow filled, section 0 gets the localized "Today" and section 1 gets
		/// "Tomorrow". A section past the end gets an empty string.
		/// </summary>
		string TitleForHeader(int section)
		{
			var list = new List<string>();
			if(OverDue.Any())
			{			
				list.Add(LanguageHelper.SharedHelper.GetText("OverDue"));
			}
				
			if(Today.Any())
			{
				list.Add(LanguageHelper.SharedHelper.GetText("Today"));
			}
			
			if(Tomorrow.Any())
			{
				list.Add(LanguageHelper.SharedHelper.GetText("Tomorrow"));
			}
			
			if(list.Count <= section)
			{
				return string.Empty;
			}
			
			return list[section];
		}

		/// <summary>
		/// Returns true only when SynchronizeData reports success. A false result, or an exception
		/// (which is written to the console), gives false.
		/// </summary>
		public bool DownloadData()
		{
			try
			{
				var settings = Settings.GetSettings();
                if (EntityManager.Instance.SynchronizeData(settings, true))
				{
					return true;
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Download Logs failed with exception: {0}", e);
			}
			return false;
		}

        protected override void OnResume()
        {
            base.OnResume();	
				
			// _adapter is set in OnCreate, so each return to the screen reloads the list from
			// local data.
			if(_adapter != null)
			{
				LoadList();
			}	
			
			if (Treatment.ShouldDownloadFreshData() && Reachability.IsNordeRexReachable())
			{
				DownloadAndUpdateData();	
			}
        }

		void DownloadAndUpdateData()
		{
			if(_isRefreshing)
			{
				return;
			}
			_isRefreshing = true;
			// The worker checks reachability again. Everything that touches views or toasts is
			// posted back to the UI thread, through RunOnUiThread or the application's
			// synchronization context.
			new System.Threading.Thread (new System.Threading.ThreadStart (() => {
				if(Reachability.IsNordeRexReachable())
				{
					if(DownloadData())
					{
						RunOnUiThread(LoadList);
						_isRefreshing = false;
						RunOnUiThread(()=> { _treatmentListView.OnRefreshCompleted(); });
					}
					else
					{
						_isRefreshing = false;
						RunOnUiThread(()=> { _treatmentListView.OnRefreshCompleted(); });
							// A failed download leaves the list as it was and only reports the
							// error.
							global::Android.App.Application.SynchronizationContext.Post(_ => {
							Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("DownloadTreatmentsError"), ToastLength.Short).Show();
						}, null);
					}
				}
				else
				{
					RunOnUiThread(LoadList);
					_isRefreshing = false;
					RunOnUiThread(()=> { _treatmentListView.OnRefreshCompleted(); });
						global::Android.App.Application.SynchronizationContext.Post(_ => {
						Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("LocalSyncError"), ToastLength.Short).Show();
					}, null);
				}
			})).Start();
		}
	}
}
