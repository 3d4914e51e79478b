using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.CoreLogin;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    public class DACoreLoginSchema_1_41 : DACoreLoginSchema_1_40
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DACoreLoginSchema_1_41</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DACoreLoginSchema_1_41(
            DbStorage storage
        ) : this(storage, new Version(1, 41))
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DACoreLoginSchema_1_41</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DACoreLoginSchema_1_41(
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
            // Only the 1.41 login data resource is appended to a fresh builder. The base override
            // is not called, so earlier scripts are not included.
            return this.Storage.CreateQueryBuilder() + 
                CoreLoginSchemaRes_1_41.data;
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_41");
                }
                return m_logger;
            }
        }
    }
}
