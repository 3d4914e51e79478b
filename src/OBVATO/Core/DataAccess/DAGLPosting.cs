using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the postings of the general ledger (ledger.gl_posting), with the columns
    /// mapped by the "ledger" schema and those added by "ledger\2".
    /// </summary>
    internal class DAGLPosting : DataAccessBase
    {
        public DAGLPosting(DbStorage storage)
            : base(new List<Enum> { LedgerEntity.GLPosting, LedgerEntity2.GLPosting }, storage)
        {
        }
    }
}
