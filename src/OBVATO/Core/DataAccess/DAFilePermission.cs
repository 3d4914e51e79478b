using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the permission of a login on a published file: one row of its table per object.
    /// </summary>
    internal class DAFilePermission : DataAccessBase
    {
        public DAFilePermission(DbStorage storage)
            : base(PublishingEntity.FilePermission, storage)
        {
        }
    }
}
