/*
 * Defines ledger schema version 1.9 over 1.8. Unlike its neighbouring versions, its create query
 * is the 1.9 storeproc resource text rather than a tables text, and no mappings change.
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
    internal class DALedgerSchema_1_9
        : DALedgerSchema_1_8
    {
        #region Constructor

        /// <summary>
        /// Supplies Version(1, 9) to the overload below.
        /// </summary>
        public DALedgerSchema_1_9(DbStorage storage)
            : this(new Version(1, 9), storage)
        {
        }

        public DALedgerSchema_1_9(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DALedgerSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.8 tables and data texts are not included; only storeproc is appended.
            return
                Storage.CreateQueryBuilder() +
                LedgerSchemaRes_1_9.storeproc;
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger is created lazily on first access.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_9");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
