/*
 * Defines business schema version 1.32. It supplies the 1.32 table script and adds a metadata
 * column to the form item mapping inherited from 1.31.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_32 : DABusinessSchema_1_31
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.32; the other constructor lets subclasses pass a higher version.
        /// </summary>
        public DABusinessSchema_1_32( DbStorage storage )
            : this( new Version( 1, 32 ), storage )
        {
        }

        public DABusinessSchema_1_32( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_32.tables;
        }

        protected override void BuildFormItemMapping( StorageAttributesMapper mapper )
        {
            // Earlier form item columns are mapped first, then metadata is added on top.
            base.BuildFormItemMapping( mapper );

            mapper.AddMapping( FormItemAttributes.MetaData, "metadata" );
        }

        /// <summary>
        /// Creates the logger on first access and caches it in m_logger for later calls.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DABusinessSchema_1_32" );
                }
                return m_logger;
            }
        }
    }
}
