using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    public class DAEventSchema_1_27 : DAEventSchema_1_26
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_27</b>
        /// </summary> 
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_27(
            DbStorage storage
        ) : this(new Version(1, 27), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_27</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_27(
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
            // Only the 1.27 tables resource is appended to a new builder. The base override is not
            // called.
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_27.tables;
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_27");
                }
                return m_logger;
            }
        }
    }
}
