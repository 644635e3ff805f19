/*
 * Maps treatment steps to a local SQLite table keyed by a GUID made on the device, with a server
 * ID filled in once the server has accepted the row. Save always writes locally with NeedsSync set
 * before it tries the server. When the server returns a copy, that copy is stored marked as synced
 * and returned. UploadAllUnsynced submits again every row that is still flagged.
 */
using System;
using System.Collections.Generic;
using SQLite;
using NordeRex.Core.Shared.SAL;

namespace NordeRex.Core.Shared.DAL.Model
{
	[Table ("TreatmentStep")]
	public class TreatmentStep : BaseEntity
	{
		[PrimaryKey()]
		public string TreatmentStepGUID { get; set; }
		public int TreatmentStepID { get; set; }
		public DateTime CreatedOn { get; set; }
		public int TreatmentID { get; set; } //Used in order to link between device and online.
		public int CreatedByUserID { get; set; }
		public int StepNumber { get; set; }
		public DateTime DueOn { get; set; }
		public int PreparationID { get; set; }
		public decimal Amount { get; set; }
		public bool IsOptional { get; set; }
		public int UnitID { get; set; }
		public DateTime? CompletedOn { get; set; }
		public int? CompletedByUserID { get; set; }
		public DateTime? RejectedOn { get; set; }
		public int? RejectedByUserID { get; set; }
		public string TreatmentGUID { get; set; }
		public DateTime ModifiedOn { get; set; }
		public bool Deleted { get; set; }

		public static TreatmentStep Create(string treatmentGUID)
		{
			return new TreatmentStep 
            {
				TreatmentStepGUID = Guid.NewGuid().ToString(),
				TreatmentGUID = treatmentGUID
			};
		}

		/// <summary>
		/// A step belongs to a treatment if it carries the treatment's GUID or, once linked, its
		/// positive server ID; the TreatmentID &gt; 0 test stops unlinked steps with ID 0 from
		/// matching a treatment whose ID is also 0. Deleted rows are left out.
		/// </summary>
		public static List<TreatmentStep> GetTreatmentSteps(int treatmentId, string treatmentGuid)
		{
            return EntityManager.Instance.Db.Query<TreatmentStep>(
				"SELECT DISTINCT * FROM TreatmentStep WHERE (TreatmentGUID = ? OR (TreatmentID > 0 AND TreatmentID = ?)) AND Deleted = 0", 
				treatmentGuid, treatmentId);
		}

        public TreatmentStep Save(int treatmentId, bool saveOnline = true)
		{
            if (CreatedByUserID == 0)
            {
                Settings settings = Settings.GetSettings();
				CreatedByUserID = settings.UserID;
			}

			// Takes the treatment's server ID only when it is known (positive) and the step has
			// none yet, so an existing link is never overwritten.
			if(treatmentId > 0 && TreatmentID == 0)
               TreatmentID = treatmentId;

            NeedsSync = true;
			EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
				var onlineVersion = RestTreatmentStep.Submit(this);
                if(onlineVersion != null)
				{
					onlineVersion.NeedsSync = false;
					EntityManager.Instance.Db.InsertOrReplace(onlineVersion);
                    return onlineVersion;
				}
            }
			return this; //Returns offline version, as save online failed or was disabled.
		}

		public static List<TreatmentStep> GetAllUnsynced()
		{
			return EntityManager.Instance.Db.Query<TreatmentStep>("SELECT * FROM TreatmentStep WHERE NeedsSync = 1 AND Deleted = 0");
		}

		public static void UploadAllUnsynced()
		{
			foreach(var step in GetAllUnsynced())
			{
				var onlineVersion = RestTreatmentStep.Submit(step);
				// A null result leaves the row flagged, so the next call submits it again.
				if (onlineVersion != null)
				{
					onlineVersion.NeedsSync = false;
                	EntityManager.Instance.Db.InsertOrReplace(onlineVersion);
				}
			}
		}
	}
}
