/*
 * Saves entities to the shared EntityManager database with InsertOrReplace; the list overload
 * calls the single-item Save once per element, in order.
 */
using System.Collections.Generic;

namespace NordeRex.Core.Shared.DAL
{
    public class Entity
    {
        public static void Save(Entity entity)
        {
            EntityManager.Instance.Db.InsertOrReplace(entity);
        }

        public static void Save(List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                Save(entity);
            }
        }
  
    }
}
