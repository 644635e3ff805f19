using System;
using System.Linq;
using System.Threading;
using Android.Views;
using Android.Widget;
using NordeRex.Android;
using NordeRex.Android.Adapters;
using NordeRex.AndroidHost;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Xunit;

namespace NordeRex.Tests
{
    /// <summary>Jobs 15-22 on the Android host: statistics, log, tasks, change farm, log out, sync, help, language.</summary>
    public class MoreJobsTests : IClassFixture<AppFixture>
    {
        readonly AppFixture _app;

        public MoreJobsTests(AppFixture app)
        {
            _app = app;
            _app.Start();
        }

        static string Text(string key) => LanguageHelper.SharedHelper.GetText(key);

        static bool Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            return condition();
        }

        /// <summary>Creates a task from the main menu as the farm hand would, back on the main menu after.</summary>
        string NewTask(string title)
        {
            return _app.Run("item MainMenuList 2", "tap createTaskButton", "type CreateTask_Title " + title, "tap CreateTask_AssignedTo", "choose 1", "tap CreateTask_CreateBtn", "wait", "back");
        }

        [Fact]
        public void StatisticsShowTheServicesItemsOrToastTheirErrors()
        {
            _app.LogIn();
            var screen = _app.Run("item MainMenuList 7", "tap show_statistics_button", "wait", "show");
            Assert.Contains("statisticsImages.0 TextView \"Nordgaard, ", screen);
            Assert.Contains("statisticsImages.1 ImageView [image]", screen);

            Assert.Contains("toast: " + Text("DateError"), _app.Run("tap from_date", "date " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), "tap show_statistics_button", "wait"));

            _app.Service.Data.Farms.Single(f => f.FarmID == 1).Deleted = true;
            Assert.Contains("toast: " + Text("DownloadingStatisticsError"), _app.Run("tap from_date", "date " + DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"), "tap show_statistics_button", "wait"));

            _app.Start();
            _app.LogIn("67890");
            Assert.Contains("toast: " + Text("StatisticsNoAnimals"), _app.Run("item MainMenuList 7", "tap show_statistics_button"));
        }

        [Fact]
        public void TheLogShowsTreatmentsTerminationsAndDeathsAndRefreshSyncs()
        {
            _app.LogIn();
            var screen = _app.Run("item MainMenuList 8", "show");
            Assert.Contains("sectionHeader TextView \"" + Text("TreatmentOngoing") + "\"", screen);
            Assert.Contains("\"Shed: Hall A - Line: 1 - Cage: 7 \"", screen);
            Assert.Contains("\"Wound (1/2)\"", screen);

            var data = _app.Service.Data;
            var on = new DateTime(2026, 3, 4, 9, 30, 0);
            data.Upsert(new Treatment { TreatmentGUID = Guid.NewGuid().ToString(), CageRangeID = 3, CageNumber = 5, DiagnoseID = 1, AnimalCount = 1, TreatmentOutcomeID = 2, TreatmentEndedOn = on, CreatedOn = on });
            data.Upsert(new Termination { TerminationGUID = Guid.NewGuid().ToString(), CageRangeID = 2, CageNumber = 9, DiagnoseID = 3, AnimalCount = 2, TerminatedOn = on, DueOn = on, CreatedOn = on });
            data.Upsert(new Death { DeathGUID = Guid.NewGuid().ToString(), CageRangeID = 1, CageNumber = 11, DiagnoseID = 2, AnimalCount = 3, DueOn = on, CreatedOn = on });
            screen = _app.Run("refresh screen.0", "wait", "show");
            foreach (var key in new[] { "TreatmentOngoing", "TreatmentDone", "IsTerminated", "Dead" })
                Assert.Contains("sectionHeader TextView \"" + Text(key) + "\"", screen);
            Assert.Contains("\"Shed: Hall B - Line: 1 - Cage: 5 \"", screen);
            Assert.Contains("\"Shed: Hall A - Line: 2 - Cage: 9 - Count: 2 \"", screen);
            Assert.Contains("\"Shed: Hall A - Line: 1 - Cage: 11 - Count: 3 \"", screen);
            Assert.Contains("itemDiagnoseTextView TextView \"Plasmacytosis\"", screen);
            Assert.Contains("itemDateTextView TextView \"" + NordeRex.Android.Helpers.UIHelper.DateAndTimeToString(on), screen);

            // A scrolled list binds the row of the ongoing treatment to a death with no diagnose.
            EntityManager.Instance.Db.Insert(new Death { DeathGUID = Guid.NewGuid().ToString(), AnimalCount = 1, DueOn = on.AddDays(-1), CreatedOn = on });
            screen = _app.Run("back", "item MainMenuList 8");
            var adapter = (LogListSectionListAdapter)((ListView)((ViewGroup)AppFixture.Device.Top.ContentView).GetChildAt(0)).Adapter;
            var rows = Enumerable.Range(0, adapter.Count).Where(i => adapter.GetLogViewModel(i) != null).ToList();
            var row = AppFixture.Device.Invoke(() => adapter.GetView(rows.Last(), adapter.GetView(rows[0], null, null), null));
            Assert.Equal("", row.FindViewById<TextView>(Resource.Id.itemDiagnoseTextView).Text);
        }

        [Fact]
        public void TasksAreListedCreatedUploadedOpenedAndDone()
        {
            _app.LogIn();
            var screen = _app.Run("item MainMenuList 2", "show");
            Assert.Contains("title TextView \"" + Text("OverDue") + "\"", screen);
            Assert.Contains("taskAssignedUser TextView \"Bo Berg\"", screen);

            var issues = _app.Run("tap createTaskButton", "tap CreateTask_CreateBtn", "wait");
            Assert.Contains("toast: " + Text("IssueTaskTitle") + "\n" + Text("IssueTaskUser"), issues);
            Assert.Contains("toast: " + Text("IssueTaskUser") + "\n", _app.Run("type CreateTask_Title Feed calves", "tap CreateTask_CreateBtn", "wait"));

            var date = DateTime.Today.AddDays(1);
            _app.Run("type CreateTask_Location Hall B", "type CreateTask_Note Extra hay", "tap CreateTask_AssignedTo", "choose 1", "tap CreateTask_DueDate", "date " + date.ToString("yyyy-MM-dd"),
                "tap CreateTask_Interval", "choose 2", "tap CreateTask_Until", "date " + date.AddDays(30).ToString("yyyy-MM-dd"), "tap CreateTask_CreateBtn", "wait");
            var task = _app.Service.Data.Tasks.Single(t => t.Title == "Feed calves");
            Assert.Equal(("Hall B", "Extra hay", 2, date, 2, date.AddDays(30)), (task.Location, task.Note, task.AssignedToUserID, task.Date.Date, task.RepeatInterval, task.RepeatUntil.Date));
            Assert.Contains("title TextView \"" + Text("Later") + "\"", _app.Run("show"));

            screen = _app.Run("item taskList 3", "show");
            foreach (var field in new[] { "Title TextView \"Feed calves", "Location TextView \"Hall B", "Note TextView \"Extra hay", "AssignedTo TextView \"Bo Berg", "Repeat TextView \"" + Text("EveryWeek") })
                Assert.Contains("Task_" + field + "\"", screen);
            _app.Run("tap Task_DoneBtn", "wait");
            Assert.NotNull(_app.Service.Data.Tasks.Single(t => t.Title == "Feed calves").Completed);
            Assert.DoesNotContain("Feed calves", _app.Run("show"));

            // A task deleted by a sync while the list shows it is not found: Done does nothing.
            EntityManager.Instance.Db.Execute("UPDATE FarmTask SET Deleted = 1");
            Assert.DoesNotContain("toast:", _app.Run("item taskList 1", "tap Task_DoneBtn", "wait"));
            Assert.Null(AppFixture.Device.TopDialog);
        }

        [Fact]
        public void ChangeFarmNeedsTheNetworkThenDownloadsTheChosenFarm()
        {
            _app.LogIn();
            Host.NetworkOn = false; // unannounced: the receiver's sync would race the farm change
            Assert.Contains("toast: " + Text("ChangeFarmOnline"), _app.Run("item MainMenuList 11", "item screen 1"));
            Host.NetworkOn = true;
            Assert.Contains("toast: " + string.Format(Text("ChangedFarmTo"), "Sydgaard"), _app.Run("item screen 1", "wait"));
            Assert.Equal(2, Settings.GetSettings().FarmID);
            Assert.Equal("Check fences", FarmTask.GetFarmTasks().Single().Title);
            Assert.Contains("farm_current_farm_bar.0 TextView \"67890 - Sydgaard\"", _app.Run("show"));
        }

        [Fact]
        public void LogOutAsksWarnsOfUnsyncedRowsAndClearsEverything()
        {
            _app.LogIn();
            Assert.Contains("dialog: AlertDialog " + Text("ConfirmLogout"), _app.Run("item MainMenuList 10", "button negative"));
            Host.NetworkOn = false;
            NewTask("Offline");
            Assert.Contains("dialog: AlertDialog " + Text("UnsyncedError"), _app.Run("item MainMenuList 10", "button positive"));
            Assert.Contains("start: LoginActivity", _app.Run("button positive"));
            var settings = Settings.GetSettings();
            Assert.Equal((string)null, settings.CHRNumber ?? settings.Username ?? settings.Password);
            Assert.Empty(FarmTask.GetFarmTasks());
            Assert.Empty(Farm.GetFarms());
        }

        [Fact]
        public void SyncByTheIconAndWhenTheNetworkReturns()
        {
            _app.LogIn();
            Host.NetworkOn = false;
            NewTask("First");
            Assert.Contains("toast: " + Text("SyncError"), _app.Run("tap statusbarview.1", "wait"));

            Host.NetworkOn = true;
            var before = Settings.GetSettings().LatestSync;
            _app.Service.Data.Upsert(new FarmTask { TaskGUID = Guid.NewGuid().ToString(), FarmID = 1, Title = "From the office", Date = DateTime.Today, AssignedToUserID = 1 });
            Thread.Sleep(1000);
            var screen = _app.Run("tap statusbarview.1", "wait", "show");
            Assert.True(Settings.GetSettings().LatestSync > before);
            Assert.Contains(string.Format("statusbarview.0 TextView \"{0:H:mm:ss dd-MM-yyyy}\"", Settings.GetSettings().LatestSync), screen);
            Assert.Contains(_app.Service.Data.Tasks, t => t.Title == "First");
            Assert.Contains(FarmTask.GetFarmTasks(), t => t.Title == "From the office");

            var synced = Settings.GetSettings().LatestSync;
            _app.Run("network off");
            NewTask("Second");
            Thread.Sleep(1000);
            Assert.Contains("toast: " + Text("SynchronizesData"), _app.Run("network on"));
            Assert.True(Until(() => Settings.GetSettings().LatestSync > synced)); // saved last: the sync is over
            Assert.Contains(_app.Service.Data.Tasks, t => t.Title == "Second");
        }

        [Fact]
        public void HelpIconsOpenTheScreensHelpImageAndATapClosesIt()
        {
            _app.LogIn();
            Assert.Contains("helpOverlayImage ImageView [MainMenuEn]", _app.Run("tap helpImageLogoView", "show"));
            Assert.DoesNotContain("FLHelpOverlayDialog", _app.Run("tap helpOverlayImage", "show"));
            foreach (var (open, icon, image) in new[] { ("item MainMenuList 7", "helpImageView", "StatisticsEn"), ("back;item MainMenuList 8", "helpImageView", "LogListEn"),
                ("back;item MainMenuList 2", "helpImageView", "TaskListEn"), ("tap createTaskButton", "helpImageView", "CreateTaskEn"),
                ("back;item taskList 1", "helpImageView", "ViewTaskEn"), ("back;back;item MainMenuList 11", "helpMenu", "ChangeFarmEn") })
            {
                Assert.Contains("helpOverlayImage ImageView [" + image + "]", _app.Run(open.Split(';').Concat(new[] { "tap " + icon, "show" }).ToArray()));
                Assert.DoesNotContain("FLHelpOverlayDialog", _app.Run("tap helpOverlayImage", "show"));
            }
        }

        [Fact]
        public void WithDanishAsDeviceLanguageTheScreensAndHelpAreDanish()
        {
            var lang = Environment.GetEnvironmentVariable("LANG");
            try
            {
                Environment.SetEnvironmentVariable("LANG", "da_DK.UTF-8");
                _app.Start();
                _app.LogIn();
                Assert.Contains("Text TextView \"Døde dyr\"", _app.Run("show"));
                var screen = _app.Run("item MainMenuList 2", "tap helpImageView", "show");
                Assert.Contains("title TextView \"Overskredet:\"", screen);
                Assert.Contains("createTaskButton Button \"Ny opgave\"", screen);
                Assert.Contains("helpOverlayImage ImageView [TaskListDa]", screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", lang);
                NordeRex.Android.Helpers.LocaleHelper.UpdateLocale();
            }
        }
    }
}
