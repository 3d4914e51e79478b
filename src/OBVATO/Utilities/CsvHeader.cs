/*
 * An ordered list of column definitions that can be compared with another header column by column
 * and searched by column name. FromString encodes the text as code page 1252 and parses it with
 * CsvReader.ReadHeader, so the header line follows the same quoting and delimiter rules as the
 * data rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OBVATO.Utilities
{
    public class CsvHeader : List<CsvFieldDefinition>
    {
        /// <summary>
        /// Headers are equivalent only with the same count and, at each position, the same name and
        /// index.
        /// </summary>
        public bool IsEquivalent( CsvHeader header )
        {
            if ( header == null )
                return false;

            if ( Count != header.Count )
                return false;

            for ( int i = 0; i < Count; i++ )
            {
                if ( !this[i].IsEquivalent( header[i] ) )
                    return false;
            }

            return true;
        }

        public static CsvHeader FromString(string headerText, char delimiter = ',')
        {
            CsvHeader rVal = null;
            // Empty text yields null, because ReadHeader sees the end of the stream at once.
            using ( MemoryStream stream = new MemoryStream( Encoding.GetEncoding( 1252 ).GetBytes( headerText ) ) )
            {
                using ( CsvReader reader = new CsvReader( stream, true, delimiter ) )
                {
                    rVal = reader.ReadHeader();
                }
            }

            return rVal;
        }

        /// <summary>
        /// Linear search by name. The getter returns the first match or null. The setter replaces
        /// every column with that name and does nothing when none matches.
        /// </summary>
        public new CsvFieldDefinition this[string name]
        {
            get
            {
                for ( int i = 0; i < Count; i++ )
                {
                    if ( this[i].Name == name )
                        return this[i];
                }

                return null;
            }
            set
            {
                for ( int i = 0; i < Count; i++ )
                {
                    if ( this[i].Name == name )
                        this[i] = value;
                }
            }
        }
    }
}
