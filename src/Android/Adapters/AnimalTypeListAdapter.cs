/*
 * Adapters that turn in-memory lists into Android list rows, plus a small menu item type. Each
 * adapter reports its list's size as Count and the row position as the item id. In GetView each
 * adapter reuses the row view Android passes back, inflates a layout only when there is none, and
 * then writes the item's text and images into it. The two section adapters keep titles and entries
 * in one flat object list, in the order AddSection was called: a string is a header row and
 * anything else is an entry row. Row state beyond the item itself, such as the bold current farm
 * or the diagnose id tagged on a button, is written on every bind, so a recycled row shows the
 * item now at its position.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Helpers;
using NordeRex.Android.ViewModels;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android.Adapters
{
	
	/// <summary>
	/// Holds the caller's list, not a copy, and Count and rows read it on every call.
	/// </summary>
	public class AnimalTypeListAdapter : BaseAdapter<AnimalType>
	{
		readonly List<AnimalType> _items;
		readonly Activity _context;

		public AnimalTypeListAdapter (Activity context, List<AnimalType> items)
		{
			_context = context;
			_items = items;
		}

		/// <summary>
		/// The position doubles as the id, so an id no longer points to the same item after items
		/// are inserted or removed.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		public override AnimalType this[int position]
		{
			get { return _items[position]; }
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			AnimalType item = _items [position];

			View view = convertView;
			// Inflating with a null root ignores the layout_ attributes on the layout's root view,
			// and a recycled row is reused as it is.
			if (view == null)
				view = _context.LayoutInflater.Inflate (Resource.Layout.listSmallTextWithImageItem, null);

			view.FindViewById<TextView> (Resource.Id.smallTextWithImageView).Text = item.DisplayName;
			Bitmap bm = AnimalTypeHelper.GetIcon (item);
			// With no icon the image is cleared, so a recycled row does not keep the previous item's.
			view.FindViewById<ImageView> (Resource.Id.smallTextWithImageImageView).SetImageBitmap (bm);
			return view;
		}
	}

    /// <summary>
    /// Each row shows the diagnose name from Value, and the Key is the diagnose id handed to the
    /// details screen.
    /// </summary>
    public class DiagnoseListAdapter : BaseAdapter<KeyValuePair<int, string>>
	{
		readonly List<KeyValuePair<int, string>> _items;
		readonly Activity _context;

		public DiagnoseListAdapter (Activity context, List<KeyValuePair<int, string>> items)
		{
			_context = context;
			_items = items;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override KeyValuePair<int, string> this[int position]
		{
			get { return _items[position]; }
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			KeyValuePair<int, string> item = _items [position];

			View view = convertView;
			// The button gets its one handler when the row is made; each bind only tags it with the
			// row's diagnose, so a recycled row opens the details of the item it shows now.
			if (view == null) {
				view = _context.LayoutInflater.Inflate (Resource.Layout.listTextWithButtonAndImageItem, null);
				// The tag is read at click time, so it holds the key written by the latest bind,
				// and the cast back to int relies on every bind storing an int Key.
				view.FindViewById<ImageView> (Resource.Id.showDiagnoseDetailsBtn).Click += (sender, args) => ShowDetails((int)((View)sender).Tag);
			}

			view.FindViewById<TextView> (Resource.Id.diagnoseListNameEntry).Text = item.Value;
			view.FindViewById<ImageView> (Resource.Id.showDiagnoseDetailsBtn).Tag = item.Key;

			return view;
		}

		/// <summary>
		/// Starts DiagnoseActivity from the adapter's Activity and passes the id as the int extra
		/// named "DiagnoseId".
		/// </summary>
		private void ShowDetails (int diagnoseId)
		{
			Intent intent = new Intent (_context, typeof(DiagnoseActivity));
			intent.PutExtra ("DiagnoseId", diagnoseId);
			_context.StartActivity (intent);
		}
	}

    public class FarmListAdapter : BaseAdapter<KeyValuePair<int, string>>
    {
        readonly List<KeyValuePair<int, string>> _items;
        readonly Activity _context;
		/// <summary>
		/// -1 marks no current farm, so no row is bold unless a farm's key is itself -1.
		/// </summary>
		private int _currentFarmID = -1;

        public FarmListAdapter(Activity context, List<KeyValuePair<int, string>> items)
        {
            _context = context;
            _items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override KeyValuePair<int, string> this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            KeyValuePair<int, string> item = _items[position];

            View view = convertView;
            if (view == null)
                view = _context.LayoutInflater.Inflate(Resource.Layout.listTextItemFarmList, null);

			TextView nameTextView = view.FindViewById<TextView> (Resource.Id.farmListNameEntry);
			nameTextView.Text = item.Value;
			// The style is set or reset on every bind, so a recycled row that showed the current
			// farm goes back to normal for other farms.
			nameTextView.SetTypeface (null, _currentFarmID == item.Key ? TypefaceStyle.Bold : TypefaceStyle.Normal);

            return view;
        }

		/// <summary>
		/// Only stores the id, so rows already on screen keep their style until they are bound
		/// again, for example after NotifyDataSetChanged.
		/// </summary>
		public void SetCurrentFarm(int farmID)
		{
			_currentFarmID = farmID;
		}
    }

    public class HallListAdapter : BaseAdapter<Hall>
    {
        readonly List<Hall> _items;
        readonly Activity _context;

        public HallListAdapter(Activity context, List<Hall> items)
        {
            _context = context;
            _items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Hall this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Hall item = _items[position];

            View view = convertView;
            if (view == null)
                view = _context.LayoutInflater.Inflate(Resource.Layout.listHallItem, null);

            string hallText = "";
            // A hall named "[ALL]" stands for all halls: it shows the localized "All" text instead
            // of its name and is never shortened.
            if (item.Name == "[ALL]")
            {
                hallText = LanguageHelper.SharedHelper.GetText("All");
            }
            else
            {
                // Name and description are joined as "Name - Description", and a null or empty
                // description shows the name alone.
                if (!string.IsNullOrEmpty(item.Description))
                {
                    hallText = string.Format("{0} - {1}", item.Name, item.Description);
                }
                else
                {
                    hallText = item.Name;
                }

                // Text over 30 characters keeps its first 30 and gets "...", so a 42-character
                // text becomes 33 characters long.
                if (hallText.Length > 30)
                {
                    hallText = hallText.Remove(30) + "...";
                }
            }

            // The due counter is blank for zero or fewer due items instead of showing 0.
            string dueItemsText = item.DueItems > 0 ? item.DueItems.ToString () : "";

            // Both texts are written on every bind, so a recycled row never keeps the previous
            // hall's values.
            view.FindViewById<TextView>(Resource.Id.hallNameEntry).Text = hallText;
			view.FindViewById<TextView>(Resource.Id.hallDueItemsEntry).Text = dueItemsText;

            return view;
        }
    }

    /// <summary>
    /// A read-only log made of sections, each a title row followed by treatment, termination or
    /// death entries, which are shown through LogViewModel.
    /// </summary>
    public class LogListSectionListAdapter : BaseAdapter
    {
		const int ITEM_VIEW_TYPE_TREATMENT = 0;
		const int ITEM_VIEW_TYPE_SEPARATOR = 1;
		const int ITEM_VIEW_TYPE_COUNT = 2;

		/// <summary>
		/// Titles are strings and entries are BaseEntity objects in one list, so a row position
		/// indexes it directly.
		/// </summary>
		private List<object> _items;
        private readonly Activity _context;

        public LogListSectionListAdapter(Activity context)
        {
            _context = context;
            _items = new List<object>();
        }

        /// <summary>
        /// Appends the title and then its entries, so sections show in the order they were added,
        /// and an empty list gives a header with no rows below it.
        /// </summary>
        public void AddSection(string title, List<BaseEntity> items)
        {
        	_items.Add(title);
			_items.AddRange(items);
        }

        public override Java.Lang.Object GetItem(int position)
        {
			// Returns null for every position, and entries are reached through GetLogViewModel
			// instead.
			return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

		public void Clear ()
		{
			// Removes all sections and titles together, so the list stays empty until sections are
			// added again.
			_items.Clear ();
		}

		// ViewTypeCount is called before BaseAdapter.NotifyDataSetChanged().
    	// It is important that there are no changes made to the "views"-lists in this class before a call to BaseAdapter.NotifyDataSetChanged().
    	//	This results in the ViewTypeCount and List<view> being out of sync, and raises an ArrayIndexOutOfBounds exception
        public override int ViewTypeCount
        {
        	get { return ITEM_VIEW_TYPE_COUNT; }
		}

		public override int GetItemViewType (int position)
		{
			// Any string is a header, and every other object, including an entity of a type the
			// mapping does not know, is an entry row.
			return _items [position] is String ? ITEM_VIEW_TYPE_SEPARATOR : ITEM_VIEW_TYPE_TREATMENT;
		}

		public override bool IsEnabled (int position)
		{
			// Every row, header or entry, is disabled, so the log shows entries without item
			// clicks.
			return false;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			int viewType = GetItemViewType (position);
			object item = _items [position];
			// The layout is picked by view type only when nothing is recycled, and Android hands
			// back a view of the same type, so a header view is never bound as a log row.
			// Inflating against parent without attaching it keeps the root's layout parameters.
			if (convertView == null)
				convertView = _context.LayoutInflater.Inflate(
						viewType == ITEM_VIEW_TYPE_SEPARATOR ? Resource.Layout.listSectionHeaderItem : Resource.Layout.listLogItem,
						parent, false
					);

			if (viewType == ITEM_VIEW_TYPE_SEPARATOR) {
				convertView.FindViewById<TextView>(Resource.Id.sectionHeader).Text = item as string;
			} else {
				// For an entity type the mapping does not know, this is null and the row is left
				// as it was inflated or recycled.
				LogViewModel logViewModel = GetLogViewModel(position);
				// The date is always written. The gender image is shown only for a gender id above
				// 0 and is cleared otherwise, so a recycled row loses an earlier icon.
				if (logViewModel != null) {
					// Date:
					convertView.FindViewById<TextView>(Resource.Id.itemDateTextView).Text =
							NordeRex.Android.Helpers.UIHelper.DateAndTimeToString(logViewModel.When);

					// Location:
					if (logViewModel.Location != null) {
						convertView.FindViewById<TextView>(Resource.Id.itemLocationTextView).Text =
								LocationHelper.GetLocationString(logViewModel.Location, logViewModel.AnimalCount);
					}

					// Diagnose & StepText
					Diagnose diagnose = Diagnose.GetDiagnose(logViewModel.DiagnoseId);
					// An unknown diagnose id clears the text. With steps text, diagnose "X" and
					// steps "S" read "X (S)", and without it they read "X" alone.
					if (diagnose != null) {
						string diagnoseStepText = string.IsNullOrEmpty(logViewModel.StepsText) ?
								diagnose.Name : string.Format("{0} ({1})", diagnose.Name, logViewModel.StepsText);
						convertView.FindViewById<TextView>(Resource.Id.itemDiagnoseTextView).Text = diagnoseStepText;
					} else {
						convertView.FindViewById<TextView>(Resource.Id.itemDiagnoseTextView).Text = "";
					}

					// Gender:
					if (logViewModel.GenderId > 0)
						convertView.FindViewById<ImageView> (Resource.Id.itemGenderImageView).SetImageResource(
								GenderHelper.GetAnimalGenderImageResourceId(logViewModel.GenderId)
						);
					else
						convertView.FindViewById<ImageView> (Resource.Id.itemGenderImageView).SetImageDrawable(null);
				}
			}
			return convertView;
		}

		/// <summary>
		/// Returns null for header positions, and for entries it builds a new LogViewModel on each
		/// call with the same values GetView shows.
		/// </summary>
		public LogViewModel GetLogViewModel (int position) {
			if (GetItemViewType (position) == ITEM_VIEW_TYPE_SEPARATOR)
				return null;
			return BaseEntityToViewModel (_items [position]);
		}

		/// <summary>
		/// Maps each entity type to the fields of a log row, and the last argument is the animal
		/// count shown with the location.
		/// </summary>
		private static LogViewModel BaseEntityToViewModel (Object baseEntity)
		{
			if (baseEntity is Treatment) {
				Treatment treatment = baseEntity as Treatment;
				DateTime? treatmentSortByDate = treatment.TreatmentEndedOn;
				string treatmentStepsText = null;
				// A treatment with no end date, or one equal to DateTime.MinValue, is dated by its
				// last step and shows its step status. A treatment with an end date shows that
				// date and no steps text.
				if (!treatmentSortByDate.HasValue || (treatmentSortByDate == DateTime.MinValue)) {
					treatmentSortByDate = treatment.LastTreatmentStepDateTime ();
					treatmentStepsText = treatment.StepStatusString ();
				}
				// A treatment counts as one animal, and a missing gender becomes 0, which GetView
				// shows as no gender image.
				return new LogViewModel (
						treatment.DiagnoseID,
						treatment.AnimalGenderID ?? 0,
						Location.GetLocation (treatment.HallID, treatment.CageRangeID, treatment.CageNumber),
						treatmentSortByDate,
						treatmentStepsText,
						1
					);
			} else if (baseEntity is Termination) {
				Termination termination = baseEntity as Termination;
				return new LogViewModel (
						termination.DiagnoseID,
						termination.AnimalGenderID ?? 0,
						Location.GetLocation (termination.HallID, termination.CageRangeID, termination.CageNumber),
						termination.TerminatedOn,
						null,
						termination.AnimalCount
					);
			} else if (baseEntity is Death) {
				Death death = baseEntity as Death;
				// Deaths pass no hall, so their location is built from the cage range and cage
				// number alone, and they are dated by DueOn.
				return new LogViewModel (
						death.DiagnoseID,
						death.AnimalGenderID ?? 0,
						Location.GetLocation (null, death.CageRangeID, death.CageNumber),
						death.DueOn,
						null,
						death.AnimalCount
					);
			}
			// Entities of any other type give no view model.
			return null;
		}
    }

	/// <summary>
	/// Data for one menu entry. The event starts with an empty handler, so Click can raise it
	/// without a null check even when nothing has subscribed.
	/// </summary>
	public class MainMenuAdapterItem
	{
		public int ImageResourceId;
		public string Text = "";
		public event EventHandler OnItemClick = delegate { };
		public void Click()
		{
			OnItemClick(this, EventArgs.Empty);
		}
	}

    public class PreparationListAdapter : BaseAdapter<FarmPreparation>
    {
        readonly List<FarmPreparation> _items;
        readonly Activity _context;

        public PreparationListAdapter(Activity context, List<FarmPreparation> items)
        {
            _context = context;
            _items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override FarmPreparation this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            FarmPreparation item = _items[position];

            View view = convertView;
            if (view == null) 
                view = _context.LayoutInflater.Inflate(Resource.Layout.listNameWithAmountItem, null);

			string name = item.PreparationName;
            // Names longer than 30 characters are cut to their first 30 plus "...".
            if (name.Length > 30)
            {
                name = name.Remove(30) + "...";
            }

			// Amount and unit are joined by a space, so an amount of 5 with unit "ml" shows as "5
			// ml".
			string amount = string.Format ("{0} {1}", item.Amount, item.UnitName);

			view.FindViewById<TextView>(Resource.Id.nameTextView).Text = name;
			view.FindViewById<TextView>(Resource.Id.amountTextView).Text = amount;

            return view;
        }
    }

    /// <summary>
    /// Built like the log list, but its entries are ITreatment items and their rows can be clicked.
    /// </summary>
    public class TreatmentListSectionListAdapter : BaseAdapter
    {
		const int ITEM_VIEW_TYPE_TREATMENT = 0;
		const int ITEM_VIEW_TYPE_SEPARATOR = 1;
		const int ITEM_VIEW_TYPE_COUNT = 2;

		private List<object> _items;
        private readonly Activity _context;

        public TreatmentListSectionListAdapter(Activity context)
        {
            _context = context;
            _items = new List<object>();
        }

        public void AddSection(string title, List<ITreatment> items)
        {
			_items.Add(title);
			_items.AddRange(items);
        }

        public override Java.Lang.Object GetItem(int position)
        {
			return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

		public void Clear ()
		{
			_items.Clear ();
		}

		// ViewTypeCount is called before BaseAdapter.NotifyDataSetChanged().
		// It is important that there are no changes made to the "views"-lists in this class before a call to BaseAdapter.NotifyDataSetChanged().
		//	This results in the ViewTypeCount and List<view> being out of sync, and raises an ArrayIndexOutOfBounds exception
        public override int ViewTypeCount
        {
			get { return ITEM_VIEW_TYPE_COUNT; }
		}

		public override int GetItemViewType (int position)
		{
			return _items [position] is String ? ITEM_VIEW_TYPE_SEPARATOR : ITEM_VIEW_TYPE_TREATMENT;
		}

		public override bool IsEnabled (int position)
		{
			// Only headers are disabled, so item clicks reach treatment rows alone.
			return (GetItemViewType(position) != ITEM_VIEW_TYPE_SEPARATOR);
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			int viewType = GetItemViewType (position);
			object item = _items [position];
			if (convertView == null)
				convertView = _context.LayoutInflater.Inflate (
							viewType == ITEM_VIEW_TYPE_SEPARATOR ?
									Resource.Layout.listSectionHeaderItem :
									Resource.Layout.listTreatmentItem,
							parent, false
						);

			if (viewType == ITEM_VIEW_TYPE_SEPARATOR) {
				convertView.FindViewById<TextView>(Resource.Id.sectionHeader).Text = (string)item;
			} else {
				// Any non-string entry is cast to ITreatment, and AddSection only takes ITreatment
				// lists.
				ITreatment treatment = (ITreatment)item;
				convertView.FindViewById<TextView>(Resource.Id.itemLocationTextView).Text = LocationHelper.GetLocationString(treatment);
				// Entries of type Treatment are cast to Treatment to show the diagnose with its
				// step status, and every other type shows the localized "ToBeTerminated" text.
				if (treatment.Type == TreatmentType.Treatment) {
					Diagnose diagnose = Diagnose.GetDiagnose (treatment.DiagnoseID);
					if (diagnose != null) {
						string diagnoseStepText = string.Format("{0} ({1})", diagnose.Name, ((Treatment)treatment).StepStatusString(true));
						convertView.FindViewById<TextView>(Resource.Id.itemDiagnoseTextView).Text = diagnoseStepText;
					} else {
						convertView.FindViewById<TextView>(Resource.Id.itemDiagnoseTextView).Text = "";
					}
				} else {
					convertView.FindViewById<TextView>(Resource.Id.itemDiagnoseTextView).Text =
							LanguageHelper.SharedHelper.GetText ("ToBeTerminated");
				}
			}
			return convertView;
		}

		/// <summary>
		/// Gives the entry at a clicked position, or null for a header.
		/// </summary>
		public ITreatment GetTreatment (int position) {
			if (GetItemViewType (position) == ITEM_VIEW_TYPE_SEPARATOR)
				return null;
			return (ITreatment)_items[position];
		}
    }
}
