/*
 * Maps the Farm table and reads farms from the local database. It returns either all live farms
 * sorted by name or the one farm whose CHR number is stored in settings.
 */
using System.Collections.Generic;
using SQLite;
using NordeRex.Core.Shared.SAL;
using System.Linq;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("Farm")]
    public partial class Farm
    {
        [PrimaryKey]
        public int FarmID
        {
            get;
            set;
        }

        public int CustomerID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int AnimalFemaleCount
        {
            get;
            set;
        }

        public int CHRNumber
        {
            get;
            set;
        }

        public bool IsRowNumeric
        {
            get;
            set;
        }

        public bool IsHallNumeric
        {
            get;
            set;
        }

        public bool Deleted
        {
            get;
            set;
        }

        public bool UsesRows
        {
            get;
            set;
        }

        public bool RememberLocation
        {
            get;
            set;
        }
    }

    public partial class Farm
    {
        public static List<Farm> GetFarms()
        {
            return EntityManager.Instance.Db.Query<Farm>("SELECT * FROM Farm WHERE Deleted = 0 ORDER BY Name");
        }

        /// <summary>
        /// Loads every live farm only to count them. An empty table gives 0.
        /// </summary>
        public static int FarmCount()
        {
            return GetFarms().Count;
        }

        public static Farm GetCurrentFarm()
        {
            var settings = Settings.GetSettings();

            // The current farm is found by the CHRNumber in settings, not by FarmID. If no live
            // farm matches, FirstOrDefault gives null; if several match, it gives the first row.
            var result = EntityManager.Instance.Db.Query<Farm>("SELECT * FROM Farm WHERE Deleted = 0 AND CHRNumber = ?", new object[]{ settings.CHRNumber });

            return result.FirstOrDefault();
        }
    }
}
