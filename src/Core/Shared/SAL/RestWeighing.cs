using System;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;

namespace NordeRex.Core.Shared.SAL
{
	/// <summary>
	/// Posts a Weighing record and returns the server's copy. Any exception from Execute, including
	/// a rejected status, is caught and results in null.
	/// </summary>
	public class RestWeighing
	{
		public static Weighing Submit(Weighing weighing)
		{
		    try
		    {
		        var resource = string.Format("Weighing");

		        var request = new RestRequest {Resource = resource, RootElement = "", Method = Method.POST};

		        request.AddObject(weighing);


		        return RestApiClient.Execute<Weighing>(request);
		    }
		    catch (Exception)
		    {
		        return null;
		    }
		}
	}
}
