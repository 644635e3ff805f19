// Stands in for the Android device: loads the app assembly, starts the activity marked
// MainLauncher and runs the activity stack (lifecycle, results, finishing) on one UI thread;
// inflates layouts and loads drawables from the app's own Resources folder, ids and names
// resolved through the app's Resource class; reads the package info from the app's manifest; and
// records toasts, dialogs and started intents. DeviceConsole is its screen and touch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace NordeRex.AndroidHost
{
    public class Device
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly List<Activity> _stack = new List<Activity>();
        readonly Dictionary<Activity, KeyValuePair<Activity, int>> _callers = new Dictionary<Activity, KeyValuePair<Activity, int>>();
        readonly HashSet<Activity> _resumed = new HashSet<Activity>();
        readonly List<Dialog> _dialogs = new List<Dialog>();
        readonly Assembly _app;
        readonly string _resourcesFolder;
        readonly Type _resourceClass;
        int _busy;

        /// <summary>Each line the device prints: toasts, dialogs, started activities and intents, errors.</summary>
        public event Action<string> Output;

        public Device(Assembly app, string appFolder)
        {
            _app = app;
            _resourcesFolder = Path.Combine(appFolder, "Resources");
            _resourceClass = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.Namespace == app.GetName().Name);
            var manifest = XDocument.Load(Path.Combine(appFolder, "Properties", "AndroidManifest.xml")).Root;
            Host.Package = new Android.Content.PM.PackageInfo
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(AndroidNs + "versionName"),
                VersionCode = (int?)manifest.Attribute(AndroidNs + "versionCode") ?? 0
            };
            // The root argument is ignored, so the inflated view is never attached to a parent,
            // unlike Android, which adds it to a given root.
            Host.InflateLayout = (context, id, root) => Inflate(context, XDocument.Load(ResourceFile("layout", "Layout", id)).Root);
            Host.LoadDrawable = LoadDrawable;
            Host.StartActivity = (from, intent, requestCode) => Post(() => Start(from as Activity, intent, requestCode));
            Host.ActivityFinished = activity => Post(() => Finished(activity));
            Host.ToastShown = toast => Print("toast: " + toast.Text);
            Host.DialogShown = dialog => { lock (_dialogs) { _dialogs.Remove(dialog); _dialogs.Add(dialog); } Print("dialog: " + DeviceConsole.Describe(dialog)); };
            Host.DialogClosed = dialog => { lock (_dialogs) _dialogs.Remove(dialog); };
            Host.UiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            Application.SynchronizationContext = new UiContext(this);
            Host.UiThread.Start();
        }

        /// <summary>The activity on top of the stack, or null.</summary>
        public Activity Top { get { lock (_stack) return _stack.LastOrDefault(); } }

        /// <summary>The dialog shown last that is still showing, or null.</summary>
        public Dialog TopDialog { get { lock (_dialogs) return _dialogs.LastOrDefault(d => d.IsShowing); } }

        public IList<Activity> Activities { get { lock (_stack) return _stack.ToList(); } }

        /// <summary>Closes every dialog and activity, as when the app is stopped.</summary>
        public void Stop()
        {
            Invoke(() =>
            {
                lock (_dialogs) foreach (var dialog in _dialogs.ToList()) dialog.Dismiss();
                foreach (var activity in Activities) activity.Finish();
            });
            WaitIdle();
        }

        /// <summary>Starts the app: the activity marked MainLauncher.</summary>
        public void Launch()
        {
            var main = _app.GetTypes().Single(t => t.GetCustomAttributes<ActivityAttribute>(false).Any(a => a.MainLauncher));
            Post(() => Start(null, new Intent(Application.Context, main), -1));
        }

        public void Post(Action action) => _queue.Add(action);

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error.Message, error);
        }

        public T Invoke<T>(Func<T> function)
        {
            var result = default(T);
            Invoke(() => { result = function(); });
            return result;
        }

        /// <summary>
        /// Waits until the UI thread has nothing to do, no progress dialog shows and no animation
        /// list (the sync icon) runs, for a quarter of a second in a row (at most the timeout).
        /// </summary>
        public bool WaitIdle(int timeoutMs = 60000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            var quiet = 0;
            while (DateTime.Now < end)
            {
                Thread.Sleep(25);
                quiet = Busy() ? 0 : quiet + 25;
                if (quiet >= 250) return true;
            }
            return false;
        }

        bool Busy()
        {
            if (_queue.Count > 0 || _busy != 0) return true;
            lock (_dialogs) if (_dialogs.Any(d => d.IsShowing && d is ProgressDialog)) return true;
            lock (Animations) return Animations.Any(a => a.IsRunning);
        }

        /// <summary>Every animation list the device has loaded; a running one keeps it busy.</summary>
        static readonly List<AnimationDrawable> Animations = new List<AnimationDrawable>();

        void Print(string line) => Output?.Invoke(line);

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Application.SynchronizationContext);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref _busy, 1);
                try { action(); }
                catch (Exception e) { Print("error: " + (e.InnerException ?? e)); }
                finally { Interlocked.Exchange(ref _busy, 0); }
            }
        }

        void Start(Activity from, Intent intent, int requestCode)
        {
            // An intent without an activity class is only printed; Android would open an app that
            // handles it or throw ActivityNotFoundException.
            if (intent.Component == null)
            {
                Print("intent: " + intent);
                return;
            }
            Print("start: " + intent.Component.Name + (requestCode >= 0 ? " for result " + requestCode : ""));
            var top = Top;
            // The covered activity gets only OnPause; Android would also stop it once the new one
            // shows.
            if (top != null && _resumed.Remove(top)) top.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            lock (_stack) _stack.Add(activity);
            if (requestCode >= 0 && from != null) _callers[activity] = new KeyValuePair<Activity, int>(from, requestCode);
            activity.PerformCreate(null);
            if (!activity.IsFinishing && Top == activity && _resumed.Add(activity)) activity.PerformResume();
        }

        void Finished(Activity activity)
        {
            bool wasTop;
            lock (_stack)
            {
                wasTop = _stack.LastOrDefault() == activity;
                if (!_stack.Remove(activity)) return;
            }
            if (_resumed.Remove(activity)) activity.PerformPause();
            Print("finish: " + activity.GetType().Name);
            if (_callers.TryGetValue(activity, out var caller))
            {
                _callers.Remove(activity);
                if (_stack.Contains(caller.Key)) caller.Key.PerformActivityResult(caller.Value, activity.ResultCode, activity.ResultData);
            }
            var top = Top;
            if (wasTop && top != null && !top.IsFinishing && _resumed.Add(top)) top.PerformResume();
        }

        /// <summary>The name of a resource id in the app's Resource class (e.g. "Id"), or null.</summary>
        public string NameOf(string kind, int id)
        {
            var fields = _resourceClass.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static);
            return fields?.FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name;
        }

        public int IdOf(string kind, string name)
        {
            var field = _resourceClass.GetNestedType(kind)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null) throw new KeyNotFoundException("No resource " + kind + "." + name);
            return (int)field.GetValue(null);
        }

        /// <summary>The file of a layout or drawable id; a missing one is an error.</summary>
        string ResourceFile(string folder, string kind, int id)
        {
            var name = NameOf(kind, id) ?? throw new KeyNotFoundException(kind + " id " + id + " is not in the app's Resource class");
            var dir = Path.Combine(_resourcesFolder, folder);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            return file ?? throw new FileNotFoundException("Missing resource " + folder + "/" + name);
        }

        Drawable LoadDrawable(Context context, int id)
        {
            var file = ResourceFile("drawable", "Drawable", id);
            // A bitmap file gives a bare Drawable that holds only its id; Android decodes the
            // image.
            if (!file.EndsWith(".xml")) return new Drawable { ResourceId = id };
            var root = XDocument.Load(file).Root;
            // Of XML drawables only animation lists are read; shapes, selectors and the rest come
            // back as bare Drawables, which Android would build out.
            if (root.Name.LocalName != "animation-list") return new Drawable { ResourceId = id };
            var animation = new AnimationDrawable { ResourceId = id };
            foreach (var item in root.Elements("item"))
                animation.AddFrame(LoadDrawable(context, IdOf("Drawable", ((string)item.Attribute(AndroidNs + "drawable")).Split('/').Last())), (int?)item.Attribute(AndroidNs + "duration") ?? 0);
            lock (Animations) Animations.Add(animation);
            return animation;
        }

        View Inflate(Context context, XElement element)
        {
            var type = ViewType(element.Name.LocalName);
            var attributes = new Attributes(element);
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                ? Activator.CreateInstance(type, context, attributes)
                : Activator.CreateInstance(type, context));
            // Only id, text and a vertical orientation are set from the element here; any other
            // attribute takes effect only if the view's constructor reads it from the Attributes
            // it is given, while Android's inflater lets every view apply all its attributes.
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null) view.Id = IdOf("Id", id.Split('/').Last());
            if (view is Android.Widget.TextView text)
            {
                var value = (string)element.Attribute(AndroidNs + "text");
                if (value != null) text.Text = value;
            }
            if (view is Android.Widget.LinearLayout linear && (string)element.Attribute(AndroidNs + "orientation") == "vertical")
                linear.Orientation = Android.Widget.Orientation.Vertical;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Inflate(context, child));
            return view;
        }

        Type ViewType(string tag)
        {
            // The lookup ignores case and tries Android.Widget before Android.Views, first in the
            // app and then in the stub assembly, while Android's inflater matches class names
            // exactly.
            var names = tag.Contains('.') ? new[] { tag } : new[] { "Android.Widget." + tag, "Android.Views." + tag };
            foreach (var assembly in new[] { _app, typeof(View).Assembly })
                foreach (var name in names)
                {
                    var type = assembly.GetType(name, false, true);
                    if (type != null) return type;
                }
            throw new TypeLoadException("No view class for layout tag " + tag);
        }

        /// <summary>The attributes of a layout element.</summary>
        class Attributes : IAttributeSet
        {
            public Attributes(XElement element) { Element = element; }

            public XElement Element { get; }
        }

        /// <summary>Application.SynchronizationContext: posts to the UI thread.</summary>
        class UiContext : SynchronizationContext
        {
            readonly Device _device;

            public UiContext(Device device) { _device = device; }

            public override void Post(SendOrPostCallback d, object state) => _device.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == Host.UiThread) d(state);
                else _device.Invoke(() => d(state));
            }
        }
    }
}
