using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the definition of an event hook: one row of its table per object.
    /// </summary>
    internal class DAEventHookDef : DataAccessBase
    {
        public DAEventHookDef(DbStorage storage)
            : base(BaseEntity.EventHookDef, storage)
        {
        }
    }
}
