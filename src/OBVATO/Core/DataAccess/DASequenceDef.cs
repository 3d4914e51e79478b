using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a sequence definition: one row of its table per object.
    /// </summary>
    internal class DASequenceDef : DataAccessBase
    {
        public DASequenceDef(DbStorage storage)
            : base(BaseEntity.SequenceDef, storage)
        {
        }
    }
}
