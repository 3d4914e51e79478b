using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Ledger step 1.3. It replaces the create query with the 1.3 table script and keeps the
    /// mappings from 1.2.
    /// </summary>
    internal class DALedgerSchema_1_3 : DALedgerSchema_1_2
    {
        public DALedgerSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage) { }
        public DALedgerSchema_1_3(Version version, DbStorage storage) : base(version, storage)
        {
            // We only add new/modified tables here. Tables that remain unchanged in the schema are
            // added using base class schema initializers.
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // This returns only the 1.3 script. Columns added in 1.2 and 1.1 must also be present
            // in it, or the inherited mappings would point to missing columns.
            return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_3.tables;
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_3"));
        private Logger m_logger;
    }
}
