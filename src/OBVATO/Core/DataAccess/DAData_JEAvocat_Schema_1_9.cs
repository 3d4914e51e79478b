/*
 * Declares Avocat data schema version 1.9 with no create query or mapping of its own, so all query
 * building and mapping come from the 1.8 class and only the version differs.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEAvocat_Schema_1_9 : DAData_JEAvocat_Schema_1_8
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.9.
        /// </summary>
        public DAData_JEAvocat_Schema_1_9( DbStorage storage )
            : this( new Version( 1, 9), storage )
        {
        }

        public DAData_JEAvocat_Schema_1_9( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_9" );
                }
                return m_logger;
            }
        }
    }
}
