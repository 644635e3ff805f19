// Stands in for PullToRefresharp: a list view that raises RefreshActivated when pulled down and
// shows it is refreshing until OnRefreshCompleted, and the ViewWrapper that holds it.
using System;
using Android.Content;
using Android.Util;

namespace PullToRefresharp.Android.Widget
{
    public class ListView : global::Android.Widget.ListView
    {
        public ListView(Context context) : this(context, null) { }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsRefreshing { get; private set; }

        public event EventHandler RefreshActivated;

        /// <summary>What pulling the list down does.</summary>
        public void PullToRefresh()
        {
            IsRefreshing = true;
            RefreshActivated?.Invoke(this, EventArgs.Empty);
        }

        public void OnRefreshCompleted() { IsRefreshing = false; }
    }
}

namespace PullToRefresharp.Android.Views
{
    public class ViewWrapper : global::Android.Views.ViewGroup
    {
        public ViewWrapper(Context context) : this(context, null) { }

        public ViewWrapper(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
