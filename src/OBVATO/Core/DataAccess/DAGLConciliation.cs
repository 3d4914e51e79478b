using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a bank conciliation: one row of its table per object.
    /// </summary>
    internal class DAGLConciliation : DataAccessBase
    {
        public DAGLConciliation(DbStorage storage)
            : base(LedgerEntity.GLConciliation, storage)
        {
        }
    }
}
