/*
 * Drives the app through the shared AppFixture with scripted commands such as taps, typing and
 * list picks, and reads back the text that Run returns. Each test first saves an empty form and
 * expects the issue toast and an empty local table. It then fills the form, saves again and checks
 * three things: the Saved toast, the local SQLite rows and the rows the farm service now holds.
 * The menu item index chosen at the start of each test selects the screen. Expected texts are
 * looked up by key through LanguageHelper, so the assertions follow the active locale.
 */
using System;
using System.Linq;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Xunit;

namespace NordeRex.Tests
{
    /// <summary>Jobs 10-14 on the Android host: death, termination, weighing, fodder usage, preparations.</summary>
    public class RegistrationJobsTests : IClassFixture<AppFixture>
    {
        readonly AppFixture _app;

        /// <summary>
        /// xUnit builds a new instance for each test while sharing the AppFixture, so Start and
        /// LogIn run before every test and each script begins logged in.
        /// </summary>
        public RegistrationJobsTests(AppFixture app)
        {
            _app = app;
            _app.Start();
            _app.LogIn();
        }

        /// <summary>
        /// Resolves a language key to the text the app shows, so an assertion matches whatever the
        /// current locale is.
        /// </summary>
        static string Text(string key) => LanguageHelper.SharedHelper.GetText(key);

        /// <summary>
        /// Builds the three typing commands for a location bar, with suffixes .1, .2 and .3 for
        /// hall, row and cage; Location("x", "Hall A", "1", "5") gives "type x.1 Hall A", "type x.2
        /// 1" and "type x.3 5".
        /// </summary>
        static string[] Location(string bar, string hall, string row, string cage) =>
            new[] { "type " + bar + ".1 " + hall, "type " + bar + ".2 " + row, "type " + bar + ".3 " + cage };

        [Fact]
        public void ADeathIsSavedUploadedAndTheFormResetOrItsIssuesToasted()
        {
            // Saving the blank death form must toast all four issues and leave the Death table
            // empty.
            var output = _app.Run("item MainMenuList 4", "tap registerdead_save");
            foreach (var key in new[] { "IssueDiagnose", "IssueType", "IssueGender", "IssueLocation" })
                Assert.Contains(Text(key), output);
            Assert.Empty(EntityManager.Instance.Db.Table<Death>().ToList());

            // Picks the diagnose at index 0, sets two animals and the location Hall A, row 1, cage
            // 5.
            _app.Run(new[] { "tap registerdead_diagnosepicker", "item screen 0", "type registerdead_animalcount 2" }
                .Concat(Location("registerdead_locationbar", "Hall A", "1", "5")).ToArray());
            Assert.Contains("toast: " + Text("Saved"), _app.Run("tap registerdead_save"));
            var death = _app.Service.Data.Deaths.Single();
            // The uploaded row has diagnose 1 from the pick, cage range 1 from Hall A row 1, cage
            // 5 and count 2; type and gender 1 are set although this script never picks them.
            Assert.Equal(new int?[] { 1, 1, 1, 1, 5, 2 }, new int?[] { death.DiagnoseID, death.AnimalTypeID, death.AnimalGenderID, death.CageRangeID, death.CageNumber, death.AnimalCount });
            // NeedsSync false on the local row shows the save went online and came back marked as
            // synced.
            Assert.False(EntityManager.Instance.Db.Table<Death>().Single().NeedsSync);
            // After a save the form resets: the diagnose is cleared and the animal count returns
            // to 1 rather than the typed 2.
            var screen = _app.Run("show");
            Assert.Contains("registerdead_diagnosepicker.0 TextView \"\"", screen);
            Assert.Contains("registerdead_animalcount EditText \"1\"", screen);
        }

        [Fact]
        public void TerminationsAreOneRowPerAnimalDoneOrDueOrTheMissingFieldsToasted()
        {
            // The termination screen lists its missing fields under one heading, one per line,
            // with diagnose before location.
            var output = _app.Run("item MainMenuList 5", "tap shouldBeTerminatedButton");
            Assert.Contains(Text("FollowingFieldsMissingOrWrongInput") + ":\n" + Text("DiagnoseCapitalized") + "\n" + Text("Location"), output);
            Assert.Empty(EntityManager.Instance.Db.Table<Termination>().ToList());

            // Three animals with the diagnose at index 1 on Hall A, cage 5, saved as already
            // terminated.
            _app.Run(new[] { "tap diagnosePicker", "item screen 1", "type animalcount 3" }.Concat(Location("locationBar", "Hall A", "1", "5")).ToArray());
            Assert.Contains("toast: " + Text("Saved"), _app.Run("tap isTerminatedButton"));
            // Two animals with the diagnose at index 0 on Hall B, cage 4, saved as due for
            // termination.
            _app.Run(new[] { "tap diagnosePicker", "item screen 0", "type animalcount 2" }.Concat(Location("locationBar", "Hall B", "1", "4")).ToArray());
            Assert.Contains("toast: " + Text("Saved"), _app.Run("tap shouldBeTerminatedButton"));

            var rows = _app.Service.Data.Terminations;
            // A count of 3 becomes three rows of one animal each, all with TerminatedOn set and
            // diagnose 2; the second save likewise gives two open rows on cage range 3, from Hall
            // B row 1.
            Assert.Equal(3, rows.Count(t => t.TerminatedOn != null && t.DiagnoseID == 2 && t.CageNumber == 5 && t.AnimalCount == 1));
            Assert.Equal(2, rows.Count(t => t.TerminatedOn == null && t.DiagnoseID == 1 && t.CageRangeID == 3 && t.AnimalCount == 1));
            // All 3 + 2 = 5 local rows are synced.
            Assert.Equal(5, EntityManager.Instance.Db.Table<Termination>().Count(t => !t.NeedsSync));

            // From the treatment list, the hall entry at index 2 must show both due terminations
            // under Today as ToBeTerminated rows.
            var list = _app.Run("back", "item MainMenuList 1", "item listView1 2", "show");
            Assert.Contains(Text("Today"), list);
            Assert.Equal(2, list.Split('\n').Count(l => l.Contains("itemDiagnoseTextView TextView \"" + Text("ToBeTerminated") + "\"")));
        }

        [Fact]
        public void AWeighingIsSavedAndUploadedOrItsIssuesToasted()
        {
            var output = _app.Run("item MainMenuList 3", "tap buttonSaveWeighing");
            // The weight issue and the location issue are toasted in that order, each followed by
            // a newline.
            Assert.Contains("toast: " + Text("IssueWeight") + "\n" + Text("IssueLocation") + "\n", output);
            Assert.Empty(EntityManager.Instance.Db.Table<Weighing>().ToList());

            // Weight 1850 at Hall B, row 1, cage 3.
            _app.Run(new[] { "type weighingWeight 1850" }.Concat(Location("weighingLocationBar", "Hall B", "1", "3")).ToArray());
            Assert.Contains("toast: " + Text("Saved"), _app.Run("tap buttonSaveWeighing"));
            // The weight field is emptied after a successful save.
            Assert.Contains("weighingWeight EditText \"\"", _app.Run("show"));
            var weighing = _app.Service.Data.Weighings.Single();
            // Hall B row 1 resolves to cage range 3, as in the termination test; type and gender 2
            // and farm 1 are filled in without being typed.
            Assert.Equal(new int?[] { 1850, 2, 2, 3, 3, 1 }, new int?[] { weighing.Weight, weighing.AnimalTypeID, weighing.AnimalGenderID, weighing.CageRangeID, weighing.CageNumber, weighing.FarmID });
        }

        [Fact]
        public void FodderUsageSavesTheDaysTotalForTheFarmOrToastsANonNumber()
        {
            // An empty save and a save of the word "many" run in one script; the output must hold
            // the Error toast and nothing may be stored.
            Assert.Contains("toast: " + Text("Error"), _app.Run("item MainMenuList 6", "tap saveButton", "type amountField many", "tap saveButton"));
            Assert.Empty(EntityManager.Instance.Db.Table<FodderUsage>().ToList());

            // A day two days back is picked, so the stored CreatedOn must be the picked date
            // rather than today.
            var day = DateTime.Today.AddDays(-2);
            // The amount is typed with a comma as decimal separator and must be stored as 12.5.
            Assert.Contains("toast: " + Text("Saved"), _app.Run("tap datePicker", "date " + day.ToString("yyyy-MM-dd"), "type amountField 12,5", "tap saveButton"));
            var usage = _app.Service.Data.FodderUsages.Single();
            // Date, amount, farm and creating user are compared together as one tuple.
            Assert.Equal(Tuple.Create(day, 12.5m, 1, 1), Tuple.Create(usage.CreatedOn, usage.Amount, usage.FarmID, usage.CreatedByUserID));
        }

        [Fact]
        public void PreparationStockIsSetAndWasteLowersItOrANonNumberIsToasted()
        {
            // Menu item 9 lists the preparations with stock and unit, seeded as 500 ml and 200 g.
            var screen = _app.Run("item MainMenuList 9", "show");
            Assert.Contains("amountTextView TextView \"500 ml\"", screen);
            Assert.Contains("amountTextView TextView \"200 g\"", screen);

            // Estimated usage on the first preparation replaces its stock with the typed amount:
            // after "450,5" the stock is 450.5, not 500 minus 450.5.
            _app.Run("tap estimatedUsageButton", "item listView 0");
            Assert.Contains("toast: " + Text("Error"), _app.Run("type pa_usageField lots", "tap pa_SaveButton"));
            _app.Run("type pa_usageField 450,5", "tap pa_SaveButton", "back");
            Assert.Equal(450.5m, _app.Service.Data.FarmPreparations.Single(p => p.FarmPreparationID == 1).Amount);

            // A waste of 15 on the second preparation is stored as a waste row and lowers its
            // stock, 200 - 15 = 185, which the list shows again as "185 g".
            _app.Run("tap wasteButton", "item listView 1", "type pa_usageField 15", "tap pa_SaveButton", "back");
            Assert.Equal(15m, _app.Service.Data.FarmPreparationWastes.Single(w => w.FarmPreparationID == 2).Amount);
            Assert.Equal(185m, _app.Service.Data.FarmPreparations.Single(p => p.FarmPreparationID == 2).Amount);
            Assert.Contains("amountTextView TextView \"185 g\"", _app.Run("show"));
        }
    }
}
