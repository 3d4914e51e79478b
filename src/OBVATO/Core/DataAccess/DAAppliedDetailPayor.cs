using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the payor part of an applied amount: one row of its table per object.
    /// </summary>
    internal class DAAppliedDetailPayor : DataAccessBase
    {
        public DAAppliedDetailPayor(DbStorage storage)
            : base(LedgerEntity.AppliedDetailPayor, storage)
        {
        }
    }
}
