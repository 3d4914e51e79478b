/*
 * Defines core login schema version 1.35. Its create query carries the 1.35 data resource rather
 * than a table script, and it makes no mapping changes, so the 1.34 mappings apply as they are.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_35 : DACoreLoginSchema_1_34
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.35; the second constructor lets a subclass pass its own.
        /// </summary>
        public DACoreLoginSchema_1_35( DbStorage storage )
            : this( storage, new Version( 1, 35 ) )
        {
        }

        public DACoreLoginSchema_1_35( DbStorage storage, Version version )
            : base( storage, version )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_35.data;
        }

        /// <summary>
        /// The logger is fetched once, then cached.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACoreLoginSchema_1_35" );
                }
                return m_logger;
            }
        }
    }
}
