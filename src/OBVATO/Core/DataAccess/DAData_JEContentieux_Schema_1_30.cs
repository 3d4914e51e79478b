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
    internal class DAData_JEContentieux_Schema_1_30 : DAData_JEContentieux_Schema_1_29
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAData_JEContentieux_Schema_1_30</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEContentieux_Schema_1_30(
            DbStorage storage
        ) : this(
            new Version(1, 30),
            storage
        )
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAData_JEContentieux_Schema_1_30</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEContentieux_Schema_1_30(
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
            // Only the 1.30 data resource is appended to a new builder. The base override is not
            // called, so earlier scripts are not included.
            return this.Storage.CreateQueryBuilder() + 
                Data_JE_SchemaRes_1_30.data;
        }

        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created lazily on first access and then cached in m_logger. There
                // is no locking around this creation.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_30");
                }
                return m_logger;
            }
        }
    }
}
