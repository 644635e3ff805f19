/*
 * Submits a single Treatment and fetches all treatments for a farm through RestApiClient.Execute.
 * Both methods catch every exception and return null. Callers must therefore check for null before
 * using the result, and cannot see why the call failed.
 */
using System;
using System.Collections.Generic;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Core.Shared.SAL
{
    public class RestTreatment
    {
        public static Treatment Submit(Treatment treatment)
        {
            try
            {
                var resource = string.Format("Treatment");

                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST };

                request.AddObject(treatment);

                return RestApiClient.Execute<Treatment>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static List<Treatment> GetTreatments(int farmId)
        {
            try
            {
                // The farm id goes into the path, giving for example Treatment/All/7 for farm 7.
                var resource = string.Format("Treatment/All/{0}", farmId);

                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.GET };

                // A successful call with no treatments yields whatever the server body
                // deserializes to, which differs from the null returned on failure.
                return RestApiClient.Execute<List<Treatment>>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
