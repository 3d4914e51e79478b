using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data Access Schema for LedgerEntity version 1.19.
    /// </summary>
    internal class DALedgerSchema_1_19 : DALedgerSchema_1_18
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.19.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DALedgerSchema_1_19(DbStorage storage) : this(new Version(1, 19), storage)
        { }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DALedgerSchema_1_19(Version version, DbStorage storage) : base(version, storage)
        { }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The lazy logger is named after this ledger version.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_19");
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
            // The builder gets only the 1.19 tables script. Ledger mappings are inherited
            // unchanged.
            return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_19.tables;
        }
    }
}
