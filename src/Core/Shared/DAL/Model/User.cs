/*
 * Maps users to the local SQLite User table, keyed by UserID, and reads them all back.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace NordeRex.Core.Shared.DAL.Model
{
	[Table ("User")]
	public class User
    {
        [PrimaryKey()]
		public int UserID { get; set; }
        public int CustomerID { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public bool Deleted { get; set; }
        public bool IsAdministrator { get; set; }

		public static List<User> GetUsers()
        {
			return EntityManager.Instance.Db.Table<User>().ToList();
        }

		public void SaveUser(User user)
		{
			// Creates the table if it is absent before inserting; the user passed in is inserted,
			// not this instance.
			EntityManager.Instance.Db.CreateTable<User>();
			EntityManager.Instance.Db.Insert(user);
		}
	}
}
