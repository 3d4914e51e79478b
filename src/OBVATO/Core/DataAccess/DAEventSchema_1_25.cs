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
    public class DAEventSchema_1_25 : DAEventSchema_1_24
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_25</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_25(
            DbStorage storage
        ) : this(new Version(1, 25), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_25</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_25(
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
            // Only the 1.25 tables resource is appended. The base override is not called, so this
            // holds the 1.25 statements alone.
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_25.tables;
        }
        /// <summary>
        /// Constructs the query to build the mapping between the external_outlay entity
        /// and its storage table
        /// </summary>
        protected override void BuildExternalOutlay(
            StorageAttributesMapper mapper
        )
        {
            // The base mappings are kept and then inactive and actor_id are appended. Dropping the
            // base call would lose every external_outlay column mapped before 1.25.
            base.BuildExternalOutlay(mapper);
            mapper.AddMapping(ExternalOutlayAttributes.Inactive, "inactive");
            mapper.AddMapping(ExternalOutlayAttributes.ActorId, "actor_id");
        }

        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger name passed here reads 1_24, not this class's 1_25, so log entries
                // from this class appear under that name.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_24");
                }
                return m_logger;
            }
        }
    }
}
