using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an access type: one row of its table per object.
    /// </summary>
    internal class DAAccessType : DataAccessBase
    {
        public DAAccessType(DbStorage storage)
            : base(CoreLoginEntity.AccessType, storage)
        {
        }
    }
}
