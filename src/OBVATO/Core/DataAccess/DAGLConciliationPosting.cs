using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a posting of a bank conciliation: one row of its table per object.
    /// </summary>
    internal class DAGLConciliationPosting : DataAccessBase
    {
        public DAGLConciliationPosting(DbStorage storage)
            : base(LedgerEntity.GLConciliationPostings, storage)
        {
        }
    }
}
