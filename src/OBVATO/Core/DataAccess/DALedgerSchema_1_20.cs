using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data Access Schema for LedgerEntity version 1.20.
    /// </summary>
    internal class DALedgerSchema_1_20 : DALedgerSchema_1_19
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.20.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DALedgerSchema_1_20(DbStorage storage) : this(new Version(1, 20), storage)
        { }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DALedgerSchema_1_20(Version version, DbStorage storage) : base(version, storage)
        { }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is fetched once and cached in m_logger.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_20");
              return m_logger;
            }
        }
        private Logger m_logger;

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // This version appends the storeproc resource instead of a tables script, so it
            // changes stored procedures rather than table definitions.
            return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_20.storeproc;
        }
    }
}
