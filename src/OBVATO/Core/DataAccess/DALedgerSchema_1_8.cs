/*
 * Defines ledger schema version 1.8 over 1.7. Its create query combines two 1.8 resource texts,
 * tables then data, and it keeps every mapping from 1.7.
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
    internal class DALedgerSchema_1_8
        : DALedgerSchema_1_7
    {
        #region Constructor

        /// <summary>
        /// Fixes version 1.8; later ledger versions pass their own through the other constructor.
        /// </summary>
        public DALedgerSchema_1_8(DbStorage storage)
            : this(new Version(1, 8), storage)
        {
        }

        public DALedgerSchema_1_8(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DALedgerSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // The texts are appended left to right, so the tables text comes before the data text
            // in the built query; swapping them would put the data text first.
            return
                Storage.CreateQueryBuilder() +
                LedgerSchemaRes_1_8.tables +
                LedgerSchemaRes_1_8.data;
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_8");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
