using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the conflict-of-interest status of an object: one row of its table per object.
    /// </summary>
    internal class DAConflictStatus : DataAccessBase
    {
        public DAConflictStatus(DbStorage storage)
            : base(BusinessEntity2.ConflictStatus, storage)
        {
        }
    }
}
