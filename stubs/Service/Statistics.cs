// Stand-in for the farm service's statistics: computed from the rows it holds for the farm in the
// date range, as the StatisticsItem list the app shows (a "StatisticsText" item and a chart).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Service
{
    public static class Statistics
    {
        public static List<StatisticsItem> Compute(FarmData data, Farm farm, DateTime from, DateTime to)
        {
            bool In(DateTime? day) => day >= from.Date && day < to.Date.AddDays(1);
            bool Here(object row) => data.FarmOf(row) == farm.FarmID;
            var treated = data.Treatments.Where(t => !t.Deleted && Here(t) && In(t.CreatedOn)).ToList();
            var animals = treated.Sum(t => t.AnimalCount);
            var weighings = data.Weighings.Where(w => !w.Deleted && Here(w) && In(w.Date)).ToList();
            var text = string.Format(CultureInfo.InvariantCulture,
                "{0}, {1:yyyy-MM-dd} - {2:yyyy-MM-dd}\nTreated animals: {3} ({4:0.0}% of {5} females)\nDead: {6}\nTerminated: {7}\nWeighings: {8}, average weight {9:0}\nFeed consumption: {10:0.##} kg",
                farm.Name, from, to, animals, animals * 100.0 / Math.Max(1, farm.AnimalFemaleCount), farm.AnimalFemaleCount,
                data.Deaths.Where(d => !d.Deleted && Here(d) && In(d.DueOn)).Sum(d => d.AnimalCount),
                data.Terminations.Where(t => !t.Deleted && Here(t) && In(t.TerminatedOn)).Sum(t => t.AnimalCount),
                weighings.Count, weighings.Select(w => w.Weight).DefaultIfEmpty(0).Average(),
                data.FodderUsages.Where(f => !f.Deleted && Here(f) && In(f.CreatedOn)).Sum(f => f.Amount));
            var perDay = Enumerable.Range(0, Math.Max(1, (to.Date - from.Date).Days + 1))
                .Select(day => treated.Where(t => t.CreatedOn.Date == from.Date.AddDays(day)).Sum(t => t.AnimalCount)).ToArray();
            return new List<StatisticsItem>
            {
                new StatisticsItem { Title = "StatisticsText", ImageAsString = Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) },
                new StatisticsItem { Title = "TreatedAnimalsPerDay", ImageAsString = Convert.ToBase64String(Png.BarChart(perDay)) }
            };
        }
    }
}
