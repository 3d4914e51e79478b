/*
 * Defines business schema version 1.29. It supplies the 1.29 table script and maps a form's matter
 * type to the matter_type column, on top of everything inherited from 1.28.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_29 : DABusinessSchema_1_28
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.29; subclasses use the other constructor to pass a higher one.
        /// </summary>
        public DABusinessSchema_1_29( DbStorage storage )
            : this( new Version( 1, 29 ), storage )
        {
        }

        public DABusinessSchema_1_29( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + BusinessSchemaRes_1_29.tables;
        }

        protected override void BuildFormMapping( StorageAttributesMapper mapper )
        {
            // Keeps the earlier form columns mapped before the new one is added.
            base.BuildFormMapping( mapper );

            mapper.AddMapping( FormAttributes.MatterTypeId, "matter_type" );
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
