/*
 * Reads delimited text from a file or stream one record at a time, character by character: a
 * doubled quote inside quotes gives one literal quote, and delimiters or line breaks inside quotes
 * stay in the field. ReadHeader turns a record into column definitions. ReadRow reads the header
 * first when one is expected, then parses the next record, attaches the shared header and numbers
 * the row. The header, delimiter and row counter are reader state, so ReadHeader must run before
 * any data row is read, or be left to the first ReadRow. The default encoding is code page 1252.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OBVATO.Utilities
{
    public class CsvReader : StreamReader
    {
        public CsvReader( string path, bool hasHeader, char delimiter = ',' )
            : base( path, Encoding.GetEncoding( 1252 ) )
        {
            Init( hasHeader, delimiter );
        }

        public CsvReader(string path, bool hasHeader, Encoding encoding, char delimiter = ',')
            : base(path, encoding)
        {
            Init(hasHeader, delimiter);
        }

        public CsvReader( Stream stream, bool hasHeader, char delimiter = ',' )
            : base( stream, Encoding.GetEncoding( 1252 ) )
        {
            Init( hasHeader, delimiter );
        }

        public CsvReader(Stream stream, bool hasHeader, Encoding encoding, char delimiter = ',')
            : base(stream, encoding)
        {
            Init(hasHeader, delimiter);
        }

        public CsvRow ReadRow()
        {
            // When a header is expected but not yet read, the first record is consumed as the
            // header before any data row is parsed.
            if ( m_Header == null && m_hasHeader )
                m_Header = ReadHeader();

            CsvRow rVal = ParseRow( m_delimiter, m_Header);
            // Without a header, the first row's Header getter builds columns named "0", "1", ...
            // from its field count, and every later row is given that same header.
            if ( m_Header == null && rVal != null )
                m_Header = rVal.Header;

            // Only data rows are counted, starting at 1; the header record does not advance the
            // counter.
            if ( rVal != null )
                rVal.Number = ++m_CurrentLine;

            return rVal;
        }

        public CsvHeader ReadHeader()
        {
            // At end of input it returns null and leaves the stored header alone. Otherwise it
            // replaces the stored header, so a call in mid-file would turn a data record into the
            // header.
            if ( Peek() == -1 )
                return null;

            m_Header = new CsvHeader();
            CsvRow parsedRow = ParseRow( m_delimiter, null );
            for ( int i = 0; i < parsedRow.Count; i++ )
            {
                // Each field's text becomes a column name at its position, e.g. the record id,name
                // gives ("id", 0) and ("name", 1).
                m_Header.Add( new CsvFieldDefinition( parsedRow[i], i ) );
            }

            return m_Header;
        }



        /// <summary>
        /// Rejoins records broken by line breaks: a row whose first character is not a quote is
        /// treated as a continuation, and its fields are appended to the previous row. A row
        /// starting with a quote begins a new entry, and the first row is always kept. E.g. "a",b
        /// followed by c gives a single row with fields a, b, c.
        /// </summary>
        public List<CsvRow> GetRowsWithBreakLineFix()
        {
            List<CsvRow> Output = new List<CsvRow>();
            CsvRow csvRow = null;
            do
            {
                csvRow = ReadRow();
                if (csvRow == null)
                {
                    return Output;
                }
                if (csvRow.ExtractedLineStartedWithQuote == false && Output.Count > 0)
                {
                    // Go to the last element of output and adding the columns of this csv line
                    Output[Output.Count - 1].AddRange(csvRow);
                }
                // A new line in csv, add it on the output
                if (csvRow.ExtractedLineStartedWithQuote == true || Output.Count == 0)
                {
                    Output.Add(csvRow);
                }
            } while (csvRow != null);

            return Output;
        }


        public CsvHeader Header => m_Header;

        private void Init( bool hasHeader, char delimiter )
        {
            m_hasHeader = hasHeader;
            m_delimiter = delimiter;
        }

        public CsvRow ParseRow(char delimiter, CsvHeader header = null)
        {
            // Returns null only when no character remains; a blank line still yields a row, with
            // zero fields.
            if ( Peek() == -1 )
                return null;

            CsvRow csvRow = new CsvRow( header );
            bool inQuotes = false;
            bool eolReached = false;
            StringBuilder sb = new StringBuilder();
            int read = -1;

            // Counts the characters read for this record, so only the record's very first
            // character can set the leading-quote flag.
            int CharNumber =  0;
            while ( !eolReached )
            {
                ++CharNumber;
                read = Read();
                // At end of input the pending field is always added, so a last line without a line
                // break still keeps its final field.
                if (read == -1)
                {
                    AddField(csvRow, sb);
                    break;
                }

                char character = (char)read;
                if (CharNumber == 1 && character == '\"')
                {
                    csvRow.ExtractedLineStartedWithQuote = true;
                }
                // ProcessQuote returns true only for opening and closing quotes, which are dropped
                // from the field; the first quote of an escaped pair falls through and is
                // appended.
                if ( !ProcessQuote( character, ref inQuotes ) )
                {
                    // Ordinary characters, and while inside quotes every character including
                    // delimiters and line breaks, go into the current field.
                    if ( ( character != delimiter && !IsEndOfLine( character ) ) || inQuotes )
                    {
                        sb.Append( character );
                    }
                    else
                    {
                        if ( IsEndOfLine(character))
                        {
                            eolReached = true;
                        }
                        // A delimiter always ends a field. A line break adds the last field unless
                        // the record is still empty, so a blank line gives zero fields while "a,"
                        // followed by a line break gives "a" and "".
                        if (!eolReached || sb.Length > 0 || csvRow.Count > 0)
                            AddField( csvRow, sb );
                    }
                }
            }

            // Need to read last \n because CSV follow RFC 4180
            // if next character is '\n', the Peek is a '\n', so this line will remove it
            if ( read == 13 && Peek() == 10 ) Read();

            return csvRow;
        }

        private bool IsEndOfLine( char character )
        {
            return  character == '\r' || character == '\n';
        }

        private void AddField( CsvRow csvRow, StringBuilder sb )
        {
            csvRow.Add( sb.ToString() );
            sb.Clear();
        }

        /// <summary>
        /// A quote outside quotes opens quote mode. Inside quotes, a quote followed by another
        /// quote consumes the second one and returns false, so the caller keeps one literal quote;
        /// a lone quote closes quote mode. It returns true only for the opening and closing quotes.
        /// </summary>
        private bool ProcessQuote( char currentCharacter, ref bool inQuotes )
        {
            bool rVal = false;
            if ( currentCharacter == '"' )
            {
                if ( !inQuotes )
                {
                    inQuotes = true;
                    rVal = true;
                }
                else
                {
                    if ( Peek() == '"' )
                        Read();
                    else
                    {
                        inQuotes = false;
                        rVal = true;
                    }
                }
            }

            return rVal;
        }

        /// <summary>
        /// Shared by every row this reader returns; it is set by ReadHeader or taken from the first
        /// row.
        /// </summary>
        private CsvHeader m_Header;
        private bool m_hasHeader;
        private char m_delimiter;
        /// <summary>
        /// Number of data rows returned so far.
        /// </summary>
        private int m_CurrentLine;
    }
}
