/*
 * Defines core login schema version 1.34. Its create query carries the stored procedures resource
 * for 1.34 rather than a table script, and all mappings are inherited unchanged from 1.33.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_34 : DACoreLoginSchema_1_33
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.34 and forwards to the two-argument constructor.
        /// </summary>
        public DACoreLoginSchema_1_34( DbStorage storage )
            : this( storage, new Version( 1, 34 ) )
        {
        }

        public DACoreLoginSchema_1_34( DbStorage storage, Version version )
            : base( storage, version )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_34.storedprocs;
        }

        /// <summary>
        /// Creates the logger lazily and keeps it in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACoreLoginSchema_1_34" );
                }
                return m_logger;
            }
        }
    }
}
