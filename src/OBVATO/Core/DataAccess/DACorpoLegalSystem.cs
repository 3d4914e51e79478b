/*
 * Converts the corporate legal system's metadata attribute between its stored JSON text and a
 * LegalSystemMetadata object, and leaves every other attribute to the conversions in
 * DataAccessBase. ToAttribute handles the read direction and FromAttribute the write direction, so
 * the two must agree on the JSON format.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.MetaData;

using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;

using Newtonsoft.Json;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DACorpoLegalSystem : DataAccessBase
    {
        private Logger m_logger = null;

        public DACorpoLegalSystem( DbStorage storage )
            : base( CorporateEntities.CorpoLegalSystem, storage )
        {
        }

        public override object ToAttribute( Enum attribute, object value )
        {
            if ( attribute.Equals( CorpoLegalSystemAttributes.Metadata ) )
            {
                // The stored value is cast to a string and parsed by Json.NET into a
                // LegalSystemMetadata object.
                return JsonConvert.DeserializeObject<LegalSystemMetadata>( value.CastTo<string>() );
            }

            return base.ToAttribute( attribute, value );
        }

        public override object FromAttribute( Enum attribute, object value )
        {
            if ( attribute.Equals( CorpoLegalSystemAttributes.Metadata ) )
            {
                // The object is written back as JSON text, which is the form ToAttribute reads.
                return JsonConvert.SerializeObject( value );
            }

            return base.FromAttribute( attribute, value );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DACorpoLegalSystem" );
                }
                return m_logger;
            }
        }
    }
}
