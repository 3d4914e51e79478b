/*
 * Defines event schema version 1.20. It supplies the 1.20 table script and registers the
 * event.activity_chrono table for the ActivityChrono entity. Unlike the other tables registered in
 * these classes, its mapping does not add the shared tracking columns.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_20 : DAEventSchema_1_19
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.20 and forwards to the constructor that takes a version.
        /// </summary>
        public DAEventSchema_1_20( DbStorage storage )
            : this( new Version( 1, 20 ), storage )
        {
        }

        public DAEventSchema_1_20( Version version, DbStorage storage )
            : base( version, storage )
        {
            // Registered in the constructor so that every later event schema class inherits the
            // table; the virtual mapping method lets them add columns.
            RegisterTable( EventEntity.ActivityChrono, "event.activity_chrono", BuildActivityChronoMapping );
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_20.tables;
        }

        protected virtual void BuildActivityChronoMapping( StorageAttributesMapper mapper )
        {
            mapper.AddMapping( StandardAttributes.Id, "id" );
            mapper.AddMapping( ActivityChronoAttributes.Active, "active" );
            mapper.AddMapping( ActivityChronoAttributes.LastActivation, "last_activation" );
            mapper.AddMapping( ActivityChronoAttributes.TimeEntryId, "time_entry_id" );
            mapper.AddMapping( ActivityChronoAttributes.TimeOffset, "time_offset" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAEventSchema_1_20" );
                }
                return m_logger;
            }
        }
    }
}
