/*
 * Displays a date in a Danish short format and lets the user change it through the platform
 * DatePickerDialog, opened on tap. SelectedDate is the single place where the date is stored and
 * the label redrawn, so both the initial value and the dialog result go through its setter.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using NordeRex.Android.Helpers;

namespace NordeRex.Android.Controls
{
	public sealed class FLDatePicker : LinearLayout
	{
		TextView _dateView;
		DateTime _selectedDate;

		public DateTime SelectedDate
		{
			get
			{
				return _selectedDate;
			}
			set
			{
				_selectedDate = value;
				if (_dateView != null)
				{
					_dateView.Text = UIHelper.DateToString(_selectedDate);
				}
			}
		}

		public FLDatePicker (Context context) : this (context, null)
		{ }

		public FLDatePicker (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			int padding = Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, 4f, context.Resources.DisplayMetrics));

			int height = Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, 30f, context.Resources.DisplayMetrics));

			_dateView = new TextView(context);
			_dateView.SetTextColor(UIHelper.EditTextColor);
			_dateView.SetPadding(padding, padding, padding, padding);
			_dateView.SetHeight(height);
			_dateView.Gravity = GravityFlags.CenterVertical | GravityFlags.Right;

			SetBackgroundColor(UIHelper.EditBackgroundColor);
			SetGravity(GravityFlags.CenterVertical | GravityFlags.Right);

			DateTime now = DateTime.Now;
			// Defaults to noon of today rather than midnight.
			SelectedDate = now.Date.AddHours(12);

			// DatePickerDialog takes a zero-based month, so a SelectedDate in March (month 3)
			// opens the dialog on index 2; the current value is read at each tap.
			Click += (sender, e) => new DatePickerDialog(context, HandleDateSet, SelectedDate.Year, SelectedDate.Month-1, SelectedDate.Day).Show();

			Orientation = global::Android.Widget.Orientation.Horizontal;

			AddView(_dateView);
		}

		private void HandleDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			SelectedDate = e.Date;
		}
	}
}
