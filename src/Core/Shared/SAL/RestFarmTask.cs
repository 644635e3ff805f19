/*
 * Posts a FarmTask to the resource named Task and returns the deserialized reply. Any exception,
 * including a rejected status, is caught and yields null.
 */
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;
using System.Threading.Tasks;
using System;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Core.Shared.SAL
{
	public class RestFarmTask
	{
		public static FarmTask Submit(FarmTask farmTask)
		{
			try
			{
				var resource = string.Format("Task");

				var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.POST};

				request.AddObject(farmTask);

				return RestApiClient.Execute<FarmTask>(request);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
