/*
 * Flattens titled groups of farm tasks into one list for an Android list view, with each title
 * string becoming a header row ahead of its tasks. Rows are told apart by runtime type: strings
 * are separator rows, which are disabled and use their own layout, and anything else is cast to
 * FarmTask. Callers build the content with Clear and AddSection. ShowAssignedUser and SetUsers
 * control the assigned-user text, and GetTask maps a tapped position back to its task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using NordeRex.Core.Shared;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Android.Adapters
{
    public class TaskListSectionListAdapter : BaseAdapter
    {
        private const int ITEM_VIEW_TYPE_TASK = 0;
        private const int ITEM_VIEW_TYPE_SEPARATOR = 1;
        private const int ITEM_VIEW_TYPE_COUNT = 2;

        /// <summary>
        /// Section titles and tasks interleaved in display order; any entry that is not a string is
        /// treated as a FarmTask.
        /// </summary>
        private List<object> _items;
        private readonly Activity _context;
        private bool _showAssignedUser;
        private List<User> _users = new List<User>();

        public TaskListSectionListAdapter(Activity context)
        {
            _context = context;
            _items = new List<object>();
        }

        public void AddSection(string title, List<FarmTask> items)
        {
            // The title goes before its tasks, so AddSection("A", two tasks) on an empty list
            // gives a header at 0 and tasks at 1 and 2.
            _items.Add(title);
            _items.AddRange(items);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they shift whenever sections are added or cleared.
            return position;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public override int ViewTypeCount
        {
            // Must equal the number of distinct values GetItemViewType returns, so the list
            // recycles header and task views separately.
            get { return ITEM_VIEW_TYPE_COUNT; }
        }

        public override int GetItemViewType(int position)
        {
            var item = _items[position];

            if (item is string)
                return ITEM_VIEW_TYPE_SEPARATOR;

            return ITEM_VIEW_TYPE_TASK;
        }

        public override bool IsEnabled(int position)
        {
            return (GetItemViewType(position) != ITEM_VIEW_TYPE_SEPARATOR);
        }

        public void ShowAssignedUser(bool showAssignedUser)
        {
            _showAssignedUser = showAssignedUser;
        }

        public void SetUsers(List<User> users)
        {
            _users = users;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int viewType = GetItemViewType(position);
            var item = _items[position];

            // Inflates only when there is no recycled view; a recycled one already has the layout
            // for this view type.
            if (convertView == null)
                convertView = _context.LayoutInflater.Inflate(viewType == ITEM_VIEW_TYPE_SEPARATOR ? Resource.Layout.task_separator : Resource.Layout.task_list_item_single, parent, false);

            if (viewType == ITEM_VIEW_TYPE_SEPARATOR)
            {
                convertView.FindViewById<TextView>(Resource.Id.title).Text = (string)item;
            }
            else
            {
                FarmTask task = (FarmTask)item;
                convertView.FindViewById<TextView>(Resource.Id.taskTitle).Text = task.Title;
                convertView.FindViewById<TextView>(Resource.Id.taskLocation).Text = task.Location;

                string userName = string.Empty;
                // The name is looked up only when enabled; SingleOrDefault throws if two users
                // share the UserID.
                if (_showAssignedUser)
                {
                    var user = _users.SingleOrDefault(u => u.UserID == task.AssignedToUserID);
                    if (user != null)
                        userName = user.Name;
                }
                // Always set, even to empty, so a recycled row never keeps a previous task's user
                // name.
                convertView.FindViewById<TextView>(Resource.Id.taskAssignedUser).Text = userName;
            }

            return convertView;
        }

        public FarmTask GetTask(int position)
        {
            int viewType = GetItemViewType(position);
            // Header rows have no task, so callers get null for them.
            if (viewType == ITEM_VIEW_TYPE_SEPARATOR)
                return null;

            return (FarmTask)this._items[position];
        }
    }
}
