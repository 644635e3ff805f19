/*
 * Downloads the image bytes for an animal type's media id through the shared RestApiClient. It
 * returns the raw body without the status checks that Execute applies.
 */
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;

namespace NordeRex.Core.Shared.SAL
{
    public class RestAnimalType
    {
        public static byte[] GetImage(int id)
        {
            var resource = string.Format("animaltype/getimage?norderexMediaId={0}", id);
            return RestApiClient.DownloadData(new RestRequest { Resource = resource });
        }
    }
}
