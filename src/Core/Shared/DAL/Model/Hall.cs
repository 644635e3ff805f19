/*
 * Reads halls from the local database and builds the hall list. For that list it counts each
 * hall's pending work and sorts the halls in natural name order, with the special [ALL] hall
 * first. GetHallsWithDueItems runs one count query per hall and fills the unstored DueItems
 * property. It then sorts by the pieces of each name and moves [ALL] to the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using NordeRex.Core.Shared.DAL;
using System.Text.RegularExpressions;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("Hall")]
    public partial class Hall
    {
        [PrimaryKey]
        public int HallID
        {
            get;
            set;
        }

        public int FarmID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public int? AnimalCount
        {
            get;
            set;
        }

        public bool Deleted
        {
            get;
            set;
        }

        /// <summary>
        /// [Ignore] keeps this property out of the table. Only GetHallsWithDueItems fills it, so it
        /// is 0 on other reads.
        /// </summary>
        [Ignore]
        public int DueItems
        {
            get;
            set;
        }
    }

    public partial class Hall
    {
        public static List<Hall> GetAllHalls()
        {
            var query = "SELECT * FROM Hall WHERE Deleted = 0";

            return EntityManager.Instance.Db.Query<Hall>(query);
        }

        public static List<Hall> GetHallsWithDueItems()
        {
            var result = GetAllHalls();

            Hall allHall = null;

            foreach (var h in result)
            {
                // Sums two counts. The first counts distinct open treatments with an unfinished
                // step due by date('now', '+1 day'), matched to the hall through their cage range
                // or their own HallID. The second counts terminations not yet done or rejected,
                // due by the same date, whose cage range is in the hall.
                string dueItemsQuery = string.Format(@"SELECT 
                                            (
                                            SELECT COUNT(DISTINCT t.TreatmentID) FROM treatmentstep ts
                                            inner join Treatment t on t.TreatmentGUID = ts.TreatmentGUID
                                            left join CageRange cr on cr.CageRangeID = t.CageRangeID
                                            inner join Hall h on cr.HallID = h.HallID OR h.HallID = t.HallID
                                            WHERE t.Deleted = 0 AND t.TreatmentEndedOn is null AND ts.Deleted = 0 AND ts.CompletedOn is null AND h.HallID = {0} AND ts.DueOn <= date('now', '+1 day')
                                            ) + (
                                            SELECT COUNT(DISTINCT t.TerminationID) FROM termination t
                                            inner join CageRange cr on cr.CageRangeID = t.CageRangeID
                                            WHERE t.Deleted = 0 AND t.TerminatedOn is null AND t.RejectedByUserID is null AND cr.HallID = {0} AND t.DueOn <= date('now', '+1 day'))", h.HallID);

                h.DueItems = EntityManager.Instance.Db.ExecuteScalar<int>(dueItemsQuery);

                // Remember the All hall; it must be inserted first since it'll get sorted to the bottom otherwise, should it have a number as well
                if (h.Name == "[ALL]")
                    allHall = h;
            }

            // Turns a name piece into an int when it parses, and leaves it a string otherwise.
            var convert = (Func<string, dynamic>)(str =>
            {
                try
                {
                    return int.Parse(str);
                }
                catch { return str; }
            });

            // Spaces are removed and each name is split around runs of digits, keeping the digits.
            // For example, "Hall 10" becomes "Hall", 10, "", so EnumerableComparer gets 10 and 2
            // as numbers rather than as text.
            result = result.OrderBy(h => Regex.Split(h.Name.Replace(" ", ""), "([0-9]+)").Select(convert), new EnumerableComparer<dynamic>()).ToList();

            if (allHall != null)
            {
                result.Remove(allHall);
                // Moved to index 0 after sorting, so [ALL] comes first wherever the sort placed
                // it.
                result.Insert(0, allHall);
            }
           

            return result;
        }

        public static Hall GetAllHall()
        {
            // Finds the hall by its literal name [ALL]. Returns null if there is none.
            var query = "SELECT * FROM Hall WHERE Deleted = 0 AND Name = '[ALL]'";

            return EntityManager.Instance.Db.Query<Hall>(query).FirstOrDefault();
        }
    }
}
