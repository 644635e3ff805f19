/*
 * Maps the AnimalGender table, keyed by AnimalGenderID, with a display name, an alias and an enum
 * of three gender values.
 */
namespace NordeRex.Core.Shared.DAL.Model
{
    using SQLite;

    [Table("AnimalGender")]
    public class AnimalGender
    {
        public enum AnimalGenderEnum : int
        {
            Female = 1,
            Male = 2,
            Young = 3
        }

        [PrimaryKey]
        public int AnimalGenderID { get; set; }

        public string DisplayName { get; set; }

        public string Alias { get; set; }
    }
}
