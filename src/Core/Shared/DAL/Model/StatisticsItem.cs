/*
 * Statistics entries, each a title plus an image kept as a string, fetched from the REST service
 * for the farm stored in local settings over a date range.
 */
using NordeRex.Core.Shared.SAL;
using System;
using System.Collections.Generic;

namespace NordeRex.Core.Shared.DAL.Model
{
    public class StatisticsItem
    {
        public string Title { get; set; }
        public string ImageAsString { get; set; }

        public static List<StatisticsItem> GetStatistics(DateTime from, DateTime to)
        {
            return RestStatistics.GetStatistics(Settings.GetSettings().FarmID, from, to);
        }
    }
}
