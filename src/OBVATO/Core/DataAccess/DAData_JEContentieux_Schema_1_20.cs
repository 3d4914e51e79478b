/*
 * Defines Contentieux data schema version 1.20. Its create query is a fresh builder from the
 * storage with nothing appended to it, and its mappings are inherited from 1.19.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEContentieux_Schema_1_20 : DAData_JEContentieux_Schema_1_19
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.20.
        /// </summary>
        public DAData_JEContentieux_Schema_1_20( DbStorage storage )
            : this( new Version( 1, 20 ), storage )
        {
        }

        public DAData_JEContentieux_Schema_1_20( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The builder is returned with no resource added, unlike the neighbouring versions.
            return this.Storage.CreateQueryBuilder();
        }


        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_20" );
                }
                return m_logger;
            }
        }
    }
}
