/*
 * Defines business schema version 1.31. It supplies the 1.31 table script and adds an is_matter
 * column to the dashboard item table that 1.30 registered.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_31 : DABusinessSchema_1_30
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.31 and forwards to the two-argument constructor.
        /// </summary>
        public DABusinessSchema_1_31( DbStorage storage )
            : this( new Version( 1, 31 ), storage )
        {
        }

        public DABusinessSchema_1_31( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + BusinessSchemaRes_1_31.tables;
        }

        protected override void BuildDashboardItemMapping( StorageAttributesMapper mapper )
        {
            // Because 1.30 registers its mapping through a virtual method, this override is what
            // the registered table ends up using; the base call keeps the 1.30 columns.
            base.BuildDashboardItemMapping( mapper );

            mapper.AddMapping( DashboardItemAttributes.IsMatter, "is_matter" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DABusinessSchema_1_31" );
                }
                return m_logger;
            }
        }
    }
}
