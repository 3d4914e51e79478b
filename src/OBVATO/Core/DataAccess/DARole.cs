using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a role (business.role): one row of its table per object.
    /// </summary>
    internal class DARole : DataAccessBase
    {
        public DARole(DbStorage storage)
            : base(CoreLoginEntity.Role, storage)
        {
        }
    }
}
