/*
 * Validates, counts and inspects CSV files. IsValid reads a file or stream with CsvReader: it
 * parses the optional expected header text with the same delimiter and encoding and compares it
 * with the first record. It then checks that every non-empty data row has as many fields as the
 * header and passes an optional caller predicate. GetNumberOfRows and ExtractDelimiterFromHeader
 * read raw lines with StreamReader and ignore CSV quoting. Errors go to a logger created on first
 * use and named after the class.
 */
using OBVATO.Utilities.Logging;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace OBVATO.Utilities
{
    public static class CsvUtils
    {
        /// <summary>
        /// Check if the csv file is correct
        /// </summary>
        /// <param name="csv">The file to check</param>
        /// <param name="headerString">A header string to compare</param>
        /// <param name="delimiter">The delimiter character</param>
        /// <param name="encoding">The encoding of the stream</param>
        /// <param name="logError">If true, logs the errors if any</param>
        /// <param name="rowValidation">A func to valide each rows. Return file in other cases. Row number are 1 based</param>
        /// <returns>true if the csv is valid, false in other cases</returns>
        public static bool IsValid( string csv, string headerString = "", char delimiter = ',', Encoding encoding = null, bool logError = true, Func<CsvRow, int, bool> rowValidation = null )
        {
            bool rVal = true;

            try
            {
                // The file is opened read-only, and any exception, such as a missing file, is
                // logged and turned into false.
                using ( FileStream stream = new FileStream( csv, FileMode.Open, FileAccess.Read ) )
                    rVal = IsValid( stream, headerString, delimiter, encoding, logError, rowValidation );
            }
            catch (Exception ex)
            {
                Log.Error( ex, null );
                rVal = false;
            }

            return rVal;
        }

        /// <summary>
        /// Check if the csv stream is correct
        /// </summary>
        /// <param name="csv">The stream to check</param>
        /// <param name="headerString">A header string to compare</param>
        /// <param name="delimiter">The delimiter character</param>
        /// <param name="encoding">The encoding of the stream</param>
        /// <param name="logError">If true, logs the errors if any</param>
        /// <param name="rowValidation">A func to valide each rows. Return file in other cases. Row number are 1 based</param>
        /// <returns>true if the csv is valid, false in other cases</returns>
        public static bool IsValid( Stream csv, string headerString = "", char delimiter = ',', Encoding encoding = null, bool logError = true, Func<CsvRow, int, bool> rowValidation = null )
        {
            bool rVal = true;

            using ( var logger = LoggerHelper.CreateMethodLogger( Log ) )
            {
                CsvHeader template = null;
                // An empty headerString skips the header comparison, and then only field counts
                // against the file's own header are checked.
                if ( !string.IsNullOrEmpty( headerString ) )
                {
                    template = GetTemplateHeader( headerString, delimiter, encoding );
                }

                CsvHeader csvHeader = null;

                encoding = encoding ?? Encoding.GetEncoding( 1252 );
                // Disposing the reader also closes the caller's stream. Since ReadHeader below
                // stores the header, ReadRow does not read it a second time.
                using ( CsvReader reader = new CsvReader( csv, true, encoding, delimiter ) )
                {
                    csvHeader = reader.ReadHeader();
                    if ( template != null )
                    {
                        if ( !csvHeader.IsEquivalent( template ) )
                        {
                            if ( logError )
                                logger.Error( "Header does not match the template" );

                            return false;
                        }
                    }

                    CsvRow row = null;
                    // Numbers passed to the log and to rowValidation count the header as 1, so the
                    // first data row is 2. They count records, so a quoted field spanning several
                    // lines still counts once.
                    int rowNumber = 2; // First row
                    do
                    {
                        row = reader.ReadRow();
                        
                        // Rows with zero fields, such as blank lines, skip the count check. Every
                        // other row needs exactly the header's column count, e.g. header a,b and
                        // row 1,2,3 fails at row 2.
                        if ( row != null && row.Count > 0 && row.Count != csvHeader.Count )
                        {
                            if ( logError )
                                logger.Error( "Error on line {0}", rowNumber );

                            return false;
                        }

                        // The predicate also sees blank rows, and a false result stops validation
                        // at once.
                        if (row != null && rowValidation != null)
                        {
                            rVal = rowValidation( row, rowNumber );
                            if ( rVal == false )
                                return false;
                        }

                        rowNumber++;
                    }
                    while ( rVal && row != null );
                }
            }

            return true;
        }
    
        /// <summary>
        /// Get the Number of rows that are in a csv File
        /// </summary>
        /// <param name="csv"> CSV file </param>
        /// <param name="hasHeader"> Specifies if the CSV has a header row </param>
        /// <returns>The number of rows that are in a csv File</returns>
        public static int GetNumberOfRows(string csv, bool hasHeader)
        {
            // Starts at -1 when there is a header, so the header line is not counted; e.g. a
            // header plus three data lines gives 3. Whitespace-only lines are skipped. A quoted
            // field with line breaks counts once per physical line. On a read failure the error is
            // logged and the count so far is returned.
            int NumberOfRow = hasHeader ? -1 : 0;
            try
            {
                using (var file = new StreamReader(csv))
                {
                    string line;
                    while ((line = file.ReadLine()) != null)
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                            ++NumberOfRow;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, null);
            }
            return NumberOfRow;

        }

        /// <summary>
        /// Extract the delimiter from the header
        /// </summary>
        /// <param name="csv"> CSV file </param>
        /// <returns>Attempt to extract the delimiter from the header, null if delimiter is not "," or ";"</returns>
        public static char? ExtractDelimiterFromHeader(string csv)
        {
            // Looks only at the first physical line, and a semicolon wins over a comma, e.g.
            // "a;b,c" gives ';'. It returns null when neither appears or on any logged failure,
            // including an empty file.
            char? delimiter = null;
            try
            {
                using (StreamReader sr = new StreamReader(csv))
                {
                    string header = sr.ReadLine();
                    if(header.Contains(";"))
                        delimiter = ';';
                    else if(header.Contains(","))
                        delimiter = ',';
                }
            }
            catch (Exception e)
            {
                Log.Error(e, null);
            }
            return delimiter;
        }

        /// <summary>
        /// Parses the expected header with the data's delimiter and encoding so both headers are
        /// split the same way; empty text gives null.
        /// </summary>
        private static CsvHeader GetTemplateHeader(string template, char delimiter, Encoding encoding = null)
        {
            CsvHeader rVal = null;

            encoding = encoding ?? Encoding.GetEncoding( 1252 );
            using ( MemoryStream stream = new MemoryStream( encoding.GetBytes( template ) ) )
            {
                using ( CsvReader reader = new CsvReader( stream, true, encoding, delimiter ) )
                {
                    rVal = reader.ReadHeader();
                }
            }

            return rVal;
        }


        /// <summary>
        /// Created on first access and cached in s_logger.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if ( s_logger == null )
                    s_logger = Logger.GetLogger( nameof( CsvUtils ) );

                return s_logger;
            }
        }

        private static Logger s_logger;
    }
}
