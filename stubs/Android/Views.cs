// Stands in for Mono.Android's Android.Views: views as plain objects with an id, visibility, tag,
// click event, layout parameters and a parent; view groups with their children; the layout
// inflater (which asks the host to build a layout) and the window.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using NordeRex.AndroidHost;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum GravityFlags
    {
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Bottom = 80
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) : this(context, null) { }

        public View(Context context, IAttributeSet attrs)
        {
            Context = context;
            Attributes = attrs;
        }

        public Context Context { get; }
        /// <summary>The attributes it was inflated with, if any.</summary>
        public IAttributeSet Attributes { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public object Tag { get; set; }
        public bool Clickable { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Color? BackgroundColor { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>
        /// Attaching a handler leaves Clickable unchanged here, whereas Android's
        /// setOnClickListener, which this event wraps in Mono.Android, also makes the view
        /// clickable.
        /// </summary>
        public event EventHandler Click;

        /// <summary>What a tap does: raises Click; false when no handler is attached.</summary>
        public bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        public void SetBackgroundColor(Color color) { BackgroundColor = color; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        /// <summary>There is no drawing cache to free.</summary>
        public void DestroyDrawingCache() { }

        /// <summary>This view, or the first view with the id in its subtree; null when none.</summary>
        public T FindViewById<T>(int id) where T : View => FindView(id) as T;

        /// <summary>
        /// An id of -1 matches any view that has no id here, but Android's findViewById gives null
        /// for -1 (View.NO_ID).
        /// </summary>
        internal virtual View FindView(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount { get { lock (_children) return _children.Count; } }

        public View GetChildAt(int index) { lock (_children) return index >= 0 && index < _children.Count ? _children[index] : null; }

        public virtual void AddView(View child)
        {
            // This throws InvalidOperationException where Mono.Android raises
            // Java.Lang.IllegalStateException.
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent.");
            lock (_children) _children.Add(child);
            child.Parent = this;
        }

        public void RemoveAllViews()
        {
            lock (_children)
            {
                foreach (var child in _children) child.Parent = null;
                _children.Clear();
            }
        }

        internal override View FindView(int id)
        {
            if (Id == id) return this;
            View[] children;
            lock (_children) children = _children.ToArray();
            foreach (var child in children)
            {
                var found = child.FindView(id);
                if (found != null) return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;

        public LayoutInflater(Context context) { _context = context; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds the layout through the host; attached to root when asked.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Host.Need(Host.InflateLayout, "inflate a layout")(_context, resource, root);
            if (attachToRoot && root != null)
                root.AddView(view);
            // This always returns the inflated view, whereas Android's inflate returns root when
            // root is given and attachToRoot is true.
            return view;
        }
    }

    public class Window : Java.Lang.Object
    {
        public Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Drawable drawable) { Background = drawable; }
    }
}
