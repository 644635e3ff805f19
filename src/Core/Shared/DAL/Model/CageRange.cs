/*
 * Maps the CageRange table for sqlite-net and reads its rows through the shared EntityManager
 * connection. Both queries leave out rows flagged Deleted, so soft-deleted ranges never reach
 * callers. Death copies CageRangeID from a Treatment to tie a death to a range.
 */
using System.Collections.Generic;
using SQLite;
using NordeRex.Core.Shared.DAL;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("CageRange")]
    public partial class CageRange
    {
        [PrimaryKey]
        public int CageRangeID
        {
            get;
            set;
        }

        public int HallID
        {
            get;
            set;
        }

        public string RowName
        {
            get;
            set;
        }

        public int? AnimalTypeID
        {
            get;
            set;
        }

        public int? AnimalGenderID
        {
            get;
            set;
        }

        public string AnimalStrain
        {
            get;
            set;
        }

        public int NumberFrom
        {
            get;
            set;
        }

        public int NumberTo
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
    }

    public partial class CageRange
    {

        public static List<CageRange> GetAllCageRanges()
        {
            // Returns every live range in every hall, in whatever order SQLite yields them.
            string query = "SELECT * FROM CageRange WHERE Deleted = 0";

            return EntityManager.Instance.Db.Query<CageRange>(query);
        }

        public static List<CageRange> GetCageRangesByHall(int hallId)
        {
            // The hall id is an int formatted straight into the SQL text. An unknown id returns an
            // empty list.
            string query = string.Format("SELECT * FROM CageRange WHERE HallID = {0} AND Deleted = 0", hallId);

            return EntityManager.Instance.Db.Query<CageRange>(query);
        }
    }
}
