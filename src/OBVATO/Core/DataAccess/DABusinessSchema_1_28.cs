/*
 * Defines business schema version 1.28 on top of the 1.27 class. It supplies the 1.28 table script
 * and adds a confidentiality column to both the phone and the email mappings.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_28 : DABusinessSchema_1_27
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.28 and forwards to the constructor that takes an explicit version.
        /// </summary>
        public DABusinessSchema_1_28( DbStorage storage )
            : this( new Version( 1, 28 ), storage )
        {
        }

        public DABusinessSchema_1_28( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + BusinessSchemaRes_1_28.tables;
        }

        protected override void BuildPhoneMapping( StorageAttributesMapper mapper )
        {
            // Inherited phone columns are mapped first; without this call the override would map
            // only is_confidential.
            base.BuildPhoneMapping( mapper );

            mapper.AddMapping( PhoneAttributes.IsConfidential, "is_confidential" );
        }

        protected override void BuildEmailMapping( StorageAttributesMapper mapper )
        {
            // Follows the same pattern as the phone mapping: keep the earlier email columns, then
            // add the flag.
            base.BuildEmailMapping( mapper );

            mapper.AddMapping( EmailAttributes.IsConfidential, "is_confidential" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DABusinessSchema_1_26" );
                }
                return m_logger;
            }
        }
    }
}
