using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    internal class DAData_JEMandat_Schema_1_6 : DAData_JEMandat_Schema_1_5
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAData_JEMandat_Schema_1_6</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEMandat_Schema_1_6(
            DbStorage storage
        ) : this(new Version(1, 6), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAData_JEMandat_Schema_1_6</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEMandat_Schema_1_6(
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
            // This returns an empty builder, so version 1.6 contributes no create statements of
            // its own.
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_6");
                }
                return m_logger;
            }
        }
    }
}
