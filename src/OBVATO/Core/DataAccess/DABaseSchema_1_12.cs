/*
 * Describes version 1.12 of the base schema. It pairs that version number with the table-creation
 * script from the 1.12 resource, and takes every mapping from the 1.11 class it derives from.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABaseSchema_1_12 : DABaseSchema_1_11
    {
        private Logger m_logger = null;

        /// <summary>
        /// Fixes the version at 1.12 and delegates to the two-argument constructor, which lets a
        /// later class pass its own version instead.
        /// </summary>
        public DABaseSchema_1_12( DbStorage storage )
            : this( storage, new Version( 1, 12 ) )
        {
        }

        public DABaseSchema_1_12( DbStorage storage, Version version )
            : base( storage, version )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + BaseSchemaRes_1_12.tables;
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DABaseSchema_1_12" );
                }
                return m_logger;
            }
        }
    }
}
