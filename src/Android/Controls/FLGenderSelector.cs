/*
 * A horizontal row of three tappable icons that picks a gender value of 1, 2 or 3 for the female,
 * male and third icon. Tapping an icon sets SelectedGender, and its setter redraws all three icons
 * so only the chosen one shows its selected image. Code can also set the value directly, or set
 * null to show none selected. The third icon's images depend on the locale read from settings
 * once, when the control is built.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Util;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Android.Controls
{
	public sealed class FLGenderSelector : LinearLayout
	{
		private int? _selectedGender;
		public int? SelectedGender {
			get {
				return _selectedGender;
			}
			set {
				_selectedGender = value;
				UpdateImages();
			}
		}
		private readonly ImageView _femaleImage;
		private readonly ImageView _maleImage;
		private readonly ImageView _hImage;
		private readonly string _locale;

		public FLGenderSelector(Context context) : this(context, null) {}
		public FLGenderSelector(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			// One 44dp-square layout object is shared by all three icons, and 6dp of horizontal
			// padding spaces them apart.
			LayoutParams layoutParams = new LayoutParams(
				UIHelper.ConvertDpToPixel(context, 44),
				UIHelper.ConvertDpToPixel(context, 44)
			);
			int padding = UIHelper.ConvertDpToPixel(context, 6);

			_femaleImage = new ImageView (context) {
				LayoutParameters = layoutParams
			};
			_femaleImage.SetPadding (padding, 0, padding, 0);
			
			_maleImage = new ImageView (context) {
				LayoutParameters = layoutParams
			};
			_maleImage.SetPadding (padding, 0, padding, 0);

			_hImage = new ImageView (context) {
				LayoutParameters = layoutParams
			};
			_hImage.SetPadding (padding, 0, padding, 0);

			_locale = Settings.GetSettings ().Locale;

			// Draws the unselected icons before any value is set.
			UpdateImages ();

			_femaleImage.Click += (e, f) => HandleClick (1);
			_maleImage.Click += (e, f) => HandleClick (2);
			_hImage.Click += (e, f) => HandleClick (3);

			Orientation = Orientation.Horizontal;
			this.SetBackgroundColor(UIHelper.EditBackgroundColor);
			this.SetGravity (GravityFlags.Center);
			this.SetPadding (10, 0, 10, 0);

			AddView (_femaleImage);
			AddView (_maleImage);
			AddView (_hImage);
		}

		/// <summary>
		/// Tapping the icon that is already selected sets the same value again, so it stays
		/// selected.
		/// </summary>
		void HandleClick (int i)
		{
			SelectedGender = i;
		}

		void UpdateImages ()
		{
			int femaleIcon = ImageRecourceHelper.icon_female_big;
			int maleIcon = ImageRecourceHelper.icon_male_big;
			int hIcon = GetLocaleHIcon (false);
			// Every icon starts from its unselected image, so values other than 1, 2 or 3 leave
			// all three unselected.
			if (SelectedGender != null) {
                switch (SelectedGender)
                {
                    case 1:
                        femaleIcon = ImageRecourceHelper.icon_female_big_selected;
                        break;
                    case 2:
                        maleIcon = ImageRecourceHelper.icon_male_big_selected;
                        break;
                    case 3:
                        hIcon = GetLocaleHIcon(true);
                        break;
                }
			}

			_femaleImage.SetImageResource (femaleIcon);
			_maleImage.SetImageResource (maleIcon);
			_hImage.SetImageResource (hIcon);
		}
		private int GetLocaleHIcon(bool selected)
		{
			// Locale "da" has its own pair of images, and "en" and every other locale share the
			// default pair.
			switch (_locale) {
				case "da":
					return selected ? ImageRecourceHelper.icon_gender_h_dk_selected : ImageRecourceHelper.icon_gender_h_dk;
				case "en":
					return selected ? ImageRecourceHelper.icon_gender_h_selected : ImageRecourceHelper.icon_gender_h;
				default:
					return selected ? ImageRecourceHelper.icon_gender_h_selected : ImageRecourceHelper.icon_gender_h;
			}
		}
	}
}
