/*
 * Treatment is a SQLite-mapped record of one course of treatment for animals at a hall, row or
 * cage location. Its steps are read from TreatmentStep by server ID and GUID on every call rather
 * than cached. InitializeAndSaveTreatment builds the steps from the diagnosis's preparations,
 * numbers them by due day, saves everything, and ends the treatment as Treated when no step is
 * left open. The outcome methods set TreatmentOutcomeID, the end time and the ending user, then
 * call Save; some of them also create a Death or Termination record. Save writes locally with
 * NeedsSync set, optionally submits to the server, stores the returned copy and re-saves the steps
 * with the resulting ID, while UploadAllUnsynced retries flagged rows later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using NordeRex.Core.Shared.SAL;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("Treatment")]
    public class Treatment : BaseEntity, ITreatment
    {
        #region Implemented Interface Variables
        //Core Variables
        [PrimaryKey] public string TreatmentGUID { get; set; }
        /// <summary>
        /// Create leaves this at 0; a nonzero value only arrives on the object returned by
        /// RestTreatment.Submit, so before that the GUID is the only key that identifies the row.
        /// </summary>
        public int TreatmentID { get; set; } //Server Int indexed
        public DateTime CreatedOn { get; set; }
        public int CreatedByUserID { get; set; }
        public int? CageNumber { get; set; }
        public int? CageRangeID { get; set; }
        public int DiagnoseID { get; set; }
        /// <summary>
        /// Null means the treatment is still open: GetTreatments selects only rows where this is
        /// NULL, and Treated returns early once it is set; values come from
        /// TreatmentOutcome.TreatmentOutcomes.
        /// </summary>
        public int? TreatmentOutcomeID { get; set; }
        public DateTime? TreatmentEndedOn { get; set; }
        public int? TreatmentEndedByUserID { get; set; }
        public int? AnimalTypeID { get; set; }
        public int? AnimalGenderID { get; set; }
        public int AnimalCount { get; set; }
        /// <summary>
        /// The hall queries join Hall on either this value or the CageRange's HallID, so a
        /// treatment is found in a hall through either field.
        /// </summary>
        public int? HallID { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool Deleted { get; set; }

        //Helper variables
        public string RowName { get; set; }
        /// <summary>
        /// Not stored; GetIssues reports a location issue whenever this is false, so the caller
        /// must set it before validating.
        /// </summary>
        [Ignore]
        public bool IsLocationValid { get; set; }
        /// <summary>
        /// Not stored; the due-list getters set it so that treatments and terminations can share
        /// one ITreatment list.
        /// </summary>
        [Ignore]
        public TreatmentType Type { get; set; }
        [Ignore]
        public DateTime DueOn
        {
            get
            {
                // Each read queries the steps again; the first row of the lowest open step number
                // gives the date, and with no open step left the current time is returned, so such
                // a treatment always counts as due today.
                TreatmentStep treatmentStep = NextTreatmentSteps().FirstOrDefault();
                return treatmentStep != null ? treatmentStep.DueOn : DateTime.Now;
            }
        }
        public static Treatment Create()
        {
            // The new treatment has TreatmentID 0, no steps and a start time of now; steps are
            // added later by InitializeAndSaveTreatment.
            Settings settings = Settings.GetSettings();
            return new Treatment
            {
                TreatmentGUID = Guid.NewGuid().ToString(),
                CreatedOn = DateTime.Now,
                ShouldStartOn = DateTime.Now,
                CreatedByUserID = settings.UserID,
                AnimalCount = 1
            };
        }

        /// <summary>
        /// Only the listed fields are carried over, with a fresh GUID; everything else, including
        /// TreatmentID and the outcome fields, keeps its default, so the copy is an unsaved open
        /// treatment with no steps.
        /// </summary>
        public static Treatment Copy(Treatment original)
        {
            return new Treatment
            {
                TreatmentGUID = Guid.NewGuid().ToString(),
                CreatedOn = original.CreatedOn,
                ShouldStartOn = original.ShouldStartOn,

                AnimalGenderID = original.AnimalGenderID,
                AnimalTypeID = original.AnimalTypeID,
                CageRangeID = original.CageRangeID,
                HallID = original.HallID,
                RowName = original.RowName,
                CageNumber = original.CageNumber,
                CreatedByUserID = original.CreatedByUserID,
                Deleted = original.Deleted,
                DiagnoseID = original.DiagnoseID,
                Type = original.Type,
            };
        }
        #endregion

        #region DO NOT TOUCH VARIABLES
        /// <summary>
        /// Not stored and stays null until assigned; InitializeAndSaveTreatment fills it, and
        /// HasCompletedSteps reads it directly instead of querying.
        /// </summary>
        [Ignore] public List<TreatmentStep> TreatmentSteps { get; set; }
        /// <summary>
        /// Not stored; InitializeAndSaveTreatment uses it as day 0 when computing each step's
        /// DueOn.
        /// </summary>
        [Ignore] public DateTime ShouldStartOn { get; set; }
        /// <summary>
        /// These three flags waive the type and gender checks in GetIssues, and the hall and cage
        /// flags also trigger the check for diagnoses not allowed on all animals.
        /// </summary>
        [Ignore] public bool IsAllHallsSelected { get; set; }
        [Ignore] public bool IsAllRowsSelected { get; set; }
        [Ignore] public bool IsAllCagesSelected { get; set; }
        #endregion

        #region DO NOT TOUCH METHODS
        public List<TreatmentStep> GetTreatmentSteps()
        {
            // Matches steps by the server ID or the GUID, so the same steps are found before and
            // after the treatment receives a server ID.
            return TreatmentStep.GetTreatmentSteps(TreatmentID, TreatmentGUID);
        }

        int NumberOfSteps()
        {
            List<TreatmentStep> steps = GetTreatmentSteps();
            // Returns the highest StepNumber, or 0 with no steps. After renumbering, steps due on
            // the same day share a number, so steps due on days 0, 0 and 2 are numbered 1, 1 and
            // 2, and this returns 2, not 3.
            return steps.Any() ? steps.Max(s => s.StepNumber) : 0;
        }

        /// <summary>
        /// Builds "done/total" from the highest finished step number and NumberOfSteps; for
        /// example, finished steps up to number 2 out of 4 give "2/4", and "3/4" when isFutureStep
        /// is true.
        /// </summary>
        public string StepStatusString(bool isFutureStep = false)
        {
            try
            {
                List<TreatmentStep> treatmentSteps = PreviousTreatmentSteps();
                int currentStep = treatmentSteps.Any() ? treatmentSteps.Max(ts => ts.StepNumber) : 0;
                if (isFutureStep)
                {
                    currentStep++;
                }
                return string.Format("{0}/{1}", currentStep, NumberOfSteps());
            }
            catch (Exception)
            {
                // Any exception during the lookups turns into an empty label instead of
                // propagating.
                return string.Empty;
            }
        }

        public List<TreatmentStep> PreviousTreatmentSteps()
        {
            // A step counts as finished once a user has either completed or rejected it.
            return GetTreatmentSteps().Where(s => s.CompletedByUserID != null || s.RejectedByUserID != null).ToList();
        }

        /// <summary>
        /// Returns every open step carrying the lowest open step number, since several preparations
        /// can be due on the same step.
        /// </summary>
        public List<TreatmentStep> NextTreatmentSteps()
        {
            List<TreatmentStep> steps = GetTreatmentSteps();
            var futureSteps = steps.Where(s => s.CompletedByUserID == null && s.RejectedByUserID == null);
            // Materialises the filtered sequence once, so the Any, Min and Where calls below do
            // not run the filter again.
            var futureStepsList = futureSteps as IList<TreatmentStep> ?? futureSteps.ToList();
            if (!futureStepsList.Any()) return new List<TreatmentStep>();
            // For open steps numbered 2, 2 and 3, the minimum is 2 and both rows numbered 2 are
            // returned.
            var currentStep = futureStepsList.Min(s => s.StepNumber);
            return futureStepsList.Where(s => s.StepNumber == currentStep).ToList();
        }

        public DateTime? LastTreatmentStepDateTime()
        {
            // Sorts finished steps by CompletedOn and takes the last one; null completion times
            // sort first, so a rejected step without a completion time is only picked when no step
            // has one.
            var lastCompletedOrRejectedTreatmentStep = PreviousTreatmentSteps().OrderBy(s => s.CompletedOn).LastOrDefault();

            // A missing step, a null completion time and DateTime.MinValue are all reported as
            // null, meaning no real completion time is known.
            if (lastCompletedOrRejectedTreatmentStep != null
                && lastCompletedOrRejectedTreatmentStep.CompletedOn != null
                && lastCompletedOrRejectedTreatmentStep.CompletedOn != DateTime.MinValue)
            {
                return lastCompletedOrRejectedTreatmentStep.CompletedOn;
            }

            return null;
        }

        public DateTime NextTreatmentStepDateTime()
        {
            // Same rule as DueOn: the first row of the lowest open step number, or the current
            // time when nothing is open.
            var currentTreatmentStep = NextTreatmentSteps().FirstOrDefault();
            if (currentTreatmentStep != null)
            {
                return currentTreatmentStep.DueOn;
            }

            return DateTime.Now;
        }

        public List<TreatmentStep> FutureTreatmentSteps()
        {
            // Unlike NextTreatmentSteps, this returns every open step, whatever its number.
            return GetTreatmentSteps().Where(s => s.CompletedByUserID == null && s.RejectedByUserID == null).ToList();
        }

        /// <summary>
        /// Completes Treatment steps that are due yet have not been explicitly actioned
        /// </summary>
        public void Treated(bool saveOnline = true)
        {
            // A treatment that already has an outcome is left unchanged.
            if (TreatmentOutcomeID != null)
                return;

            Settings settings = Settings.GetSettings();
            DateTime? lastCompletedDate = null;
            List<TreatmentStep> nextSteps = NextTreatmentSteps();
            // Completes every row of the current step number. A CompletedOn that is already set is
            // kept, and lastCompletedDate ends up holding the last row's date.
            foreach (TreatmentStep treatmentStep in nextSteps)
            {
                if (treatmentStep.CompletedOn == null)
                {
                    treatmentStep.CompletedOn = DateTime.Now;
                }
                lastCompletedDate = treatmentStep.CompletedOn;
                treatmentStep.CompletedByUserID = settings.UserID;
                treatmentStep.Save(TreatmentID, saveOnline);
            }

            // Ends the treatment when the step just completed is the last number; for example,
            // completing step 3 of 3 marks it Treated. With no open steps, FirstOrDefault yields
            // 0, which matches only when the treatment has no steps at all.
            if (nextSteps.Select(s => s.StepNumber).FirstOrDefault() == NumberOfSteps())
            {
                TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Treated;
                TreatmentEndedOn = lastCompletedDate ?? DateTime.Now;
                TreatmentEndedByUserID = settings.UserID;
                Save(saveOnline);
            }
        }

        public void Well(bool saveOnline = true)
        {
            Settings settings = Settings.GetSettings();
            TreatmentStep step = NextTreatmentSteps().FirstOrDefault();
            TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Well;
            // The end time is the open step's CompletedOn if one is set, otherwise now. No earlier
            // outcome is checked, so this overwrites any outcome already stored.
            TreatmentEndedOn = step != null ? step.CompletedOn ?? DateTime.Now : DateTime.Now;
            TreatmentEndedByUserID = settings.UserID;
            Save(saveOnline);
        }

        public void Dead(bool saveOnline = true)
        {
            Settings settings = Settings.GetSettings();
            TreatmentStep step = NextTreatmentSteps().FirstOrDefault();
            TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Death;
            TreatmentEndedOn = step != null ? step.CompletedOn ?? DateTime.Now : DateTime.Now;
            TreatmentEndedByUserID = settings.UserID;
            Save(saveOnline);
            // The Death record is created after the treatment has been saved with its Death
            // outcome.
            Death.Create(this).SaveDeath(saveOnline);
        }

        public void ToBeTerminated(bool saveOnline = true)
        {
            Settings settings = Settings.GetSettings();
            TreatmentStep step = NextTreatmentSteps().FirstOrDefault();
            TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Terminated;
            TreatmentEndedOn = step != null ? step.CompletedOn ?? DateTime.Now : DateTime.Now;
            TreatmentEndedByUserID = settings.UserID;
            Save(saveOnline);
            // The Termination is saved without a terminated time or user, so it still appears in
            // the due lists until it is actioned.
            Termination.Create(this).Save(saveOnline);
        }

        public void IsTerminated(bool saveOnline = true)
        {
            Settings settings = Settings.GetSettings();
            TreatmentStep step = NextTreatmentSteps().FirstOrDefault();
            TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Terminated;
            TreatmentEndedOn = step != null ? step.CompletedOn ?? DateTime.Now : DateTime.Now;
            TreatmentEndedByUserID = settings.UserID;
            Save(saveOnline);
            // Unlike ToBeTerminated, this stamps the termination time and user immediately, which
            // keeps it out of the due lists because they skip terminations that have a
            // TerminatedByUserID.
            Termination termination = Termination.Create(this);
            termination.TerminatedOn = DateTime.Now;
            termination.TerminatedByUserID = settings.UserID;
            termination.Save(saveOnline);
        }

        public bool HasCompletedSteps()
        {
            // Reads the TreatmentSteps property, so that property must have been assigned before
            // this call.
            return TreatmentSteps.Any(s => s.CompletedOn != null);
        }
        
        /// <summary>
        /// Returns localized issue texts; an empty list means the treatment passes every check.
        /// </summary>
        public List<string> GetIssues()
        {
            List<string> issues = new List<string>();

            if (DiagnoseID == 0)
                issues.Add(LanguageHelper.SharedHelper.GetText("IssueDiagnose"));

            // Type and gender are only required when no all-selection flag is set.
            if ((AnimalTypeID ?? 0) == 0 && !IsAllCagesSelected && !IsAllRowsSelected && !IsAllHallsSelected)
                issues.Add(LanguageHelper.SharedHelper.GetText("IssueType"));

            if ((AnimalGenderID ?? 0) == 0 && !IsAllCagesSelected && !IsAllRowsSelected && !IsAllHallsSelected)
                issues.Add(LanguageHelper.SharedHelper.GetText("IssueGender"));

            if (!IsLocationValid)
                issues.Add(LanguageHelper.SharedHelper.GetText("IssueLocation"));

            // Gender compatibility is only checked once both a diagnosis and a gender have been
            // chosen.
            if (DiagnoseID > 0 && AnimalGenderID != null && AnimalGenderID > 0 && !DiagnoseAnimalGender.IsDiagnoseValidForGender(AnimalGenderID ?? 0, DiagnoseID))
                issues.Add(LanguageHelper.SharedHelper.GetText("IssueGenderDiagnose"));

            if (DiagnoseID > 0)
            {
                Diagnose diagnose = Diagnose.GetDiagnose(DiagnoseID);
                // Only the all-cages and all-halls flags trigger this check; selecting all rows
                // alone does not.
                if (diagnose != null && !diagnose.IsDiagnoseAllowedOnAll && (IsAllCagesSelected || IsAllHallsSelected))
                {
                    issues.Add(LanguageHelper.SharedHelper.GetText("IssueAllDiagnose"));
                }
            }

            return issues;
        }

        public static Treatment InitializeAndSaveTreatment(Treatment treatment, bool saveOnline = true)
        {
            Settings settings = Settings.GetSettings();
            var diagnosePreparations = DiagnosePreparation.GetDiagnosePreparations(treatment.DiagnoseID);
            List<TreatmentStep> treatmentSteps = new List<TreatmentStep>();
            foreach (var diagnosePrep in diagnosePreparations)
            {
                FarmPreparation farmPreparation = FarmPreparation.GetFarmPreparation(diagnosePrep.PreparationID);

                // Each preparation yields RepeatCount steps spaced DaysUntillNextDose days apart;
                // for example, RepeatCount 3 with 2 days gives due dates at start, start+2 and
                // start+4. A RepeatCount of 0 yields no steps.
                for (int i = 1; i <= diagnosePrep.RepeatCount; i++)
                {
                    int daysToAddToDueOn = (i - 1) * diagnosePrep.DaysUntillNextDose;
                    TreatmentStep treatmentStep = TreatmentStep.Create(treatment.TreatmentGUID);
                    treatmentStep.CreatedOn = treatment.CreatedOn;
                    treatmentStep.DueOn = treatment.ShouldStartOn.AddDays(daysToAddToDueOn);
                    treatmentStep.Amount = diagnosePrep.Amount;
                    treatmentStep.IsOptional = diagnosePrep.IsOptional;
                    treatmentStep.TreatmentGUID = treatment.TreatmentGUID;
                    treatmentStep.TreatmentID = treatment.TreatmentID;
                    treatmentStep.StepNumber = i;
                    treatmentStep.CreatedByUserID = settings.UserID;
                    treatmentStep.PreparationID = diagnosePrep.PreparationID;
                    treatmentStep.Deleted = false;
                    treatmentStep.UnitID = farmPreparation.UnitID;
                    //Steps already in the past are completed automatically
                    if (treatmentStep.DueOn.Date < DateTime.Now.Date)
                    {
                        // A past step is marked completed at noon on its due date, by the current
                        // user.
                        treatmentStep.CompletedOn = treatmentStep.DueOn.Date.AddHours(12);
                        treatmentStep.CompletedByUserID = settings.UserID;
                    }
                    treatmentSteps.Add(treatmentStep);
                }
            }

            // The treatment is saved before its steps, and the returned object is kept so the
            // steps below receive its TreatmentID, which is the server ID when the online save
            // succeeded and 0 otherwise.
            treatment = treatment.Save(saveOnline);

            DateTime lastKnownDateTime = DateTime.MinValue;
            int lastStepNumberUsed = 0;

            // Replaces the per-preparation numbers set in the loop above: steps are sorted by due
            // time, and each new calendar day gets the next number while steps on the same day
            // share one. For example, preparation A due on days 0 and 2 and preparation B due on
            // days 0 and 1 give numbers 1, 1, 2, 3.
            foreach (TreatmentStep treatmentStep in treatmentSteps.OrderBy(x => x.DueOn))
            {
                if (treatmentStep.DueOn.Date > lastKnownDateTime.Date)
                {
                    lastStepNumberUsed++;
                    treatmentStep.StepNumber = lastStepNumberUsed;
                    lastKnownDateTime = treatmentStep.DueOn;
                }
                else
                {
                    treatmentStep.StepNumber = lastStepNumberUsed;
                }
                treatmentStep.Save(treatment.TreatmentID, saveOnline);
            }

            // Reloads the steps from storage, so the check below sees what was actually saved.
            treatment.TreatmentSteps = TreatmentStep.GetTreatmentSteps(treatment.TreatmentID, treatment.TreatmentGUID);

            //auto heal
            if (!treatment.TreatmentSteps.Any(s => s.CompletedOn == null))
            {
                // Reached when every step was auto-completed, and also when the diagnosis has no
                // preparations; in that case there are no completion times, so the end time falls
                // back to now.
                treatment.TreatmentOutcomeID = (int)TreatmentOutcome.TreatmentOutcomes.Treated;
                treatment.TreatmentEndedOn = treatment.TreatmentSteps.Select(s => s.CompletedOn).Max() ?? DateTime.Now;
                treatment.TreatmentEndedByUserID = settings.UserID;
                treatment.Save(saveOnline);
            }

            return treatment;
        }
        #endregion

        #region Getters
        public static Treatment GetTreatment(int treatmentId, string treatmentGuid)
        {
            // An ID of 0 belongs to every treatment not yet synced, so only a server ID above 0 is
            // matched; the Deleted filter applies to both matches.
            string query = "SELECT * FROM Treatment WHERE ((TreatmentID > 0 AND TreatmentID = ?) OR TreatmentGUID = ?) AND Deleted = 0";
            // The two placeholders are bound in order: the server ID first, then the GUID.
            return EntityManager.Instance.Db.Query<Treatment>(query, new object[] { treatmentId, treatmentGuid }).FirstOrDefault();
        }

        public static List<Treatment> GetTreatments(int hallId = 0)
        {
            // The hallId value is bound to both placeholders, and 0 selects every hall. Sorting by
            // Name*1 first orders numeric names by value, so "9" comes before "10". Names that are
            // not numbers evaluate to 0 in SQLite and are then ordered as text.
            string query = @"SELECT t.* FROM Treatment t
                                        LEFT JOIN CageRange cr ON cr.CageRangeID = t.CageRangeID
                                        INNER JOIN Hall h ON h.HallID = t.HallID OR h.HallID = cr.HallID
                                        WHERE t.TreatmentOutcomeID IS NULL AND t.Deleted = 0 AND (? = 0 OR ? = h.HallID)
                                        ORDER BY h.Name*1, h.Name, cr.RowName*1, cr.RowName, t.CageNumber";
            return EntityManager.Instance.Db.Query<Treatment>(query, hallId, hallId).ToList();
        }

        public static List<Treatment> GetLog(bool completed, int hallId = 0)
        {
            if (completed)
            {
                // Outcome IDs 1 and 2 are Treated and Well, so dead and terminated treatments are
                // left out; the newest endings come first.
                string query = @"SELECT t.* FROM Treatment t
                                            LEFT JOIN CageRange cr ON cr.CageRangeID = t.CageRangeID
                                            INNER JOIN Hall h ON h.HallID = t.HallID OR h.HallID = cr.HallID
                                            WHERE (t.TreatmentOutcomeID = 1 OR t.TreatmentOutcomeID = 2) AND t.Deleted = 0 AND (? = 0 OR ? = h.HallID)
                                            ORDER BY t.TreatmentEndedOn DESC";
                return EntityManager.Instance.Db.Query<Treatment>(query, hallId, hallId).ToList();
            }

            List<Treatment> treatmentsActive = new List<Treatment>();
            string activeQuery = @"SELECT t.* FROM Treatment t
                                            LEFT JOIN CageRange cr ON cr.CageRangeID = t.CageRangeID
                                            INNER JOIN Hall h ON h.HallID = t.HallID OR h.HallID = cr.HallID
                                            WHERE t.TreatmentOutcomeID IS NULL AND t.Deleted = 0 AND (? = 0 OR ? = h.HallID)
                                            ORDER BY h.Name*1, h.Name, cr.RowName*1, cr.RowName, t.CageNumber";
            // Still-open treatments are kept only if their latest finished step has a completion
            // time before now, so a treatment with nothing finished yet is left out.
            foreach (Treatment treatment in EntityManager.Instance.Db.Query<Treatment>(activeQuery, hallId, hallId).ToList())
            {
                DateTime? lastStep = treatment.LastTreatmentStepDateTime();
                if (lastStep != null && lastStep < DateTime.Now)
                {
                    treatmentsActive.Add(treatment);
                }
            }

            // Sorting calls LastTreatmentStepDateTime again, which queries each treatment's steps
            // a second time.
            return treatmentsActive.OrderByDescending(t => t.LastTreatmentStepDateTime()).ToList();
        }

        public static List<ITreatment> GetTreatmentListOverDue(int hallId = 0)
        {
            List<Treatment> treatments = Treatment.GetTreatments(hallId);
            List<Termination> terminations = Termination.GetTerminations(hallId);

            List<ITreatment> result = new List<ITreatment>();
            // Only due dates before today count as overdue. Because DueOn falls back to now, a
            // treatment with no open step never appears here and shows up in the today list
            // instead.
            foreach (var treatment in treatments.Where(t => t.DueOn.Date < DateTime.Now.Date && !t.TreatmentOutcomeID.HasValue))
            {
                treatment.Type = TreatmentType.Treatment;
                result.Add(treatment);
            }
            // Terminations that have been rejected or already carried out are skipped.
            foreach (var termination in terminations.Where(t => t.DueOn.Date < DateTime.Now.Date && t.RejectedByUserID == null && t.TerminatedByUserID == null))
            {
                termination.Type = TreatmentType.Termination;
                result.Add(termination);
            }

            return result;
        }

        public static List<ITreatment> GetTreatmentListToday(int hallId = 0)
        {
            List<Treatment> treatments = Treatment.GetTreatments(hallId);
            List<Termination> terminations = Termination.GetTerminations(hallId);

            List<ITreatment> result = new List<ITreatment>();
            foreach (var treatment in treatments.Where(t => t.DueOn.Date == DateTime.Now.Date && !t.TreatmentOutcomeID.HasValue))
            {
                treatment.Type = TreatmentType.Treatment;
                result.Add(treatment);
            }
            foreach (var termination in terminations.Where(t => t.DueOn.Date == DateTime.Now.Date && t.RejectedByUserID == null && t.TerminatedByUserID == null))
            {
                termination.Type = TreatmentType.Termination;
                result.Add(termination);
            }

            return result;
        }

        public static List<ITreatment> GetTreatmentListTomorrow(int hallId = 0)
        {
            List<Treatment> treatments = Treatment.GetTreatments(hallId);
            List<Termination> terminations = Termination.GetTerminations(hallId);

            List<ITreatment> result = new List<ITreatment>();
            // Tomorrow is taken as today's date plus one day, compared by date only.
            foreach (var treatment in treatments.Where(t => t.DueOn.Date == DateTime.Now.Date.AddDays(1) && !t.TreatmentOutcomeID.HasValue))
            {
                treatment.Type = TreatmentType.Treatment;
                result.Add(treatment);
            }
            foreach (var termination in terminations.Where(t => t.DueOn.Date == DateTime.Now.Date.AddDays(1) && t.RejectedByUserID == null && t.TerminatedByUserID == null))
            {
                termination.Type = TreatmentType.Termination;
                result.Add(termination);
            }

            return result;
        }
        #endregion

        #region Uploader
        public Treatment Save(bool saveOnline = true)
        {
            // A creator of 0 is replaced by the current user before writing.
            if (CreatedByUserID == 0)
            {
                Settings settings = Settings.GetSettings();
                CreatedByUserID = settings.UserID;
            }

            // The flag is set before the local write, so if the upload is skipped or fails, the
            // row stays marked for UploadAllUnsynced.
            NeedsSync = true;
            EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
                // On success, the server copy is stored with its flag cleared, the steps are
                // re-saved under the server ID, and that copy is returned, so callers must keep
                // the returned object.
                Treatment treatment = RestTreatment.Submit(this);
                if (treatment != null)
                {
                    treatment.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(treatment);

                    foreach (TreatmentStep treatmentStep in GetTreatmentSteps())
                    {
                        treatmentStep.Save(treatment.TreatmentID, saveOnline);
                    }

                    return treatment;
                }
            }

            // Reached when offline or when the server returned null; the steps are saved with
            // TreatmentID 0, and this instance is returned.
            foreach (TreatmentStep treatmentStep in GetTreatmentSteps())
            {
                treatmentStep.Save(0, saveOnline);
            }

            return this;
        }

        public static List<Treatment> GetAllUnsynced()
        {
            return EntityManager.Instance.Db.Query<Treatment>("SELECT * FROM Treatment WHERE NeedsSync = 1");
        }

        /// <summary>
        /// Each flagged treatment is submitted. When the server returns a copy, that copy is stored
        /// with its flag cleared, and every step gets the server ID, is saved locally, is
        /// submitted, and any server copy of it is stored unflagged. Treatments the server rejects
        /// stay flagged for the next run.
        /// </summary>
        public static void UploadAllUnsynced()
        {
            var list = GetAllUnsynced();
            foreach (Treatment treatment in list)
            {
                Treatment treatmentServer = RestTreatment.Submit(treatment);
                if (treatmentServer != null)
                {
                    treatmentServer.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(treatmentServer);

                    // Steps are found by the returned copy's ID or GUID, which also covers steps
                    // saved earlier with TreatmentID 0.
                    List<TreatmentStep> treatmentSteps = TreatmentStep.GetTreatmentSteps(treatmentServer.TreatmentID, treatmentServer.TreatmentGUID);
                    foreach (TreatmentStep step in treatmentSteps)
                    {
                        step.TreatmentID = treatmentServer.TreatmentID;
                        EntityManager.Instance.Db.InsertOrReplace(step);
                        TreatmentStep stepServer = RestTreatmentStep.Submit(step);
                        if (stepServer != null)
                        {
                            stepServer.NeedsSync = false;
                            EntityManager.Instance.Db.InsertOrReplace(stepServer);
                        }
                    }
                }
            }
        }

        public static bool ShouldDownloadFreshData()
        {
            // True once more than MinutesBeforeDataRefresh minutes have passed since the last
            // sync; for example, with a limit of 30, a sync made 45 minutes ago gives true.
            return ((DateTime.Now - Settings.GetSettings().LatestSync).TotalMinutes > Constants.MinutesBeforeDataRefresh);
        }
        #endregion

    }
}
