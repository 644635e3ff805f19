/*
 * Maps the Diagnose table and reads diagnoses that are not soft-deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.SAL;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("Diagnose")]
    public partial class Diagnose
    {
        [PrimaryKey]
        public int DiagnoseID
        {
            get;
            set;
        }

        public int MediaID
        {
            get;
            set;
        }

        public int PriorityCount
        {
            get;
            set;
        }

        public bool IsDiagnoseAllowedOnAll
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

        public bool IsTreatable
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

    public partial class Diagnose
    {
        public static List<Diagnose> GetDiagnoses()
        {
            // The LEFT JOIN plus the DiagnosePreparationID IS NOT NULL test keeps only diagnoses
            // with at least one live preparation. GROUP BY collapses the one row per preparation
            // back to one row per diagnosis. The list runs from the highest PriorityCount down.
            string query = "SELECT d.* FROM Diagnose d LEFT JOIN DiagnosePreparation dp ON dp.DiagnoseID = d.DiagnoseID AND dp.Deleted = 0 WHERE d.Deleted = 0 AND (DiagnosePreparationID IS NOT NULL) GROUP BY d.DiagnoseID ORDER BY d.PriorityCount DESC";

            return EntityManager.Instance.Db.Query<Diagnose>(query);
        }

        public static Diagnose GetDiagnose(int diagnoseId)
        {
            // Any exception from the query is caught and reported as null. That is the same result
            // as an unknown or deleted id, so callers cannot tell a failure from a missing
            // diagnosis.
            try
            {
                string query = "SELECT * FROM Diagnose WHERE DiagnoseID = ? AND Deleted = 0";
                return EntityManager.Instance.Db.Query<Diagnose>(query, new object[] { diagnoseId }).FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
