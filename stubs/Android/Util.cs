// Stands in for Mono.Android's small namespaces: Android.Util (the log, dimensions, attribute
// sets), Android.Runtime (the resource id manager), Android.Net (connectivity, URIs) and
// Android.Text (input types and filters, text change events).
using System;
using NordeRex.AndroidHost;

namespace Android.Util
{
    /// <summary>Writes to standard error, where logcat would show it.</summary>
    public static class Log
    {
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine("{0}/{1}: {2}", level, tag, msg);
            return 0;
        }
    }

    /// <summary>The attributes a view is inflated with; the host's inflater supplies them.</summary>
    public interface IAttributeSet
    {
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Dip ? value * metrics.Density : value;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Called from the static constructors of the app's Resource classes. Android copies the
        /// app's ids into its libraries' Resource classes here; the app's Resource.UpdateIdValues
        /// does that copy itself, so there is nothing more to do.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null while the device has no network.</summary>
        public NetworkInfo ActiveNetworkInfo => Host.NetworkOn ? new NetworkInfo { IsConnected = true } : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; set; }
    }

    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        TextFlagNoSuggestions = 0x80000
    }

    /// <summary>Applied to every text a view is given; returns the text to keep.</summary>
    public interface IInputFilter
    {
        string Filter(string text);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }

        public int Max { get; }

        public string Filter(string text) => text != null && text.Length > Max ? text.Substring(0, Max) : text;
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
    }
}
