/*
 * Defines business schema version 1.30. It registers a new dashboard item table, adds an initials
 * column to physical actors and supplies the 1.30 table script. The dashboard mapping is a virtual
 * method handed to RegisterTable, so later versions extend that table by overriding it, as 1.31
 * does.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_30 : DABusinessSchema_1_29
    {
        private Logger m_logger = null;

        public DABusinessSchema_1_30( DbStorage storage )
            : this( new Version( 1, 30 ), storage )
        {
        }

        public DABusinessSchema_1_30( Version version, DbStorage storage )
            : base( version, storage )
        {
            // Registration happens in the constructor, so every subclass instance carries the
            // business.dashboard_item table along with the inherited ones.
            this.RegisterTable(
                   BusinessEntity.DashboardItem,
                   "business.dashboard_item",
                   this.BuildDashboardItemMapping
                );
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + BusinessSchemaRes_1_30.tables;
        }

        protected override void BuildPhysicalActorMapping( StorageAttributesMapper mapper )
        {
            // Earlier physical actor columns are kept before initials is added.
            base.BuildPhysicalActorMapping( mapper );

            mapper.AddMapping( PhysicalActorAttributes.Initials, "initials" );
        }

        protected virtual void BuildDashboardItemMapping( StorageAttributesMapper mapper )
        {
            // Starts with the id and the shared tracking columns that the other tables in these
            // schemas also use, then adds the dashboard-specific columns.
            mapper.AddMapping( StandardAttributes.Id, "id" );
            this.AddTrackingMappings( mapper );
            mapper.AddMapping( RankAttributes.Rank, "rank" );
            mapper.AddMapping( Core.DataObjects.DashboardItemAttributes.SystemId, "system_id" );
            mapper.AddMapping(Core.DataObjects.DashboardItemAttributes.ItemParams, "item_params" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DABusinessSchema_1_30" );
                }
                return m_logger;
            }
        }
    }
}
