/*
 * Maps an animal gender ID to a drawable resource ID: 1 gives Female, 2 gives Male, and 3 gives
 * Cas.
 */
using NordeRex.Android.Resources;

namespace NordeRex.Android.Helpers
{
    public class GenderHelper
    {
        public static int GetAnimalGenderImageResourceId(int animalGenderId)
        {
            switch (animalGenderId)
            {
                case 1:
                    return ResourceImage.Female;

                case 2:
                    return ResourceImage.Male;

                case 3:
                    return ResourceImage.Cas;
            }

            // Any other ID, such as 0 or 4, also falls back to the Cas image.
            return ResourceImage.Cas;
        }
    }
}
