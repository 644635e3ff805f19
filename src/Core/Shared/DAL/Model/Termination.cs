/*
 * Stores terminations in the local SQLite table and keeps them in step with the REST service.
 * Create builds an unsaved record stamped with the current user from Settings; Save writes it
 * locally with NeedsSync set and then optionally submits it, replacing the local row with the
 * service's returned copy on success. Rows the service did not confirm keep NeedsSync and are
 * resubmitted by UploadAllUnsynced. Open and terminated records are read per hall through joins on
 * CageRange and Hall, and Well and Dead mark a termination rejected and pass the outcome to its
 * linked Treatment.
 */
using System;
using System.Linq;
using SQLite;
using System.Collections.Generic;

namespace NordeRex.Core.Shared.DAL.Model
{
    /// <summary>
    /// Rows are keyed locally by TerminationGUID, set at creation, so a record can be stored before
    /// the service has given it a TerminationID.
    /// </summary>
    [Table("Termination")]
    public class Termination : BaseEntity, ITreatment
    {
        [PrimaryKey]
        public string TerminationGUID { get; set; }
        public int TerminationID { get; set; }
        public DateTime CreatedOn { get; set; }
        public int CreatedByUserID { get; set; }
        public int DiagnoseID { get; set; }
        public DateTime? TerminatedOn { get; set; }
        public int? TerminatedByUserID { get; set; }
        public int? AnimalTypeID { get; set; }
        public int? AnimalGenderID { get; set; }
        public int AnimalCount { get; set; }
        public DateTime DueOn { get; set; }
        public int? TreatmentID { get; set; }
        public string TreatmentGUID { get; set; }
        public DateTime? RejectedOn { get; set; }
        public int? RejectedByUserID { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? CageNumber { get; set; }
        public int? CageRangeID { get; set; }
        public bool Deleted { get; set; }

        /// <summary>
        /// These three are not columns, so objects read back by the queries here come with them
        /// unset.
        /// </summary>
        [Ignore]
        public string RowName { get; set; }
        [Ignore]
        public TreatmentType Type { get; set; }
        [Ignore]
        public int? HallID { get; set; }

        /// <summary>
        /// Only builds the object; nothing is stored until Save, and DueOn is left at its default.
        /// </summary>
        public static Termination Create()
        {
            var settings = Settings.GetSettings();

            return new Termination()
            {
                TerminationGUID = Guid.NewGuid().ToString(),
                CreatedOn = DateTime.Now,
                CreatedByUserID = settings.UserID
            };
        }

        /// <summary>
        /// Copies the treatment's animals, place, diagnose and links, with DueOn set to now;
        /// nothing is stored until Save.
        /// </summary>
        public static Termination Create(Treatment treatment)
        {
            var settings = Settings.GetSettings();

            return new Termination()
            {
                TerminationGUID = Guid.NewGuid().ToString(),
                CreatedOn = DateTime.Now,
                DueOn = DateTime.Now,
                AnimalGenderID = treatment.AnimalGenderID,
                AnimalTypeID = treatment.AnimalTypeID,
                CageNumber = treatment.CageNumber,
                CageRangeID = treatment.CageRangeID,
                AnimalCount = treatment.AnimalCount,
                Deleted = false,
                DiagnoseID = treatment.DiagnoseID,
                TreatmentID = treatment.TreatmentID,
                TreatmentGUID = treatment.TreatmentGUID,
                CreatedByUserID = settings.UserID
            };
        }

        public static Termination GetTermination(int terminationId, string terminationGuid)
        {
            // An ID of 0 belongs to every termination not yet synced, so only a server ID above 0 is
            // matched; the Deleted filter applies to both matches.
            return (from t in EntityManager.Instance.Db.Query<Termination>("SELECT * FROM Termination WHERE ((TerminationID > 0 AND TerminationID = ?) OR TerminationGUID = ?) AND Deleted = 0", terminationId, terminationGuid) select t).FirstOrDefault();
        }

        /// <summary>
        /// Returns terminations with no TerminatedOn; a hallId of 0 returns all halls. The inner
        /// joins drop rows whose range or hall is missing. In SQLite, Name*1 takes a name's leading
        /// number, so halls "2" and "10" sort as 2 then 10, and names that are not numbers fall to
        /// the text sort after it.
        /// </summary>
        public static List<Termination> GetTerminations(int hallId = 0)
        {
            var query = $@"SELECT t.* FROM Termination t
                                        INNER JOIN CageRange cr ON cr.CageRangeID = t.CageRangeID
                                        INNER JOIN Hall h ON h.HallID = cr.HallID
                                        WHERE t.TerminatedOn IS NULL AND t.Deleted = 0 AND ({hallId} = 0 OR {hallId} = h.HallID)
                                        ORDER BY h.Name*1, h.Name, cr.RowName*1, cr.RowName, t.CageNumber";

            return (from t in EntityManager.Instance.Db.Query<Termination>(query) select t).ToList();
        }

        /// <summary>
        /// The same joins and hall filter as GetTerminations, but for terminated records, newest
        /// first.
        /// </summary>
        public static List<Termination> GetLog(int hallId = 0)
        {
            var query = $@"SELECT t.* FROM Termination t
                                        INNER JOIN CageRange cr ON cr.CageRangeID = t.CageRangeID
                                        INNER JOIN Hall h ON h.HallID = cr.HallID
                                        WHERE t.TerminatedOn IS NOT NULL AND t.Deleted = 0 AND ({hallId} = 0 OR {hallId} = h.HallID)
                                        ORDER BY t.TerminatedOn DESC";

            return (from t in EntityManager.Instance.Db.Query<Termination>(query) select t).ToList();
        }

        /// <summary>
        /// Rejects this termination as well and saves it, then gives a linked treatment the Well
        /// outcome and runs its own Well with the same saveOnline flag.
        /// </summary>
        public void Well(bool saveOnline = true)
        {
            var settings = Settings.GetSettings();

            RejectedOn = DateTime.Now;
            RejectedByUserID = settings.UserID;
            Save(saveOnline);

            // A missing TreatmentID is passed as 0 so the lookup can still go by TreatmentGUID.
            if (TreatmentID.HasValue || !string.IsNullOrEmpty(TreatmentGUID))
            {
                var t = Treatment.GetTreatment(TreatmentID.GetValueOrDefault(0), TreatmentGUID);
                if (t != null)
                {
                    t.TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Well;
                    t.Well(saveOnline);
                }
            }

        }

        /// <summary>
        /// Rejects the termination, sets a linked treatment's outcome to Death and saves it, then
        /// records a Death carrying the same animals, count, place and diagnose.
        /// </summary>
        public void Dead(bool saveOnline = true)
        {
            var settings = Settings.GetSettings();

            RejectedOn = DateTime.Now;
            RejectedByUserID = settings.UserID;
            Save(saveOnline);

            if (TreatmentID.HasValue || !string.IsNullOrEmpty(TreatmentGUID))
            {
                var t = Treatment.GetTreatment(TreatmentID.GetValueOrDefault(0), TreatmentGUID);
                if (t != null)
                {
                    t.TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Death;
                    t.Save(saveOnline);
                }
            }

            //Save death
            var d = Death.Create();

            d.DueOn = DateTime.Now;
            d.AnimalGenderID = AnimalGenderID;
            d.AnimalTypeID = AnimalTypeID;
            d.CageNumber = CageNumber;
            d.CageRangeID = CageRangeID;
            d.AnimalCount = AnimalCount;
            d.DiagnoseID = DiagnoseID;
            d.Deleted = false;
            d.SaveDeath(saveOnline);
        }

        /// <summary>
        /// Sets the terminated time and user, which moves the record from GetTerminations to
        /// GetLog.
        /// </summary>
        public void HasBeenTerminated(bool saveOnline = true)
        {
            var settings = Settings.GetSettings();

            TerminatedOn = DateTime.Now;
            TerminatedByUserID = settings.UserID;
            Save(saveOnline);
        }

        /// <summary>
        /// Returns the service's copy when the submit succeeds and this object otherwise, so
        /// callers should keep the returned instance.
        /// </summary>
        public Termination Save(bool saveOnline = true)
        {
            // A creator of 0 is treated as unset and filled from the stored settings.
            if (CreatedByUserID == 0)
            {
                var settings = Settings.GetSettings();
                CreatedByUserID = settings.UserID;
            }

            // The local write comes first with NeedsSync set, so a failed or skipped submit leaves
            // the row queued for UploadAllUnsynced.
            NeedsSync = true;
            EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
                var returnedTermination = SAL.RestTermination.Submit(this);
                if (returnedTermination != null)
                {
                    returnedTermination.NeedsSync = false;
                    // The returned copy is stored with NeedsSync false, replacing the row that has
                    // the same primary key.
                    EntityManager.Instance.Db.InsertOrReplace(returnedTermination);
                    return returnedTermination;
                }
            }

            return this;
        }

        public static List<Termination> GetAllUnsynced()
        {
            // Deleted rows are never uploaded, even when they are flagged for sync.
            return EntityManager.Instance.Db.Query<Termination>("SELECT * FROM Termination WHERE NeedsSync = 1 AND Deleted = 0");
        }

        public static void UploadAllUnsynced()
        {
            var unsynced = GetAllUnsynced();
            foreach (var u in unsynced)
            {
                // A null reply leaves that row's NeedsSync set, so the next run submits it again.
                var updatedFromOnline = SAL.RestTermination.Submit(u);
                if (updatedFromOnline != null)
                {
                    updatedFromOnline.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(updatedFromOnline);
                }
            }
        }
    }
}
