using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a permission on an object: one row of its table per object.
    /// </summary>
    internal class DADataPermission : DataAccessBase
    {
        public DADataPermission(DbStorage storage)
            : base(CoreLoginEntity.DataPermission, storage)
        {
        }
    }
}
