/*
 * Records wasted amounts of a farm preparation and sends them to the server through
 * RestFarmPreparationWaste. Create builds a record tied to a FarmPreparation, and Save stores it
 * with NeedsSync set and uploads it. UploadAllUnsynced retries the records still stored. Once the
 * server accepts a record, its local row is deleted rather than kept as synced.
 */
using System;
using System.Collections.Generic;
using SQLite;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.SAL;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("FarmPreparationWaste")]
    public partial class FarmPreparationWaste : BaseEntity
    {
        [PrimaryKey]
        public string FarmPreparationWasteGUID
        {
            get;
            set;
        }

        public int FarmPreparationWasteID
        {
            get;
            set;
        }

        public DateTime CreatedOn
        {
            get;
            set;
        }

        public DateTime Date
        {
            get;
            set;
        }

        public bool Deleted
        {
            get;
            set;
        }

        public int CreatedByUserID
        {
            get;
            set;
        }

        public int FarmPreparationID
        {
            get;
            set;
        }

        public decimal Amount
        {
            get;
            set;
        }
    }

    public partial class FarmPreparationWaste
    {
        public static FarmPreparationWaste Create(FarmPreparation farmPreparation)
        {
            var result = new FarmPreparationWaste
            {
                FarmPreparationWasteGUID = Guid.NewGuid().ToString(),
                FarmPreparationID = farmPreparation.FarmPreparationID,
                CreatedByUserID = Settings.GetSettings().UserID,
                CreatedOn = DateTime.Now,
                Deleted = false
            };

            // If the preparation's Date is unset (DateTime.MinValue), the waste gets the current
            // date and time. Otherwise the preparation's date is copied.
            result.Date = farmPreparation.Date == DateTime.MinValue ? DateTime.Now : farmPreparation.Date;

            return result;
        }
    }

    public partial class FarmPreparationWaste
    {
        public FarmPreparationWaste Save(bool saveOnline = true)
        {
            this.NeedsSync = true;

            EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
                var savedFarmPreparationWaste = RestFarmPreparationWaste.Submit(this);
                if (savedFarmPreparationWaste != null)
                {
                    // The server result is not stored. Removing the local row keeps the waste out
                    // of GetAllUnsynced, so FarmPreparation.UploadAllUnsynced no longer adds its
                    // amount back.
                    EntityManager.Instance.Db.Delete(this);
                }
            }
            // Returns this instance whether or not the upload worked.
            return this;
        }

        public static List<FarmPreparationWaste> GetAllUnsynced()
        {
            string query = "SELECT * FROM FarmPreparationWaste WHERE NeedsSync = 1 AND Deleted = 0";

            return EntityManager.Instance.Db.Query<FarmPreparationWaste>(query);
        }

        public static void UploadAllUnsynced()
        {
            var unsyncedFarmPreparationWastes = GetAllUnsynced();

            foreach (var farmPreparationWaste  in unsyncedFarmPreparationWastes)
            {
                var result = RestFarmPreparationWaste.Submit(farmPreparationWaste);
                if (result != null)
                {
                    // Same handling as in Save: the local row is removed once the server has
                    // accepted the record.
                    EntityManager.Instance.Db.Delete(farmPreparationWaste);
                }
            }
        }
    }
}
