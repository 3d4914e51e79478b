using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.LEDES;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    internal class DAData_LEDES_Schema_1_1 : DAData_LEDES_Schema_1_0
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAData_LEDES_Schema_1_1</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_LEDES_Schema_1_1(
            DbStorage storage
        ) : this(new Version(1, 1), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAData_LEDES_Schema_1_1</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_LEDES_Schema_1_1(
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
            // Only the 1.1 LEDES data resource is appended to a fresh builder. The 1.0 script
            // comes from the base class's own override.
            return this.Storage.CreateQueryBuilder() + 
                Data_LEDES_SchemaRes_1_1.data;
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_LEDES_Schema_1_1");
                }
                return m_logger;
            }
        }
    }
}
