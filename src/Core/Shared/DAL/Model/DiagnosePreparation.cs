/*
 * Maps the preparations prescribed for a diagnosis, with their amounts and dosing fields, and
 * looks them up by diagnosis.
 */
using System.Collections.Generic;
using SQLite;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("DiagnosePreparation")]
    public partial class DiagnosePreparation
    {
        [PrimaryKey]
        public int DiagnosePreparationID
        {
            get;
            set;
        }

        public int FarmID
        {
            get;
            set;
        }

        public int DiagnoseID
        {
            get;
            set;
        }

        public int PreparationID
        {
            get;
            set;
        }

        public decimal Amount
        {
            get;
            set;
        }

        public bool IsOptional
        {
            get;
            set;
        }

        public int DaysUntillNextDose
        {
            get;
            set;
        }

        public int DosesPerDay
        {
            get;
            set;
        }

        public int RepeatCount
        {
            get;
            set;
        }

        public string Description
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

    public partial class DiagnosePreparation
    {
        public static List<DiagnosePreparation> GetDiagnosePreparations(int diagnoseId)
        {
            string query = "SELECT * FROM DiagnosePreparation WHERE DiagnoseID = ? AND Deleted = 0";

            // The id is passed as a single bound parameter. Deleted rows are excluded, and an
            // unknown diagnosis yields an empty list. Diagnose.GetDiagnoses uses this same table
            // to hide diagnoses that have no such row.
            return EntityManager.Instance.Db.Query<DiagnosePreparation>(query, diagnoseId);
        }
    }
}
