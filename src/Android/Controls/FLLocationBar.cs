/*
 * A horizontal bar for entering a hall, row and cage location. The location can be typed, filled
 * with the localized "All" text by a button, or read by scanning a QR or Code 128 barcode with
 * ZXing. The field input types, and whether the row field is shown, come from the current farm
 * when the bar is built. Any text change in any field raises LocationChanged, and GetLocation
 * turns the current texts into a Location, leaving out the row when the farm uses no rows.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Util;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using ZXing.Mobile;

namespace NordeRex.Android.Controls
{
	public class FLLocationBar : LinearLayout
	{
		private EditText _hallText;
		private EditText _rowText;
		private EditText _cageText;
		private ImageView _aBtn;

		private bool _usesRows = true;
		private bool _isHallNumeric = true;
		private bool _isRowNumeric = true;

		public event EventHandler LocationChanged;

		public string HallText {
			get { return _hallText.Text; }
		}

		public string RowText {
			get { return _rowText.Text; }
			set { _rowText.Text = value; }
		}

		public string CageText {
			get { return _cageText.Text; }
		}

		public bool UsesRows {
			get { return _usesRows; }
		}

		public FLLocationBar (Context context) : this (context, null) { }

		public FLLocationBar (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			// With no current farm the defaults apply: the row field is shown and the hall and row
			// fields take numbers.
			Farm farm = Farm.GetCurrentFarm ();
			if (farm != null) {
				_usesRows = farm.UsesRows;
				_isHallNumeric = farm.IsHallNumeric;
				_isRowNumeric = farm.IsRowNumeric;
			}

			// The text fields share one layout object with weight 1, so the visible fields split
			// the free width equally. With the row field gone, hall and cage take half each.
			LayoutParams commonLayoutParams = new LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			commonLayoutParams.Weight = 1;
			commonLayoutParams.SetMargins (5, 5, 5, 5);


			_aBtn = new ImageView (context);
			_aBtn.LayoutParameters = new LinearLayout.LayoutParams (
				UIHelper.ConvertDpToPixel (context, 42),
				UIHelper.ConvertDpToPixel (context, 42)
			);
			_aBtn.SetImageResource (ImageRecourceHelper.icon_aspot);

			_hallText = new EditText (context);
			_hallText.InputType = _isHallNumeric ? InputTypes.ClassNumber : InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
			_hallText.Hint = LanguageHelper.SharedHelper.GetText ("Hall");
			_hallText.LayoutParameters = commonLayoutParams;
			_hallText.Gravity = GravityFlags.CenterVertical;

			_rowText = new EditText (context);
			_rowText.InputType = _isRowNumeric ? InputTypes.ClassNumber : InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
			_rowText.Hint = LanguageHelper.SharedHelper.GetText ("Row");
			_rowText.LayoutParameters = commonLayoutParams;
			_rowText.Gravity = GravityFlags.CenterVertical;
			_rowText.Visibility = 
				_usesRows ? ViewStates.Visible : ViewStates.Gone;

			_cageText = new EditText (context);
			_cageText.InputType = InputTypes.ClassNumber;
			_cageText.Hint = LanguageHelper.SharedHelper.GetText ("Cage");
			_cageText.LayoutParameters = commonLayoutParams;
			_cageText.Gravity = GravityFlags.CenterVertical;

			ImageView scanButton = new ImageView (context);
			scanButton.LayoutParameters = new LinearLayout.LayoutParams (
				UIHelper.ConvertDpToPixel (context, 42),
				UIHelper.ConvertDpToPixel (context, 42)
			);
			scanButton.SetImageResource (ImageRecourceHelper.icon_qrcode_scan);

			// Writing the three fields can raise LocationChanged once per field.
			_aBtn.Click += (e, f) => {
				_hallText.Text = LanguageHelper.SharedHelper.GetText ("All");
				_rowText.Text = LanguageHelper.SharedHelper.GetText ("All");
				_cageText.Text = LanguageHelper.SharedHelper.GetText ("All");
			};
			// The scan is awaited, so the fields are filled only after the scanner returns.
			scanButton.Click += async (e, f) => {
				MobileBarcodeScanner scanner = new MobileBarcodeScanner (context);
				ZXing.Result result = await scanner.Scan ();
				Location location = null;
				// No result or empty text counts as an invalid code, and the QR format is tried
				// before Code 128.
				if (result != null && !string.IsNullOrEmpty (result.Text)) {
					if (Location.IsQRBarcodeStringValid (result.Text))
						location = Location.GetLocationByQRBarcodeString (result.Text);
					else if(Location.IsCode128BarcodeStringValid (result.Text))
						location = Location.GetLocationByCode128BarcodeString (result.Text);
				}

				if (location != null) {
					if (location.IsValid) {
						_hallText.Text = location.Hall.Name;
						// Without a cage range the row field keeps whatever it already held.
						if (location.CageRange != null) {
							_rowText.Text = location.CageRange.RowName;
						}
						_cageText.Text = location.CageNumber.ToString ();
					} else {
						// A code that parses to an invalid location shows "LocationNotFound", and
						// a code that cannot be read as a location shows "BarcodeNotValid".
						Toast.MakeText (Context, LanguageHelper.SharedHelper.GetText ("LocationNotFound"), ToastLength.Short).Show();
					}
				} else {
					Toast.MakeText (Context, LanguageHelper.SharedHelper.GetText ("BarcodeNotValid"), ToastLength.Short).Show();
				}
			};

			_hallText.AfterTextChanged += LocationOnAfterTextChanged;
			_rowText.AfterTextChanged += LocationOnAfterTextChanged;
			_cageText.AfterTextChanged += LocationOnAfterTextChanged;

			Orientation = Orientation.Horizontal;
			LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			SetGravity (GravityFlags.CenterVertical);
			AddView (_aBtn);
			AddView (_hallText);
			AddView (_rowText);
			AddView (_cageText);
			AddView (scanButton);

		}

		private void LocationOnAfterTextChanged (object sender, AfterTextChangedEventArgs afterTextChangedEventArgs)
		{
			// The event is raised with null EventArgs, so handlers must not read them.
			OnLocationChanged (null);
		}


		protected virtual void OnLocationChanged (EventArgs e)
		{
			EventHandler handler = LocationChanged;
			if (handler != null)
				handler (this, e);
		}

		/// <summary>
		/// When the farm uses no rows, null is passed for the row, so leftover row text is ignored.
		/// </summary>
		public Location GetLocation()
		{
			return Location.GetLocationByNumbers(
					_hallText.Text,
					_usesRows ? _rowText.Text : null,
					_cageText.Text
			);
		}

		/// <summary>
		/// With keepLocation true only the cage is cleared and hall and row stay for the next
		/// entry. Each cleared field can raise LocationChanged.
		/// </summary>
		public void ClearLocation(bool keepLocation = false)
		{
			if (!keepLocation)
			{
				_hallText.Text = "";
				_rowText.Text = "";
			}
			_cageText.Text = "";
		}

		public void AButtonEnabled (bool enabled)
		{
			if (_aBtn != null) {
				// The button is set to Gone rather than Invisible, so the weighted text fields
				// widen into the freed space.
				_aBtn.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
			}
		}
	}

}
