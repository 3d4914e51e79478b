/*
 * Fills braced tags in plain text with values from an IFieldLoader. FusionText finds each {…}
 * span, turns its content into a MERGEFIELD option and asks GetReplaceWith for the value. When
 * that value is a string, it replaces the whole span, with newlines swapped for the option's
 * LineFeed when one is set. A null or non-string value leaves the tag as written.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{


    public class CSRFusionHelper
    {
        private Context m_Context;
        private IFieldLoader m_Fields;

        public CSRFusionHelper( IFieldLoader loader, Context context )
        {
            m_Fields = loader;
            m_Context = context;
        }


        public object GetReplaceWith( JDFieldOption tag )
        {
            object replaceWith = m_Fields.GetValue( tag );

            return replaceWith;
        }

        public string FusionText( string txt )
        {
            int first = txt.IndexOf( '{' );
            // last is the first '}' after the current '{', so braces do not nest; the loop ends as
            // soon as either brace is no longer found.
            for ( int last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first ); first >= 0 && !( last < 0 ); last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first + 1 ) )
            {
                // Get text
                string tag = txt.Substring( first + 1, last - first - 1 );
                tag = tag.Replace( Environment.NewLine, " " );
                if ( !tag.TrimStart().StartsWith( "MERGEFIELD " ) )
                    tag = "MERGEFIELD " + tag;
                JDFieldOption opt = new JDFieldOption( tag );
                object val = GetReplaceWith( opt );
                if ( val != null )
                {

                    if ( val is string)
                    {
                        if ( !String.IsNullOrEmpty( opt.LineFeed ) )
                        {
                            val = ( (string)val ).Replace( Environment.NewLine, opt.LineFeed );
                        }
                        // Example: in "Hi {NAME}!" first is 3 and last is 8; a value "Bob" gives
                        // "Hi Bob!" and the next search starts at index 4, inside the inserted
                        // value, so braces in a value are scanned as tags too.
                        txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), (string)val );
                        // An empty value removes the tag and leaves the next character at first;
                        // stepping back one keeps the search from first + 1 from skipping it.
                        if ( string.IsNullOrEmpty( (string)val ) )
                            first--;
                    }
                }
                // Advance to the next tag
                if ( txt.Length >= ( first + 1 ) ) first = txt.IndexOf( '{', first + 1 );
                else first = -1;

            }
            return txt;
        }

        private Logger m_logger;
        /// <summary>
        /// Created on first read and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                    m_logger = Logger.GetLogger( "CSRFusionHelper" );
                return m_logger;
            }
        }
    }
}
