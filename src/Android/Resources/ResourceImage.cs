namespace NordeRex.Android.Resources
{
    /// <summary>
    /// Drawable ids of the small gender icons that GenderHelper hands out.
    /// </summary>
    public static class ResourceImage
    {
        public const int Female = Resource.Drawable.iconGenderFemale;
        public const int Male = Resource.Drawable.iconGenderMale;
        public const int Cas = Resource.Drawable.iconGenderH;
    }
}
