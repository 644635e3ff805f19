/*
 * Scripts the register treatment screen, the treatment list, and the treatment and termination
 * action screens on the Android host. Each test logs in at its start, with the default CHR number
 * or 67890. After each save it checks the toast, the resulting screen, the local Treatment row and
 * the farm service's data. The list and action tests open the seeded Wound treatment on cage range
 * 1, cage 7, known here by SeedGuid. One test calls an Android list adapter directly through
 * AppFixture.Device.
 */
using System;
using System.Linq;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Xunit;

namespace NordeRex.Tests
{
    /// <summary>
    /// Jobs 4-9 on the Android host: register a treatment, diagnose details, the location bar, the
    /// treatment list, and the treatment and termination actions.
    /// </summary>
    public class TreatmentJobsTests : IClassFixture<AppFixture>
    {
        /// <summary>
        /// GUID of the seeded treatment that the action tests open and check.
        /// </summary>
        const string SeedGuid = "8d5e7a10-2b3c-4d4e-8f60-7a8b9c0d1e01";
        readonly AppFixture _app;

        public TreatmentJobsTests(AppFixture app)
        {
            _app = app;
            // Only Start runs here, because each test logs in itself, one of them as farm 67890.
            _app.Start();
        }

        static string Text(string key) => LanguageHelper.SharedHelper.GetText(key);

        static string Saved => "toast: " + Text("Saved");

        /// <summary>
        /// Reads the single local treatment with the given diagnose; Single fails if the save made
        /// none or more than one.
        /// </summary>
        static Treatment Saved1(int diagnoseId) =>
            EntityManager.Instance.Db.Query<Treatment>("SELECT * FROM Treatment WHERE DiagnoseID = ?", diagnoseId).Single();

        [Fact]
        public void TreatmentStartedSavesTheTreatmentWithItsStepsAndUploadsIt()
        {
            _app.LogIn();
            // The diagnose picker shows Wound but not Plasmacytosis, and the type picker shows
            // Brown but not White.
            var diagnoses = _app.Run("item MainMenuList 0", "tap diagnosePicker", "show");
            Assert.Contains("\"Wound\"", diagnoses);
            Assert.DoesNotContain("Plasmacytosis", diagnoses);
            var types = _app.Run("item screen 0", "tap animalTypePicker", "show");
            Assert.Contains("\"Brown\"", types);
            Assert.DoesNotContain("White", types);
            // After picking type index 1 and typing Hall A, row 2, cage 7, the screen shows Black
            // and the second gender icon as selected.
            var screen = _app.Run("item screen 1", "type locationView.1 Hall A", "type locationView.2 2", "type locationView.3 7", "show");
            Assert.Contains("animalTypePicker.1 TextView \"Black\"", screen);
            Assert.Contains("genderSelector.2 ImageView [icon_gender_h_selected]", screen);

            // On this screen the save button is the view named loginButton.
            Assert.Contains(Saved, _app.Run("tap loginButton"));
            screen = _app.Run("show");
            // After the save the hall stays filled and the cage is cleared.
            Assert.Contains("locationView.1 EditText \"Hall A\"", screen);
            Assert.Contains("locationView.3 EditText \"\"", screen);
            var treatment = Saved1(1);
            // Type 2 shows as Black, and Hall A row 2 resolves to cage range 2.
            Assert.Equal(new int?[] { 2, 3, 2, 7 }, new[] { treatment.AnimalTypeID, treatment.AnimalGenderID, treatment.CageRangeID, treatment.CageNumber });
            Assert.False(treatment.NeedsSync);
            var steps = _app.Service.Data.TreatmentSteps.Where(s => s.TreatmentGUID == treatment.TreatmentGUID).ToList();
            Assert.Equal(3, steps.Count);
            // Three steps are made, and only step 1 is completed by this save.
            Assert.Single(steps, s => s.CompletedOn != null && s.StepNumber == 1);
        }

        [Fact]
        public void IssuesAreToastedAndNothingIsSaved()
        {
            _app.LogIn();
            var output = _app.Run("item MainMenuList 0", "tap loginButton");
            foreach (var key in new[] { "IssueDiagnose", "IssueType", "IssueGender", "IssueLocation" })
                Assert.Contains(Text(key), output);

            // A future date, plus the diagnose at index 1 with this location, raises
            // NoFutureDateIssue and IssueGenderDiagnose.
            output = _app.Run("tap datePicker", "date 2030-01-01", "tap diagnosePicker", "item screen 1",
                "type locationView.1 Hall A", "type locationView.2 2", "type locationView.3 7", "tap nextTreatmentButton");
            Assert.Contains(Text("NoFutureDateIssue"), output);
            Assert.Contains(Text("IssueGenderDiagnose"), output);
            // Tapping locationView.0 selects all halls, and that diagnose is then refused with
            // IssueAllDiagnose.
            Assert.Contains(Text("IssueAllDiagnose"), _app.Run("tap locationView.0", "tap nextTreatmentButton"));
            Assert.DoesNotContain(Saved, output);
            // Only the seeded treatment exists, locally and on the service, so none of the
            // attempts saved anything.
            Assert.Equal(1, EntityManager.Instance.Db.Table<Treatment>().Count());
            Assert.Single(_app.Service.Data.Treatments);
        }

        [Fact]
        public void TheDiagnoseButtonShowsItsDetails()
        {
            _app.LogIn();
            _app.Run("item MainMenuList 0", "tap diagnosePicker");
            // The diagnose picker is the top ListActivity, and row 1 is built from row 0's
            // recycled view, so its button must open row 1's Wound details.
            var list = (global::Android.App.ListActivity)AppFixture.Device.Top;
            // A scrolled list binds a row it made for one item to another.
            AppFixture.Device.Invoke(() => list.ListAdapter.GetView(1, list.ListAdapter.GetView(0, null, list.ListView), list.ListView)
                .FindViewById<global::Android.Widget.ImageView>(NordeRex.Android.Resource.Id.showDiagnoseDetailsBtn).PerformClick());
            var screen = _app.Run("show");
            // Exactly one DiagnoseActivity start line may appear in the output.
            Assert.Single(screen.Split('\n'), l => l == "start: DiagnoseActivity");
            Assert.Contains("== DiagnoseActivity", screen);
            Assert.Contains("title TextView \"Wound\"", screen);
            // The content puts the description and the treatment text on two lines, and the image
            // is media 202.
            Assert.Contains("content TextView \"Open wound or bite.\nWound spray every other day\"", screen);
            Assert.Contains("media_202.png]", screen);
        }

        [Fact]
        public void ScansFillTheLocationOrToastAndTheAButtonSavesOnAllHalls()
        {
            _app.LogIn();
            // A JSON scan with hall, row and cage fills the three location fields and also sets
            // type and gender.
            _app.Run("item MainMenuList 0", "tap locationView.4", "scan {\"hall\":\"Hall B\",\"row\":\"1\",\"cage\":12}");
            var screen = _app.Run("show");
            Assert.Contains("locationView.1 EditText \"Hall B\"", screen);
            Assert.Contains("locationView.2 EditText \"1\"", screen);
            Assert.Contains("locationView.3 EditText \"12\"", screen);
            Assert.Contains("animalTypePicker.1 TextView \"Black\"", screen);
            Assert.Contains("[icon_male_big_selected]", screen);
            var notFound = "toast: " + Text("LocationNotFound");
            // An unknown hall and the dash code 2-7 both toast LocationNotFound on this farm; text
            // that is neither gives BarcodeNotValid.
            Assert.Contains(notFound, _app.Run("tap locationView.4", "scan {\"hall\":\"Hall C\",\"row\":\"1\",\"cage\":12}"));
            Assert.Contains(notFound, _app.Run("tap locationView.4", "scan 2-7"));
            Assert.Contains("toast: " + Text("BarcodeNotValid"), _app.Run("tap locationView.4", "scan garbage"));

            // locationView.0 sets all three fields to the All text.
            screen = _app.Run("tap locationView.0", "show");
            foreach (var field in new[] { "1", "2", "3" })
                Assert.Contains("locationView." + field + " EditText \"" + Text("All") + "\"", screen);
            Assert.Contains(Saved, _app.Run("tap diagnosePicker", "item screen 0", "tap nextTreatmentButton"));
            // The treatment is saved with the HallID of the all-halls entry.
            Assert.Equal(Hall.GetAllHall().HallID, Saved1(1).HallID);
            // On the treatment list, the All entry counts the new treatment as one due item.
            Assert.Contains("listView1[0] LinearLayout\n      hallNameEntry TextView \"All\"\n      hallDueItemsEntry TextView \"1\"",
                _app.Run("back", "item MainMenuList 1", "show"));
        }

        [Fact]
        public void ToBeTreatedOnAFarmWithoutRowsTakesACode128ScanAndClearsTheLocation()
        {
            // On farm 67890 the dash scan 1-7 fills field 1 and cage 7 and selects the female
            // icon.
            _app.LogIn("67890");
            var screen = _app.Run("item MainMenuList 0", "tap locationView.4", "scan 1-7", "show");
            Assert.Contains("locationView.1 EditText \"1\"", screen);
            Assert.Contains("locationView.3 EditText \"7\"", screen);
            Assert.Contains("[icon_female_big_selected]", screen);

            Assert.Contains(Saved, _app.Run("tap diagnosePicker", "item screen 0", "tap nextTreatmentButton"));
            Assert.Contains("locationView.1 EditText \"\"", _app.Run("show"));
            var treatment = Saved1(1);
            // The scanned location resolves to cage range 4, and type and gender 1 are set without
            // being picked.
            Assert.Equal(new int?[] { 4, 7, 1, 1 }, new[] { treatment.CageRangeID, treatment.CageNumber, treatment.AnimalTypeID, treatment.AnimalGenderID });
            // After nextTreatmentButton all three steps stay open, whereas the loginButton save in
            // the first test completes step 1.
            Assert.Equal(3, _app.Service.Data.TreatmentSteps.Count(s => s.TreatmentGUID == treatment.TreatmentGUID && s.CompletedOn == null));
        }

        [Fact]
        public void TheTreatmentListShowsDueHallsAndSectionsAndRefreshSyncs()
        {
            _app.LogIn();
            var halls = _app.Run("item MainMenuList 1", "show");
            Assert.Contains("listView1[0] LinearLayout\n      hallNameEntry TextView \"All\"", halls);
            // Hall A shows one due item, the seeded treatment.
            Assert.Contains("hallNameEntry TextView \"Hall A\"\n      hallDueItemsEntry TextView \"1\"", halls);
            var list = _app.Run("item listView1 1", "show");
            Assert.Contains("sectionHeader TextView \"" + Text("OverDue") + "\"", list);
            // The seeded treatment sits in the OverDue section labelled "Wound (2/2)".
            Assert.Contains("itemDiagnoseTextView TextView \"Wound (2/2)\"", list);

            var data = _app.Service.Data;
            var guid = Guid.NewGuid().ToString();
            // Adds to the service a termination due now on cage 9 and a treatment on cage 8 whose
            // one step is due tomorrow; the refresh must bring both down.
            data.Upsert(new Termination { TerminationGUID = Guid.NewGuid().ToString(), DiagnoseID = 2, AnimalCount = 1, CageRangeID = 1, CageNumber = 9, DueOn = DateTime.Now, CreatedOn = DateTime.Now, CreatedByUserID = 1 });
            data.Upsert(new Treatment { TreatmentGUID = guid, DiagnoseID = 1, CageRangeID = 1, CageNumber = 8, AnimalCount = 1, CreatedOn = DateTime.Now, CreatedByUserID = 1 });
            data.Upsert(new TreatmentStep { TreatmentStepGUID = Guid.NewGuid().ToString(), TreatmentGUID = guid, StepNumber = 1, DueOn = DateTime.Today.AddDays(1), PreparationID = 101, Amount = 2, UnitID = 1, CreatedOn = DateTime.Now, CreatedByUserID = 1 });
            list = _app.Run("refresh screen.0", "show");
            // Finds where each label sits in the screen text; all must be present and in this
            // order: overdue cage 7, today's cage 9 termination, tomorrow's cage 8.
            var order = new[] { Text("OverDue"), "Cage: 7", Text("Today"), "Cage: 9", Text("ToBeTerminated"), Text("Tomorrow"), "Cage: 8" }.Select(s => list.IndexOf(s)).ToList();
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(i => i), order);
            // After the refresh Hall A counts two due items.
            Assert.Contains("hallNameEntry TextView \"Hall A\"\n      hallDueItemsEntry TextView \"2\"", _app.Run("back", "show"));
        }

        /// <summary>
        /// Each action button goes with the outcome ID stored on the service; both termination
        /// buttons give outcome 4.
        /// </summary>
        [Theory]
        [InlineData("buttonTreated", 1)]
        [InlineData("buttonWell", 2)]
        [InlineData("buttonDead", 3)]
        [InlineData("buttonShouldBeTerminated", 4)]
        [InlineData("buttonIsTerminated", 4)]
        public void EachTreatmentButtonSavesAndUploadsItsOutcome(string button, int outcome)
        {
            _app.LogIn();
            // Opens the seeded treatment from the hall list and shows its preparation line.
            var screen = _app.Run("item MainMenuList 1", "item listView1 1", "item screen.0 1", "show");
            Assert.Contains("preparationTableLayout.0.0 TextView \"Wound spray: 1 g\"", screen);
            Assert.Contains(Saved, _app.Run("tap " + button));

            var data = _app.Service.Data;
            Assert.Equal(outcome, data.Treatments.Single().TreatmentOutcomeID);
            Assert.False(Treatment.GetTreatment(1, SeedGuid).NeedsSync);
            // Only buttonDead adds a death, on the seeded cage range 1, cage 7.
            Assert.Equal(button == "buttonDead" ? 1 : 0, data.Deaths.Count(d => d.CageRangeID == 1 && d.CageNumber == 7));
            // Both termination buttons add one termination, and only buttonIsTerminated sets
            // TerminatedOn.
            Assert.Equal(outcome == 4 ? 1 : 0, data.Terminations.Count(t => t.TreatmentGUID == SeedGuid && (t.TerminatedOn != null) == (button == "buttonIsTerminated")));
            // Outcomes 1 and 2 write a log entry, while 3 and 4 do not.
            Assert.Equal(outcome <= 2, Treatment.GetLog(true).Any());
            // Once a termination exists, marking the treatment as treated is refused with a toast.
            if (outcome == 4)
                Assert.Contains(Text("AfterTerminationTreatmentCantBeComplete"), _app.Run("tap buttonTreated"));

            var list = _app.Run("back", "show");
            Assert.DoesNotContain("Wound", list);
            // The treatment leaves the list, and only buttonShouldBeTerminated leaves a
            // ToBeTerminated row behind.
            Assert.Equal(button == "buttonShouldBeTerminated", list.Contains("\"" + Text("ToBeTerminated") + "\""));
        }

        [Theory]
        [InlineData("well", 2)]
        [InlineData("dead", 3)]
        [InlineData("terminated", 4)]
        public void EachTerminationButtonSavesItsOutcome(string button, int outcome)
        {
            _app.LogIn();
            // First marks the treatment to be terminated, then goes back and opens the termination
            // row this creates.
            var screen = _app.Run("item MainMenuList 1", "item listView1 1", "item screen.0 1", "tap buttonShouldBeTerminated", "back", "item screen.0 1", "show");
            Assert.Contains("diagnoseLabel TextView \"Wound\"", screen);
            var output = _app.Run("tap " + button);
            Assert.Contains(Saved, output);
            Assert.Contains("finish: TerminationActionActivity", output);

            var data = _app.Service.Data;
            var termination = data.Terminations.Single();
            // The terminated button sets TerminatedOn, while well and dead set RejectedOn instead.
            Assert.Equal(button == "terminated", termination.TerminatedOn != null);
            Assert.Equal(button != "terminated", termination.RejectedOn != null);
            // The button also sets the treatment outcome: well gives 2, dead 3 and terminated 4.
            Assert.Equal(outcome, data.Treatments.Single().TreatmentOutcomeID);
            Assert.Equal(button == "dead" ? 1 : 0, data.Deaths.Count);
            Assert.DoesNotContain(Text("ToBeTerminated"), _app.Run("show"));
        }
    }
}
