/*
 * Defines core login schema version 1.36. Its create query carries the 1.36 data resource, and it
 * adds no table registrations or mappings beyond those of 1.35.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_36 : DACoreLoginSchema_1_35
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.36; the second constructor lets a subclass pass its own.
        /// </summary>
        public DACoreLoginSchema_1_36( DbStorage storage )
            : this( storage, new Version( 1, 36 ) )
        {
        }

        public DACoreLoginSchema_1_36( DbStorage storage, Version version )
            : base( storage, version )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_36.data;
        }

        /// <summary>
        /// The logger is fetched on first use, then cached.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACoreLoginSchema_1_36" );
                }
                return m_logger;
            }
        }
    }
}
