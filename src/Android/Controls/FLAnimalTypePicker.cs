/*
 * Shows the chosen animal type as an icon followed by its display name in a grey, right-aligned
 * row, and opens AnimalTypeListActivity for a result when tapped. The choice comes back to the
 * hosting activity under RequestCode, which must then assign SelectedAnimalType so the icon and
 * text refresh. The constructor casts its context to Activity, so the picker must live inside an
 * activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Android.Controls
{
	public sealed class FLAnimalTypePicker : LinearLayout
	{
		/// <summary>
		/// Request code passed to StartActivityForResult, by which the host activity tells this
		/// picker's result apart from other pickers'.
		/// </summary>
		public const int RequestCode = 7437;
		TextView _textView;
		ImageView _imageView;
		AnimalType _animalType;

		public FLAnimalTypePicker (Context context) : this (context, null)
		{ }

		public FLAnimalTypePicker (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			// Padding of 4 dp and a row height of 30 dp, converted to pixels for the current
			// screen density.
			int padding = Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, 4f, context.Resources.DisplayMetrics));

			int height = Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, 30f, context.Resources.DisplayMetrics));

			_textView = new TextView(context);
			_textView.SetTextColor(UIHelper.EditTextColor);
			_textView.SetPadding(padding, padding, padding, padding);
			_textView.SetHeight(height);
			_textView.Gravity = GravityFlags.CenterVertical | GravityFlags.Right;

			_imageView = new ImageView(context);

			LinearLayout.LayoutParams layoutParameters = new LinearLayout.LayoutParams(UIHelper.ConvertDpToPixel(context, 36), 
					UIHelper.ConvertDpToPixel(context, 36));
			_imageView.LayoutParameters = layoutParameters;

			Orientation = Orientation.Horizontal;
			SetBackgroundColor (UIHelper.EditBackgroundColor);
			SetGravity(GravityFlags.CenterVertical | GravityFlags.Right);

			AddView(_imageView);
			AddView(_textView);

			Click += (sender, e) => 
			{
				Intent intent = new Intent(context, typeof(AnimalTypeListActivity));
				((Activity)context).StartActivityForResult(intent, FLAnimalTypePicker.RequestCode);
			};
		}

		public AnimalType SelectedAnimalType
		{
			get
			{
				return _animalType;
			}
			set
			{
				_animalType = value;
				if (_textView != null)
				{
					if (_animalType != null)
					{
						// A null bitmap keeps the previous icon; GetIcon itself falls back to a
						// default drawable when the type has no media image.
						Bitmap bitmap = AnimalTypeHelper.GetIcon(_animalType);
						if (bitmap != null)
						{
							_imageView.SetImageBitmap(bitmap);
						}
						
						_textView.Text = _animalType.DisplayName;
					}
					else
					{
						_imageView.SetImageBitmap(null);
						_textView.Text = "";
					}
				}
			}
		}

		public int? SelectedAnimalTypeId
		{
			get
			{
				if (_animalType != null)
					return _animalType.AnimalTypeID;
				return null;
			}
			set
			{
				// Only replaces the stored type, leaving the icon and text as they were; a null
				// value leaves the current type untouched.
				if (value.HasValue)
				{
					_animalType = AnimalType.GetAnimalType(value.Value);
				}
			}
		}
	}
}
