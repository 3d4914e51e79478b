/*
 * Defines business schema version 1.27. It supplies the 1.27 table script and extends the
 * inherited address mapping with a confidentiality column; everything else comes from the 1.26
 * class.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_27 : DABusinessSchema_1_26
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.27. The two-argument form exists so that subclasses can pass their
        /// own version.
        /// </summary>
        public DABusinessSchema_1_27( DbStorage storage )
            : this( new Version( 1, 27 ), storage )
        {
        }

        public DABusinessSchema_1_27( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + BusinessSchemaRes_1_27.tables;
        }

        protected override void BuildAddressMapping( StorageAttributesMapper mapper )
        {
            // The base call runs first so that all older address columns stay mapped before the
            // new one is added.
            base.BuildAddressMapping( mapper );

            mapper.AddMapping( AddressAttributes.IsConfidential, "is_confidential" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DABusinessSchema_1_26" );
                }
                return m_logger;
            }
        }
    }
}
