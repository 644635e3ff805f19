/*
 * Downloads a diagnose image by media id, passing maxWidth along to the server. The raw bytes come
 * back without status checking.
 */
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;

namespace NordeRex.Core.Shared.SAL
{
    public class RestDiagnose
    {
        public static byte[] GetImage(int id, int maxWidth)
        {
            var resource = string.Format("diagnose/getimage?norderexMediaId={0}&maxWidth={1}", id, maxWidth);
            return RestApiClient.DownloadData(new RestRequest { Resource = resource });
        }
    }
}
