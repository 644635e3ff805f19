/*
 * Posts a Death record to the Death resource and returns the copy deserialized from the response.
 * Any failure, including transport errors and non-success statuses raised by Execute, is caught
 * and turned into null, so callers must read null as "not submitted".
 */
using System;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;

namespace NordeRex.Core.Shared.SAL
{
    public class RestDeath
    {
        public static Death Submit(Death death)
        {
            try
            {
                var resource = string.Format("Death");

                // An empty RootElement deserializes the whole response body as the Death result.
                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST };

                request.AddObject(death);

                return RestApiClient.Execute<Death>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
