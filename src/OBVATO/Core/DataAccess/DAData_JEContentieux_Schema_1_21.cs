/*
 * Defines Contentieux data schema version 1.21, derived from the 1.19 class. Its create query
 * carries the 1.21 data resource, and its mappings are those of 1.19.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEContentieux_Schema_1_21 : DAData_JEContentieux_Schema_1_19
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.21 and forwards to the two-argument constructor.
        /// </summary>
        public DAData_JEContentieux_Schema_1_21( DbStorage storage )
            : this( new Version( 1, 21 ), storage )
        {
        }

        public DAData_JEContentieux_Schema_1_21( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + Data_JE_SchemaRes_1_21.data;
        }

        /// <summary>
        /// The logger is built on first access, then reused from m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_21" );
                }
                return m_logger;
            }
        }
    }
}
