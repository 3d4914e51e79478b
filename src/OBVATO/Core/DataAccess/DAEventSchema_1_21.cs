/*
 * Defines event schema version 1.21. Its create query carries the 1.21 data resource instead of a
 * table script, and all table registrations and mappings are inherited from 1.20.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_21 : DAEventSchema_1_20
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.21 and forwards to the two-argument constructor.
        /// </summary>
        public DAEventSchema_1_21( DbStorage storage )
            : this( new Version( 1, 21 ), storage )
        {
        }

        public DAEventSchema_1_21( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_21.data;
        }

        /// <summary>
        /// The logger is built on first use and cached.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAEventSchema_1_21" );
                }
                return m_logger;
            }
        }
    }
}
