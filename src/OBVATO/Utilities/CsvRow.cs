/*
 * Holds the field strings of one record, with an optional header for lookup by column name and for
 * per-column quoting. ToString joins the fields with a delimiter. It wraps a field in quotes when
 * asked, or when the field holds the delimiter, a quote or a line break, and doubles the quotes
 * inside. When no header was given, reading Header builds one named by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OBVATO.Utilities
{
    
    public class CsvRow : List<string>
    {
        private CsvHeader m_Header;

        public CsvRow( CsvHeader header = null )
        {
            m_Header = header;
        }

        /// <summary>
        /// Replaces the header and appends one empty string per column. Fields already present are
        /// kept, so only an empty row ends up with exactly one field per column.
        /// </summary>
        public void CreateEmptyFields(CsvHeader header)
        {
            m_Header = header;
            if ( m_Header != null )
            {
                foreach ( CsvFieldDefinition field in m_Header )
                    Add( string.Empty );
            }
        }

        public override string ToString()
        {
            return ToString( ',', false );
        }

        public string ToString( char delimiter, bool encloseAll )
        {
            StringBuilder sb = new StringBuilder();
            for ( int i = 0; i < Count; i++ )
            {
                // Field i takes EncloseField from header column i by position, so with a header
                // the header must have at least Count columns. E.g. [a, b"c] with ',' gives
                // a,"b""c".
                bool enclose = encloseAll || ( m_Header != null && m_Header[i].EncloseField );
                sb.Append( Enclose( this[i], enclose, delimiter ) );
                if ( i < Count - 1 )
                    sb.Append( delimiter );
            }

            return sb.ToString();
        }

        /// <summary>
        /// Finds the column by name and uses its Index. The getter returns null when there is no
        /// header or no such column. The setter needs both a header and a matching column.
        /// </summary>
        public new string this[string column]
        {
            get
            {
                if (m_Header != null)
                {
                    CsvFieldDefinition field = m_Header[column];
                    if (field != null)
                        return this[field.Index];
                }

                return null;
            }
            set
            {
                CsvFieldDefinition field = m_Header[column];
                this[field.Index] = value;
            }
        }

        /// <summary>
        /// A header built here is named "0", "1", ... from the current Count and is kept, even if
        /// fields are added later.
        /// </summary>
        public CsvHeader Header
        {
            get
            {
                if ( m_Header == null )
                    CreateDummyHeader();

                return m_Header;
            }
        }

        public int Number { get; set; }
        /// <summary>
        /// Set by CsvReader.ParseRow when the record's first character was a quote;
        /// GetRowsWithBreakLineFix uses it to tell new records from continuations.
        /// </summary>
        public bool ExtractedLineStartedWithQuote { get; set; }
        private string Enclose(string field, bool encloseAll, char delimiter)
        {
            bool enclose = encloseAll || NeedsToBeEnclosed( field, delimiter );
            StringBuilder rVal = new StringBuilder();
            if (enclose)
                rVal.Append('"');

            rVal.Append(Escape(field));

            if (enclose)
                rVal.Append('"');

            return rVal.ToString();
        }

        /// <summary>
        /// Any of the delimiter, a quote, a carriage return or a line feed forces quotes around the
        /// field.
        /// </summary>
        private bool NeedsToBeEnclosed(string field, char delimiter)
        {
            if ( field.Contains( delimiter ) )
                return true;

            if ( field.Contains( "\"" ) )
                return true;

            if ( field.IndexOfAny( new[] { '\r', '\n' } ) >= 0 )
                return true;

            return false;
        }

        private string Escape(string field)
        {
            return field.Replace("\"", "\"\"");
        }

        private void CreateDummyHeader()
        {
            m_Header = new CsvHeader();
            for ( int i = 0; i < Count; i++ )
            {
                m_Header.Add( new CsvFieldDefinition( i.ToString(), i ) );
            }
        }

    }
}
