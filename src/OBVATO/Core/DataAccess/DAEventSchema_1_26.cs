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
    public class DAEventSchema_1_26 : DAEventSchema_1_25
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_26</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_26(
            DbStorage storage
        ) : this(new Version(1, 26), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAEventSchema_1_26</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAEventSchema_1_26(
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
            // Only the 1.26 tables resource is appended here. Earlier event scripts come from
            // their own overrides.
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_26.tables;
        }

        /// <summary>
        /// Constructs the query to build the mapping between the event_tassignee entity
        /// and its storage table
        /// </summary>
        protected override void BuildEventTAssigneeMapping(
            StorageAttributesMapper mapper
        )
        {
            // The base call keeps the assignee columns mapped by earlier versions. The three
            // columns added at 1.26 must exist in the table created by the 1.26 script.
            base.BuildEventTAssigneeMapping(mapper);
            mapper.AddMapping(EventTAssigneeAttributes.AssigneeType, "assignee_type");
            mapper.AddMapping(EventTAssigneeAttributes.IntervenorRoleId, "intervenor_role_id");
            mapper.AddMapping(EventTAssigneeAttributes.ActorId, "actor_id");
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_26");
                }
                return m_logger;
            }
        }
    }
}
