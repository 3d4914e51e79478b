using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Jaltetro;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    public class DAJaltetroSchema_1_15 : DAJaltetroSchema_1_14
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroSchema_1_15</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroSchema_1_15(
            DbStorage storage
        ) : this(new Version(1, 15), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroSchema_1_15</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroSchema_1_15(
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
            // Only the 1.15 tables resource is appended. The base override is not called, so
            // earlier scripts are not repeated here.
            return this.Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_15.tables;
        }

        /// <summary>
        /// Builds the JaltetroDoc attribute mappings
        /// </summary>
        protected override void BuildJaltetroDocMapping(
            StorageAttributesMapper mapper
        )
        {
            // The base call keeps every earlier document column, and the three columns added at
            // 1.15 follow. Each of them must exist in the table, or the mapping will refer to
            // missing columns.
            base.BuildJaltetroDocMapping(mapper);
            mapper.AddMapping(JaltetroDocAttributes.LastAccess, "last_access");
            mapper.AddMapping(JaltetroDocAttributes.BucketKey, "bucket_key");
            mapper.AddMapping(JaltetroDocAttributes.DeletedDate, "deleted_date");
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_15");
                }
                return m_logger;
            }
        }
    }
}
