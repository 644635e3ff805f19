// Stands in for the device's screen and touch: one command a line (show, tap, type, item,
// refresh, choose, button, date, scan, back, network, wait), each run on the UI thread, then the
// device is left to become idle. Views are addressed by their id name in the app's Resource.Id,
// or by their parent's address and their child index; list rows as LIST[N].
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace NordeRex.AndroidHost
{
    public class DeviceConsole
    {
        readonly Device _device;
        readonly TextWriter _out;

        public DeviceConsole(Device device, TextWriter output)
        {
            _device = device;
            _out = output;
            device.Output += line => { lock (_out) _out.WriteLine(line); };
        }

        public static int Main(string[] args)
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            Host.NetworkOn = !args.Contains("--network-off"); // the device may start offline, before the app first looks
            var dll = args.FirstOrDefault(a => !a.StartsWith("--"));
            var app = Assembly.LoadFrom(Path.Combine(here, dll ?? "NordeRex.Android.dll"));
            var folder = here;
            while (folder != null && !File.Exists(Path.Combine(folder, "Properties", "AndroidManifest.xml")))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            if (folder == null) { Console.Error.WriteLine("No Properties/AndroidManifest.xml above " + here); return 1; }
            // The app's own prints go to standard error, as logcat would show them; the screen keeps standard output.
            var screen = new StreamWriter(Console.OpenStandardOutput(), new System.Text.UTF8Encoding(false)) { AutoFlush = true }; // UTF-8 in and out whatever LANG names (da_DK gave ASCII)
            Console.SetOut(Console.Error);
            var console = new DeviceConsole(new Device(app, folder), screen);
            console._device.Launch();
            console._device.WaitIdle();
            string line;
            var input = new StreamReader(Console.OpenStandardInput(), new System.Text.UTF8Encoding(false));
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
                console.Execute(line);
            return 0;
        }

        /// <summary>Runs one command line and waits until the device is idle.</summary>
        public void Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            string Arg(int i) => parts.Length > i ? parts[i] : throw new ArgumentException("usage: " + parts[0] + " needs more");
            try
            {
                switch (parts[0])
                {
                    case "show": Write(_device.Invoke(Screen)); break;
                    case "tap": _device.Invoke(() => Tap(Arg(1))); break;
                    case "type": _device.Invoke(() => Find<TextView>(Arg(1)).Text = parts.Length > 2 ? parts[2] : ""); break;
                    case "item": _device.Invoke(() => Item(Arg(1), int.Parse(Arg(2)))); break;
                    case "refresh": _device.Invoke(() => Find<PullToRefresharp.Android.Widget.ListView>(Arg(1)).PullToRefresh()); break;
                    case "choose": _device.Invoke(() => Click(int.Parse(Arg(1)))); break;
                    case "button": _device.Invoke(() => Click(Arg(1) == "positive" ? AlertDialog.ButtonPositive : AlertDialog.ButtonNegative)); break;
                    case "date": _device.Invoke(() => SetDate(DateTime.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture))); break;
                    case "scan":
                        if (!ZXing.Mobile.MobileBarcodeScanner.Read(line.Trim().Substring(4).Trim())) Write("no scan is waiting");
                        break;
                    case "back": _device.Invoke(Back); break;
                    case "network": Host.SetNetwork(Arg(1) == "on"); break;
                    case "wait": break;
                    default: Write("unknown command: " + parts[0]); return;
                }
            }
            catch (Exception e)
            {
                Write("error: " + ((e as TargetInvocationException)?.InnerException ?? e).Message);
            }
            _device.WaitIdle();
        }

        void Write(string text) { lock (_out) _out.WriteLine(text); }

        void Tap(string address)
        {
            var view = Find<View>(address);
            if (!view.PerformClick()) throw new InvalidOperationException(address + " does nothing when tapped");
        }

        void Item(string address, int position)
        {
            var list = Find<ListView>(address);
            list.PerformItemClick(Row(list, position), position, list.Adapter.GetItemId(position));
        }

        void Click(int which)
        {
            if (!(_device.TopDialog is AlertDialog dialog) || !dialog.Click(which)) throw new InvalidOperationException("no such choice in an open dialog");
        }

        void SetDate(DateTime date)
        {
            if (!(_device.TopDialog is DatePickerDialog dialog)) throw new InvalidOperationException("no date dialog is open");
            dialog.UpdateDate(date.Year, date.Month - 1, date.Day);
            dialog.Click(AlertDialog.ButtonPositive);
        }

        void Back()
        {
            var dialog = _device.TopDialog;
            if (dialog != null) dialog.Dismiss();
            else _device.Top?.Finish();
        }

        static View Row(ListView list, int position)
        {
            if (list.Adapter == null || position < 0 || position >= list.Adapter.Count) throw new ArgumentException("no row " + position);
            return list.Adapter.GetView(position, null, list);
        }

        /// <summary>The roots of what is on the screen: the open dialog, or the action bar and the content.</summary>
        (View, string)[] Roots()
        {
            var dialog = _device.TopDialog;
            if (dialog != null) return new[] { (dialog.ContentView, "screen") };
            var top = _device.Top;
            return top == null ? new (View, string)[0] : new[] { (top.ActionBar.CustomView, "actionbar"), (top.ContentView, "screen") };
        }

        T Find<T>(string address) where T : View
        {
            // LIST[N].rest addresses a view inside row N of a list.
            var bracket = address.IndexOf('[');
            if (bracket > 0)
            {
                var close = address.IndexOf(']');
                var row = Row(Find<ListView>(address.Substring(0, bracket)), int.Parse(address.Substring(bracket + 1, close - bracket - 1)));
                var rest = address.Substring(close + 1).TrimStart('.');
                var inRow = rest.Length == 0 ? row : Search(row, rest, "");
                return inRow as T ?? throw new ArgumentException("no " + typeof(T).Name + " at " + address);
            }
            foreach (var (root, name) in Roots())
                if (root != null && Search(root, address, Address(root, name)) is T found) return found;
            throw new ArgumentException("no " + typeof(T).Name + " at " + address);
        }

        View Search(View view, string address, string own)
        {
            if (view.Visibility == ViewStates.Gone) return null;
            if (own == address) return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);
                    var found = Search(child, address, Address(child, own + "." + i));
                    if (found != null) return found;
                }
            return null;
        }

        string Address(View view, string byIndex)
        {
            var name = view.Id == -1 ? null : _device.NameOf("Id", view.Id);
            return name ?? byIndex;
        }

        string Screen()
        {
            var text = new StringBuilder();
            var top = _device.Top;
            text.AppendLine("== " + (top == null ? "(no activity)" : top.GetType().Name));
            if (top?.ActionBar.CustomView != null) Describe(top.ActionBar.CustomView, "actionbar", 0, text);
            if (top?.ContentView != null) Describe(top.ContentView, "screen", 0, text);
            var dialog = _device.TopDialog;
            if (dialog != null)
            {
                text.AppendLine("-- dialog: " + Describe(dialog));
                if (dialog.ContentView != null) Describe(dialog.ContentView, "screen", 1, text);
            }
            return text.ToString().TrimEnd();
        }

        void Describe(View view, string address, int depth, StringBuilder text)
        {
            if (view.Visibility == ViewStates.Gone) return;
            var own = Address(view, address);
            text.Append(new string(' ', depth * 2)).Append(own).Append(' ').Append(view.GetType().Name);
            if (view.Visibility == ViewStates.Invisible) text.Append(" (invisible)");
            if (view is TextView textView)
            {
                text.Append(" \"").Append(textView.Text).Append('"');
                if (string.IsNullOrEmpty(textView.Text) && !string.IsNullOrEmpty(textView.Hint)) text.Append(" hint \"").Append(textView.Hint).Append('"');
            }
            if (view is ImageView image)
            {
                var shown = image.ImageResource != 0 ? _device.NameOf("Drawable", image.ImageResource)
                    : image.Bitmap != null ? (image.Bitmap.Path ?? _device.NameOf("Drawable", image.Bitmap.ResourceId))
                    : image.Drawable != null ? (image.Drawable.ResourceId != 0 ? _device.NameOf("Drawable", image.Drawable.ResourceId) : "image") : null;
                if (shown != null) text.Append(" [").Append(shown).Append(']');
            }
            text.AppendLine();
            if (view is ListView list && list.Adapter != null)
                for (var i = 0; i < list.Adapter.Count; i++)
                    Describe(Row(list, i), own + "[" + i + "]", depth + 1, text);
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    Describe(group.GetChildAt(i), own + "." + i, depth + 1, text);
        }

        /// <summary>A dialog as one line: title, message, items and buttons.</summary>
        public static string Describe(Dialog dialog)
        {
            if (!(dialog is AlertDialog alert)) return dialog.GetType().Name;
            var parts = new[] { alert.Title, alert.Message }.Where(s => !string.IsNullOrEmpty(s)).ToList();
            if (dialog is DatePickerDialog date) parts.Add(new DateTime(date.Year, date.MonthOfYear + 1, date.DayOfMonth).ToString("yyyy-MM-dd"));
            for (var i = 0; i < alert.Items.Count; i++) parts.Add(i + ": " + alert.Items[i]);
            foreach (var which in new[] { AlertDialog.ButtonPositive, AlertDialog.ButtonNegative })
                if (alert.GetButtonText(which) != null) parts.Add("[" + (which == AlertDialog.ButtonPositive ? "positive" : "negative") + ": " + alert.GetButtonText(which) + "]");
            return dialog.GetType().Name + (parts.Count > 0 ? " " + string.Join(" | ", parts) : "");
        }
    }
}
