/*
 * Defines core login schema version 1.33. It supplies the 1.33 table script and adds the
 * restriction_info_bureau column to the user login data mapping inherited from 1.32. Unlike the
 * base and business schema classes here, this class is public.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_33 : DACoreLoginSchema_1_32
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.33 and forwards to the constructor that takes an explicit version.
        /// </summary>
        public DACoreLoginSchema_1_33( DbStorage storage )
            : this( storage, new Version( 1, 33 ) )
        {
        }

        public DACoreLoginSchema_1_33( DbStorage storage, Version version )
            : base( storage, version )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_33.tables;
        }

        protected override void BuildUserLoginDataMapping( StorageAttributesMapper mapper )
        {
            // Keeps the earlier user login columns before adding the new one.
            base.BuildUserLoginDataMapping( mapper );

            mapper.AddMapping( UserLoginAttributes.RestrictionInfoBureau, "restriction_info_bureau" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACoreLoginSchema_1_33" );
                }
                return m_logger;
            }
        }
    }
}
