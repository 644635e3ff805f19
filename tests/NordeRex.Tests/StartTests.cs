/*
 * Drives the login screen and the main menu on the Android host through AppFixture. Each test
 * starts the app without logging in, so the test opens on LoginActivity and calls LogIn itself,
 * with the default or a changed CHR number or password. Checks search the text from Run for
 * activity starts, view texts, dialogs and toasts.
 */
using System;
using NordeRex.AndroidHost;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Xunit;

namespace NordeRex.Tests
{
    /// <summary>Jobs 1-3 from the start on the Android host: log in, start again, the main menu.</summary>
    public class StartTests : IClassFixture<AppFixture>
    {
        readonly AppFixture _app;

        /// <summary>
        /// Unlike the job tests, this constructor does not log in, since the login is what is being
        /// tested.
        /// </summary>
        public StartTests(AppFixture app)
        {
            _app = app;
            _app.Start();
        }

        static string Text(string key) => LanguageHelper.SharedHelper.GetText(key);

        [Fact]
        public void LoginOpensTheMainMenuWithItsBars()
        {
            Assert.Contains("start: MainMenuActivity", _app.LogIn());
            var screen = _app.Run("show");
            Assert.Contains("== MainMenuActivity", screen);
            Assert.Contains("\"12345 - Nordgaard\"", screen);
            // The main menu shows the last sync time from the saved settings in H:mm:ss dd-MM-yyyy
            // form.
            Assert.Contains(string.Format("\"{0:H:mm:ss dd-MM-yyyy}\"", Settings.GetSettings().LatestSync), screen);
            // All twelve entries must appear, ChangeFarm included, while more than one farm is
            // stored.
            foreach (var key in new[] { "RegisterTreatment", "TreatmentList", "TaskList", "Weighing", "RegisterDeath", "RegisterTermination", "FodderUsage", "Statistics", "LogList", "PreparationUsage", "Logout", "ChangeFarm" })
                Assert.Contains("Text TextView \"" + Text(key) + "\"", screen);
        }

        [Fact]
        public void AnEmptyFieldOrARefusedLoginToastsTheLoginError()
        {
            var toast = "toast: " + Text("LoginError");
            // Leaving the password empty toasts the same login error as a wrong password or an
            // unknown CHR number.
            Assert.Contains(toast, _app.Run("type login_chr 12345", "type login_username_form anna", "tap login_button"));
            Assert.Contains(toast, _app.LogIn(password: "wrong"));
            Assert.Contains(toast, _app.LogIn(chr: "99999"));
            // UserID 0 shows that none of the three attempts stored a user.
            Assert.Equal(0, Settings.GetSettings().UserID);
            Assert.Contains("== LoginActivity", _app.Run("show"));
        }

        [Fact]
        public void AnOutdatedAppShowsTheUpdateDialog()
        {
            // With the service version at 2.1.0, login stops at the Update dialog and the main
            // menu does not open.
            Environment.SetEnvironmentVariable("NORDEREX_SERVICE_VERSION", "2.1.0");
            var output = _app.LogIn();
            Assert.Contains("dialog: AlertDialog " + Text("Update"), output);
            Assert.DoesNotContain("MainMenuActivity", output);
        }

        [Fact]
        public void StartedAgainItLogsInBySavedSettingsOnlineAndOffline()
        {
            _app.LogIn();
            // Stop and Launch restart the app, and the saved settings log it in without the login
            // screen.
            AppFixture.Device.Stop();
            AppFixture.Device.Launch();
            Assert.Contains("start: MainMenuActivity", _app.Run("wait"));

            AppFixture.Device.Stop();
            // With the network off, the restart must still reach the main menu from local data
            // alone.
            Host.NetworkOn = false;
            // Only farm 12345 is kept locally, which hides the ChangeFarm entry.
            EntityManager.Instance.Db.Execute("DELETE FROM Farm WHERE CHRNumber <> 12345");
            AppFixture.Device.Launch();
            Assert.Contains("start: MainMenuActivity", _app.Run("wait"));
            var screen = _app.Run("show");
            Assert.Contains("\"12345 - Nordgaard\"", screen);
            Assert.DoesNotContain(Text("ChangeFarm"), screen);
        }
    }
}
