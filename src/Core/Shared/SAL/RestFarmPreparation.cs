/*
 * Posts a farm's preparation record and fetches all preparations for a farm, both through
 * RestApiClient.Execute. Every failure is caught and returned as null. A null from
 * GetFarmPreparations therefore means the call failed, as opposed to an empty list.
 */
using System;
using System.Collections.Generic;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Core.Shared.SAL
{
    public class RestFarmPreparation
    {
        public static FarmPreparation Submit(FarmPreparation farmPreparation)
        {
            try
            {
                var resource = string.Format("FarmPreparation");

                // An empty RootElement deserializes the whole response body as the result, not a
                // named child element.
                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST};

                // AddObject turns the object's public properties into request parameters; on this
                // POST they are sent as form fields.
                request.AddObject(farmPreparation);

                return RestApiClient.Execute<FarmPreparation>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static List<FarmPreparation> GetFarmPreparations(int farmId)
        {
            try
            {
                // The farm id is part of the path, for example FarmPreparation/All/12 for farm 12.
                var resource = string.Format("FarmPreparation/All/{0}", farmId);

                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.GET };

                return RestApiClient.Execute<List<FarmPreparation>>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
