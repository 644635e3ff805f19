// Stands in for the Android device itself: the hooks through which the host (the activity stack,
// the layout inflater, the screen and its console) drives the Mono.Android stand-in. The objects in
// the other files keep their own state and call these hooks only for what a device would do.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace NordeRex.AndroidHost
{
    public static class Host
    {
        /// <summary>Builds the view tree of a layout id (from the app's Resources/layout files).</summary>
        public static Func<Context, int, ViewGroup, View> InflateLayout;
        /// <summary>Loads a drawable id (from the app's Resources/drawable files).</summary>
        public static Func<Context, int, Drawable> LoadDrawable;
        /// <summary>Starts the activity an intent names; the request code is -1 without a result.</summary>
        public static Action<Context, Intent, int> StartActivity;
        /// <summary>Told when an activity finishes, so the host can pop it and hand back its result.</summary>
        public static Action<Activity> ActivityFinished;
        /// <summary>Told when a toast or a dialog is shown, and when a dialog goes away.</summary>
        public static Action<Toast> ToastShown;
        public static Action<Dialog> DialogShown;
        public static Action<Dialog> DialogClosed;

        /// <summary>The UI thread; null until the host runs one, and then everything runs inline.</summary>
        public static Thread UiThread;
        /// <summary>What PackageManager reports for the app (the host reads it from the manifest).</summary>
        public static PackageInfo Package = new PackageInfo();
        /// <summary>Whether the device has a network; see SetNetwork.</summary>
        public static bool NetworkOn = true;

        static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        public static void RunOnUiThread(Action action)
        {
            if (UiThread == null || Thread.CurrentThread == UiThread)
                action();
            else
                Application.SynchronizationContext.Post(_ => action(), null);
        }

        internal static void Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers) Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (Receivers)
                if (Receivers.RemoveAll(r => r.Key == receiver) == 0)
                    throw new ArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Delivers an intent to every registered receiver whose filter has its action.</summary>
        public static void Broadcast(Intent intent)
        {
            List<KeyValuePair<BroadcastReceiver, IntentFilter>> matching;
            lock (Receivers) matching = Receivers.FindAll(r => r.Value.HasAction(intent.Action));
            foreach (var r in matching)
                RunOnUiThread(() => r.Key.OnReceive(Application.Context, intent));
        }

        /// <summary>Turns the network on or off and tells the receivers, as Android does.</summary>
        public static void SetNetwork(bool on)
        {
            NetworkOn = on;
            Broadcast(new Intent("android.net.conn.CONNECTIVITY_CHANGE"));
        }

        internal static T Need<T>(T hook, string what) where T : class
        {
            return hook ?? throw new InvalidOperationException("No Android host is running to " + what);
        }
    }
}
