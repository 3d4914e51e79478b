using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Ledger step 1.4. It adds no script, mapping or table, so it only moves the version number to
    /// 1.4.
    /// </summary>
    internal class DALedgerSchema_1_4 : DALedgerSchema_1_3
    {
        /// <summary>
        /// BuildCreateQuery is inherited, so creating this version runs the 1.3 table script.
        /// </summary>
        public DALedgerSchema_1_4(DbStorage storage) : this(new Version(1, 4), storage) { }
        public DALedgerSchema_1_4(Version version, DbStorage storage) : base(version, storage)
        {
            // We only add new/modified tables here. Tables that remain unchanged in the schema are
            // added using base class schema initializers.
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_4"));
        private Logger m_logger;
    }
}
