/*
 * Base class that gives entities a NeedsSync flag.
 */
namespace NordeRex.Core.Shared.DAL.Model
{
    public class BaseEntity
    {
        public bool NeedsSync { get; set; }
    }
}
