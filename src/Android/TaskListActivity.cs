/*
 * Shows farm tasks in up to three sections: overdue, today and tomorrow. LoadList fetches the
 * three lists again, clears the shared adapter and adds one section for each non-empty list. Each
 * section gets a header from TitleForHeader, which skips empty lists in the same order, so section
 * indexes line up with titles. Tapping a task opens TaskActionActivity, and the new-task button
 * starts CreateTaskActivity for a result. OnResume always reloads from local data, and adds a
 * background sync when FarmTask reports stale data and the server is reachable. That sync uses the
 * same worker-thread refresh guarded by _isRefreshing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Adapters;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using PullToRefresharp.Android.Widget;

namespace NordeRex.Android
{
	[Activity (ScreenOrientation=ScreenOrientation.Portrait)]			
	public class TaskListActivity : FlBaseActivity
	{
		PullToRefresharp.Android.Widget.ListView _taskListView;
		/// <summary>
		/// A single adapter is created in OnCreate and refilled by every LoadList.
		/// </summary>
		TaskListSectionListAdapter _adapter;
		bool _isRefreshing;

		/// <summary>
		/// These stay null until UpdateTasks first runs. CompleteTaskList and TitleForHeader call
		/// Any() on them, so both depend on UpdateTasks having run, which LoadList ensures.
		/// </summary>
		public List<FarmTask> OverDue { get; set; }
		public List<FarmTask> Today { get; set; }
		public List<FarmTask> Tomorrow { get; set; }

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate(bundle);
			this.SetActionBarTitle(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("TaskList"), true);
			this.SetHelpOverlay(Helpers.OverlayHelper.GetOverlay(Helpers.OverlayHelper.HelpScreen.TaskList));
			SetContentView(Resource.Layout.TaskListView);

			_adapter = new TaskListSectionListAdapter(this);

			var createTaskButton = FindViewById<Button>(Resource.Id.createTaskButton);
			createTaskButton.Text = Core.Shared.Language.LanguageHelper.SharedHelper.GetText("NewTask");

			// Only administrators see the assigned user on each row, which is why the adapter
			// receives the user list.
			if (Settings.GetSettings().IsAdministrator)
			{
				_adapter.ShowAssignedUser(true);
				_adapter.SetUsers(User.GetUsers());
			}

			createTaskButton.Click += (e, f) => 
			{
				var intent = new Intent(this, typeof (CreateTaskActivity));
				this.StartActivityForResult(intent, 4430);
			};

			_taskListView = FindViewById<PullToRefresharp.Android.Widget.ListView>(Resource.Id.taskList);
			_taskListView.Adapter = _adapter;
			_taskListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs> (listView_ItemClick);
			_taskListView.RefreshActivated += (object o, System.EventArgs e) => { this.DownloadAndUpdateData(); };
		}

		void listView_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			// A position with no task behind it returns null and the tap is ignored.
			var task = _adapter.GetTask(e.Position);
			if (task == null)
				return;

			var intent = new Intent(this, typeof(TaskActionActivity));
			intent.PutExtra("TaskID", task.TaskID);
			intent.PutExtra("TaskGUID", task.TaskGUID);
			this.StartActivity(intent);
		}

		private void LoadList()
		{
			UpdateTasks();

			_adapter.Clear();
			// Section indexes count only non-empty lists. With OverDue empty, Today holding 2
			// tasks and Tomorrow holding 1, section 0 is titled Today and section 1 Later.
			var section = 0;
			foreach (var item in CompleteTaskList())
			{
				var title = TitleForHeader(section++);
				_adapter.AddSection(title, item);  
			}

			//NotifyDataSetChanged doesn't work for some reason
			_taskListView.Adapter = _adapter;
		}

		/// <summary>
		/// Returns the task lists themselves, in the order overdue, today, tomorrow, leaving out
		/// empty ones.
		/// </summary>
		private IEnumerable<List<FarmTask>> CompleteTaskList()
		{
			List<List<FarmTask>> completeList = new List<List<FarmTask>>();
			if (OverDue.Any())
				completeList.Add(OverDue);
			if (Today.Any())
				completeList.Add(Today);
			if (Tomorrow.Any())
				completeList.Add(Tomorrow);		
			
			return completeList;
		}

		/// <summary>
		/// If any of the three fetches throws, all three lists are reset to empty. This means the
		/// lists are never null afterwards and never show a mix of old and new data.
		/// </summary>
		public void UpdateTasks()
		{
			try
			{
				this.OverDue = FarmTask.GetTaskListOverDue();
				this.Today = FarmTask.GetTaskListToday();
				this.Tomorrow = FarmTask.GetTaskListTomorrow();
			}
			catch (Exception)
			{
				this.OverDue = new List<FarmTask>();
				this.Today = new List<FarmTask>();
				this.Tomorrow = new List<FarmTask>();
			}
		}

		/// <summary>
		/// Rebuilds the list of titles on every call with the same skipping rule as
		/// CompleteTaskList. The tomorrow section uses the "Later" text, and an index past the end
		/// returns an empty string.
		/// </summary>
		string TitleForHeader (int section)
		{
			var titles = new List<string>();
			if (OverDue.Any())
				titles.Add(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("OverDue"));
			if (Today.Any())
				titles.Add(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("Today"));
			if (Tomorrow.Any())
				titles.Add(Core.Shared.Language.LanguageHelper.SharedHelper.GetText("Later"));
			
			if (titles.Count <= section)
				return string.Empty;
			else
				return titles[section];
		}
	
		/// <summary>
		/// Returns the sync result. Exceptions are logged to the console and turned into false.
		/// </summary>
		public bool DownloadData()
		{
			try
			{
				var settings = Settings.GetSettings();
				if (EntityManager.Instance.SynchronizeData(settings, true))
					return true;
				else
				{
					return false;
				}
					
			}
			catch (Exception ex)
			{
				Console.WriteLine("Download Logs failed with exception: {0}", ex);
			}
			return false;
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (_adapter != null)
				LoadList();
			// Local data is already on screen before this check, so the sync only refreshes it.
			// The stale-data check runs before the reachability check.
			if (FarmTask.ShouldDownloadFreshData() && Reachability.IsNordeRexReachable())
				DownloadAndUpdateData();
		}

		private void DownloadAndUpdateData()
		{
			// Ignores the call while another sync is in progress, so a pull during a
			// resume-triggered sync does not start a second one.
			if (_isRefreshing)
				return;

			_isRefreshing = true;

			new System.Threading.Thread(
				new System.Threading.ThreadStart(
					() =>
					{
						// Reachability is checked again here because a pull-to-refresh reaches
						// this method without OnResume's check.
						if (Reachability.IsNordeRexReachable())
						{
							if (DownloadData())
							{
								//Reload list on UI thread
								RunOnUiThread(LoadList);
								_isRefreshing = false;
								RunOnUiThread(() => _taskListView.OnRefreshCompleted());
							}
							else
							{
								_isRefreshing = false;
								RunOnUiThread(() => _taskListView.OnRefreshCompleted());
								
								global::Android.App.Application.SynchronizationContext.Post(_ =>Toast.MakeText(this, Core.Shared.Language.LanguageHelper.SharedHelper.GetText("DownloadTasksError"), ToastLength.Short).Show(), null);
							}
						}
						else
						{
							// Offline, the list is reloaded from local data, the spinner is
							// stopped and the LocalSyncError toast is posted to the main thread.
							RunOnUiThread(LoadList);
							_isRefreshing = false;
							RunOnUiThread(() => _taskListView.OnRefreshCompleted());
							global::Android.App.Application.SynchronizationContext.Post(_ =>Toast.MakeText(this, Core.Shared.Language.LanguageHelper.SharedHelper.GetText("LocalSyncError"), ToastLength.Short).Show(), null);
						}
					})).Start();
		}
	}
}
