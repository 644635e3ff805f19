/*
 * Keeps one static RestSharp client that every REST wrapper here shares, and sends their requests
 * through it. The client is built lazily for Release unless SetEndpoint ran first. Execute and
 * ExecuteAsync pass each response through CheckedData, which throws for transport errors and for
 * any status other than 200, 201 or 202. DownloadData skips that check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Authenticators;

namespace NordeRex.Core.Shared.SAL
{
	public class RestApiClient
	{
		/// <summary>
		/// Holds the base address for each BuildConfiguration; each of the three enum values has an
		/// entry, so indexing with them does not throw.
		/// </summary>
		static readonly Dictionary<Constants.BuildConfiguration, string> ApiEndpoints = new Dictionary
			<Constants.BuildConfiguration, string>()
			{
                { Constants.BuildConfiguration.Debug, "http://api.development.example/v2" },
                { Constants.BuildConfiguration.Staging, "http://api.staging.example/v2" },
                { Constants.BuildConfiguration.Release, "https://api.production.example/v2" }
			};
		/// <summary>
		/// Holds host names only, without scheme or path. GetHostname picks from them by
		/// CurrentConfiguration, not by the configuration last passed to SetEndpoint, so after
		/// SetEndpoint(Debug) the host name and the client's address can differ.
		/// </summary>
		static readonly Dictionary<Constants.BuildConfiguration, string> ApiHostnames = new Dictionary
			<Constants.BuildConfiguration, string>()
			{
                { Constants.BuildConfiguration.Debug, "api.development.example" },
                { Constants.BuildConfiguration.Staging, "api.staging.example" },
                { Constants.BuildConfiguration.Release, "api.production.example" }
			};
		static RestClient _client;
		protected static RestClient Client
		{
			get
			{
				// The first read with no earlier SetEndpoint builds the Release client; any later
				// SetEndpoint call replaces it.
				if (_client == null)
					SetEndpoint(Constants.BuildConfiguration.Release);
				return _client;
			}
		}
		public static void SetEndpoint(Constants.BuildConfiguration configuration)
		{
			// Replaces the whole client, which drops any authenticator set earlier. Call
			// SetCredentials again after this. The timeout is 30000 ms, which is 30 s.
			// NORDEREX_API_URL, when set, replaces the table's address.
			_client = new RestClient(Environment.GetEnvironmentVariable("NORDEREX_API_URL") ?? ApiEndpoints[configuration]) { Timeout = 30000 };
		}
	    public static string GetHostname()
	    {
	        return ApiHostnames[Constants.CurrentConfiguration];
	    }
		public static Uri GetEndpoint()
		{
			// Reading Client here builds the client if none exists yet, so this never returns the
			// address of a client that was never created.
			return Client.BaseUrl;
		}

	    public static T Execute<T>(RestRequest request) where T : new()
		{
			// Sets the invariant culture on the calling thread before the call, so
			// culture-sensitive formatting on that thread is neutral. The setting stays on the
			// thread after Execute returns; ExecuteAsync does not set it.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			return CheckedData(Client.Execute<T>(request));
	    }
	    static T CheckedData<T>(IRestResponse<T> response)
		{
		        // Transport failures are raised first, wrapped so that RestSharp's own error
		        // becomes the InnerException.
		        if (response.ErrorException != null)
                {
					throw new ApplicationException("Error retrieving response.  Check inner details for more info.", response.ErrorException);
                }
                // Only 200, 201 and 202 pass. For example, a 404 throws ServerException with the
                // message "Got StatusCode: NotFound", and so does a 204.
                if (response.StatusCode != System.Net.HttpStatusCode.Accepted
                    && response.StatusCode != System.Net.HttpStatusCode.OK
                    && response.StatusCode != System.Net.HttpStatusCode.Created )
                    throw new System.Runtime.Remoting.ServerException("Got StatusCode: " + response.StatusCode);
		    return response.Data;
	    }
	    public static Task<T> ExecuteAsync<T>(RestRequest request, Action<T> callback) where T : new()
	    {
            // Bridges RestSharp's callback style to a Task that completes once the callback has
            // run.
            var tcs = new TaskCompletionSource<T>();
            
            // Transport errors and status codes are checked as in Execute: a failure faults the task
            // and the callback is not called; otherwise the callback gets the data first.
            Client.ExecuteAsync<T>(request, response =>
            {
                T data;
                try
                {
                    data = CheckedData(response);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                    return;
                }
                // The callback runs before the task completes, so code awaiting the task resumes
                // only after the callback returns. If the callback throws, SetResult is not
                // reached and the task stays incomplete.
                callback(data);
                tcs.SetResult(data);
            });

            return tcs.Task;
	    }
        public static void SetCredentials(string username, string password)
        {
            // Reading Client may first build the Release client. Setting credentials before
            // SetEndpoint therefore attaches them to a client that SetEndpoint then discards.
            Client.Authenticator = new HttpBasicAuthenticator(username, password);
        }

        public static byte[] DownloadData(IRestRequest request)
        {
            // Returns the raw body without the status checks and culture setting that Execute
            // applies.
            return Client.DownloadData(request);
        }
        
	}
}
