using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    internal class DACorporateSchema_1_16 : DACorporateSchema_1_15
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DACorporateSchema_1_16</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DACorporateSchema_1_16(
            DbStorage storage
        ) : this(storage, new Version(1, 16))
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DACorporateSchema_1_16</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DACorporateSchema_1_16(
            DbStorage storage,
            Version version
        ) : base(storage, version)
        {
        }

        /// <summary>
        /// Constructs the query to create the schema
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // This returns only the 1.16 script resource, which is appended to a fresh builder.
            // Earlier versions supply their own scripts through their own overrides.
            return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_16.tables;
        }

        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created lazily on first access and then cached in m_logger. There
                // is no lock, so two threads reading it first can both create one.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_16");
                }
                return m_logger;
            }
        }
    }
}
