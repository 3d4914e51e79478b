/*
 * Defines event schema version 1.23. It supplies the 1.23 table script and registers the
 * event.external_outlay table for the ExternalOutlay entity. The mapping method is virtual and is
 * passed to RegisterTable from the constructor, so later event schema classes inherit the table
 * and can extend its columns by overriding that method.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_23 : DAEventSchema_1_22
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.23 and forwards to the constructor that takes a version.
        /// </summary>
        public DAEventSchema_1_23( DbStorage storage )
            : this( new Version( 1, 23 ), storage )
        {
        }

        public DAEventSchema_1_23( Version version, DbStorage storage )
            : base( version, storage )
        {
            this.RegisterTable(
                    EventEntity.ExternalOutlay,
                    "event.external_outlay",
                    this.BuildExternalOutlay
                );
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_23.tables;
        }

        protected virtual void BuildExternalOutlay( StorageAttributesMapper mapper )
        {
            // The id and the shared tracking columns come first, matching the other tables
            // registered in these classes.
            mapper.AddMapping( StandardAttributes.Id, "id" );
            this.AddTrackingMappings( mapper );
            mapper.AddMapping( ExternalOutlayAttributes.ActivityCode, "activity_code" );
            mapper.AddMapping( ExternalOutlayAttributes.ActivityDescription, "activity_description" );
            mapper.AddMapping( ExternalOutlayAttributes.ActivityId, "activity_id" );
            mapper.AddMapping( ExternalOutlayAttributes.MatterId, "matter_id" );
            mapper.AddMapping( ExternalOutlayAttributes.Amount, "amount" );
            mapper.AddMapping( ExternalOutlayAttributes.ExternalId, "external_id" );
            mapper.AddMapping( ExternalOutlayAttributes.MatterNumber, "matter_number" );
            mapper.AddMapping( ExternalOutlayAttributes.Note, "note" );
            // The mapper ties each attribute to the exact column string given here, so OccurredOn
            // is stored in occured_on and Source in entry_source; a change to one side must be
            // matched on the other.
            mapper.AddMapping( ExternalOutlayAttributes.OccurredOn, "occured_on" );
            mapper.AddMapping( ExternalOutlayAttributes.Price, "price" );
            mapper.AddMapping( ExternalOutlayAttributes.Quantity, "quantity" );
            mapper.AddMapping( ExternalOutlayAttributes.Source, "entry_source" );
        }

        /// <summary>
        /// Created on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAEventSchema_1_23" );
                }
                return m_logger;
            }
        }
    }
}
