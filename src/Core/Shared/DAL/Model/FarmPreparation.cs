/*
 * Keeps each farm's stock of a preparation in the local database and syncs it with the server
 * through RestFarmPreparation. Save writes the row with NeedsSync set and then tries the upload.
 * DecreaseAmountLocally lowers the stock without marking the row for sync. UploadAllUnsynced
 * resends flagged rows after adding back the amounts of unsynced FarmPreparationWaste records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using NordeRex.Core.Shared.SAL;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("FarmPreparation")]
    public partial class FarmPreparation : BaseEntity
    {
        [PrimaryKey]
        public int FarmPreparationID
        {
            get;
            set;
        }

        public int FarmID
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

        public bool Deleted
        {
            get;
            set;
        }

        public string UnitName
        {
            get;
            set;
        }

        public int UnitID
        {
            get;
            set;
        }

        public string PreparationName
        {
            get;
            set;
        }

        public DateTime Date
        {
            get;
            set;
        }
    }

    public partial class FarmPreparation
    {
        public static List<FarmPreparation> GetFarmPreparations()
        {
            // Unlike the other queries here, this one also returns deleted rows.
            string query = "SELECT * FROM FarmPreparation";

            return EntityManager.Instance.Db.Query<FarmPreparation>(query);
        }

        public static FarmPreparation GetFarmPreparation(int preparationId)
        {
            string query = "SELECT * FROM FarmPreparation WHERE PreparationID = ?";

            // SingleOrDefault throws if more than one row has this PreparationID and gives null if
            // none does.
            return EntityManager.Instance.Db.Query<FarmPreparation>(query, new object[] { preparationId }).SingleOrDefault();
        }

        /// <summary>
        /// Returns true only when the server accepted the row. A false result still leaves the
        /// local row saved with NeedsSync = 1.
        /// </summary>
        public bool Save(bool saveOnline = true)
        {
            this.NeedsSync = true;

            EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
                var savedFarmPreparation = RestFarmPreparation.Submit(this);

                if (savedFarmPreparation != null)
                {
                    savedFarmPreparation.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(savedFarmPreparation);
                    return true;
                }
            }
            return false;
        }

        public void DecreaseAmountLocally(decimal amount)
        {
            // Stock is clamped at zero: with 3 in stock and 5 taken, Amount becomes 0, not -2.
            // NeedsSync is not changed here.
            this.Amount = Math.Max(0, this.Amount - amount);
            EntityManager.Instance.Db.InsertOrReplace(this);
        }

        public static List<FarmPreparation> GetAllUnsynced()
        {
            string query = "SELECT * FROM FarmPreparation WHERE NeedsSync = 1 AND Deleted = 0";

            return EntityManager.Instance.Db.Query<FarmPreparation>(query);
        }

        public static void UploadAllUnsynced()
        {
            var unsyncedFarmPreparations = GetAllUnsynced();
            var unsyncedFarmPreparationWasteCollection = FarmPreparationWaste.GetAllUnsynced();
            foreach(var preparation in unsyncedFarmPreparations)
            {
                // Each unsynced waste for this preparation is added to the amount before upload.
                // With an Amount of 8 and wastes of 1.5 and 0.5, the server receives 10. The sum
                // changes only the in-memory object; the stored row is rewritten only if the
                // server returns a result.
                foreach (var waste in unsyncedFarmPreparationWasteCollection.Where(waste => waste.FarmPreparationID == preparation.FarmPreparationID))
                {
                    preparation.Amount += waste.Amount;
                }
                var result = RestFarmPreparation.Submit(preparation);
                if (result != null)
                {
                    result.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(result);
                }
            }
        }
    }
}
