/*
 * Defines Contentieux data schema version 1.19. Its create query carries the 1.19 data resource
 * from the JE data schema resources, and its mappings are inherited from 1.18.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEContentieux_Schema_1_19 : DAData_JEContentieux_Schema_1_18
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.19 and forwards to the constructor that takes an explicit version.
        /// </summary>
        public DAData_JEContentieux_Schema_1_19( DbStorage storage )
            : this( new Version( 1, 19 ), storage )
        {
        }

        public DAData_JEContentieux_Schema_1_19( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + Data_JE_SchemaRes_1_19.data;
        }

        /// <summary>
        /// Creates the logger on first use and caches it.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_19" );
                }
                return m_logger;
            }
        }
    }
}
