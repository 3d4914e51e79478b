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
    public class DAEventSchema_1_24 : DAEventSchema_1_23
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_24</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_24(
            DbStorage storage
        ) : this(new Version(1, 24), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_24</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_24(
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
            // Only the 1.24 tables resource is appended. The base override is not called, so this
            // holds the 1.24 statements alone.
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_24.tables;
        }
        /// <summary>
        /// Constructs the query to build the mapping between the statutory_holidays entity
        /// and its storage table
        /// </summary>
        protected override void BuildStatutoryHolidaysMapping(
            StorageAttributesMapper mapper
        )
        {
            // The base mappings are kept and include_weekends is appended. Without the base call,
            // the statutory holiday columns from earlier versions would no longer be mapped.
            base.BuildStatutoryHolidaysMapping(mapper);
            mapper.AddMapping(StatutoryHolidaysAttributes.IncludeWeekends, "include_weekends");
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_24");
                }
                return m_logger;
            }
        }
    }
}
