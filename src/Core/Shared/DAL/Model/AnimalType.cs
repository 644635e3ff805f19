/*
 * Maps animal types with an image media ID to SQLite and offers static lookups through
 * EntityManager's shared connection.
 */
namespace NordeRex.Core.Shared.DAL.Model
{
    using System.Collections.Generic;
    using NordeRex.Core.Shared.DAL;
    using SQLite;

    [Table("AnimalType")]
    public class AnimalType
    {
        [PrimaryKey]
        public int AnimalTypeID { get; set; }

        public int MediaID { get; set; }

        public string DisplayName { get; set; }

        public string Alias { get; set; }

        public bool Selected { get; set; }

        /// <summary>
        /// sqlite-net's Get throws when no row has that key.
        /// </summary>
        public static AnimalType GetAnimalType(int animalTypeId)
        {
            return EntityManager.Instance.Db.Get<AnimalType>(animalTypeId);
        }

        /// <summary>
        /// SQLite stores booleans as integers, so Selected = 1 returns only the selected types.
        /// </summary>
        public static List<AnimalType> GetAnimalTypes()
        {
            var query = "SELECT * FROM AnimalType WHERE Selected = 1";
            return EntityManager.Instance.Db.Query<AnimalType>(query);
        }
    }
}
