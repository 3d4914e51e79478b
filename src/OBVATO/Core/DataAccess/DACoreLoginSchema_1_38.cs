/*
 * Defines core login schema version 1.38. Its create query carries the 1.38 data resource, while
 * all mappings and tables come unchanged from the 1.37 class.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_38 : DACoreLoginSchema_1_37
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.38; the second constructor lets a subclass pass its own.
        /// </summary>
        public DACoreLoginSchema_1_38( DbStorage storage )
            : this( storage, new Version( 1, 38 ) )
        {
        }

        public DACoreLoginSchema_1_38( DbStorage storage, Version version )
            : base( storage, version )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_38.data;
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
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACoreLoginSchema_1_38" );
                }
                return m_logger;
            }
        }
    }
}
