/*
 * Records fodder usage amounts in the local database and uploads them through RestFodderUsage,
 * keeping at most one unsynced record per creation day. Create sets only a GUID and a noon
 * creation time. Save deletes other unsynced records from that day, then writes and uploads.
 * UploadAllUnsynced resends the records still flagged.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Newtonsoft;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.SAL;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("FodderUsage")]
    public partial class FodderUsage : BaseEntity
    {
        [PrimaryKey]
        public string FodderUsageGUID
        {
            get;
            set;
        }

        public int FodderUsageID
        {
            get;
            set;
        }

        public bool Deleted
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

        public int FarmID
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

    public partial class FodderUsage
    {

        public static FodderUsage Create()
        {
            var result = new FodderUsage
            {
                FodderUsageGUID = Guid.NewGuid().ToString(),
                CreatedOn = DateTime.Today.Date.AddSeconds(43200)
            };

            return result;
        }

        public FodderUsage Save(bool saveOnline = true)
        {
            this.NeedsSync = true;

            var unsyncedFodderUsageCollection = GetAllUnsynced();
            foreach (var fodderUsage in unsyncedFodderUsageCollection)
            {
                // Matches on the creation day alone, with no farm or user test. Saving a second
                // usage on the same day removes the first one if it is still unsynced.
                if (fodderUsage.CreatedOn.Date == CreatedOn.Date)
                    EntityManager.Instance.Db.Delete<FodderUsage>(fodderUsage.FodderUsageGUID);
            }

            EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
                var savedFodderUsage = RestFodderUsage.Submit(this);
                if (savedFodderUsage != null)
                {
                    savedFodderUsage.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(savedFodderUsage);
                    // On success the caller receives the server's copy.
                    return savedFodderUsage;
                }
            }
            // Null when offline or when the upload failed. The row stays stored with NeedsSync =
            // 1.
            return null;
        }

        public static List<FodderUsage> GetAllUnsynced()
        {
            string query = "SELECT * FROM FodderUsage WHERE NeedsSync = 1 AND Deleted = 0";

            return EntityManager.Instance.Db.Query<FodderUsage>(query);
        }

        public static void UploadAllUnsynced()
        {
            var unsyncedFodderUsageCollection = GetAllUnsynced();

            foreach (var fodderUsage in unsyncedFodderUsageCollection)
            {
                var result = RestFodderUsage.Submit(fodderUsage);
                if (result != null)
                {
                    // Unlike Save, this rewrites the local object, not the server result, with
                    // NeedsSync cleared.
                    fodderUsage.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(fodderUsage);
                }
            }
        }
    }
}
