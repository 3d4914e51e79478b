/*
 * Declares event-schema version 1.5, which adds an activity time table on top of 1.4. The
 * constructor registers the table with BuildActivityTimeMapping, and BuildCreateQuery supplies the
 * 1.5 table script.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_5 : DAEventSchema_1_4
    {
        #region Constructors
        public DAEventSchema_1_5(DbStorage storage) : this(new Version(1, 5), storage) { }

        /// <summary>
        /// Base constructors run first, so the activity time table is registered after the tables
        /// from 1.3.
        /// </summary>
        public DAEventSchema_1_5(Version version, DbStorage storage) : base(version, storage)
        {
            RegisterTable(EventEntity.ActivityTime, "event.activity_time", BuildActivityTimeMapping);
        }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            // Does not call base; only the 1.5 table script is combined with the fresh builder.
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_5.tables;
        }
        /// <summary>
        /// After the id and tracking columns, each row ties an actor to an activity, with an
        /// elapsed time and the date it occurred.
        /// </summary>
        protected virtual void BuildActivityTimeMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(ActivityTimeAttributes.ActivityId, "activity_id");
            mapper.AddMapping(ActivityTimeAttributes.ActorId, "actor_id");
            mapper.AddMapping(ActivityTimeAttributes.ElapsedTime, "elapsed_time");
            mapper.AddMapping(ActivityTimeAttributes.OccurredOn, "occurred_on");
        }
        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_5");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
