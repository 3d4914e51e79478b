/*
 * Defines Mandat data schema version 1.4. Its create query is a bare builder from the storage with
 * nothing appended, and its mappings come unchanged from 1.3.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEMandat_Schema_1_4 : DAData_JEMandat_Schema_1_3
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.4 and forwards to the two-argument constructor.
        /// </summary>
        public DAData_JEMandat_Schema_1_4( DbStorage storage )
            : this( new Version(1,4), storage )
        {
        }

        public DAData_JEMandat_Schema_1_4( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder();
        }

        /// <summary>
        /// Created on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_4" );
                }
                return m_logger;
            }
        }
    }
}
