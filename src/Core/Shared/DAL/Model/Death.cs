/*
 * Records animal deaths in the local SQLite database and pushes them to the server through
 * RestDeath. A death is built with Create, either empty or copied from a Treatment, then stored
 * with SaveDeath. SaveDeath writes the row with NeedsSync set before it tries the upload, and
 * UploadAllUnsynced retries any rows still flagged. Because InsertOrReplace is keyed on DeathGUID,
 * the row the server returns replaces the local one when it carries the same GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.SAL;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("Death")]
    public partial class Death : BaseEntity
    {
        [PrimaryKey]
        public string DeathGUID
        {
            get;
            set;
        }

        public int DeathID
        {
            get;
            set;
        }

        public DateTime CreatedOn
        {
            get;
            set;
        }

        public int CreatedByUserID
        {
            get;
            set;
        }

        public int DiagnoseID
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

        public int AnimalCount
        {
            get;
            set;
        }

        public DateTime DueOn
        {
            get;
            set;
        }

        public string TreatmentGUID
        {
            get;
            set;
        }

        public int? TreatmentID
        {
            get;
            set;
        }

        public DateTime ModifiedOn
        {
            get;
            set;
        }

        public int? CageNumber
        {
            get;
            set;
        }

        public int? CageRangeID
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

    public partial class Death
    {
        /// <summary>
        /// Sets only the GUID, the creation time and the current user. DueOn stays
        /// DateTime.MinValue and the other fields keep their defaults until the caller fills them.
        /// </summary>
        public static Death Create()
        {
            var settings = Settings.GetSettings();

            var death = new Death()
            {
                DeathGUID = System.Guid.NewGuid().ToString(),
                CreatedOn = DateTime.Now,
                CreatedByUserID = settings.UserID
            };

            return death;
        }

        /// <summary>
        /// Copies the animal, location and diagnosis fields from the treatment, and links back to
        /// it by both TreatmentID and TreatmentGUID. DueOn is set to now.
        /// </summary>
        public static Death Create(Treatment treatment)
        {
            var settings = Settings.GetSettings();

            var death = new Death()
            {
                DeathGUID = System.Guid.NewGuid().ToString(),
                CreatedOn = DateTime.Now,
                DueOn = DateTime.Now,
                AnimalGenderID = treatment.AnimalGenderID,
                AnimalTypeID = treatment.AnimalTypeID,
                AnimalCount = treatment.AnimalCount,
                CageRangeID = treatment.CageRangeID,
                CageNumber = treatment.CageNumber,
                Deleted = false,
                DiagnoseID = treatment.DiagnoseID,
                CreatedByUserID = settings.UserID,
                TreatmentID = treatment.TreatmentID,
                TreatmentGUID = treatment.TreatmentGUID
            };

            return death;
        }

        public Death SaveDeath(bool saveOnline = true)
        {
            // A user id of 0 is treated as unset and is filled from settings just before the save.
            if (this.CreatedByUserID == 0)
            {
                var settings = Settings.GetSettings();
                this.CreatedByUserID = settings.UserID;
            }

            // The flag is written with the local row. If the upload below fails or is skipped, the
            // death stays selectable by GetAllUnsynced.
            this.NeedsSync = true;

            EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
                var savedDeath = RestDeath.Submit(this);
                if (savedDeath != null)
                {
                    savedDeath.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(savedDeath);
                    // The caller gets the server's copy rather than this instance.
                    return savedDeath;
                }
            }
            // Reached when offline or when Submit returned null. The local row still has NeedsSync
            // = 1.
            return this;
        }

        public static void UploadAllUnsynced()
        {
            var unsyncedDeaths = GetAllUnsynced();
            foreach (var death in unsyncedDeaths)
            {
                // Each flagged death is sent on its own. A null result leaves that row flagged for
                // the next run.
                var result = RestDeath.Submit(death);
                if (result != null)
                {
                    result.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(result);
                }
            }
        }

        public static List<Death> GetAllUnsynced()
        {
            string query = "SELECT * FROM Death WHERE NeedsSync = 1 AND Deleted = 0";

            return EntityManager.Instance.Db.Query<Death>(query);
        }

        public static List<Death> GetLog()
        {
            // Newest due date first, with soft-deleted deaths left out.
            string query = "SELECT * FROM Death WHERE DueOn IS NOT NULL AND Deleted = 0 ORDER BY DueOn DESC";

            return EntityManager.Instance.Db.Query<Death>(query).ToList();
        }
    }
}
