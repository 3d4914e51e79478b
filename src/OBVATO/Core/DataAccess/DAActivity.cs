using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an activity (time entry, outlay, event): one row of its table per object.
    /// </summary>
    internal class DAActivity : DataAccessBase
    {
        public DAActivity(DbStorage storage)
            : base(EventEntity.Activity, storage)
        {
        }
    }
}
