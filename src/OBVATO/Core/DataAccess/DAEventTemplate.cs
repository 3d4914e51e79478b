using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an event template: one row of its table per object.
    /// </summary>
    internal class DAEventTemplate : DataAccessBase
    {
        public DAEventTemplate(DbStorage storage)
            : base(EventEntity.EventTemplate, storage)
        {
        }
    }
}
