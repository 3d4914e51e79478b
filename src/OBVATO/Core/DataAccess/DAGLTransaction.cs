using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a general ledger transaction: one row of its table per object.
    /// </summary>
    internal class DAGLTransaction : DataAccessBase
    {
        public DAGLTransaction(DbStorage storage)
            : base(LedgerEntity.GLTransaction, storage)
        {
        }
    }
}
