/*
 * Sends the app's version parts to the version resource and returns the model Version from its
 * Version element. The alias makes Version mean the model type, not System.Version. Exceptions are
 * not caught here.
 */
using System;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Core.Shared.SAL
{
    public class RestVersion
    {
        public static Version CheckVersion(int versionId, int major, int minor, int build)
        {
            var resource = string.Format("version?versionId={0}&major={1}&minor={2}&build={3}", versionId,
                major, minor, build);

            var request = new RestRequest { Resource = resource, RootElement = "Version", Method = Method.GET};

            return RestApiClient.Execute<Version>(request);
        }
    }
}
