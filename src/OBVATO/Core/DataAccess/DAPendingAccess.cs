using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an login waiting for access to an entity: one row of its multi-entities table per object.
    /// </summary>
    public class DAPendingAccess : DataAccessBase
    {
        public DAPendingAccess(DbStorage storage)
            : base(MultiEntitiesEnum.PendingAccess, storage)
        {
        }
    }
}
