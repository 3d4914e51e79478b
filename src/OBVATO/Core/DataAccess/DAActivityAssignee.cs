using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an assignee of an activity: one row of its table per object.
    /// </summary>
    internal class DAActivityAssignee : DataAccessBase
    {
        public DAActivityAssignee(DbStorage storage)
            : base(EventEntity.ActivityAssignee, storage)
        {
        }
    }
}
