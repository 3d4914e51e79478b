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
    internal class DAData_JEContentieux_Schema_1_27 : DAData_JEContentieux_Schema_1_26
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAData_JEContentieux_Schema_1_27</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEContentieux_Schema_1_27(
            DbStorage storage
        ) : this(
            new Version(1, 27),
            storage
        )
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAData_JEContentieux_Schema_1_27</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAData_JEContentieux_Schema_1_27(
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
            // A fresh builder is appended with the 1.27 data resource only. The base override is
            // not called, so earlier versions' scripts are not repeated here.
            return this.Storage.CreateQueryBuilder() + 
                Data_JE_SchemaRes_1_27.data;
        }
        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created lazily on first access and then cached. There is no
                // locking around this creation.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_27");
                }
                return m_logger;
            }
        }
    }
}
