/*
 * Calls the Core model classes and REST client directly, without the Android host, against the
 * farm service held by ServiceFixture. The constructor resets the service seed and empties the
 * local database before every test, and most tests begin with LogIn: login, download, save
 * settings, upload, then commit remote changes. Assertions compare local SQLite rows with the
 * service's Data lists. Matching server IDs on both sides, such as treatment 2 and task 3, show
 * that a round trip took place. Passing false to a save method keeps that save offline, and
 * SynchronizeData or Upload sends the row later.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using NordeRex.Service;
using Xunit;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Tests
{
    /// <summary>
    /// Login, downloads and uploads through the Core, as the app joins it, against the farm
    /// service stand-in and its seed.
    /// </summary>
    public class ServiceSyncTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// The service returned by Reset, read to see what was uploaded.
        /// </summary>
        readonly FarmService _service;

        /// <summary>
        /// Shorthand for the Core's shared SQLite connection.
        /// </summary>
        static SQLite.SQLiteConnection Db => EntityManager.Instance.Db;

        /// <summary>
        /// xUnit makes a new instance per test, so Reset runs before each test and no test sees
        /// another test's rows.
        /// </summary>
        public ServiceSyncTests(ServiceFixture fixture)
        {
            _service = fixture.Reset();
        }

        /// <summary>The steps of LoginActivity.TryLogin.</summary>
        static Settings LogIn()
        {
            var settings = new Settings { CHRNumber = "12345", Username = "anna", Password = "anna123", Locale = "en" };
            // Login hands back the same Settings object on success; the refusal test shows it
            // returns null otherwise.
            Assert.Same(settings, settings.Login());
            Assert.True(settings.DownloadData());
            settings.Save();
            settings.Upload();
            // The login counts as complete only if committing the downloaded changes reports
            // success.
            Assert.True(settings.CommitRemoteChangesNoHistory());
            return settings;
        }

        [Fact]
        public void FullSyncFillsTheTablesTheSettingsAndTheImages()
        {
            LogIn();
            var settings = Settings.GetSettings();
            // The seeded farm 12345 yields farm 1 and user 1, who is an administrator on a farm
            // that uses rows.
            Assert.Equal((1, 1, true, true), (settings.FarmID, settings.UserID, settings.IsAdministrator, settings.UsesRows));
            // LatestSync is stamped by the sync, so it falls within the last minute.
            Assert.True(settings.LatestSync > DateTime.Now.AddMinutes(-1));
            Assert.Equal(2, Farm.FarmCount());
            // The hall list starts with the [ALL] entry, followed by the seeded halls.
            Assert.Equal(new[] { "[ALL]", "Hall A", "Hall B" }, Hall.GetHallsWithDueItems().Select(h => h.Name));
            Assert.Equal(3, CageRange.GetAllCageRanges().Count);
            Assert.Equal(3, Diagnose.GetDiagnoses().Count);
            Assert.Equal(2, User.GetUsers().Count);
            Assert.Equal(2, FarmPreparation.GetFarmPreparations().Count);
            Assert.Equal(4, Db.Table<TreatmentOutcome>().Count());
            Assert.Single(FarmTask.GetFarmTasks());
            Assert.Equal(2, Treatment.GetTreatment(1, null).GetTreatmentSteps().Count);
            // Images 201 to 203, 301 and 302 are stored locally after the sync, and 303 is not.
            Assert.All(new[] { 201, 202, 203, 301, 302 }, id => Assert.NotNull(EntityManager.Instance.GetMediaImage(id)));
            Assert.Null(EntityManager.Instance.GetMediaImage(303));
        }

        [Fact]
        public void DeltaSyncBringsOnlyWhatChanged()
        {
            var settings = LogIn();
            // Halls and tasks are cleared locally so the delta sync can be seen to bring back only
            // the new task and none of the unchanged halls.
            Db.DeleteAll<Hall>();
            Db.DeleteAll<FarmTask>();
            var task = FarmTask.Create();
            task.Title = "From another device";
            task.AssignedToUserID = 2;
            // Submitting through RestFarmTask puts a task on the service without writing the local
            // table, as another device would.
            Assert.NotNull(RestFarmTask.Submit(task));

            Assert.True(EntityManager.Instance.SynchronizeData(settings, true));
            Assert.Empty(Hall.GetAllHalls());
            var synced = Assert.Single(FarmTask.GetFarmTasks());
            // The task comes back with the local GUID and the service's TaskID 3.
            Assert.Equal((task.TaskGUID, 3), (synced.TaskGUID, synced.TaskID));
        }

        [Fact]
        public void EachOnlineSaveReachesTheServiceAndComesBackSynced()
        {
            LogIn();
            // Every record below is saved with the default online save, so each one is uploaded at
            // once.
            var treatment = Treatment.Create();
            (treatment.DiagnoseID, treatment.CageRangeID, treatment.CageNumber, treatment.AnimalTypeID, treatment.AnimalGenderID) = (1, 1, 5, 1, 1);
            // The treatment returned here is the one whose GUID and steps are checked later.
            treatment = Treatment.InitializeAndSaveTreatment(treatment);
            // Treated and then IsTerminated leave outcome 4 on the service and a termination by
            // user 1.
            treatment.Treated();
            treatment.IsTerminated();
            Death.Create(treatment).SaveDeath();
            var weighing = Weighing.Create();
            weighing.Weight = 1500;
            weighing.Save();
            var task = FarmTask.Create();
            task.Title = "Feed";
            task.Save();
            var fodder = FodderUsage.Create();
            fodder.FarmID = 1;
            fodder.Amount = 12.5m;
            fodder.Save();
            var stock = FarmPreparation.GetFarmPreparation(101);
            // Stock set to 400 and a waste of 10 leave 390 on the service.
            stock.Amount = 400;
            Assert.True(stock.Save());
            var waste = FarmPreparationWaste.Create(stock);
            waste.Amount = 10;
            waste.Save();

            // Nothing is left unsynced, so every save above reached the service.
            Assert.False(EntityManager.Instance.HasUnsyncedItems());
            var data = _service.Data;
            Assert.Equal(4, data.Treatments.Single(t => t.TreatmentGUID == treatment.TreatmentGUID).TreatmentOutcomeID);
            Assert.Equal(2, Db.Find<Treatment>(treatment.TreatmentGUID).TreatmentID);
            var steps = data.TreatmentSteps.Where(s => s.TreatmentID == 2).OrderBy(s => s.DueOn).ToList();
            // Of the three steps ordered by due date, only the first is completed, by user 1.
            Assert.Equal(new int?[] { 1, null, null }, steps.Select(s => s.CompletedByUserID));
            // The local step IDs equal the service's, so the server IDs were written back.
            Assert.Equal(steps.Select(s => s.TreatmentStepID).OrderBy(id => id), Db.Table<TreatmentStep>().ToList().Where(s => s.TreatmentID == 2).Select(s => s.TreatmentStepID).OrderBy(id => id));
            Assert.Equal(1, data.Terminations.Single(t => t.TreatmentGUID == treatment.TreatmentGUID).TerminatedByUserID);
            Assert.Equal(treatment.TreatmentGUID, data.Deaths.Single().TreatmentGUID);
            Assert.Equal(1500, data.Weighings.Single().Weight);
            Assert.Equal(1, Db.Table<Weighing>().Single().WeighingID);
            Assert.Equal(3, Db.Table<FarmTask>().ToList().Single(t => t.Title == "Feed").TaskID);
            Assert.Equal(12.5m, data.FodderUsages.Single().Amount);
            Assert.Equal(390m, data.FarmPreparations.Single(p => p.FarmPreparationID == stock.FarmPreparationID).Amount);
            Assert.Equal(10m, data.FarmPreparationWastes.Single().Amount);
        }

        [Fact]
        public void RowsSavedOfflineAreUploadedBySynchronizeData()
        {
            var settings = LogIn();
            var treatment = Treatment.Create();
            (treatment.DiagnoseID, treatment.CageRangeID, treatment.CageNumber, treatment.AnimalTypeID, treatment.AnimalGenderID) = (2, 3, 4, 2, 2);
            // Passing false keeps both saves offline, which makes HasUnsyncedItems true.
            Treatment.InitializeAndSaveTreatment(treatment, false);
            var weighing = Weighing.Create();
            weighing.Weight = 900;
            weighing.Save(false);
            Assert.True(EntityManager.Instance.HasUnsyncedItems());

            Assert.True(EntityManager.Instance.SynchronizeData(settings, true));
            Assert.False(EntityManager.Instance.HasUnsyncedItems());
            Assert.Equal(2, _service.Data.Treatments.Single(t => t.TreatmentGUID == treatment.TreatmentGUID).TreatmentID);
            // Both steps of the uploaded treatment carry the server's TreatmentID 2.
            Assert.Equal(new[] { 2, 2 }, _service.Data.TreatmentSteps.Where(s => s.TreatmentGUID == treatment.TreatmentGUID).Select(s => s.TreatmentID));
            Assert.Equal(900, _service.Data.Weighings.Single().Weight);
        }

        [Fact]
        public void AnUploadAloneKeepsTheServersTaskId()
        {
            var settings = LogIn();
            var task = FarmTask.Create();
            task.Title = "Offline";
            task.Save(false);

            // An upload without a following download must still write the server's TaskID 3 into
            // the local row.
            settings.Upload();
            Assert.Equal(3, Db.Find<FarmTask>(task.TaskGUID).TaskID);
        }

        [Fact]
        public void AnAsyncLoginCallsBackWithTheWrapperOrFaults()
        {
            LogIn();
            var wrapper = new TaskCompletionSource<LoginWrapper>();
            // LoginAsync reports its result through a callback; the completion source turns that
            // callback into a task that can be awaited.
            RestUser.LoginAsync("12345", wrapper.SetResult);
            // Wait returns false after ten seconds, which fails the test instead of letting it
            // hang.
            Assert.True(wrapper.Task.Wait(10000));
            Assert.Equal(1, wrapper.Task.Result.User.UserID);

            // For the unknown CHR number 11111 the returned task faults, and Wait rethrows its
            // ServerException wrapped in an AggregateException.
            var refused = RestApiClient.ExecuteAsync<LoginWrapper>(new RestSharp.RestRequest("user?CHRNumber=11111"), _ => wrapper.SetResult(null));
            Assert.IsType<System.Runtime.Remoting.ServerException>(Assert.Throws<AggregateException>(() => refused.Wait(10000)).InnerException);
        }

        [Fact]
        public void AWrongPasswordOrAnUnknownChrNumberIsRefusedAndNothingStored()
        {
            // Both refusals return null and leave the Settings and Farm tables empty.
            Assert.Null(new Settings { CHRNumber = "12345", Username = "anna", Password = "wrong", Locale = "en" }.Login());
            Assert.Null(new Settings { CHRNumber = "11111", Username = "anna", Password = "anna123", Locale = "en" }.Login());
            Assert.Equal(0, Db.Table<Settings>().Count());
            Assert.Equal(0, Db.Table<Farm>().Count());
        }

        [Fact]
        public void TheVersionCheckAnswersUpToDateOrNot()
        {
            // Without an override the check reports Android as up to date.
            var version = Version.CheckVersion();
            Assert.Equal(("Android", true), (version.Name, version.IsUpToDate));
            // With NORDEREX_SERVICE_VERSION at 2.1.0 the check reports not up to date; the
            // variable is process-wide, so finally clears it for later tests.
            Environment.SetEnvironmentVariable("NORDEREX_SERVICE_VERSION", "2.1.0");
            try
            {
                Assert.False(Version.CheckVersion().IsUpToDate);
            }
            finally
            {
                Environment.SetEnvironmentVariable("NORDEREX_SERVICE_VERSION", null);
            }
        }

        [Fact]
        public void StatisticsForARangeBringTheTextAndAChart()
        {
            LogIn();
            // A death of 3 animals now falls inside the 14-day range queried below.
            var death = Death.Create();
            (death.DueOn, death.CageRangeID, death.AnimalCount) = (DateTime.Now, 1, 3);
            death.SaveDeath();

            var items = StatisticsItem.GetStatistics(DateTime.Now.AddDays(-14), DateTime.Now);
            // The item titled StatisticsText holds Base64-encoded UTF-8 text that includes the
            // death count.
            Assert.Contains("Dead: 3", Encoding.UTF8.GetString(Convert.FromBase64String(items.Single(i => i.Title == "StatisticsText").ImageAsString)));
            var chart = Convert.FromBase64String(items.Single(i => i.Title != "StatisticsText").ImageAsString);
            // A PNG file starts with byte 0x89 and then the ASCII letters PNG, so bytes 1 to 3
            // identify the chart image.
            Assert.Equal("PNG", Encoding.ASCII.GetString(chart, 1, 3));
        }
    }
}
