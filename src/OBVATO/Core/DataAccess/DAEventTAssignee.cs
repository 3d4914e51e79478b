using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an assignee of an event template: one row of its table per object.
    /// </summary>
    internal class DAEventTAssignee : DataAccessBase
    {
        public DAEventTAssignee(DbStorage storage)
            : base(EventEntity.EventTAssignee, storage)
        {
        }
    }
}
