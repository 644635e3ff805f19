/*
 * Posts a preparation waste record to the FarmPreparationWaste resource and returns the server's
 * copy. Any exception from building or sending the request becomes a null result.
 */
using System;

using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Core.Shared.SAL
{
    public class RestFarmPreparationWaste
    {
        public static NordeRex.Core.Shared.DAL.Model.FarmPreparationWaste Submit(NordeRex.Core.Shared.DAL.Model.FarmPreparationWaste farmPreparationWaste)
        {
            try
            {
                var resource = string.Format("FarmPreparationWaste");

                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST };

                // AddObject adds each public property as a request parameter; on a POST these go
                // out as form fields, not as a JSON body.
                request.AddObject(farmPreparationWaste);

                return RestApiClient.Execute<NordeRex.Core.Shared.DAL.Model.FarmPreparationWaste>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
