using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a time slice of an activity: one row of its table per object.
    /// </summary>
    internal class DAActivityTime : DataAccessBase
    {
        public DAActivityTime(DbStorage storage)
            : base(EventEntity.ActivityTime, storage)
        {
        }
    }
}
