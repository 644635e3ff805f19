/*
 * Posts a FodderUsage record and returns the server's deserialized copy. Failures inside Execute,
 * such as a non-2xx status or a transport error, are caught and returned as null. Callers cannot
 * tell the two causes apart.
 */
using System;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Core.Shared.SAL
{
    public class RestFodderUsage
    {
        public static FodderUsage Submit(FodderUsage fodderUsage)
        {
            try
            {
                var resource = string.Format("FodderUsage");

                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST };

                request.AddObject(fodderUsage);

                return RestApiClient.Execute<FodderUsage>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
