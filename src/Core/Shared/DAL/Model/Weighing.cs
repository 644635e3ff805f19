/*
 * Records a weight for a location and keeps it in the local Weighing table, keyed by a GUID made
 * on the device. Create fills creator, farm and timestamps from the settings, and Copy starts a
 * new record that carries over the animal and date fields. GetIssues checks a record before Save
 * writes it locally with NeedsSync set and then tries the server, in the same way TreatmentStep
 * does. ShouldDownloadFreshData compares the last sync time with a configured interval.
 */
using System;
using System.Collections.Generic;
using NordeRex.Core.Shared.Language;
using SQLite;
using NordeRex.Core.Shared.SAL;

namespace NordeRex.Core.Shared.DAL.Model
{
	[Table ("Weighing")]
	public class Weighing : BaseEntity
	{
		[PrimaryKey()]
		public string WeighingGUID { get; set; }
		public int WeighingID { get; set; }
		public int Weight { get; set; }
		public DateTime CreatedOn { get; set; }
        public DateTime Date { get; set; }
		public int CreatedByUserID { get; set; }
		public int? CageNumber { get; set; }
		public int? CageRangeID { get; set; }
        public int? AnimalTypeID { get; set; }
        public int? AnimalGenderID { get; set; }
        public int? HallID { get; set; }
		public DateTime ModifiedOn { get; set; }
		public bool Deleted { get; set; }
		public string RowName { get; set; }
		public int FarmID { get; set; }
		[Ignore]
		public bool IsLocationValid { get; set; }

		public static Weighing Create()
		{
			var settings = Settings.GetSettings();
			return new Weighing 
			{
				WeighingGUID = Guid.NewGuid().ToString(),
				CreatedOn = DateTime.Now,
				CreatedByUserID = settings.UserID,
                ModifiedOn = DateTime.Now,
                Date = DateTime.Now,
                FarmID = settings.FarmID
			};
		}

		/// <summary>
		/// The copy gets its own GUID and leaves Weight, the location fields, ModifiedOn and the
		/// server ID at their defaults, so it becomes a new record rather than a duplicate row.
		/// </summary>
		public static Weighing Copy(Weighing original)
		{
			return new Weighing 
			{
				WeighingGUID = Guid.NewGuid().ToString(),
				CreatedOn = original.CreatedOn,
				AnimalGenderID = original.AnimalGenderID,
				AnimalTypeID = original.AnimalTypeID,
				CreatedByUserID = original.CreatedByUserID,
                Deleted = original.Deleted,
                FarmID = original.FarmID,
                Date = original.Date
			};
		}

		/// <summary>
		/// Discards the object Save returns, so the caller's instance keeps NeedsSync set even when
		/// the server accepted the weighing.
		/// </summary>
		public void Weigh(bool saveOnline = true)
		{
			Save(saveOnline);
		}

		public List<string> GetIssues() 
		{
			var issues = new List<string>();
			// A weight of 0 counts as not entered.
			if (Weight == 0) 
			{
				issues.Add(LanguageHelper.SharedHelper.GetText("IssueWeight"));
			}

			if (!IsLocationValid)
			{
				issues.Add(LanguageHelper.SharedHelper.GetText("IssueLocation"));
			}

			return issues;
		}


        public Weighing Save(bool saveOnline = true)
		{
			if (CreatedByUserID == 0)
			{
				var settings = Settings.GetSettings();
				CreatedByUserID = settings.UserID;
			}
                
			NeedsSync = true;
			EntityManager.Instance.Db.InsertOrReplace(this);

			if (saveOnline)
			{
				var onlineVersion = RestWeighing.Submit(this);
				if (onlineVersion != null)
				{
					onlineVersion.NeedsSync = false;
					EntityManager.Instance.Db.InsertOrReplace(onlineVersion);
					return onlineVersion;
				}
			}
			return this; //Returns offline version, as save online failed or was disabled.
		}

		public static List<Weighing> GetAllUnsynced()
		{
			// Selects every flagged row, whether it is deleted or not.
			return EntityManager.Instance.Db.Query<Weighing>("SELECT * FROM Weighing WHERE NeedsSync = 1");
		}

		public static void UploadAllUnsynced()
		{
			foreach(var weighing in GetAllUnsynced())
			{
				var onlineVersion = RestWeighing.Submit(weighing);
				if (onlineVersion != null)
				{
					onlineVersion.NeedsSync = false;
					EntityManager.Instance.Db.InsertOrReplace(onlineVersion);
				}
			}
		}

		public static bool ShouldDownloadFreshData()
		{
			// If the interval were 30 minutes and the last sync was 45 minutes ago, 45 > 30 gives
			// true; at exactly 30 minutes the result is false.
			return (DateTime.Now - Settings.GetSettings().LatestSync).TotalMinutes > Constants.MinutesBeforeDataRefresh;

		}
	}
}
