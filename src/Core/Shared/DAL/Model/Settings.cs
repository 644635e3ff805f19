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

    }
}
