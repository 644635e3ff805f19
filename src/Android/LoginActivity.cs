/*
 * Runs the start-up login screen. OnCreate fills the form with translated texts and any stored CHR
 * number and username. When the stored record has a positive UserID and also holds a password, it
 * logs in at once: through TryLogin if a network is up, otherwise through OfflineLogin. TryLogin
 * works on a worker thread in a fixed order: VersionVerified, Settings.Login, DownloadData, saving
 * the returned record, Upload and CommitRemoteChangesNoHistory, then MainMenuActivity. UI work
 * from that thread goes through RunOnUiThread.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using NordeRex.Core.Shared.SAL;
using Xamarin;
using Constants = NordeRex.Core.Shared.Constants;
using Log = Android.Util.Log;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Android
{
    [Activity(MainLauncher = true, Theme = "@style/Theme.FLLogin", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : Activity
    {
		protected override void OnCreate (Bundle bundle)
		{
			// Insights is set up once per process, so later creations of this activity skip it.
			if (!Insights.IsInitialized)
				Insights.Initialize("YOUR_INSIGHTS_API_KEY", this);
			base.OnCreate (bundle);
            SetContentView (Resource.Layout.Login);
            LocaleHelper.UpdateLocale();

            var loginCHR = FindViewById<EditText>(Resource.Id.login_chr);
            var loginUserName = FindViewById<EditText>(Resource.Id.login_username_form);
            var loginPassword = FindViewById<EditText>(Resource.Id.login_password);
            var loginAppVersion = FindViewById<TextView>(Resource.Id.login_app_version);
            var loginButton = FindViewById<Button>(Resource.Id.login_button);
            var loginInfoText = FindViewById<TextView>(Resource.Id.login_info_text);
            var loginBuildConfiguration = FindViewById<ImageView>(Resource.Id.login_build_configuration);

            loginInfoText.Text = LanguageHelper.SharedHelper.GetText("LoginInfoText");
            loginCHR.Hint = LanguageHelper.SharedHelper.GetText("LoginChrNumber");
            loginUserName.Hint = LanguageHelper.SharedHelper.GetText("LoginUsername");
            loginPassword.Hint = LanguageHelper.SharedHelper.GetText("LoginPassword");
            loginButton.Text = LanguageHelper.SharedHelper.GetText("Login");
            // Always labelled with the Release configuration's environment name, whatever the
            // build.
            loginAppVersion.Text = GetAppVersionString(Constants.BuildConfiguration.Release);

            var settings = Settings.GetSettings();
            // Only a record for a user who has logged in before (UserID above zero) fills the
            // form, and the password is never put into its field.
            if(settings != null && settings.UserID > 0)
            {
                loginCHR.Text = settings.CHRNumber;
                loginUserName.Text = settings.Username;

                // Auto-login needs all three stored values. Logout in MainMenuActivity clears
                // them, so after a logout they must be typed again.
                if(!string.IsNullOrWhiteSpace(settings.CHRNumber) && !string.IsNullOrWhiteSpace(settings.Username) && !string.IsNullOrWhiteSpace(settings.Password))
                {
                    if(Reachability.IsNordeRexReachable())
                    {
                        TryLogin(settings);
                    }
                    else
                    {
                        // Without a network the stored record is used as is, with no server
                        // contact.
                        OfflineLogin();
                    }
                }
            }

            loginButton.Click += (e, a) =>
            {
                string chr = loginCHR.Text;
                string user = loginUserName.Text;
                string password = loginPassword.Text;

                if(!string.IsNullOrEmpty(chr) && !string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(password))
                {

                    // A typed login always needs a network; offline login only happens from the
                    // stored record at start-up.
                    if (!Reachability.IsNordeRexReachable())
                    {
                        RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("LoginOfflineError"), ToastLength.Short).Show());
                        return;
                    }

                    // This new record has no UserID; TryLogin takes the user ID from the record
                    // that Settings.Login returns.
                    var setting = new Settings { CHRNumber = chr, Username = user, Password = password };
                    setting.Locale = LocaleHelper.GetLocale();
                    TryLogin(setting);
                }
                else
                {
                    RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("LoginError"), ToastLength.Short).Show());
                }
            };
		}

        private void TryLogin(Settings settings)
        {
            Log.Info("Norderex", "Login using API: " + RestApiClient.GetEndpoint().Host);

            var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("LoggingIn"), true);
            // Network work runs off the UI thread while the progress dialog stays up. The dialog
            // is dismissed at the end of the delegate, whichever branch ran.
            new Thread(new ThreadStart(delegate
            {
                // VersionVerified shows its own error toast or update dialog, so a false result
                // only falls through to the dismiss.
                if(VersionVerified())
                {
                    // try logging in
                    Settings dbSettings = settings.Login();

                    // A positive UserID in the returned record is the only sign of success; null
                    // or zero gives the login error toast.
                    if(dbSettings != null && dbSettings.UserID > 0) // if login was successful
                    {
                        RunOnUiThread(() => progressDialog.SetMessage(LanguageHelper.SharedHelper.GetText("DownloadingData")));
                        // try downloading data
                        bool dataOk = settings.DownloadData();

                        if(dataOk) // if data was downloaded correctly
                        {
                            // The password is copied onto the returned record before saving, so
                            // the next start-up and OfflineLogin find a stored password.
                            dbSettings.Password = settings.Password;
                            dbSettings.Save();

                            settings.Upload();
                            settings.CommitRemoteChangesNoHistory();

                            RunOnUiThread(() =>
                                {
                                    // Finish removes the login screen, so Back from the main menu
                                    // does not return here.
                                    StartActivity(typeof (MainMenuActivity));
                                    Finish();
                                });
                        }
                        else
                        {
                            RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("LoginDataError"), ToastLength.Short).Show());
                        }
                    }
                    else
                    {
                        LoginFailed();
                    }
                }

                progressDialog.Dismiss();
            })).Start();
        }

        /// <summary>
        /// Returns true only when the server reports this app version as up to date. An empty
        /// version name, an outdated version or any exception all give false.
        /// </summary>
        private bool VersionVerified()
        {
            try
            {
                Version apiVersion = Version.ApiVersion();
                int major = apiVersion.Major;
                int minor = apiVersion.Minor;
                int build = apiVersion.Build;

                System.Console.WriteLine("version {0} {1} {2}", major, minor, build);

                Version version = Version.CheckVersion();

                if (string.IsNullOrEmpty(version.Name)) // seems the API responded incorrect
                {
                    LoginFailed();
                    return false;
                }

                if(version.IsUpToDate)
                    return true;

                // An outdated version shows an update dialog. OK opens ReleaseUrl with a view
                // intent when it is not blank, and Cancel just closes the dialog. Either way the
                // login stops here.
                RunOnUiThread(() =>
                    {
                        string message = string.IsNullOrWhiteSpace(version.ReleaseNote) ? LanguageHelper.SharedHelper.GetText("UpdateMessage") : version.ReleaseNote;
                        var dialog = new AlertDialog.Builder(this);
                        dialog.SetTitle(LanguageHelper.SharedHelper.GetText("Update"));
                        dialog.SetMessage(message);
                        dialog.SetPositiveButton(LanguageHelper.SharedHelper.GetText("Ok"), (sender, args) =>
                        {
                            string url = version.ReleaseUrl;
                            if (!string.IsNullOrWhiteSpace(url))
                            {
                                global::Android.Net.Uri uri = global::Android.Net.Uri.Parse(url);
                                Intent intent = new Intent(Intent.ActionView, uri);
                                StartActivity(intent);       
                            }
                        });
                        dialog.SetNegativeButton(LanguageHelper.SharedHelper.GetText("Cancel"), (sender, args) =>
                        {
                            
                        });
                        dialog.Show();
                    });

                return false; // return false even if update is wanted, as login hasn't really succeeded.
            }
            catch (Exception exception)
            {
                // Any exception in the version calls, such as no server answer, is reported as the
                // generic login error.
                LoginFailed();
                return false;
            }
        }

        /// <summary>
        /// Opens the main menu without contacting the server, only when the stored record has
        /// positive user and farm IDs and a non-blank CHR number, username and password. The
        /// start-up branch that calls this does not check the farm ID.
        /// </summary>
        private void OfflineLogin()
        {
            Log.Info("Norderex", "Offline login");

            // Read again rather than passed in, and not null-checked here, since its only caller
            // has already checked it.
            var settings = Settings.GetSettings();
            if (settings.UserID > 0 && settings.FarmID > 0 && !string.IsNullOrWhiteSpace(settings.CHRNumber) &&
                !string.IsNullOrWhiteSpace(settings.Username) && !string.IsNullOrWhiteSpace(settings.Password))
            {
                // The stored username and password are handed to RestApiClient before the main
                // menu opens.
                RestApiClient.SetCredentials(settings.Username, settings.Password);
                StartActivity(typeof(MainMenuActivity));
                Finish();
            }
            else
            {
                RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("LoginOfflineError"), ToastLength.Short).Show());
            }
        }

        private void LoginFailed()
        {
            RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("LoginError"), ToastLength.Short).Show());
        }

        /// <summary>
        /// Every Finish of this activity, including after a successful login, plays the hold and
        /// slide-out-up transition instead of the default one.
        /// </summary>
        public override void Finish ()
        {
            base.Finish ();
            OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_out_up_short);
        }

        /// <summary>
        /// Builds the version label as environment name, version name, version code in brackets,
        /// then API name and major.minor; for example name 2.1, code 40, API 3 and 5 give
        /// "&lt;env&gt; 2.1 (40) - &lt;api name&gt; 3.5".
        /// </summary>
        private string GetAppVersionString(Constants.BuildConfiguration configuration)
        {
            PackageInfo pInfo = PackageManager.GetPackageInfo(PackageName, 0);
            string version = pInfo.VersionName;
            int versionCode = pInfo.VersionCode;

            var apiVersion = Version.ApiVersion();

            return string.Format("{0} {1} ({2}) - {3} {4}.{5}", Constants.GetEnvironmentName(configuration), version, versionCode, apiVersion.Name, apiVersion.Major, apiVersion.Minor);
        }
    }
}
