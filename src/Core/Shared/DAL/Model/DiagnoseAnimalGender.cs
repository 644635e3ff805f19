/*
 * Maps the link table between diagnoses and animal genders and answers whether a given pair is
 * allowed.
 */
using System.Linq;
using SQLite;
using Newtonsoft.Json;

namespace NordeRex.Core.Shared.DAL.Model
{
    [Table("DiagnoseAnimalGender")]
    public partial class DiagnoseAnimalGender
    {
        [PrimaryKey]
        public int DiagnoseAnimalGenderID
        {
            get;
            set;
        }

        public int DiagnoseID
        {
            get;
            set;
        }

        public int AnimalGenderID
        {
            get;
            set;
        }

        public bool Deleted
        {
            get;
            set;
        }
    }

    public partial class DiagnoseAnimalGender
    {
        public static bool IsDiagnoseValidForGender(int animalGenderId, int diagnoseId)
        {
            string query = "SELECT * FROM DiagnoseAnimalGender WHERE DiagnoseID = ? AND AnimalGenderID = ? AND DELETED = 0";
            // True when at least one live link row exists for the pair. The arguments are bound
            // diagnose first, to match the order of the placeholders in the query.
            return EntityManager.Instance.Db.Query<DiagnoseAnimalGender>(query, new object[] { diagnoseId, animalGenderId }).Any();
        }
    }
}
