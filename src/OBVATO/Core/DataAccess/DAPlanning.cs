using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a planning: one row of its table per object.
    /// </summary>
    internal class DAPlanning : DataAccessBase
    {
        public DAPlanning(DbStorage storage)
            : base(EventEntity.Planning, storage)
        {
        }
    }
}
