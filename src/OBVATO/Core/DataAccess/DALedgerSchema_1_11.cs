/*
 * Defines ledger schema version 1.11 over 1.10 with no new tables or mappings.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{
    internal class DALedgerSchema_1_11
        : DALedgerSchema_1_10
    {
        #region Constructor

        /// <summary>
        /// Supplies Version(1, 11); 1.12 instead calls the other overload with its own version.
        /// </summary>
        public DALedgerSchema_1_11(DbStorage storage)
            : this(new Version(1, 11), storage)
        {
        }

        public DALedgerSchema_1_11(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DALedgerSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // Returns an empty builder: the 1.10 tables text is not repeated, and nothing new is
            // added for 1.11.
            return Storage.CreateQueryBuilder();
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger is created lazily and cached after the first read.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_11");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
