/*
 * Maps the TreatmentOutcome lookup table of outcome IDs with display names and aliases;
 * Treatment's outcome methods and completed-log query use the nested enum's numbers.
 */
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
        /// The TreatmentOutcomeID values that Treatment and Termination set.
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
