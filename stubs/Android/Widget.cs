// Stands in for Mono.Android's Android.Widget: text views that keep their text and hint, image
// views that keep their image, layouts with their parameters, list views that keep their adapter
// and raise item clicks, adapters, and toasts that record what they show.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using NordeRex.AndroidHost;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public enum LayoutRules
    {
        AlignParentRight = 11,
        CenterVertical = 15
    }

    public class TextView : View
    {
        string _text = "";
        IInputFilter[] _filters = new IInputFilter[0];

        public TextView(Context context) : this(context, null) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Every change, typed or set in code, passes the filters and raises AfterTextChanged.</summary>
        public string Text
        {
            get { return _text; }
            set
            {
                var text = value ?? "";
                foreach (var filter in _filters) text = filter.Filter(text);
                _text = text;
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        public InputTypes InputType { get; set; }
        public Color TextColor { get; private set; }
        public int Height { get; private set; }
        public TypefaceStyle TypefaceStyle { get; private set; }

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetTextColor(Color color) { TextColor = color; }

        public void SetHeight(int pixels) { Height = pixels; }

        /// <summary>
        /// The typeface argument is ignored; only the style is kept.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) { TypefaceStyle = style; }

        /// <summary>
        /// Null clears the filters here, where Android throws an IllegalArgumentException.
        /// </summary>
        public void SetFilters(IInputFilter[] filters) { _filters = filters ?? new IInputFilter[0]; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : this(context, null) { }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : this(context, null) { }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Shows one of: a drawable resource id, a bitmap or a drawable.</summary>
    public class ImageView : View
    {
        public enum ScaleType
        {
            FitCenter,
            FitXy
        }

        public ImageView(Context context) : this(context, null) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ImageResource { get; private set; }
        public Bitmap Bitmap { get; private set; }
        public Drawable Drawable { get; private set; }
        public ScaleType Scale { get; private set; }

        public void SetImageResource(int resId) { ImageResource = resId; Bitmap = null; Drawable = null; }

        public void SetImageBitmap(Bitmap bm) { ImageResource = 0; Bitmap = bm; Drawable = null; }

        public void SetImageDrawable(Drawable drawable) { ImageResource = 0; Bitmap = null; Drawable = drawable; }

        public void SetScaleType(ScaleType scaleType) { Scale = scaleType; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : this(context, null) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) { Gravity = gravity; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : this(context, null) { }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) { Gravity = gravity; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public List<LayoutRules> Rules { get; } = new List<LayoutRules>();

            public void AddRule(LayoutRules verb) { Rules.Add(verb); }
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : this(context, null) { }

        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : this(context, null) { }

        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            /// <summary>A cell in the given column.</summary>
            public LayoutParams(int column) : base(MatchParent, WrapContent) { Column = column; }

            public int Column { get; }
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>Rows are built from the adapter when shown; a tap on a row raises ItemClick.</summary>
    public class ListView : AdapterView
    {
        public ListView(Context context) : this(context, null) { }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public BaseAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>What a tap on a row does; false for a disabled row or when nothing listens.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            var click = ItemClick;
            // Android's PerformItemClick calls the listener even with no adapter or for a disabled
            // row; here both give false.
            if (click == null || Adapter == null || !Adapter.IsEnabled(position)) return false;
            click(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool IsEnabled(int position) => true;
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        /// <summary>Items are not Java objects here; they are read through the indexer.</summary>
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public class Toast : Java.Lang.Object
    {
        public Context Context { get; private set; }
        public string Text { get; private set; }
        public ToastLength Duration { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast { Context = context, Text = text, Duration = duration };
        }

        /// <summary>
        /// Nothing is drawn: the toast only goes to Host.ToastShown, and is dropped when no handler
        /// is set.
        /// </summary>
        public void Show() { Host.ToastShown?.Invoke(this); }
    }
}
