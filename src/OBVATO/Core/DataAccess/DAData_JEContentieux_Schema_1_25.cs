using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    internal class DAData_JEContentieux_Schema_1_25 : DAData_JEContentieux_Schema_1_24
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAData_JEContentieux_Schema_1_25</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEContentieux_Schema_1_25(
            DbStorage storage
        ) : this(
            new Version(1, 25),
            storage
        )
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAData_JEContentieux_Schema_1_25</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEContentieux_Schema_1_25(
            Version version,
            DbStorage storage
        ) : base(version, storage)
        {
        }

        /// <summary>
        /// Constructs the query to create the schema
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // This returns an empty builder, so version 1.25 contributes no create statements.
            return this.Storage.CreateQueryBuilder();
        }
        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created lazily on first access and then cached in m_logger.
                // Creation is not synchronized.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_25");
                }
                return m_logger;
            }
        }
    }
}
