/*
 * Defines corporate schema version 1.14. It supplies the 1.14 table script and registers the
 * business.corpo_legal_system table for the CorpoLegalSystem entity, on top of what 1.13 provides.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_14 : DACorporateSchema_1_13
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.14 and forwards to the constructor that takes a version.
        /// </summary>
        public DACorporateSchema_1_14( DbStorage storage )
            : this( storage, new Version( 1, 14 ) )
        {
        }

        public DACorporateSchema_1_14( DbStorage storage, Version version )
            : base( storage, version )
        {
            // Registering in the constructor means every later corporate schema class inherits the
            // table; the mapping method is virtual, so those classes can add columns.
            RegisterTable( CorporateEntities.CorpoLegalSystem, "business.corpo_legal_system", BuildCorpoLegalSystemMapping );
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_14.tables;
        }

        protected virtual void BuildCorpoLegalSystemMapping( StorageAttributesMapper mapper )
        {
            // Starts with the id and the tracking columns common to these tables, then adds the
            // legal-system-specific columns.
            mapper.AddMapping( StandardAttributes.Id, "id" );
            AddTrackingMappings( mapper );
            mapper.AddMapping( CorpoLegalSystemAttributes.NameId, "name_id" );
            mapper.AddMapping( CorpoLegalSystemAttributes.ReportPrefix, "report_prefix" );
            mapper.AddMapping( CorpoLegalSystemAttributes.IsCurrent, "is_current" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACorporateSchema_1_14" );
                }
                return m_logger;
            }
        }
    }
}
