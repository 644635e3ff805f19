using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using NordeRex.Core.Shared;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using NordeRex.Service;

namespace NordeRex.Tests
{
    /// <summary>
    /// The farm service stand-in (stubs/Service), started once per test run on a free loopback
    /// port, with NORDEREX_API_URL and the Core's REST client pointed at it.
    /// </summary>
    public class ServiceFixture
    {
        static readonly Lazy<FarmService> Started = new Lazy<FarmService>(() =>
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var service = new FarmService(port);
            Environment.SetEnvironmentVariable("NORDEREX_API_URL", service.Url);
            RestApiClient.SetEndpoint(Constants.BuildConfiguration.Release);
            return service;
        });

        public FarmService Service => Started.Value;

        /// <summary>The seed again on the service; no settings, rows or images in the app.</summary>
        public FarmService Reset()
        {
            Service.Reset();
            EntityManager.Instance.DeleteAllEntities();
            EntityManager.Instance.Db.DeleteAll<Settings>();
            EntityManager.Instance.Db.DeleteAll<FodderUsage>();
            if (Directory.Exists(NordeRexPath.ImagePath))
                Directory.Delete(NordeRexPath.ImagePath, true);
            return Service;
        }
    }
}
