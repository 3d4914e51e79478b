/*
 * Defines corporate schema version 1.15. It supplies the 1.15 table script and maps a share
 * transaction's total consideration to the consideration_total column, on top of the 1.14
 * mappings.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_15 : DACorporateSchema_1_14
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.15; subclasses pass their own version through the other
        /// constructor.
        /// </summary>
        public DACorporateSchema_1_15( DbStorage storage )
            : this( storage, new Version( 1, 15 ) )
        {
        }

        public DACorporateSchema_1_15( DbStorage storage, Version version )
            : base( storage, version )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_15.tables;
        }

        protected override void BuildShareTransactionMappings( StorageAttributesMapper mapper )
        {
            // Base mappings are added first so the inherited share transaction columns remain
            // mapped; the attribute and column names put their words in different orders.
            base.BuildShareTransactionMappings( mapper );
            mapper.AddMapping( ShareTransactionAttributes.TotalConsideration, "consideration_total" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACorporateSchema_1_15" );
                }
                return m_logger;
            }
        }
    }
}
