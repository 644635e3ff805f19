using System;
using System.Linq;
using NordeRex.Core.Shared;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Xunit;

namespace NordeRex.Tests
{
    /// <summary>
    /// The Core's rules on the app's own SQLite file (HOME is the test run's own folder), saved offline.
    /// </summary>
    public class CoreRulesTests
    {
        static SQLite.SQLiteConnection Db => EntityManager.Instance.Db;

        public CoreRulesTests()
        {
            EntityManager.Instance.DeleteAllEntities();
            Db.DeleteAll<Settings>();
            new Settings { CHRNumber = "1", UserID = 7, FarmID = 1, Locale = "en" }.Save();
            LanguageHelper.SharedHelper.SetLanguage();
            Db.InsertAll(new object[]
            {
                new Hall { HallID = 1, Name = "Hall 10" }, new Hall { HallID = 2, Name = "Hall 2" },
                new Hall { HallID = 3, Name = "[ALL]" }, new Hall { HallID = 4, Name = "3" },
                new CageRange { CageRangeID = 1, HallID = 2, RowName = "A", NumberFrom = 1, NumberTo = 20, AnimalTypeID = 1, AnimalGenderID = 1 },
                new CageRange { CageRangeID = 2, HallID = 4, RowName = "B", NumberFrom = 1, NumberTo = 50 },
                new FarmPreparation { FarmPreparationID = 1, PreparationID = 11, UnitID = 3 },
                new FarmPreparation { FarmPreparationID = 2, PreparationID = 12, UnitID = 4 },
            });
        }

        [Fact]
        public void LocationByNumbersResolvesHallRowCageAndRefusesUnknownOrOutOfRange()
        {
            var location = Location.GetLocationByNumbers("hall 2", "a", "12");
            Assert.True(location.IsValid);
            Assert.Equal(2, location.Hall.HallID);
            Assert.Equal(1, location.CageRange.CageRangeID);
            Assert.Equal(12, location.CageNumber);

            Assert.False(Location.GetLocationByNumbers("Hall 9", "A", "12").IsValid);
            Assert.False(Location.GetLocationByNumbers("Hall 2", "A", "21").IsValid);
            Assert.False(Location.GetLocationByNumbers("", "A", "12").IsValid);

            var row = Location.GetLocationByNumbers("Hall 2", "A", "All");
            Assert.True(row.IsValid && row.AllCages);
            Assert.Equal(1, row.CageRange.CageRangeID);

            var all = Location.GetLocationByNumbers("All", null, "All");
            Assert.True(all.IsValid && all.AllHalls && all.AllRows && all.AllCages);
        }

        [Fact]
        public void BarcodesAreCheckedAndResolved()
        {
            Assert.True(Location.IsCode128BarcodeStringValid("3-15"));
            Assert.False(Location.IsCode128BarcodeStringValid("3"));
            Assert.False(Location.IsCode128BarcodeStringValid("0-15"));
            Assert.False(Location.IsCode128BarcodeStringValid("x-15"));
            var code128 = Location.GetLocationByCode128BarcodeString("3-15");
            Assert.True(code128.IsValid);
            Assert.Equal(2, code128.CageRange.CageRangeID);

            Assert.True(Location.IsQRBarcodeStringValid("{\"hall\":\"Hall 2\",\"row\":\"A\",\"cage\":5}"));
            Assert.False(Location.IsQRBarcodeStringValid("{\"hall\":\"Hall 2\",\"cage\":0}"));
            Assert.False(Location.IsQRBarcodeStringValid("not json"));
            var settings = Settings.GetSettings();
            settings.UsesRows = true;
            settings.Save();
            Assert.False(Location.IsQRBarcodeStringValid("{\"hall\":\"Hall 2\",\"cage\":5}"));
            Assert.Equal(1, Location.GetLocationByQRBarcodeString("{\"hall\":\"Hall 2\",\"row\":\"A\",\"cage\":5}").CageRange.CageRangeID);
        }

        static int _serverId;

        static Treatment NewTreatment(int daysAgo)
        {
            // A server id, as the service gives: the halls' due counts go by distinct TreatmentID.
            var treatment = Treatment.Create();
            treatment.TreatmentID = ++_serverId;
            treatment.DiagnoseID = 5;
            treatment.CageRangeID = 1;
            treatment.CageNumber = 3;
            treatment.ShouldStartOn = DateTime.Now.Date.AddHours(8).AddDays(-daysAgo);
            return Treatment.InitializeAndSaveTreatment(treatment, saveOnline: false);
        }

        [Fact]
        public void InitializeAndSaveTreatmentNumbersStepsByDayAndCompletesPastSteps()
        {
            Db.InsertAll(new[]
            {
                new DiagnosePreparation { DiagnosePreparationID = 1, DiagnoseID = 5, PreparationID = 11, RepeatCount = 3, DaysUntillNextDose = 2, Amount = 1.5m },
                new DiagnosePreparation { DiagnosePreparationID = 2, DiagnoseID = 5, PreparationID = 12, RepeatCount = 2, DaysUntillNextDose = 1 },
            });

            var treatment = NewTreatment(daysAgo: 1);
            var steps = treatment.TreatmentSteps.OrderBy(s => s.DueOn).ToList();
            // days -1, -1 | 0 | +1 | +3
            Assert.Equal(new[] { 1, 1, 2, 3, 4 }, steps.Select(s => s.StepNumber));
            Assert.Equal(new[] { true, true, false, false, false }, steps.Select(s => s.CompletedOn != null));
            Assert.Equal(7, steps[0].CompletedByUserID);
            Assert.Null(treatment.TreatmentOutcomeID);
            Assert.Equal("1/4", treatment.StepStatusString());

            var past = NewTreatment(daysAgo: 10);
            Assert.Equal(1, past.TreatmentOutcomeID);
            Assert.NotNull(past.TreatmentEndedOn);
        }

        [Fact]
        public void DueListsSplitOverdueTodayAndTomorrowAndHallsCountThem()
        {
            Db.Insert(new DiagnosePreparation { DiagnosePreparationID = 1, DiagnoseID = 5, PreparationID = 11, RepeatCount = 1 });
            var overdue = Treatment.Create();
            overdue.DiagnoseID = 5;
            overdue.CageRangeID = 1;
            overdue.TreatmentID = ++_serverId;
            overdue.Save(false);
            var step = TreatmentStep.Create(overdue.TreatmentGUID);
            step.DueOn = DateTime.Now.AddDays(-2);
            step.StepNumber = 1;
            step.Save(0, false);
            var today = NewTreatment(daysAgo: 0);
            var tomorrow = NewTreatment(daysAgo: -1);
            var termination = Termination.Create();
            termination.CageRangeID = 2;
            termination.DueOn = DateTime.Now;
            termination.Save(false);

            Assert.Equal(new[] { overdue.TreatmentGUID }, Treatment.GetTreatmentListOverDue().Cast<Treatment>().Select(t => t.TreatmentGUID));
            var todayList = Treatment.GetTreatmentListToday();
            Assert.Equal(today.TreatmentGUID, todayList.OfType<Treatment>().Single().TreatmentGUID);
            Assert.Equal(TreatmentType.Termination, todayList.OfType<Termination>().Single().Type);
            Assert.Equal(tomorrow.TreatmentGUID, ((Treatment)Treatment.GetTreatmentListTomorrow().Single()).TreatmentGUID);
            Assert.Empty(Treatment.GetTreatmentListToday(hallId: 1));

            var halls = Hall.GetHallsWithDueItems();
            Assert.Equal(new[] { "[ALL]", "3", "Hall 2", "Hall 10" }, halls.Select(h => h.Name));
            Assert.Equal(2, halls.Single(h => h.HallID == 2).DueItems);
            Assert.Equal(1, halls.Single(h => h.HallID == 4).DueItems);
            Assert.Equal(0, halls.Single(h => h.HallID == 1).DueItems);
        }

        [Fact]
        public void TreatedCompletesOnlyTheOpenStepsOfTheCurrentNumber()
        {
            var treatment = Treatment.Create();
            treatment.Save(false);
            var rejected = TreatmentStep.Create(treatment.TreatmentGUID);
            (rejected.StepNumber, rejected.DueOn, rejected.RejectedOn, rejected.RejectedByUserID) = (1, DateTime.Now, DateTime.Now, 3);
            rejected.Save(0, false);
            var open = TreatmentStep.Create(treatment.TreatmentGUID);
            (open.StepNumber, open.DueOn) = (1, DateTime.Now);
            open.Save(0, false);

            treatment.Treated(false);
            var steps = treatment.GetTreatmentSteps();
            Assert.Null(steps.Single(s => s.TreatmentStepGUID == rejected.TreatmentStepGUID).CompletedByUserID);
            Assert.Equal(7, steps.Single(s => s.TreatmentStepGUID == open.TreatmentStepGUID).CompletedByUserID);
            Assert.Equal(1, treatment.TreatmentOutcomeID);
        }

        [Fact]
        public void LookupsGoByGuidOrAServerIdAndSkipDeletedRows()
        {
            Db.InsertAll(new object[]
            {
                new Treatment { TreatmentGUID = "t1" }, new Treatment { TreatmentGUID = "t2" }, new Treatment { TreatmentGUID = "t3", TreatmentID = 40, Deleted = true },
                new Termination { TerminationGUID = "m1" }, new Termination { TerminationGUID = "m2" }, new Termination { TerminationGUID = "m3", TerminationID = 40, Deleted = true },
                new FarmTask { TaskGUID = "f1" }, new FarmTask { TaskGUID = "f2" }, new FarmTask { TaskGUID = "f3", TaskID = 40, Deleted = true },
            });
            Assert.Equal("t2", Treatment.GetTreatment(0, "t2").TreatmentGUID);
            Assert.Equal("m2", Termination.GetTermination(0, "m2").TerminationGUID);
            Assert.Equal("f2", FarmTask.GetTask(0, "f2").TaskGUID);
            Assert.Null(Treatment.GetTreatment(40, null));
            Assert.Null(Termination.GetTermination(40, null));
            Assert.Null(FarmTask.GetTask(40, null));
        }

        [Fact]
        public void TasksSavedOfflineOnOneDayAreAllKeptAndDeletedOnesAreNotListed()
        {
            foreach (var title in new[] { "A", "B" })
            {
                var task = FarmTask.Create();
                task.Title = title;
                task.Save(false);
            }
            Db.InsertAll(new[]
            {
                new FarmTask { TaskGUID = "gone", Title = "C", Date = DateTime.Now.AddDays(-1), Deleted = true },
                new FarmTask { TaskGUID = "gone2", Title = "D", Date = DateTime.Now, Deleted = true },
            });

            Assert.Equal(new[] { "A", "B" }, FarmTask.GetAllUnsynced().Select(t => t.Title).OrderBy(t => t));
            Assert.Equal(new[] { "A", "B" }, FarmTask.GetTaskListToday().Select(t => t.Title).OrderBy(t => t));
            Assert.Empty(FarmTask.GetTaskListOverDue());
        }

        [Fact]
        public void EnumerableComparerOrdersElementWiseWithPrefixFirst()
        {
            var comparer = new EnumerableComparer<int>();
            Assert.True(comparer.Compare(new[] { 1, 2 }, new[] { 1, 2, 0 }) < 0);
            Assert.True(comparer.Compare(new[] { 1, 3 }, new[] { 1, 2, 9 }) > 0);
            Assert.Equal(0, comparer.Compare(new[] { 4 }, new[] { 4 }));
        }

        [Fact]
        public void LanguageIsDanishOnlyForDa()
        {
            LanguageHelper.SaveLocaleSettings("da");
            LanguageHelper.SharedHelper.SetLanguage();
            Assert.Equal("Alle", LanguageHelper.SharedHelper.GetText("All"));
            LanguageHelper.SaveLocaleSettings("de");
            LanguageHelper.SharedHelper.SetLanguage();
            Assert.Equal("All", LanguageHelper.SharedHelper.GetText("All"));
            Assert.Equal("en", Settings.GetSettings().Locale);
        }
    }
}
