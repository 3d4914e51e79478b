/*
 * Writes CsvRow and CsvHeader objects as delimited lines to a file or stream, using code page 1252
 * unless another encoding is given. Every line goes through CsvRow.ToString with the writer's
 * delimiter and encloseAll flag, so quoting and escaping match what CsvReader parses back. Each
 * line ends with the StreamWriter's NewLine.
 */
using System.IO;
using System.Text;

namespace OBVATO.Utilities
{
    public class CsvWriter : StreamWriter
    {
        /// <summary>
        /// With append true, lines are added to an existing file instead of replacing its contents.
        /// </summary>
        public CsvWriter( string path, bool append, char delimiter = ',', bool encloseAll = false )
            : base( path, append, Encoding.GetEncoding( 1252 ) )
        {
            Init( delimiter, encloseAll );
        }

        public CsvWriter( string path, bool append, Encoding encoding, char delimiter = ',', bool encloseAll = false )
            : base( path, append, encoding )
        {
            Init( delimiter, encloseAll );
        }

        public CsvWriter( Stream stream, char delimiter = ',', bool encloseAll = false )
            : base( stream, Encoding.GetEncoding( 1252 ) )
        {
            Init( delimiter, encloseAll );
        }

        public CsvWriter( Stream stream, Encoding encoding, char delimiter = ',', bool encloseAll = false )
            : base( stream, encoding )
        {
            Init( delimiter, encloseAll );
        }

        /// <summary>
        /// Quotes a field when encloseAll is set, when the row's header marks the column
        /// EncloseField, or when the content needs quotes.
        /// </summary>
        public void Write( CsvRow row )
        {
            WriteLine( row.ToString( m_delimiter, m_encloseAll ) );
        }

        /// <summary>
        /// Column names are copied into a row with no header, so EncloseField flags do not apply to
        /// the header line; only encloseAll or a name's own content causes quotes.
        /// </summary>
        public void Write( CsvHeader header )
        {
            CsvRow row = new CsvRow();
            foreach ( CsvFieldDefinition field in header )
                row.Add( field.Name );

            WriteLine( row.ToString( m_delimiter, m_encloseAll ) );
        }

        private void Init( char delimiter, bool encloseAll )
        {
            m_delimiter = delimiter;
            m_encloseAll = encloseAll;
        }

        private char m_delimiter;
        private bool m_encloseAll;
    }
}
