using SQLite;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("TreatmentOutcome")]
    public class TreatmentOutcome {
        [PrimaryKey]
        public int TreatmentOutcomeID { get; set; }
        public string DisplayName { get; set; }
        public string Alias { get; set; }

        /// <summary>
        /// These numbers match the TreatmentOutcomeID literals set in Treatment.
        /// </summary>
        public enum TreatmentOutcomes
        {
            Treated = 1,
            Well = 2,
            Death = 3,
            Terminated = 4
        }
   }
}
