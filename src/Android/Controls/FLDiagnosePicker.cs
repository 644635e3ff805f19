/*
 * Shows the name of a chosen diagnosis in a grey right-aligned field and opens
 * DiagnoseListActivity for a result when tapped. The hosting activity receives the choice under
 * RequestCode and hands it back through SelectedDiagnose, whose setter keeps the label in step.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Android.Controls
{
	public sealed class FLDiagnosePicker : LinearLayout
	{
		public const int RequestCode = 7436;
		TextView _textView;
		Diagnose _diagnose;

		/// <summary>
		/// Sent to the list activity as the "onlyTreatable" extra; it is read at each tap, so a
		/// change after construction takes effect the next time the list opens.
		/// </summary>
		public bool ShowOnlyTreatable { get; set; }

		public FLDiagnosePicker(Context context) : this(context, null)
		{ }

		public FLDiagnosePicker(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			int padding = Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, 4f, context.Resources.DisplayMetrics));

			int height = Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, 30f, context.Resources.DisplayMetrics));

			_textView = new TextView(context);
			_textView.SetTextColor(Helpers.UIHelper.EditTextColor);
			_textView.SetPadding(padding, padding, padding, padding);
			_textView.SetHeight(height);
			_textView.Gravity = GravityFlags.CenterVertical | GravityFlags.Right;

			SetBackgroundColor(Helpers.UIHelper.EditBackgroundColor);
			SetGravity(GravityFlags.CenterVertical | GravityFlags.Right);

			AddView(_textView);

			// The context is cast to Activity, so the picker must be created inside an activity.
			Click += (sender, e) =>
			{
				Intent intent = new Intent(context, typeof(DiagnoseListActivity));
				intent.PutExtra("onlyTreatable", ShowOnlyTreatable);
				((Activity)context).StartActivityForResult(intent, FLDiagnosePicker.RequestCode);
			};
		}

		public Diagnose SelectedDiagnose
		{
			get
			{
				return _diagnose;
			}
			set
			{
				_diagnose = value;
				if (_textView != null)
				{
					if (_diagnose != null)
					{
						_textView.Text = _diagnose.Name;
					}
					else
					{
						_textView.Text = "";
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 when nothing is selected.
		/// </summary>
		public int SelectedDiagnoseId
		{
			get
			{
				if (_diagnose != null)
					return _diagnose.DiagnoseID;
				return 0;
			}
		}
	}
}
