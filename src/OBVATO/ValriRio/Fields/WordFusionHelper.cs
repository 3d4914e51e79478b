/*
 * Expands a template by scanning it for braced tags and replacing each one according to its
 * prefix. ACCORD_ tags run an agreement through TextAccord, and SLS_ … ELS_ blocks repeat their
 * body once per record of an IFieldRepeater. JASK tags take the user's answer from Choices, and
 * every other tag is a merge field resolved by the IFieldLoader. FusionFlowDocument works on XAML
 * and escapes the merge, accord and separator text it inserts; FusionText works on plain text.
 * Repeaters and ApplyChoiceAnswer change the current record, so merge fields read whichever one is
 * current. PrepareQuestionText collects the JASK questions, and Choices must hold their answers
 * before fusion.
 */
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Fields
{
    public class WordFusionHelper
    {
        /// <summary>
        /// Used only to build the TextAccord that AccordTo creates on demand.
        /// </summary>
        private Context m_Context;

        public WordFusionHelper( IFieldLoader loader, Context context )
        {
            m_Fields = loader;
            m_Context = context;
        }

        /// <summary>
        /// Created from m_Context on first read and then kept; assigning null makes the next read
        /// create a fresh one.
        /// </summary>
        public TextAccord AccordTo
        {
            get
            {
                if ( m_AccordTo == null )
                    m_AccordTo = new TextAccord( m_Context );
                return m_AccordTo;
            }
            set
            {
                if ( m_AccordTo != value )
                {
                    m_AccordTo = value;
                }
            }
        }

        private IFieldLoader m_Fields;
        private TextAccord m_AccordTo;
        /// <summary>
        /// Both merge-field paths leave the tag untouched when this returns null.
        /// </summary>
        public object GetReplaceWith( JDFieldOption tag )
        {
            object replaceWith = m_Fields.GetValue( tag );
             return replaceWith;
        }


        /// <summary>
        /// Returns "" for null input. The scan is index-driven: first is the '{' being handled, and
        /// each handler returns the rewritten text. A handler may move first by ref so the next
        /// search, from first + 1, lands where scanning should resume; handlers that remove a tag
        /// step first back by one for that reason.
        /// </summary>
        public string FusionFlowDocument( string xaml )
        {
            string txt = xaml;
            if ( txt == null )
                return "";
            int first = txt.IndexOf( '{' );
            // The first '}' after the '{' bounds the tag for dispatch only; accord and loop
            // handlers look up a farther end themselves.
            int last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first );
            while ( first >= 0 && !( last < 0 ) )
            {
                // Get text
                string tag = txt.Substring( first + 1, last - first - 1 );
                // Check for accords
                if ( tag.TrimStart().StartsWith( "ACCORD_", StringComparison.OrdinalIgnoreCase ) )
                {
                    txt = FusionFlowDocument_Accord(txt, first, last);
                }
                // Check for iterator tags
                else if ( tag.TrimStart().StartsWith( "SLS_", StringComparison.OrdinalIgnoreCase ) )
                {
                    // last comes back as the start tag's own end; first stays on the start tag, so
                    // the generated repetitions are scanned after it.
                    txt = FusionFlowDocument_LoopStart(txt, ref first, out last);
                }
                // Check for iterator tags
                else if ( tag.TrimStart().StartsWith( "ELS_", StringComparison.OrdinalIgnoreCase ) )
                {
                    txt = FusionFlowDocument_LoopEnd(txt, ref first, last);
                }
                // Check for ask fields
                else if ( tag.TrimStart().StartsWith( "JASK".ToUpper(), StringComparison.OrdinalIgnoreCase ) )
                {
                    txt = FusionFlowDocument_Ask(txt, ref first, ref last, tag);
                }
                // Handle as a merge field
                else
                {
                    txt = FusionFlowDocument_MergeField(txt, ref first, last, tag);
                }
                // Advance to the next tag
                if ( txt.Length >= ( first + 1 ) ) first = txt.IndexOf( '{', first + 1 );
                else first = -1;
                // The next '}' is sought from first + 1, pairing it with the '{' just found.
                last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first + 1 );
            }
            return txt;
        }

        /// <summary>
        /// Handles ACCORD_code text: the text and the code are each fused through FusionText,
        /// TextAccord.AccordText agrees the text with the code's value, and the encoded result
        /// replaces the whole tag. A tag with no space after the code is left as it is. last is a
        /// local copy here, so the caller's value does not change.
        /// </summary>
        private string FusionFlowDocument_Accord( string txt, int first, int last )
        {
            // The end comes from IndexOfEndingSequence rather than the first '}', since the accord
            // text is itself fused and may carry braced tags.
            last = txt.IndexOfEndingSequence( '{', '}', first );
            string tag = txt.Substring( first + 1, last - first - 1 ).TrimStart();

            // What text to accord on
            int sep = tag.IndexOf( ' ' );
            if ( sep > 0 )
            {
                string accordText = tag.Substring( sep + 1 );

                // Drops the seven-character ACCORD_ prefix and turns -si- and -sr- into switches;
                // e.g. "ACCORD_ABC-si- text" gives code "ABC \si " and accord text "text".
                tag = tag.Substring( 0, sep ).Substring( 7 ).Replace( "-si-", " \\si " ).Replace( "-sr-", " \\sr " );
                string body = FusionText(accordText);
                string rep;
                // The code is wrapped in braces and fused, so it resolves as a merge field like
                // any other tag.
                AccordTo.AccordText(body, FusionText("{" + tag + "}"), out rep);

                txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), EncodeFlowDocumentContent( rep ) );

            }

            return txt;

        }

        /// <summary>
        /// Handles SLS_code [separator]. The code, minus the four-character SLS_ prefix, names a
        /// repeater through GetRepeater. When that repeater has records, the text up to the nearest
        /// following {ELS_ is fused once per record, joined by the separator, and put in place of
        /// the start tag. The {ELS_ tag itself stays and is removed when the scan reaches it.
        /// </summary>
        private string FusionFlowDocument_LoopStart( string txt, ref int first, out int last )
        {
            last = txt.IndexOfEndingSequence( '{', '}', first );
            string separator = "";
            string tag = txt.Substring( first + 1, last - first - 1 ).TrimStart();
            int sep = tag.IndexOf( ' ' );
            if ( sep > 0 )
            {
                separator = tag.Substring( sep + 1 );
                tag = tag.Substring( 0, sep );
            }
            string tagCode = tag.Substring( 4 );
            // A separator starting with a backslash is a switch rather than joining text, so it
            // goes with the code to JDLstOption; e.g. "SLS_WRK \s" yields code "WRK \s" and no
            // separator.
            if ( !string.IsNullOrEmpty( separator ) && separator.Trim().StartsWith( "\\" ) )
            {
                tagCode += " " + separator;
                separator = "";
            }
            int initCount;
            IFieldRepeater repeater = GetRepeater( "JLST " + tagCode, out initCount );

            if ( initCount > 0 )
            {
                string endtag = "{ELS_";
                // The block ends at the nearest {ELS_ after the start tag, so blocks do not nest;
                // if no end tag is found nothing is changed.
                int fin = txt.IndexOf( endtag, first );
                if ( fin > 0 )
                {
                    string newTxt = "";
                    string section = txt.Substring( last + 1, fin - ( last + 1 ) );
                    // Remove the contained section from the processing flow.
                    txt = txt.ReplaceFirst( section, "" );
                    bool first2 = true;
                    // Each NextRepeatRecord call advances to the next record before the body is
                    // fused for it; the separator goes only between repetitions.
                    while ( repeater.NextRepeatRecord( false ) )
                    {
                        if ( !first2 )
                            newTxt += EncodeFlowDocumentContent( separator );
                        newTxt += FusionFlowDocument( section );
                        first2 = false;
                    }
                    txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), newTxt );

                }

            }
            else
            {
                // With no records only the start tag is dropped: the body stays in the text and is
                // fused once as ordinary content, and first steps back so the character now at
                // first is not skipped.
                txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), "" );
                first--;
            }

            return txt;
        }

        /// <summary>
        /// Removes an {ELS_ tag left behind by a loop or met on its own; first steps back one, as
        /// in the other removals.
        /// </summary>
        private string FusionFlowDocument_LoopEnd( string txt, ref int first, int last )
        {
            {
                txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), "" );
                first--;
            }
            return txt;
        }

        /// <summary>
        /// Handles a JASK tag using the answer whose question matches. A multiple-answer ask
        /// repeats the text up to {JASKEND_}, applying each '&amp;'-separated code of a bracketed
        /// answer before fusing the text for it. A single bracketed answer is applied to the loader
        /// and shows nothing; any other answer replaces the tag as text. Without Choices or a
        /// matching answer, the tag is simply removed.
        /// </summary>
        private string FusionFlowDocument_Ask( string txt, ref int first, ref int last, string tag )
        {
            tag = tag.Replace( "&quot;", "\"" );
            JDAskOption ask = new JDAskOption( tag );
            string txtToShow = "";
            // If a choice exists return it, otherwise nothing...
            if ( Choices != null )
            {
                // Answers are matched by exact question text.
                IJDFieldQuestion resp =
                    Choices.FirstOrDefault( x => x.Question == ask.Question );
                if ( resp != null )
                {
                    if ( ask.AllowMultiple )
                    {
                        // search for JASKEND_ following the repeated request
                        string endtag = "{JASKEND_}";
                        int fin = txt.IndexOf( endtag, first );
                        if ( fin > 0 )
                        {
                            string section = txt.Substring( last + 1, fin - ( last + 1 ) );
                            // The end tag is cut together with a closing </p> (four characters)
                            // when that directly follows it.
                            int tagSize = endtag.Length;
                            if ( txt.IndexOf( endtag + "</p>", first ) == fin )
                                tagSize += 4;
                            // The body and end tag are cut out even when the answer is empty or
                            // not bracketed, in which case the ask produces no text.
                            txt = txt.Remove( last + 1, fin - ( last + 1 ) + tagSize );
                            if ( !string.IsNullOrEmpty( resp.Anwser ) && resp.Anwser.StartsWith( "[" ) && resp.Anwser.EndsWith( "]" ) )
                            {
                                txtToShow = "";
                                string[] codes = resp.Anwser.Split( new char[] { '&' } );
                                foreach ( string code in codes )
                                {
                                    ( m_Fields as FieldLoader90 ).ApplyChoiceAnswer( code );
                                    txtToShow += FusionFlowDocument( section );
                                }
                            }
                        }
                    }
                    else
                    {
                        if ( !string.IsNullOrEmpty( resp.Anwser ) )
                        {
                            if ( resp.Anwser.StartsWith( "[" ) && resp.Anwser.EndsWith( "]" ) )
                            {
                                // reload the current corporate representative role
                                ( m_Fields as FieldLoader90 ).ApplyChoiceAnswer( resp.Anwser );
                            }
                            else
                            {
                                txtToShow = resp.Anwser;
                            }
                        }
                    }
                }
            }
            txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), txtToShow );
            // Moves first to the last inserted character, so the next search starts just after the
            // answer and never rescans it; e.g. first 10 and answer "abc" give 12, and the search
            // resumes at 13.
            first = first + txtToShow.Length - 1;

            return txt;
        }

        /// <summary>
        /// Resolves an ordinary tag. Newlines become spaces, &amp;quot; becomes a quote, and
        /// MERGEFIELD is prefixed when missing. A string value is formatted by opt.GetResult, has
        /// its newlines swapped for opt.LineFeed when one is given, then is encoded and put in
        /// place of the tag. Null and other values, ContentText included, leave the tag in the
        /// text.
        /// </summary>
        private string FusionFlowDocument_MergeField( string txt, ref int first, int last, string tag )
        {
            tag = tag.Replace( Environment.NewLine, " " ).Replace( "&quot;", "\"" );


            if ( !tag.TrimStart().StartsWith( "MERGEFIELD".ToUpper() + " " ) )
                tag = "MERGEFIELD".ToUpper() + " " + tag;
            JDFieldOption opt = new JDFieldOption( tag );
            object val = GetReplaceWith( opt );
            if ( val != null )
            {
                if ( val is string )
                {
                    val = opt.GetResult(val.ToString());
                    if ( !string.IsNullOrEmpty( opt.LineFeed ) )
                    {
                        val = ( (string)val ).Replace( Environment.NewLine, opt.LineFeed );
                    }
                    txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), EncodeFlowDocumentContent( (string)val ) );
                    // An empty value removed the tag, so first steps back to let the next search
                    // see the character that moved into its place.
                    if ( string.IsNullOrEmpty( (string)val ) )
                        first--;
                }
                else if (val is ContentText)
                {
                    // dow nothing with docs
                }
            }

            return txt;
        }



        /// <summary>
        /// Escapes text for XAML content, then turns each ^p into a paragraph break.
        /// </summary>
        private string EncodeFlowDocumentContent( string text )
        {
            string res = text;
            // The ampersand must be replaced first, or the entities added below would be escaped
            // again; e.g. "A & B^pC" becomes "A &amp; B</Paragraph><Paragraph>C".
            res = res.Replace( "&", "&amp;" );
            res = res.Replace( "<", "&lt;" );
            res = res.Replace( ">", "&gt;" );
            // The quote becomes " &quot;", with a space in front.
            res = res.Replace( "\"", " &quot;" );
            res = res.Replace( "'", "&apos;" );
            // Runs after escaping so the inserted markup keeps its angle brackets.
            res = res.Replace( "^p", "</Paragraph><Paragraph>" );
            return res;
        }




        /// <summary>
        /// Plain-text counterpart of FusionFlowDocument with its handlers written inline. The same
        /// tags are handled the same way, except that inserted values are not escaped and loop
        /// separators only have ^p turned into a newline. Returns "" for null input.
        /// </summary>
        public string FusionText( string txt )
        {
            if ( txt == null )
                return "";
            int first = txt.IndexOf( '{' );
            for ( int last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first ); first >= 0 && !( last < 0 ); last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first + 1 ) )
            {
                // Get text
                string tag = txt.Substring( first + 1, last - first - 1 );

                // Check for accords
                if ( tag.TrimStart().StartsWith( "ACCORD_", StringComparison.OrdinalIgnoreCase ) )
                {
                    // As in the flow handler, the accord tag's end comes from
                    // IndexOfEndingSequence because its text is fused and may contain tags.
                    last = txt.IndexOfEndingSequence( '{', '}', first );
                    tag = txt.Substring( first + 1, last - first - 1 ).TrimStart();

                    // What text to accord on
                    int sep = tag.IndexOf( ' ' );
                    if ( sep > 0 )
                    {
                        string accordText = tag.Substring( sep + 1 );

                        tag = tag.Substring( 0, sep ).Substring( 7 ).Replace( "-si-", " \\si " ).Replace( "-sr-", " \\sr " );
                        string body = FusionText(accordText);
                        string rep;
                        AccordTo.AccordText(body, FusionText("{" + tag + "}"), out rep);
                        txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), rep );
                    }
                }
                // Check for iterator tags
                else if ( tag.TrimStart().StartsWith( "SLS_", StringComparison.OrdinalIgnoreCase ) )
                {
                    last = txt.IndexOfEndingSequence( '{', '}', first );
                    string separator = "";
                    tag = txt.Substring( first + 1, last - first - 1 ).TrimStart();
                    int sep = tag.IndexOf( ' ' );
                    if ( sep > 0 )
                    {
                        separator = tag.Substring( sep + 1 );

                        tag = tag.Substring( 0, sep );

                    }
                    string tagCode = tag.Substring( 4 );
                    if ( !string.IsNullOrEmpty( separator ) && separator.Trim().StartsWith("\\") )
                    {
                        tagCode += " " + separator;
                        separator = "";
                    }
                    int initCount;
                    IFieldRepeater repeater = GetRepeater( "JLST " + tagCode, out initCount );

                    if ( initCount > 0 )
                    {
                        string endtag = "{ELS_";
                        int fin = txt.IndexOf( endtag, first );
                        if ( fin > 0 )
                        {
                            string newTxt = "";
                            string section = txt.Substring( last + 1, fin - ( last + 1 ) );
                            // Remove the contained section from the processing flow.
                            txt = txt.ReplaceFirst( section, newTxt );
                            bool first2 = true;
                            while ( repeater.NextRepeatRecord( false ) )
                            {
                                if (!first2)
                                    newTxt += EncodeTextContent( separator );
                                newTxt += FusionText( section );
                                first2 = false;
                            }
                            txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), newTxt );

                        }

                    }
                    else
                    {
                        // As in the flow version, zero records drop just the start tag and let the
                        // body be fused once in place.
                        txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), "" );
                        first--;
                    }

                }
                // Check for iterator tags
                else if ( tag.TrimStart().StartsWith( "ELS_", StringComparison.OrdinalIgnoreCase ) )
                {
                    {
                        txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), "" );
                        first--;
                    }

                }
                // Check for ask fields
                else if ( tag.TrimStart().StartsWith( "JASK".ToUpper(), StringComparison.OrdinalIgnoreCase ) )
                {
                    tag = tag.Replace( "&quot;", "\"" );
                    JDAskOption ask = new JDAskOption( tag );
                    string txtToShow = "";
                    // If a choice exists return it, otherwise nothing...
                    if ( Choices != null )
                    {
                        IJDFieldQuestion resp =
                            Choices.FirstOrDefault( x => x.Question == ask.Question );
                        if ( resp != null )
                        {
                            if ( ask.AllowMultiple )
                            {
                                // search for JASKEND_ following the repeated request
                                string endtag = "{JASKEND_}";
                                int fin = txt.IndexOf( endtag, first );
                                if ( fin > 0 )
                                {
                                    string section = txt.Substring( last + 1, fin - ( last + 1 ) );
                                    int tagSize = endtag.Length;
                                    if ( txt.IndexOf( endtag + "</p>", first ) == fin )
                                        tagSize += 4;
                                    txt = txt.Remove( last + 1, fin - ( last + 1 ) + tagSize );
                                    if ( !string.IsNullOrEmpty( resp.Anwser ) && resp.Anwser.StartsWith( "[" ) && resp.Anwser.EndsWith( "]" ) )
                                    {
                                        txtToShow = "";
                                        string[] codes = resp.Anwser.Split( new char[] { '&' } );
                                        foreach ( string code in codes )
                                        {
                                            ( m_Fields as FieldLoader90 ).ApplyChoiceAnswer( code );
                                            txtToShow += FusionText( section );
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if ( !string.IsNullOrEmpty( resp.Anwser ) )
                                {
                                    if ( resp.Anwser.StartsWith( "[" ) && resp.Anwser.EndsWith( "]" ) )
                                    {
                                        // reload the current corporate representative role
                                        ( m_Fields as FieldLoader90 ).ApplyChoiceAnswer( resp.Anwser );
                                    }
                                    else
                                    {
                                        txtToShow = resp.Anwser;
                                    }
                                }
                            }
                        }
                    }
                    txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), txtToShow );
                    // Resumes the search just after the inserted answer, as in
                    // FusionFlowDocument_Ask.
                    first = first + txtToShow.Length - 1;
                }
                // Handle as a merge field
                else
                {
                    tag = tag.Replace( Environment.NewLine, " " ).Replace( "&quot;", "\"" );




                    if ( !tag.TrimStart().StartsWith( "MERGEFIELD".ToUpper() + " " ) )
                        tag = "MERGEFIELD".ToUpper() + " " + tag;
                    JDFieldOption opt = new JDFieldOption( tag );
                    object val = GetReplaceWith( opt );
                    if ( val != null )
                    {
                        if ( val is string )
                        {
                            val = opt.GetResult(val.ToString());
                            if ( !String.IsNullOrEmpty((string)opt.LineFeed ))
                            { 
                                val = ((string)val).Replace(Environment.NewLine, opt.LineFeed );
                            }
                            // The value goes in without escaping.
                            txt = txt.ReplaceFirst( txt.Substring( first, last - first + 1 ), (string)val );
                            if ( string.IsNullOrEmpty( (string)val ) )
                                first--;
                        }
                        else if (val is ContentText)
                        {
                            // dow nothing with docs
                        }
                        
                    }
                }
                // Advance to the next tag
                if ( txt.Length >= ( first + 1 ) ) first = txt.IndexOf( '{', first + 1 );
                else first = -1;

            }
            return txt;
        }

        /// <summary>
        /// Only ^p is translated; all other characters are kept as they are.
        /// </summary>
        private string EncodeTextContent( string text )
        {
            string res = text;
            res = res.Replace( "^p", Environment.NewLine );
            return res;
        }




        /// <summary>
        /// Fuses each string separately and pairs it with its original; a null sequence gives an
        /// empty list, and a null item gives "" through FusionText.
        /// </summary>
        public IEnumerable<Tuple<string, string>> FusionText( IEnumerable<string> txts )
        {
            List<Tuple<string, string>> res = new List<Tuple<string, string>>();
            if ( txts != null )
            {
                foreach ( string txt in txts )
                {
                    res.Add( new Tuple<string, string>( txt, FusionText( txt ) ) );
                }
            }
            return res;
        }

        /// <summary>
        /// Agrees a list of (code, text) pairs outside a template. The first seven characters of
        /// each code are dropped before the loader lookup. A string value is itself fused, an
        /// IFieldFormatter supplies its own text, and anything else counts as empty. Unlike inline
        /// accord tags, -si- and -sr- are not rewritten here.
        /// </summary>
        public IEnumerable<Tuple<string, string>> AccordFields( IEnumerable<Tuple<string, string>> accords )
        {
            List<Tuple<string, string>> res = new List<Tuple<string, string>>();
            if ( accords != null )
            {
                foreach ( Tuple<string, string> tti in accords )
                {
                    string accordValue = "";
                    // must not have MERGEFIELD not extra quote ^quotes
                    JDFieldOption opt = new JDFieldOption( tti.Item1.Remove( 0, 7 ) );
                    object val = m_Fields.GetValue( opt );
                    if ( val != null )
                    {
                        if ( val is string )
                        {
                            accordValue = FusionText( val.ToString() );
                        }
                        else if ( val is IFieldFormatter )
                        {
                            accordValue = ( val as IFieldFormatter ).GetValue( opt );
                        }
                    }
                    string body = FusionText(tti.Item2);
                    string rep;
                    AccordTo.AccordText(body, accordValue, out rep);

                    // The key joins code and text with one space, the form they take inside an
                    // accord tag.
                    res.Add( new Tuple<string, string>( tti.Item1 + " " + tti.Item2, rep ) );
                }
            }
            return res;
        }




        /// <summary>
        /// Builds repeater data for each code starting with "JLST", a case-sensitive check; other
        /// codes are ignored, and a repeated code overwrites its earlier entry. objectRefs matters
        /// only for SHT lists.
        /// </summary>
        public Dictionary<string, IEnumerable<FusionRepeaterData>> GetRepeaters( IEnumerable<string> codes, IEnumerable<object> objectRefs )
        {
            Dictionary<string, IEnumerable<FusionRepeaterData>> res = new Dictionary<string, IEnumerable<FusionRepeaterData>>();
            if ( codes != null )
            {
                foreach ( string path in codes.Where( x => x.StartsWith( "JLST".ToUpper()) ) )
                {
                    int initCount;
                    IFieldRepeater repeater = GetRepeater(path, out initCount, objectRefs );
                    if ( repeater != null )
                    {
                        res[path] = repeater.GetRepeaterData();
                    }
                }
            }
            return res;
        }




        /// <summary>
        /// Parses the list code with JDLstOption and picks a repeater by its Tag, passing the
        /// options that tag needs. initCount is whatever InitRepeater returns, and the loop
        /// handlers treat a value above zero as having records. An unknown tag falls back to a
        /// WorkerRepeater given the tag itself.
        /// </summary>
        public IFieldRepeater GetRepeater( string code, out int initCount, IEnumerable<object> objectRefs = null )
        {
            JDLstOption lst_opt = new JDLstOption( code );
            initCount = 0;
            IFieldRepeater repeater = null;

            switch ( lst_opt.Tag )
            {
                case "WRK":
                    repeater = new WorkerRepeater( m_Fields );
                    initCount = repeater.InitRepeater( lst_opt.SelectedIntervenorStatus, "" );
                    break;
                case "AVP":
                    repeater = new AvpRepeater( m_Fields );
                    initCount = repeater.InitRepeater( lst_opt.Tag, "" );
                    break;
                case "WKA":
                    repeater = new WorkerRepRepeater( m_Fields );
                    initCount = repeater.InitRepeater( lst_opt.SelectedIntervenorStatus + "|" + lst_opt.SelectedIntervenorRepStatus, "" );
                    break;
                case "AVP_WKA":
                    repeater = new AvpRepRepeater( m_Fields );
                    initCount = repeater.InitRepeater( lst_opt.SelectedIntervenorRepStatus, "" );
                    break;
                case "CRA":
                    CorpoActorRepeater craRepeater = new CorpoActorRepeater( m_Fields );
                    // Missing options default to off and a voting value of 0; reading CorpoDateRef
                    // needs the loader to be a FieldLoader90.
                    craRepeater.RemoveDuplicate = lst_opt.RemoveCorpoTitleDuplicate ?? false;
                    craRepeater.ActiveOnly = lst_opt.CorpoActiveOnly ?? false;
                    craRepeater.ShareholderVoting = lst_opt.CorpoShareholderVoting ?? 0;
                    craRepeater.CorpoDateRef = ( m_Fields as FieldLoader90 ).CorpoDateRef;
                    repeater = craRepeater;
                    string option = lst_opt.SelectedCorpoTitle;
                    // A function, when present, follows the title after a '|'; e.g. title T with
                    // function F gives "T|F".
                    if ( !string.IsNullOrEmpty( lst_opt.SelectedCorpoFunction ) )
                        option += "|" + lst_opt.SelectedCorpoFunction;
                    initCount = repeater.InitRepeater( option, "" );
                    break;
                case "IRI":
                    repeater = new IndRegItemRepeater( m_Fields );
                    initCount = repeater.InitRepeater( lst_opt.Tag, lst_opt.IndividualRegisterType );
                    break;
                case "SHT":
                    List<ShareTransaction> sht = new List<ShareTransaction>();
                    if ( objectRefs != null )
                    {
                        sht = objectRefs.OfType<ShareTransaction>().ToList();
                    }
                    // Only ShareTransaction items from objectRefs are kept, ordered by date, with
                    // a missing date taken as DateTime's default, then by Id.
                    repeater = new ObjectRepeater( m_Fields, sht.OrderBy( x => x.Date.GetValueOrDefault() ).ThenBy( x => x.Id ) );
                    initCount = repeater.InitRepeater( lst_opt.Tag, "" );
                    break;
                case "MCT":
                    repeater = new MatterCustomTableRepeater( m_Fields );
                    initCount = repeater.InitRepeater( lst_opt.SelectedMatterCustomTableKey, "" );
                    break;
                default:
                    repeater = new WorkerRepeater( m_Fields );
                    initCount = repeater.InitRepeater( lst_opt.Tag, "" );
                    break;
            }
            return repeater;

        }

        /// <summary>
        /// Answers read by the ask handlers during fusion; when null, every ask tag renders empty.
        /// </summary>
        public IEnumerable<IJDFieldQuestion> Choices { get; set; }

        /// <summary>
        /// Collects one question per distinct JASK question text without changing txt, which must
        /// not be null. Asks whose tag starts with ADM, DIR, SHR or PER become choice questions
        /// filled by FieldLoader90.BuildChoices. Other asks with question text become free
        /// questions carrying their default answer.
        /// </summary>
        public List<IJDFieldQuestion> PrepareQuestionText( string txt )
        {
            List<IJDFieldQuestion> res = new List<IJDFieldQuestion>();
            int first = txt.IndexOf( '{' );
            for ( int last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first ); first >= 0 && !( last < 0 ); last = ( first < 0 ) ? -1 : txt.IndexOf( '}', first + 1 ) )
            {
                // Get text
                string tag = txt.Substring( first + 1, last - first - 1 );


                if ( tag.TrimStart().StartsWith( "JASK".ToUpper(), StringComparison.OrdinalIgnoreCase ) )
                {
                    tag = tag.Replace( "&quot;", "\"" );
                    JDAskOption ask = new JDAskOption( tag );
                    // Duplicates are judged only against questions already added, so a choice
                    // question left out (zero or one choice) is built again by a later tag with
                    // the same text.
                    if ( !res.Any( x => x.Question == ask.Question ) )
                    {
                        if ( ask.Tag.StartsWith( "ADM" ) || ask.Tag.StartsWith( "DIR" ) || ask.Tag.StartsWith( "SHR" ) || ask.Tag.StartsWith( "PER" ) )
                        {
                            JDFieldQuestionWithChoice qwc = new JDFieldQuestionWithChoice();
                            qwc.GroupCode = ask.Tag;
                            qwc.Choices = ( m_Fields as FieldLoader90 ).BuildChoices( ask );
                            qwc.Question = ask.Question;
                            // Multiple answers need both the ask's multiple flag and a non-empty
                            // bloc tag.
                            qwc.AllowMultipleAnswer = ask.AllowMultiple && !string.IsNullOrEmpty(ask.BlocTag );
                            // With no choice the answer is empty and the question is not shown;
                            // with two or more choices the question is always shown.
                            if ( qwc.Choices.Count == 0 )
                            {
                                qwc.Anwser = "";
                            }
                            else if ( qwc.Choices.Count == 1 )
                            {
                                qwc.Anwser = qwc.Choices.First().AnswerRefId;
                                // don't show if 1 one selection is possible
                                if ( qwc.AllowMultipleAnswer )
                                    res.Add( qwc );
                            }
                            else
                            {
                                res.Add( qwc );
                            }
                        }
                        else if ( !string.IsNullOrEmpty( ask.Question ) )
                        {
                            JDFieldQuestionGeneral qwc = new JDFieldQuestionGeneral();
                            qwc.Question = ask.Question;
                            qwc.Anwser = ask.DefaultAnswer;
                            res.Add( qwc );
                        }
                    }


                }
                // Advance to the next tag
                if ( txt.Length >= ( first + 1 ) ) first = txt.IndexOf( '{', first + 1 );
                else first = -1;
            }
            return res;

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
                    m_logger = Logger.GetLogger( "WordFusionHelper" );
                return m_logger;
            }
        }
    }
}
