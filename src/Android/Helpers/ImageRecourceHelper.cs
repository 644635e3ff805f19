/*
 * Gives the drawable ids of the gender selector's and the location bar's own icons fixed names as
 * compile-time constants, each copied from the app's Resource class.
 */
namespace NordeRex.Android.Helpers
{
    /// <summary>
    /// Drawable ids of the icons that the gender selector and the location bar draw themselves.
    /// </summary>
    public static class ImageRecourceHelper
    {
        /// <summary>
        /// Because these are const, each Resource.Drawable field must itself be a constant, and its
        /// value is copied into every assembly that uses it at build time, so a regenerated
        /// Resource class reaches those assemblies only after they are rebuilt.
        /// </summary>
        public const int icon_female_big = Resource.Drawable.icon_female_big;
        public const int icon_female_big_selected = Resource.Drawable.icon_female_big_selected;
        public const int icon_male_big = Resource.Drawable.icon_male_big;
        public const int icon_male_big_selected = Resource.Drawable.icon_male_big_selected;
        public const int icon_gender_h = Resource.Drawable.icon_gender_h;
        public const int icon_gender_h_selected = Resource.Drawable.icon_gender_h_selected;
        public const int icon_gender_h_dk = Resource.Drawable.icon_gender_h_dk;
        public const int icon_gender_h_dk_selected = Resource.Drawable.icon_gender_h_dk_selected;
        public const int icon_aspot = Resource.Drawable.icon_aspot;
        public const int icon_qrcode_scan = Resource.Drawable.icon_qrcode_scan;
    }
}
