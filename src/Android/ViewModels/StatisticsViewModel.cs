/*
 * Pairs a statistics bitmap with its title; both are set in the constructor and can be changed
 * later.
 */
using Android.Graphics;

namespace NordeRex.Android.ViewModels
{
    public class StatisticsViewModel
    {
        public StatisticsViewModel(Bitmap image, string title)
        {
            Image = image;
            Title = title;
        }

        public Bitmap Image 
        { 
            get; set;
        }

        public string Title
        {
            get; set;
        }

    }
}
