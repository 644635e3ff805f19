/*
 * Fetches statistics items for a farm between two dates, returning null on any failure. It also
 * downloads diagnose images from the same resource and with the same parameters that
 * RestDiagnose.GetImage uses.
 */
using System;
using System.Collections.Generic;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.SAL;
using RestSharp;

namespace NordeRex.Core.Shared.SAL
{
    public class RestStatistics
    {
        public static List<StatisticsItem> GetStatistics(int farmId, DateTime from, DateTime to)
        {
            try
            {
				// Only the date part is sent, formatted yyyy-MM-dd, so the time of day on from and
				// to is dropped. The literal pattern yields Western digits.
				var resource = string.Format("statistics/GetStatistics?farmID={0}&from={1}&to={2}", farmId, from.Date.ToString("yyyy-MM-dd"), to.Date.ToString("yyyy-MM-dd"));

				var request = new RestRequest { Resource = resource, RootElement = "", Method = Method.GET};

				return RestApiClient.Execute<List<StatisticsItem>>(request);
            }
            catch (Exception)
            {
				return null;
            }
        }

		/// <summary>
		/// Not wrapped in try/catch, so transport exceptions from DownloadData reach the caller.
		/// </summary>
		public static byte[] GetImage(int id, int maxWidth)
		{
			var resource = string.Format("diagnose/getimage?norderexMediaId={0}&maxWidth={1}", id, maxWidth);
            return RestApiClient.DownloadData(new RestRequest { Resource = resource });
		}
    }
}
