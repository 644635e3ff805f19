/*
 * Logs in by CHR number, reading the response's LoginWrapper element. Login is synchronous and has
 * no try/catch, so Execute's exceptions reach the caller. LoginAsync sends no locale or sync date
 * and hands the data to a callback.
 */
using System;
using NordeRex.Core.Shared.DAL.Model;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace NordeRex.Core.Shared.SAL
{
	public class RestUser
	{
		public static LoginWrapper Login(string chrNumber, string locale, DateTime? latestSync = null)
		{
		    var resource = string.Format("user?CHRNumber={0}&locale={1}", chrNumber, locale);
		    // A null or DateTime.MinValue latestSync leaves ModifiedDate out. Otherwise the "s"
		    // format sends a sortable date such as yyyy-MM-ddTHH:mm:ss, without a time zone.
		    if (latestSync != null && latestSync != DateTime.MinValue)
		        resource += string.Format("&ModifiedDate={0}", latestSync.Value.ToString("s"));
			var request = new RestRequest{Resource = resource, RootElement = "LoginWrapper"};

			return RestApiClient.Execute<LoginWrapper>(request);
		}

        public static void LoginAsync(string chrNumber, Action<LoginWrapper> callback)
        {
            var resource = string.Format("user?CHRNumber={0}", chrNumber);
            var request = new RestRequest { Resource = resource, RootElement = "LoginWrapper" };

            // The returned Task is discarded. On failure the task faults unobserved and the
            // callback is never called.
            RestApiClient.ExecuteAsync(request, callback);
        }

	}
}
