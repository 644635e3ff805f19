/*
 * A due treatment or termination for a diagnosis, optionally placed by hall, cage range and cage
 * number.
 */
using System;

namespace NordeRex.Core.Shared.DAL
{
    public interface ITreatment
    {
        DateTime DueOn { get; }

        int? HallID { get; set; }
        int? CageRangeID { get; set; }
        int? CageNumber { get; set; }

        int DiagnoseID { get; set; }

        string RowName { get; set; }

        TreatmentType Type { get; set; }
    }
}
