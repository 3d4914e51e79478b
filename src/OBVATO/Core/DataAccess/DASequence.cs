using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the current value of a sequence: one row of its table per object.
    /// </summary>
    internal class DASequence : DataAccessBase
    {
        public DASequence(DbStorage storage)
            : base(BaseEntity.Sequence, storage)
        {
        }
    }
}
