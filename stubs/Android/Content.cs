// Stands in for Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res and
// Android.OS: contexts, intents with their extras, broadcast receivers, package info, resources
// and bundles, as plain objects that keep their state.
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Util;
using NordeRex.AndroidHost;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        Res.Resources _resources;

        public Res.Resources Resources => _resources ?? (_resources = new Res.Resources(this));

        public PM.PackageManager PackageManager => new PM.PackageManager();

        public string PackageName => Host.Package.PackageName;

        /// <summary>"connectivity" gives the ConnectivityManager; other services are not held.</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            return name == "connectivity" ? new Android.Net.ConnectivityManager() : null;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Host.Register(receiver, filter);
            return null;
        }

        /// <summary>Throws for a receiver that is not registered, as Android does.</summary>
        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Host.Unregister(receiver);
        }

        public void StartActivity(Intent intent)
        {
            Host.Need(Host.StartActivity, "start an activity")(this, intent, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri data) { Action = action; Data = data; }

        /// <summary>An explicit intent for the activity type; the context is the one that sends it.</summary>
        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        /// <summary>The activity class this intent starts, or null for an action intent.</summary>
        public Type Component { get; set; }
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();

        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }

        // A value stored under another type reads as the default, as on Android.
        public int GetIntExtra(string name, int defaultValue) => Extras.Get(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => Extras.Get(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => Extras.Get(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Get(name, defaultValue);
        public string GetStringExtra(string name) => Extras.Get<string>(name, null);

        public override string ToString()
        {
            return "Intent(" + (Component != null ? Component.Name : Action) + (Data != null ? " " + Data : "") + Extras + ")";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter(string action) { _actions.Add(action); }

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Which: the item index, or -1 for the positive and -2 for the negative button.</summary>
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's own package (the host reads it from the manifest); others are unknown.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != Host.Package.PackageName)
                throw new ArgumentException("Package not found: " + packageName);
            return Host.Package;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        readonly Context _context;

        public Resources(Context context) { _context = context; }

        /// <summary>A medium-density screen: one pixel a dip.</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 1f };

        public Drawable GetDrawable(int id)
        {
            return Host.Need(Host.LoadDrawable, "load a drawable")(_context, id);
        }
    }
}

namespace Android.OS
{
    /// <summary>Named values, as activities' saved state and intents' extras hold them.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Put(string key, object value) { lock (_values) _values[key] = value; }

        public T Get<T>(string key, T defaultValue)
        {
            lock (_values) return _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            lock (_values) foreach (var kv in _values) parts.Add(kv.Key + "=" + kv.Value);
            return parts.Count == 0 ? "" : " {" + string.Join(", ", parts) + "}";
        }
    }
}
