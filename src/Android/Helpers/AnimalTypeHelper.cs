/*
 * Loads an animal type's icon from the media file stored for its MediaID, falling back to the
 * bundled AnimalTypeDefault drawable when no file path is returned.
 */
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Android.Controls;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace NordeRex.Android.Helpers
{
	public class AnimalTypeHelper
	{
		public static Bitmap GetIcon(AnimalType animalType)
		{
			string animalIcon = EntityManager.Instance.GetMediaImage(animalType.MediaID);
			if(animalIcon != null)
			{
				return BitmapFactory.DecodeFile(animalIcon);
			}

			return BitmapFactory.DecodeResource(Application.Context.Resources,
			                                                         Resource.Drawable.AnimalTypeDefault);
		}
	}
}
