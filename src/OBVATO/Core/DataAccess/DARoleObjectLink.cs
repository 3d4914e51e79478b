using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the link of a role to an object: one row of its table per object.
    /// </summary>
    internal class DARoleObjectLink : DataAccessBase
    {
        public DARoleObjectLink(DbStorage storage)
            : base(BusinessEntity.RoleObjectLink, storage)
        {
        }
    }
}
