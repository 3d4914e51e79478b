using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an scheduled update of an entity: one row of its multi-entities table per object.
    /// </summary>
    public class DAScheduledUpdate : DataAccessBase
    {
        public DAScheduledUpdate(DbStorage storage)
            : base(MultiEntitiesEnum.ScheduledUpdate, storage)
        {
        }
    }
}
