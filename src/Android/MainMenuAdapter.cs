/*
 * Binds MainMenuActivity's item list to the menu ListView. It keeps a reference to the caller's
 * list rather than a copy, and fills one row layout per item in GetView.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Adapters;

namespace NordeRex.Android
{
    public class MainMenuAdapter : BaseAdapter<MainMenuAdapterItem>
    {
        private readonly List<MainMenuAdapterItem> _items;
        private readonly Activity _context;

        public MainMenuAdapter(Activity context, List<MainMenuAdapterItem> items)
        {
            _context = context;
            _items = items;
        }

        public override long GetItemId(int position)
        {
            // Item IDs are simply the positions.
            return position;
        }

        public override MainMenuAdapterItem this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MainMenuAdapterItem item = _items[position];

            // A recycled row still shows the previous item, so text, image and divider are set on
            // every call.
            View view = convertView;
            
            if (view == null) // otherwise create a new one
                view = _context.LayoutInflater.Inflate(Resource.Layout.MainMenuListItem, null);

            view.FindViewById<TextView>(Resource.Id.Text).Text = item.Text;
            // An image ID of 0 means no image. The image is made Invisible rather than Gone, so
            // the row keeps its space.
            if (item.ImageResourceId != 0) // it has a valid image to show
            {
                view.FindViewById<ImageView>(Resource.Id.Image).SetImageResource(item.ImageResourceId);
                view.FindViewById<ImageView>(Resource.Id.Image).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.Image).Visibility = ViewStates.Invisible;
            }

            // A textless item, such as the blank last menu entry, hides the top divider entirely.
            if (string.IsNullOrEmpty(item.Text))
            {
                view.FindViewById<ImageView>(Resource.Id.DividerTop).Visibility = ViewStates.Gone;
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.DividerTop).Visibility = ViewStates.Visible;
            }

            return view;
        }
    }
}
