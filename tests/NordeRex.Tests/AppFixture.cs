using System;
using System.IO;
using NordeRex.AndroidHost;

namespace NordeRex.Tests
{
    /// <summary>
    /// The app on the Android host stand-in, against the farm service stand-in: one device for the
    /// test run, started anew from LoginActivity for each test, driven by the console's commands.
    /// </summary>
    public class AppFixture : ServiceFixture
    {
        static readonly StringWriter Screen = new StringWriter();

        static readonly Lazy<DeviceConsole> Console = new Lazy<DeviceConsole>(() =>
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "src", "Android", "Properties", "AndroidManifest.xml")))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            Device = new Device(typeof(NordeRex.Android.LoginActivity).Assembly, Path.Combine(folder, "src", "Android"));
            return new DeviceConsole(Device, Screen);
        });

        public static Device Device { get; private set; }

        /// <summary>Stops the app, resets the service and the app's data, and starts the app with the network on.</summary>
        public void Start(Action beforeLaunch = null)
        {
            var console = Console.Value;
            Device.Stop();
            Run(); // drops what the stopped app printed
            Reset();
            Environment.SetEnvironmentVariable("NORDEREX_SERVICE_VERSION", null);
            Host.NetworkOn = true;
            beforeLaunch?.Invoke();
            Device.Launch();
            Device.WaitIdle();
        }

        /// <summary>Runs console commands; returns what the device printed since the last call.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands) Console.Value.Execute(command);
            lock (Screen)
            {
                var text = Screen.ToString();
                Screen.GetStringBuilder().Clear();
                return text;
            }
        }

        /// <summary>Logs in as the seed's administrator on the farm with the given CHR number.</summary>
        public string LogIn(string chr = "12345", string user = "anna", string password = "anna123")
        {
            return Run("type login_chr " + chr, "type login_username_form " + user, "type login_password " + password, "tap login_button");
        }
    }
}
