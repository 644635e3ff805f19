// Stands in for Mono.Android's Android.App: activities (their lifecycle methods, content view,
// intent, result and action bar), the application, and dialogs that record what they show. The
// host calls the Perform* methods to run an activity's lifecycle.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using NordeRex.AndroidHost;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : Context
    {
        /// <summary>The application's context, for views and toasts outside an activity.</summary>
        public static Context Context { get; set; } = new Application();

        /// <summary>Posts to the UI thread once the host runs one (until then, to the thread pool).</summary>
        public static SynchronizationContext SynchronizationContext { get; set; } = new SynchronizationContext();
    }

    public class Activity : Context
    {
        ActionBar _actionBar;
        int _finished;

        public Intent Intent { get; set; } = new Intent();
        /// <summary>
        /// The action bar is made on first use and is never null here, whereas Android gives null
        /// when the activity's theme has no action bar.
        /// </summary>
        public ActionBar ActionBar => _actionBar ?? (_actionBar = new ActionBar(this));
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public View ContentView { get; private set; }
        public bool IsFinishing => _finished != 0;
        public Result ResultCode { get; private set; } = Result.Canceled;
        public Intent ResultData { get; private set; }
        /// <summary>The animations of the last OverridePendingTransition.</summary>
        public int EnterAnimation { get; private set; }
        public int ExitAnimation { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>
        /// Each Perform method calls just its one lifecycle method; Android's activities also get
        /// onStart, onStop and onDestroy, which this stub neither declares nor calls.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

        public void SetContentView(View view) { ContentView = view; }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Host.Need(Host.StartActivity, "start an activity")(this, intent, requestCode);
        }

        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        /// <summary>Marks the activity finishing and tells the host, once.</summary>
        public virtual void Finish()
        {
            if (Interlocked.Exchange(ref _finished, 1) == 0)
                Host.ActivityFinished?.Invoke(this);
        }

        /// <summary>
        /// The two ids are only kept so they can be checked; no animation plays, unlike Android,
        /// which runs them on the next transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { EnterAnimation = enterAnim; ExitAnimation = exitAnim; }

        /// <summary>Runs at once on the UI thread, else is posted to it.</summary>
        public void RunOnUiThread(Action action) => Host.RunOnUiThread(action);
    }

    /// <summary>An activity whose content is a list view, until it sets another.</summary>
    public class ListActivity : Activity
    {
        ListView _listView;

        public ListView ListView
        {
            // Reading the list view does not make it the content; only the ListAdapter setter
            // does, and only when no content is set yet, whereas Android's ListActivity sets up
            // its list content on the first access of either.
            get
            {
                if (_listView == null)
                {
                    _listView = new ListView(this);
                    _listView.ItemClick += (s, e) => OnListItemClick(_listView, e.View, e.Position, e.Id);
                }
                return _listView;
            }
        }

        public BaseAdapter ListAdapter
        {
            get { return ListView.Adapter; }
            set
            {
                if (ContentView == null) SetContentView(ListView);
                ListView.Adapter = value;
            }
        }

        protected virtual void OnListItemClick(ListView l, View v, int position, long id) { }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _activity;

        public ActionBar(Activity activity) { _activity = activity; }

        public View CustomView { get; private set; }
        public bool DisplayShowTitle { get; private set; } = true;
        public bool DisplayUseLogo { get; private set; }
        public bool DisplayShowCustom { get; private set; }
        public bool DisplayHomeAsUp { get; private set; }
        public bool HomeButtonEnabled { get; private set; }
        public bool DisplayShowHome { get; private set; } = true;

        public void SetDisplayShowTitleEnabled(bool showTitle) { DisplayShowTitle = showTitle; }
        public void SetDisplayUseLogoEnabled(bool useLogo) { DisplayUseLogo = useLogo; }
        public void SetDisplayShowCustomEnabled(bool showCustom) { DisplayShowCustom = showCustom; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { DisplayHomeAsUp = showHomeAsUp; }
        public void SetHomeButtonEnabled(bool enabled) { HomeButtonEnabled = enabled; }
        public void SetDisplayShowHomeEnabled(bool showHome) { DisplayShowHome = showHome; }

        public void SetCustomView(int resId) { CustomView = _activity.LayoutInflater.Inflate(resId, null); }
    }

    public class Dialog : Java.Lang.Object
    {
        int _created;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public Window Window { get; } = new Window();
        public View ContentView { get; private set; }
        public bool IsShowing { get; private set; }
        public bool CanceledOnTouchOutside { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        /// <summary>OnCreate runs on the first Show.</summary>
        public void Show()
        {
            if (Interlocked.Exchange(ref _created, 1) == 0) OnCreate(null);
            IsShowing = true;
            Host.DialogShown?.Invoke(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Host.DialogClosed?.Invoke(this);
        }

        /// <summary>
        /// The feature id is ignored and the window is left as it is, yet the call gives true;
        /// Android gives true only when the feature is supported and turned on.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;

        public void SetContentView(int layoutResID) { ContentView = new LayoutInflater(Context).Inflate(layoutResID, null); }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void SetCanceledOnTouchOutside(bool cancel) { CanceledOnTouchOutside = cancel; }
    }

    /// <summary>A title, a message, a list of items and buttons; Click is what a tap on them does.</summary>
    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        readonly Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> _buttons = new Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
        EventHandler<DialogClickEventArgs> _itemsHandler;

        public AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public IList<string> Items { get; private set; } = new string[0];

        public void SetTitle(string title) { Title = title; }

        public void SetMessage(string message) { Message = message; }

        /// <summary>The text of ButtonPositive or ButtonNegative; null when the dialog has none.</summary>
        public string GetButtonText(int which) => _buttons.TryGetValue(which, out var b) ? b.Key : null;

        internal void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons[which] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
        }

        internal void SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { Items = items; _itemsHandler = handler; }

        /// <summary>Taps an item (0 and up) or a button, then closes; false when there is no such one.</summary>
        public bool Click(int which)
        {
            EventHandler<DialogClickEventArgs> handler;
            if (which >= 0 && which < Items.Count) handler = _itemsHandler;
            else if (_buttons.TryGetValue(which, out var button)) handler = button.Value;
            else return false;
            handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(ButtonPositive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(ButtonNegative, text, handler); return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _dialog.SetItems(items, handler); return this; }

            /// <summary>
            /// Each Create gives back the one dialog the builder has filled since it was made, so
            /// two calls yield the same object; Android builds a new dialog on each call.
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; private set; }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }
    }

    /// <summary>Holds a date (months from zero, as on Android); its positive button sets it.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            UpdateDate(year, monthOfYear, dayOfMonth);
            SetButton(ButtonPositive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(Year, MonthOfYear, DayOfMonth)));
            SetButton(ButtonNegative, "Cancel", null);
        }

        public int Year { get; private set; }
        public int MonthOfYear { get; private set; }
        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }

            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }
}
