/*
 * Defines ledger schema version 1.10 over 1.9. Its create query is the 1.10 tables resource text,
 * and its sub-ledger transaction mapping extends the 1.9 one with src_trans_id. The version-less
 * constructor fixes 1.10 and hands it through the two-argument form, which later ledger versions
 * call with their own number.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Ledger;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{
    internal class DALedgerSchema_1_10
        : DALedgerSchema_1_9
    {
        #region Constructor

        public DALedgerSchema_1_10(DbStorage storage)
            : this(new Version(1, 10), storage)
        {
        }

        public DALedgerSchema_1_10(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DALedgerSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return
                Storage.CreateQueryBuilder() +
                LedgerSchemaRes_1_10.tables;
        }

        protected override void BuildSubLedgerTransactionMapping(StorageAttributesMapper mapper)
        {
            // Earlier sub-ledger transaction columns are mapped first, then src_trans_id is
            // appended.
            base.BuildSubLedgerTransactionMapping(mapper);
            mapper.AddMapping(
                SubLedgerTransactionAttributes.SrcTransId,
                "src_trans_id"
                );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger is built once on first use and reused through m_logger.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_10");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
