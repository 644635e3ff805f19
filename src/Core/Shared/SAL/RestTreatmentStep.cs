/*
 * Posts a TreatmentStep to the TreatmentStep resource and returns the deserialized reply.
 * Transport errors and statuses other than 200, 201 or 202 are caught and returned as null.
 */
using System;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Core.Shared.SAL
{
    public class RestTreatmentStep
    {
        public static TreatmentStep Submit(TreatmentStep treatmentStep)
        {
            try
            {
                var resource = string.Format("TreatmentStep");

                var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST };

                request.AddObject(treatmentStep);

                return RestApiClient.Execute<TreatmentStep>(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
