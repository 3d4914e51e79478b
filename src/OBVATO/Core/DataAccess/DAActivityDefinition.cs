using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an activity definition: one row of its table per object.
    /// </summary>
    internal class DAActivityDefinition : DataAccessBase
    {
        public DAActivityDefinition(DbStorage storage)
            : base(EventEntity.ActivityDefinition, storage)
        {
        }
    }
}
