/*
 * Stores farm tasks in the local database, lists them by due day and syncs them through
 * RestFarmTask. Create fills in a new open task dated today at noon, and GetIssues reports a
 * missing title or assignee. Save first deletes any other unsynced task with the same group and
 * creation day, then writes and uploads. The day lists load every row and filter in memory with
 * the same open-task test, differing only in how the task date compares with today.
 * UploadAllUnsynced resends rows flagged NeedsSync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.SAL;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("FarmTask")]
    public partial class FarmTask : BaseEntity
    {
        [PrimaryKey]
        public string TaskGUID
        {
            get;
            set;
        }

        public string GroupingIdentifier
        {
            get;
            set;
        }

        public int TaskID
        {
            get;
            set;
        }

        public int FarmID
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string Location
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

        public string Note
        {
            get;
            set;
        }

        public DateTime Date
        {
            get;
            set;
        }

        public DateTime ModifiedOn
        {
            get;
            set;
        }

        public DateTime RepeatUntil
        {
            get;
            set;
        }

        public bool Deleted
        {
            get;
            set;
        }

        public int AssignedToUserID
        {
            get;
            set;
        }

        public DateTime? Completed
        {
            get;
            set;
        }

        public int RepeatInterval
        {
            get;
            set;
        }

        public bool Archived
        {
            get;
            set;
        }

        public int StatusID
        {
            get;
            set;
        }
    }

    public partial class FarmTask
    {
        public static List<FarmTask> GetFarmTasks()
        {
            // There is no filter here: deleted, completed and archived tasks are all returned, and
            // the day lists filter them.
            string query = "SELECT * FROM FarmTask";

            return EntityManager.Instance.Db.Query<FarmTask>(query);
        }

        /// <summary>
        /// True when more than Constants.MinutesBeforeDataRefresh minutes have passed since
        /// LatestSync in settings. Exactly that many minutes still gives false. A LatestSync of
        /// DateTime.MinValue gives a huge span and so returns true.
        /// </summary>
        public static bool ShouldDownloadFreshData()
        {
            var settings = Settings.GetSettings();

            TimeSpan timeSinceLastSync = DateTime.Now - settings.LatestSync;

            if (timeSinceLastSync.TotalMinutes > Constants.MinutesBeforeDataRefresh)
                return true;

            return false;
        }

        /// <summary>
        /// Overdue means dated before today, not deleted, not completed and not archived; a
        /// Completed of DateTime.MinValue counts as not completed.
        /// </summary>
        public static List<FarmTask> GetTaskListOverDue()
        {
            var result = new List<FarmTask>();

            var farmTaskList = GetFarmTasks();

            // Only the date parts are compared, so at 00:01 today a task due yesterday at 23:59
            // counts as overdue.
            foreach (var t in farmTaskList.Where(t => !t.Deleted && t.Date.Date < DateTime.Now.Date && (!t.Completed.HasValue || t.Completed.Value == DateTime.MinValue) && !t.Archived))
            {
                result.Add(t);
            }

            return result;
        }

        public static List<FarmTask> GetTaskListToday()
        {
            var result = new List<FarmTask>();

            var farmTaskList = GetFarmTasks();

            // Uses the same open-task test as the overdue list, but the task's date must equal
            // today's date. The time of day is ignored.
            foreach (var t in farmTaskList.Where(t => !t.Deleted && t.Date.Date == DateTime.Now.Date && (!t.Completed.HasValue || t.Completed.Value == DateTime.MinValue) && !t.Archived))
            {
                result.Add(t);
            }

            return result;
        }

        public static List<FarmTask> GetTaskListTomorrow()
        {
            var result = new List<FarmTask>();

            var farmTaskList = GetFarmTasks();

            // Compares with today's date plus one day. A task with a real completion time drops
            // out of all three lists.
            foreach (var t in farmTaskList.Where(t => !t.Deleted && t.Date.Date == DateTime.Now.Date.AddDays(1) && (!t.Completed.HasValue || t.Completed.Value == DateTime.MinValue) && !t.Archived))
            {
                result.Add(t);
            }

            return result;
        }

        public static FarmTask GetTask(int taskId, string taskGuid)
        {
            // An ID of 0 belongs to every task not yet synced, so only a server ID above 0 is
            // matched; the Deleted check applies to both matches.
            string query = "SELECT * FROM FarmTask WHERE ((TaskID > 0 AND TaskID = ?) OR TaskGUID = ?) AND Deleted = 0";

            // If the two conditions match different rows, FirstOrDefault returns whichever row
            // SQLite yields first. Returns null when no live row matches.
            return EntityManager.Instance.Db.Query<FarmTask>(query, new object[] { taskId, taskGuid }).FirstOrDefault();
        }

        public static FarmTask Create()
        {
            var settings = Settings.GetSettings();

            // 43200 seconds is 12 hours, so the created, due and repeat-until dates all fall at
            // noon today. With AssignedToUserID at 0, GetIssues reports the missing user until one
            // is set.
            var result = new FarmTask
            {
                TaskGUID = Guid.NewGuid().ToString(),
                GroupingIdentifier = Guid.NewGuid().ToString(),
                CreatedOn = DateTime.Today.Date.AddSeconds(43200),
                Date = DateTime.Today.Date.AddSeconds(43200),
                RepeatUntil = DateTime.Today.Date.AddSeconds(43200),
                Deleted = false,
                AssignedToUserID = 0,
                RepeatInterval = 0,
                Archived = false,
                StatusID = (int)TaskStatusEnum.Open,
                CreatedByUserID = settings.UserID,
                FarmID = settings.FarmID
            };

            return result;
        }
    }

    public partial class FarmTask
    {
        public FarmTask Save(bool saveOnline = true)
        {
            this.NeedsSync = true;

            // make sure to not have any other tasks of the same group with the same date
            var unsyncedFarmTaskCollection = GetAllUnsynced();
            // Any other unsynced task of the same group created on the same day is deleted first, so
            // at most one unsynced task per group and creation date remains.
            foreach (var farmTask in unsyncedFarmTaskCollection)
            {
                if (farmTask.GroupingIdentifier == this.GroupingIdentifier && farmTask.CreatedOn.Date == this.CreatedOn.Date) {
                    // Deleting by key also removes this task's own earlier unsynced row, which
                    // InsertOrReplace below writes again.
                    EntityManager.Instance.Db.Delete<FarmTask>(farmTask.TaskGUID);
                }   
            }

            EntityManager.Instance.Db.InsertOrReplace(this);

            if (saveOnline)
            {
                var savedFarmTask = RestFarmTask.Submit(this);
                if (savedFarmTask != null)
                {
                    savedFarmTask.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(savedFarmTask);
                    // Callers receive the server's copy rather than this instance.
                    return savedFarmTask;
                }                
            }
            // Null means the save ran offline or the upload failed; it does not mean the save
            // failed. The local row is already written with NeedsSync = 1.
            return null;
        }

        public static List<FarmTask> GetAllUnsynced()
        {
            string query = "SELECT * FROM FarmTask WHERE NeedsSync = 1 AND Deleted = 0";

            return EntityManager.Instance.Db.Query<FarmTask>(query);
        }

        public static void UploadAllUnsynced()
        {
            var unsyncedFarmTasks = GetAllUnsynced();
            foreach (var farmTask in unsyncedFarmTasks)
            {
                var result = RestFarmTask.Submit(farmTask);
                if (result != null)
                {
                    // The server result, with its task id, replaces the local row, as in Save.
                    result.NeedsSync = false;
                    EntityManager.Instance.Db.InsertOrReplace(result);
                }
            }
        }

        /// <summary>
        /// Returns localized messages, and an empty list when there is nothing to report. One
        /// message is for a blank or whitespace-only title; the other is for when no user id above
        /// 0 is assigned.
        /// </summary>
        public List<string> GetIssues()
        {
            var result = new List<string>();

            if (String.IsNullOrWhiteSpace(Title))
                result.Add(LanguageHelper.SharedHelper.GetText("IssueTaskTitle"));

            if (AssignedToUserID <= 0)
                result.Add(LanguageHelper.SharedHelper.GetText("IssueTaskUser"));

            return result;
        }
    }
}
