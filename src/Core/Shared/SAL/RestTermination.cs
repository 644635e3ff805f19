/*
 * Posts a Termination record to the Termination resource and returns the server's copy. Every
 * exception is caught and returned as null, so a null result is the only sign that the submission
 * failed.
 */
using System;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;

namespace NordeRex.Core.Shared.SAL
{
    public class RestTermination
    {
        public static Termination Submit(Termination termination)
        {
            try
            {
                var resource = string.Format("Termination");

                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST };

                request.AddObject(termination);

                return RestApiClient.Execute<Termination>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
