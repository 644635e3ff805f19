using System;
using SQLite;

namespace NordeRex.Core.Shared.DAL.Model
{
    /// <summary>
    /// A single row of local settings; GetSettings always reads the first row.
    /// </summary>
    [Table("Settings")]
    public class Settings
    {
        [PrimaryKey]
        public int SettingsID { get; set; }
        public string CHRNumber { get; set; }
        public string Password { get; set; }
        public string Username { get; set; }
        public int FarmID { get; set; }
        public int UserID { get; set; }
        public bool IsAdministrator { get; set; }
        public bool UsesRows { get; set; }
        public bool IsRowNumeric { get; set; }
        public bool IsHallNumeric { get; set; }
        public DateTime LatestSync { get; set; }
        public string Locale { get; set; }
        public bool RememberLocation { get; set; }

        public static Settings GetSettings()
        {
            // Creates the table when it is missing, so this can run before any other setup; a
            // fresh object with default values is returned when there is no row.
            EntityManager.Instance.Db.CreateTable<Settings>();
            return EntityManager.Instance.Db.Table<Settings>().FirstOrDefault() ?? new Settings();
        }

        public void Save()
        {
            // Replacing by SettingsID keeps one row only as long as the ID stays the same.
            EntityManager.Instance.Db.InsertOrReplace(this);
        }

        /// <summary>
        /// Hands the credentials to the REST client and asks the service for the user of this CHR
        /// number. On success UserID and IsAdministrator are set and this same object is saved and
        /// returned, so a later Save keeps what DownloadData saved; a refusal returns null and
        /// stores nothing.
        /// </summary>
        public Settings Login()
        {
            SAL.RestApiClient.SetCredentials(Username, Password);
            try
            {
                var loginWrapper = SAL.RestUser.Login(CHRNumber, Locale);
                if (loginWrapper == null || loginWrapper.User == null)
                    return null;
                UserID = loginWrapper.User.UserID;
                IsAdministrator = loginWrapper.User.IsAdministrator;
            }
            catch (Exception)
            {
                return null;
            }
            Save();
            return this;
        }

        /// <summary>
        /// Full download of the farm's data; false on failure, as callers run it on a bare thread.
        /// </summary>
        public bool DownloadData()
        {
            try
            {
                return EntityManager.Instance.SynchronizeData(this);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Upload()
        {
            EntityManager.Instance.UploadAllUnsyncedEntities();
        }

        /// <summary>
        /// The delta sync: the service's changes since LatestSync are upserted into the local
        /// tables, and rows deleted on the service are not removed. False on failure.
        /// </summary>
        public bool CommitRemoteChangesNoHistory()
        {
            try
            {
                return EntityManager.Instance.SynchronizeData(this, true);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears LatestSync, so the next sync asks for all data; not saved here.
        /// </summary>
        public void ResetLatestSync()
        {
            LatestSync = DateTime.MinValue;
        }

    }
}
