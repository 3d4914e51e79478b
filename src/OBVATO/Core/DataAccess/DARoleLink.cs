using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the link of a role to a login: one row of its table per object.
    /// </summary>
    internal class DARoleLink : DataAccessBase
    {
        public DARoleLink(DbStorage storage)
            : base(CoreLoginEntity.RoleLink, storage)
        {
        }
    }
}
