/*
 * Fills templates with merge values and renders the result as PDF through the ExpertPdf library.
 * It accepts two kinds of template. An XML layout (JCRptContent) places cells, in inches, over a
 * PDF page template. An HTML file is rendered whole, once per page of records. FusionText replaces
 * brace tokens in plain text, and FusionFlowDocument does the same in a WPF FlowDocument: ACCORD_
 * agreement tokens, SLS_/ELS_ block markers, JASK question tokens, and merge fields looked up
 * first in ReplaceWith and then in the field loader. Doc, Measure, CurrentPage and the parallel
 * font and colour lists are shared state, so Doc and Measure must exist and fonts must be created
 * before any AddText call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Fields.Objects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using TextAlignment = System.Windows.TextAlignment;

namespace OBVATO.ValriRio.Pdf
{
    using ExpertPdf = ExpertPdf.PdfCreator;

    /// <summary>
    /// A FieldLoader90 loader is needed for JASK tokens, because those paths cast Fields to that
    /// type.
    /// </summary>
    public class ValriRioPdfGenerator
    {

        /// <summary>
        /// Created on first use by the AccordTo property, from m_Context.
        /// </summary>
        private TextAccord m_AccordTo;
        private Context m_Context;
        /// <summary>
        /// Layout loaded by GenerateFromXml or BuildSectionPage; AddText reads Config.BoxVisible
        /// from it, so it must be loaded before any text is drawn.
        /// </summary>
        protected JCRptContent m_Content;
        /// <summary>
        /// Override values checked before the field loader; keys ignore case, so {Name} and {NAME}
        /// hit the same entry.
        /// </summary>
        private Dictionary<string, object> m_replaceWith = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

        public ValriRioPdfGenerator(IFieldLoader loader, Context context)
        {
            Fields = loader;
            m_Context = context;
        }

        /// <summary>
        /// Kept index-for-index with Doc.Fonts: the index CreateFont returns selects both a font
        /// and its colour, so the two lists must grow together.
        /// </summary>
        private List<Color> fontColors = new List<Color>();

        /// <summary>
        /// A path ending in ".xml", in any case, is taken as a cell layout; any other path is read
        /// as HTML.
        /// </summary>
        public void GenerateFromReport(IBaseReport report, string blocfilename, IFieldRepeater repeat, string outputPdf)
        {
            if (blocfilename.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                GenerateFromXml(report, blocfilename, repeat, outputPdf);
            }
            else
            {
                GenerateFromHtml(report, blocfilename, repeat, outputPdf);
            }
        }
        public void GenerateFromXml(IBaseReport report, string blocfilename, IFieldRepeater repeat, string outputPdf)
        {
            m_Content = JCRptContent.LoadXml(blocfilename, true);
            PdfHelper.EnsureInitialisation();
            // Doc is the output. Measure is a scratch document with one Letter page, used only to
            // measure text height for vertical centring, and it is never saved.
            Doc = new ExpertPdf.Document();
            Doc.DocumentInformation.Author = "";
            Doc.ViewerPreferences.HideToolbar = false;
            Measure = new ExpertPdf.Document();
            Measure.AddPage(ExpertPdf.PageSize.Letter, new ExpertPdf.Margins());
            // Fonts are added in config order into an empty Doc, so a cell's FontId is its font's
            // position in Config.Fonts.
            foreach (var cr in m_Content.Config.Fonts)
            {
                CreateFont(cr);
            }

            // With no repeater supplied, a ReportRepeater over the report drives the records.
            Repeater = repeat;
            if (Repeater == null)
                Repeater = new ReportRepeater(Fields, report);
            ProcessRecords(Repeater);


            // Numbering runs after every page exists so {PAGECOUNT} is final; on the third of five
            // pages the text gets "3" and "5".
            if (m_Content.Page.Numbering != null)
            {
                for (int p = 0; p < Doc.Pages.Count; p++)
                {
                    CurrentPage = Doc.Pages[p];
                    JCRptCell c = m_Content.Page.Numbering;
                    string txt = c.Text.Replace("{PAGE}", (p + 1).ToString()).Replace("{PAGECOUNT}", Doc.Pages.Count.ToString());
                    AddText(txt, c);
                }
            }
            Doc.Save(outputPdf);
        }


        public void GenerateFromHtml(IBaseReport report, string blocfilename, IFieldRepeater repeat, string outputPdf)
        {
            PdfHelper.EnsureInitialisation();
            Doc = new ExpertPdf.Document();
            Doc.DocumentInformation.Author = "";
            Doc.ViewerPreferences.HideToolbar = false;
            string fullHtml = System.IO.File.ReadAllText(blocfilename, Encoding.UTF8);
            ExpertPdf.PageSize size = ExpertPdf.PageSize.Letter;
            ExpertPdf.PageOrientation orientation = ExpertPdf.PageOrientation.Portrait;

            // Everything before <Body> is set aside as the head and put back in front of each page
            // unmerged. When the tag is missing or at position 0, the whole file is the body and
            // the head stays empty.
            int index_Body = fullHtml.IndexOf("<Body>", StringComparison.OrdinalIgnoreCase);
            string head = "";
            if (index_Body > 0)
            {
                head = fullHtml.Substring(0, index_Body - 1);
                fullHtml = fullHtml.Substring(index_Body);
            }
            // GetHtmlTagAttributes yields both Size and Orientation whenever a JCPage tag exists,
            // so size ends up Legal or Letter and orientation is parsed from "Landscape" or
            // "Portrait".
            var attributes = GetHtmlTagAttributes(fullHtml, "JCPage");
            var attribute = attributes.FirstOrDefault(x => x.Item1.Equals("Size", StringComparison.OrdinalIgnoreCase));
            if (attribute != null)
            {
                if (attribute.Item2.Equals("Legal", StringComparison.OrdinalIgnoreCase))
                    size = ExpertPdf.PageSize.Legal;
                else
                    size = ExpertPdf.PageSize.Letter;
            }
            var attributeOr = attributes.FirstOrDefault(x => x.Item1.Equals("Orientation", StringComparison.OrdinalIgnoreCase));
            if (attributeOr != null)
            {
                Enum.TryParse<ExpertPdf.PageOrientation>(attributeOr.Item2, out orientation);
            }

            int indexBegin = -1;
            int indexEnd = -1;
            string repString = "";
            int repCount = -1;
            // A block "<JCRepeat 3>row</JCRepeat>" gives repCount 3, parsed from the text between
            // the tag name and '>' (int.Parse allows the leading space), and repString, the row
            // text; a non-numeric count throws.
            indexBegin = fullHtml.IndexOf("<JCRepeat");
            if (indexBegin >= 0)
            {
                indexEnd = fullHtml.IndexOf("</JCRepeat>", indexBegin);
                int p = fullHtml.IndexOf(">", indexBegin + 1) + 1;
                repString = fullHtml.Substring(p, indexEnd - p - 1);
                repCount = int.Parse(fullHtml.Substring(indexBegin + "<JCRepeat".Length,
                    p - 1 - indexBegin - "<JCRepeat".Length));
            }

            Repeater = repeat;
            if (Repeater == null)
                Repeater = new ReportRepeater(Fields, report);
            // The record count returned here is not used; the loop itself stops when
            // NextRepeatRecord returns false.
            Repeater.InitRepeater("RPT");
            bool nextRec = false;
            // Each pass builds one PDF page. nextRec is true when the inner loop has already moved
            // onto a record not yet printed, so the outer call must not advance again and skip it.
            while (nextRec || Repeater.NextRepeatRecord(false))
            {
                string currentHtmlPage = "";
                if (repCount > 0)
                {
                    // The text before and after the block is merged with the page's first record.
                    // The row is merged repCount times, advancing the repeater after each copy, so
                    // every page holds exactly repCount copies.
                    string start = FusionText(fullHtml.Substring(0, indexBegin - 1));
                    string end = FusionText(fullHtml.Substring(fullHtml.IndexOf(">", indexEnd) + 1));
                    string middle = "";
                    for (int i = 0; i < repCount; i++)
                    {
                        middle += FusionText(repString);
                        nextRec = Repeater.NextRepeatRecord(true);
                    }
                    currentHtmlPage = start + middle + end;
                }
                else
                {
                    currentHtmlPage = FusionText(fullHtml);
                }
                currentHtmlPage = head + currentHtmlPage;
                // Zero margins; the HTML viewer width converts points to 96 dpi pixels, so a 612
                // pt Letter width becomes 816 px.
                CurrentPage = Doc.AddPage(size, new ExpertPdf.Margins(0), orientation);
                ExpertPdf.HtmlToPdfElement c = HtmlHelper.CreateHtmlToPdfElement(() =>
                 new ExpertPdf.HtmlToPdfElement(0, 0, -1, currentHtmlPage, blocfilename, (int)((CurrentPage.ClientRectangle.Width * 96f) / 72)), currentHtmlPage);
                // A transparent element with no background keeps the page beneath unpainted.
                c.BkgTransparency = 0;
                c.DrawBackground = false;
                ExpertPdf.AddElementResult d = CurrentPage.AddElement(c);
            }
            Doc.Save(outputPdf);

        }

        /// <summary>
        /// Sets SectionName as a report value before merging so page cells can resolve it, then
        /// builds one template page and returns Doc without saving it.
        /// </summary>
        public ExpertPdf.Document BuildSectionPage(string blocfilename, string sectionName)
        {
            m_Content = JCRptContent.LoadXml(blocfilename, true);

            var values = new OBVATO.Core.DataAccess.JCAttributeCollection();
            values[ReportInfoEnum.SectionName] = sectionName;
            Fields.SetReportValue(values);
            PdfHelper.EnsureInitialisation();
            Doc = new ExpertPdf.Document();
            Doc.DocumentInformation.Author = "";
            Doc.ViewerPreferences.HideToolbar = false;
            Measure = new ExpertPdf.Document();
            Measure.AddPage(ExpertPdf.PageSize.Letter, new ExpertPdf.Margins());
            foreach (var cr in m_Content.Config.Fonts)
            {
                CreateFont(cr);
            }

            this.PreparePage();
            return Doc;
        }

        /// <summary>
        /// Scans for '{', takes the next '}' as the token end, replaces the token according to its
        /// prefix and searches again from index + 1. Text inserted by a merge field is therefore
        /// scanned again after its first character, while JASK output is skipped over.
        /// </summary>
        public string FusionText(string txt)
        {
            int index = txt.IndexOf('{');
            int endIndex = index < 0 ? -1 : txt.IndexOf('}', index);
           
            while (index >= 0 && endIndex >= 0)
            {
                var fusionTxt = txt.Substring(index + 1, endIndex - index - 1);
                if (fusionTxt.TrimStart().StartsWith("ACCORD_", StringComparison.OrdinalIgnoreCase))
                {
                    // ACCORD_ bodies can hold braces of their own, so the end is found again with
                    // IndexOfEndingSequence rather than the first '}'.
                    endIndex = txt.IndexOfEndingSequence('{', '}', index);
                    string subTxt = txt.Substring(index + 1, endIndex - index - 1).TrimStart();
                    // Form "{ACCORD_spec text}": "{ACCORD_Count-si- share}" gives spec "Count \si
                    // " (Substring(7) drops "ACCORD_") and text "share". The spec is merged as a
                    // field, the text is merged, and AccordText combines them. With no space the
                    // token is left as it is.
                    int j = subTxt.IndexOf(' ');
                    if (j > 0)
                    {
                        string originalTxt = subTxt.Substring(j + 1);
                        subTxt = subTxt.Substring(0, j).Substring(7).Replace("-si-", " \\si ").Replace("-sr-", " \\sr ");
                        string fusionedText = FusionText(originalTxt);
                        AccordTo.AccordText(fusionedText, FusionText("{" + subTxt + "}"), out fusionedText);
                        txt = txt.ReplaceFirst(txt.Substring(index, endIndex - index + 1), fusionedText);
                    }
                }
                else if (fusionTxt.TrimStart().StartsWith("SLS_", StringComparison.OrdinalIgnoreCase) ||
                          fusionTxt.TrimStart().StartsWith("ELS_", StringComparison.OrdinalIgnoreCase))
                {
                    // Block markers have no meaning in plain text and are removed; the decrement
                    // lets the next search start at the same position, which now holds the
                    // following character.
                    txt = txt.Remove(index, endIndex - index + 1);
                    index--;                                       
                }
                else if (fusionTxt.TrimStart().StartsWith("JASK".ToUpper(), StringComparison.OrdinalIgnoreCase))
                {
                    fusionTxt = fusionTxt.Replace("&quot;", "\"");
                    var ask = new JDAskOption(fusionTxt);
                    string fusiontext = "";
                    if (Choices != null)
                    {
                        var answer = Choices.FirstOrDefault(x => x.Question == ask.Question);
                        if (answer != null)
                        {
                            // Multi-answer: the text between this token and the next {JASKEND_} is
                            // the body. It is cut out together with the end marker, plus a "</p>"
                            // directly after it (4 more characters). An answer such as "[1]&[2]"
                            // is split on '&', and the body is merged once per part after
                            // ApplyChoiceAnswer sets that answer.
                            if (ask.AllowMultiple)
                            {
                                string endJask = "{JASKEND_}";
                                int endJaskIndex = txt.IndexOf(endJask, index);
                                // With no end marker after the token, nothing is cut and the token
                                // becomes empty text.
                                if (endJaskIndex > 0)
                                {
                                    string repeatedText = txt.Substring(endIndex + 1, endJaskIndex - (endIndex + 1));
                                    int countRemove = endJask.Length;
                                    if (txt.IndexOf(endJask + "</p>", index) == endJaskIndex)
                                        countRemove += 4;
                                    txt = txt.Remove(endIndex + 1, endJaskIndex - (endIndex + 1) + countRemove);
                                    if (answer.Anwser.StartsWith("[") && answer.Anwser.EndsWith("]"))
                                    {
                                        fusiontext = "";
                                        string[] ansRefIds = answer.Anwser.Split('&');
                                        foreach (string ansRefId in ansRefIds)
                                        {
                                            (Fields as FieldLoader90).ApplyChoiceAnswer(ansRefId);
                                            fusiontext += FusionText(repeatedText);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Single answer: a bracketed value is a reference applied to the
                                // loader and inserts no text; any other value is inserted as
                                // literal text.
                                if (!string.IsNullOrEmpty(answer.Anwser))
                                {
                                    if (answer.Anwser.StartsWith("[") && answer.Anwser.EndsWith("]"))
                                    {
                                        (Fields as FieldLoader90).ApplyChoiceAnswer(answer.Anwser);
                                    }
                                    else
                                    {
                                        fusiontext = answer.Anwser;
                                    }
                                }
                            }
                        }
                    }
                            
                    txt = txt.ReplaceFirst(txt.Substring(index, endIndex - index + 1), fusiontext);
                    // Moves index onto the last inserted character so the inserted text is not
                    // scanned again. After inserting "abc" at 10 the search resumes at 13; for
                    // empty text it resumes at the token's old position.
                    index = index + fusiontext.Length - 1;
                }
                else
                {
                    // Newlines are flattened and HTML-escaped quotes decoded, and "MERGEFIELD " is
                    // prefixed so JDFieldOption parses the token as field syntax with switches.
                    fusionTxt = fusionTxt.Replace(Environment.NewLine, " ").Replace("&quot;", "\"");
                    if (!fusionTxt.TrimStart().StartsWith("MERGEFIELD".ToUpper() + " "))
                        fusionTxt = "MERGEFIELD".ToUpper() + " " + fusionTxt;
                    JDFieldOption option = new JDFieldOption(fusionTxt);
                    object replaceTxt = GetReplaceWith(option);
                    // A null or non-string value leaves the token in place, and the scan moves
                    // past it.
                    if (replaceTxt != null)
                    {
                        if (replaceTxt is string)
                        {
                            if(!string.IsNullOrEmpty(option.LineFeed))
                            {
                                replaceTxt = ((string)replaceTxt).Replace(Environment.NewLine, option.LineFeed);
                            }
                            txt = txt.ReplaceFirst(txt.Substring(index, endIndex - index + 1), ((string)replaceTxt));
                            // Removing a token with an empty value shifts the next character into
                            // this index; the decrement keeps it in the search. In "{A}{B}" with A
                            // empty, the search starts at 0 again and finds {B}.
                            if (string.IsNullOrEmpty((string)replaceTxt))
                                index--;
                        }

                    }
                }
                // Stops the scan when index + 1 would lie past the end, where IndexOf would throw.
                if (txt.Length >= index + 1)
                    index = txt.IndexOf('{', index + 1);
                else
                    index = -1;
                endIndex = index < 0 ? -1 : txt.IndexOf('}', index + 1);
            }
            return txt;
        }

        /// <summary>
        /// Finds tokens in a plain-text copy (allText) and edits a clone of the flow, applying each
        /// replacement to both so their contents stay in step. The flow passed in is not changed,
        /// and the clone is returned.
        /// </summary>
        public FlowDocument FusionFlowDocument(FlowDocument flow)
        {
            string allText = FlowDocumentHelper.ToText(flow);
            FlowDocument cloneFlowDoc = FlowDocumentHelper.Copy(flow);

            int index = allText.IndexOf('{');
            int endIndex = index < 0 ? -1 : allText.IndexOf('}', index);

            while (index >= 0 && endIndex >= 0)
            {
                var fusionTxt = allText.Substring(index + 1, endIndex - index - 1);
                if (fusionTxt.TrimStart().StartsWith("ACCORD_", StringComparison.OrdinalIgnoreCase))
                {
                    endIndex = allText.IndexOfEndingSequence('{', '}', index);
                    string subTxt = allText.Substring(index + 1, endIndex - index - 1).TrimStart();
                    int j = subTxt.IndexOf(' ');
                    if (j > 0)
                    {
                        string originalTxt = subTxt.Substring(j + 1);
                        subTxt = subTxt.Substring(0, j).Substring(7).Replace("-si-", " \\si ").Replace("-sr-", " \\sr ");
                        string fusionedText = FusionText(originalTxt);
                        AccordTo.AccordText(fusionedText, FusionText("{" + subTxt + "}"), out fusionedText);
                        string searchTxt = allText.Substring(index, endIndex - index + 1);
                        allText =  allText.ReplaceFirst(searchTxt, fusionedText);
                        // ReplaceText edits the first match of the token text in the clone, the
                        // same occurrence ReplaceFirst changed in allText.
                        FlowDocumentHelper.ReplaceText(cloneFlowDoc, searchTxt, fusionedText);
                    }
                }
                else if (fusionTxt.TrimStart().StartsWith("SLS_", StringComparison.OrdinalIgnoreCase))
                {
                    endIndex = allText.IndexOfEndingSequence('{', '}', index);
                    string startCode = "";
                    string subTxt = allText.Substring(index + 1, endIndex - index - 1).TrimStart();
                    int j = subTxt.IndexOf(' ');
                    if (j > 0)
                    {
                        startCode = subTxt.Substring(j + 1);
                        subTxt = subTxt.Substring(0, j);
                    }
                    // Ranges in the clone for both markers; the body between them is the template
                    // copied for each record.
                    TextRange startRange = FlowDocumentHelper.FindText(cloneFlowDoc, allText.Substring(index, endIndex - index + 1), FlowDocumentHelper.FindFlags.None);
                    TextRange endRange = FlowDocumentHelper.FindText(cloneFlowDoc, "{" + subTxt.Replace("SLS_", "ELS_") + "}");
                    TextRange betweenRange = new TextRange(startRange.End, endRange.Start);
                    var txt = betweenRange.Text;
                    string subTxtAfter = "";
                    string subTxtStart = "";
                    string startSeparateText = startCode.Replace("^p", Environment.NewLine);
                    FlowDocument repeatFlow = new FlowDocument();
                    WorkerRepeater wr = new WorkerRepeater(Fields);
                    var nbRepeat = wr.InitRepeater(subTxt.Substring(4));
                    if (nbRepeat > 0)
                    {
                        bool first = true;
                        // Each record copies the body into its own flow, merges it recursively, so
                        // nested blocks and fields use that record, and appends it to repeatFlow.
                        while (wr.NextRepeatRecord())
                        {
                            if (!first)
                            {
                                new TextRange(repeatFlow.ContentEnd, repeatFlow.ContentEnd).Text = startSeparateText;
                            }
                            first = false;
                            subTxtStart = new TextRange(repeatFlow.ContentStart, repeatFlow.ContentEnd).Text;
                            var tmpFlow = FlowDocumentHelper.RangeToFlowDocument(betweenRange);
                            subTxtAfter = new TextRange(tmpFlow.ContentStart, tmpFlow.ContentEnd).Text;
                            tmpFlow = FusionFlowDocument(tmpFlow);
                            subTxtAfter = new TextRange(tmpFlow.ContentStart, tmpFlow.ContentEnd).Text;
                            FlowDocumentHelper.ReplaceText(new TextRange(repeatFlow.ContentEnd, repeatFlow.ContentEnd), tmpFlow);
                            subTxtStart = new TextRange(repeatFlow.ContentStart, repeatFlow.ContentEnd).Text;
                        }

                        // Replaces both markers and the body in the clone with the expanded
                        // copies. In allText the whole block becomes " Skipped ", so the scan does
                        // not merge the body tokens again.
                        FlowDocumentHelper.ReplaceText(new TextRange(startRange.Start, endRange.End), repeatFlow);
                        string endST="{" + subTxt.Replace("SLS_", "ELS_") +"}";
                        int endIndexEnd = allText.IndexOf(endST, index) + endST.Length;
                        allText = allText.ReplaceFirst(allText.Substring(index, endIndexEnd - index+1), " Skipped ");
                    }
                    else
                    {
                        // With no records, only the markers are blanked. The body stays once, and
                        // the continuing scan merges its tokens like any other text.
                        startRange.Text = "";
                        endRange.Text="";
                        allText = allText.ReplaceFirst(allText.Substring(index, endIndex - index + 1), " Skipped ");
                    }
                }
                else if (fusionTxt.TrimStart().StartsWith("ELS_", StringComparison.OrdinalIgnoreCase))
                {
                    // An end marker reached on its own is replaced in allText only; the clone
                    // keeps its text.
                    allText = allText.ReplaceFirst(allText.Substring(index, endIndex - index + 1), "Skipped");
                }
                else
                {
                    if (!fusionTxt.TrimStart().StartsWith("MERGEFIELD".ToUpper() + " "))
                        fusionTxt = "MERGEFIELD".ToUpper() + " " + fusionTxt;
                    JDFieldOption option = new JDFieldOption(fusionTxt);
                    object replaceTxt = GetReplaceWith(option);
                    if (replaceTxt != null)
                    {
                        if (replaceTxt is string)
                        {
                            if (!string.IsNullOrEmpty(option.LineFeed))
                            {
                                replaceTxt = ((string)replaceTxt).Replace(Environment.NewLine, option.LineFeed);
                            }
                            string searchText = allText.Substring(index, endIndex - index + 1);
                            allText = allText.ReplaceFirst(searchText, ((string)replaceTxt));
                            FlowDocumentHelper.ReplaceText(cloneFlowDoc, searchText, ((string)replaceTxt));
                            if (string.IsNullOrEmpty((string)replaceTxt))
                                index--;
                        }
                        else if (replaceTxt is ContentText)
                        {
                           
                            var doc = ((ContentText)replaceTxt).Text.ToFlowDocument();
                            doc = FusionFlowDocument(doc);
                            string searchText = allText.Substring(index, endIndex - index + 1);
                            allText = allText.ReplaceFirst(searchText, searchText);
                            FlowDocumentHelper.ReplaceText(cloneFlowDoc, searchText, doc);

                        }
                    }
                }
                if (allText.Length >= index + 1)
                    index = allText.IndexOf('{', index + 1);
                else
                    index = -1;
                endIndex = index < 0 ? -1 : allText.IndexOf('}', index + 1);
            }
            return cloneFlowDoc;
        }

        /// <summary>
        /// Answers that FusionText matches to JASK tokens by question text.
        /// </summary>
        public IEnumerable<IJDFieldQuestion> Choices { get; set; }
        /// <summary>
        /// Collects one question per distinct question text found in JASK tokens. Tags starting
        /// ADM, DIR, SHR or PER become choice questions built by the loader; any other tag with
        /// non-empty question text becomes a general question with its default answer.
        /// </summary>
        public List<IJDFieldQuestion> PrepareQuestionText(string txt)
        {
            List<IJDFieldQuestion> choices = new List<IJDFieldQuestion>();
            int index = txt.IndexOf('{');
            int endIndex = index < 0 ? -1 : txt.IndexOf('}', index);


            while (index >= 0 && endIndex >= 0)
            {
                var fusionTxt = txt.Substring(index + 1, endIndex - index - 1);
                if (fusionTxt.TrimStart().StartsWith("JASK".ToUpper(), StringComparison.OrdinalIgnoreCase))
                {
                    fusionTxt = fusionTxt.Replace("&quot;", "\"");
                    var ask = new JDAskOption(fusionTxt);
                    if (!choices.Any(x=>x.Question == ask.Question))
                    {
                        if (ask.Tag.StartsWith("ADM") || ask.Tag.StartsWith("DIR") || ask.Tag.StartsWith("SHR") || ask.Tag.StartsWith("PER"))
                        {
                            var choice = new JDFieldQuestionWithChoice();
                            choice.GroupCode = ask.Tag;
                            choice.Choices = (Fields as FieldLoader90).BuildChoices(ask);
                            choice.Question = ask.Question;
                            // Multiple answers need both the token's permission and a BlocTag.
                            choice.AllowMultipleAnswer = ask.AllowMultiple && !String.IsNullOrEmpty(ask.BlocTag);
                            // No choices leaves an empty answer and the question is not returned.
                            // A single choice is answered with its AnswerRefId and returned only
                            // when several answers are allowed. Two or more choices are returned
                            // for the caller to answer.
                            if (choice.Choices.Count == 0)
                            {
                                choice.Anwser = "";
                            }
                            else if (choice.Choices.Count == 1)
                            {
                                choice.Anwser = choice.Choices.First().AnswerRefId;
                                if (choice.AllowMultipleAnswer)
                                    choices.Add(choice);
                            }
                            else
                            {
                                choices.Add(choice);
                            }
                        }
                        else if (!string.IsNullOrEmpty(ask.Question))
                        {
                            var choice = new JDFieldQuestionGeneral();
                            choice.Question = ask.Question;
                            choice.Anwser = ask.DefaultAnswer;
                            choices.Add(choice);
                        }
                    }
                }
                if (txt.Length >= index + 1)
                    index = txt.IndexOf('{', index + 1);
                else
                    index = -1;
                endIndex = index < 0 ? -1 : txt.IndexOf('}', index + 1);
            }
            return choices;
        }

        /// <summary>
        /// Wraps a bare tag in a field option with no switches.
        /// </summary>
        public object GetReplaceWith(string tag)
        {
            JDFieldOption option = new JDFieldOption() { Tag = tag};
            return GetReplaceWith(option);
        }
        /// <summary>
        /// ReplaceWith wins when it holds a non-null value for the tag. A missing or null entry
        /// falls back to the loader, so a null override cannot hide a field.
        /// </summary>
        public object GetReplaceWith(IFieldOption tag)
        {
            object replaceTxt = null;
            if (!m_replaceWith.TryGetValue(tag.Tag, out replaceTxt) || replaceTxt == null)
            {
                replaceTxt = Fields.GetValue(tag);
            }
            return replaceTxt;
        }

        public Dictionary<string, object> ReplaceWith
        {
            get { return m_replaceWith; }
        }
        /// <summary>
        /// Copies the first page of the layout's PDF template into Doc, makes it CurrentPage and
        /// draws the merged page cells on it; Doc, Measure, fonts and m_Content must already be set
        /// up.
        /// </summary>
        public void PreparePage()
        {
            ExpertPdf.Document tmpPdf = new ExpertPdf.Document(m_Content.Page.PageTemplate);
            Doc.AddPage(tmpPdf.Pages[0]);
            CurrentPage = Doc.Pages[Doc.Pages.Count - 1];
            foreach (JCRptCell c in m_Content.Page.PageCells)
            {
                string txt = FusionText(c.Text);
                AddText(txt, c);
            }
        }

        public void AddText(string content, JCRptCell c, FuncApplySpecialStyle funcSpecialStyle = null)
        {
            // Inches become points, so a box X of 1.5 gives 108 pt.
            RectangleF rectangle = new RectangleF(InchToSize(c.Box.X), InchToSize(c.Box.Y), InchToSize(c.Box.W), InchToSize(c.Box.H));
            // The unshifted box is kept for the optional debug outline.
            RectangleF rectangleBox = new RectangleF(rectangle.Location, rectangle.Size);
            // Vertical centring lays the text out on the Measure page with the same inset width,
            // font and style, then moves the top. With box Y 100, height 50 and text ending at 30,
            // Y becomes (100 + 150 - 30) / 2 = 110, centring the text in 100–150.
            if (c.VAlignement == System.Windows.VerticalAlignment.Center)
            {
                double tx = InchToSize(0.04);
                double ty = InchToSize(0.02);
                System.Windows.Thickness decal = new System.Windows.Thickness(tx, ty, tx, ty);
                RectangleF rectangleTmp = new RectangleF((float)(rectangle.Left + decal.Left), (float)(rectangle.Top + decal.Top), (float)(rectangle.Width - decal.Left - decal.Right), (float)(rectangle.Height - decal.Top - decal.Bottom));
                ExpertPdf.TextElement textTmp = new ExpertPdf.TextElement(0, 0, rectangleTmp.Width, content, Doc.Fonts[c.FontId]);
                textTmp.ForeColor = new ExpertPdf.PdfColor(fontColors[c.FontId]);
                textTmp.TextAlign = GetAlignement(c.HAlignement);
                
                if (funcSpecialStyle != null)
                    funcSpecialStyle(textTmp);
                var element = Measure.Pages[0].AddElement(textTmp);
                rectangle.Y = (rectangle.Y + rectangle.Bottom - element.EndPageBounds.Bottom) / 2;
            }

            // A style is built when the cell has rotation, or transparency with no caller style.
            // It applies both settings and replaces any caller style.
            if ((funcSpecialStyle == null && c.Transparency != 0) || c.Rotate != 0)
            {
                funcSpecialStyle = (x) =>
                {
                    if (c.Transparency != 0)
                        x.Transparency = c.Transparency;
                    if (c.Rotate != 0)
                        x.Rotate((float)c.Rotate);
                };
            }

            AddText(content, c.HAlignement, rectangle, c.FontId, rectangleBox, funcSpecialStyle);
        }
        /// <summary>
        /// Insets the box by 0.04 in (2.88 pt) left and right and 0.02 in (1.44 pt) top and bottom.
        /// Content starting with "&lt;html&gt;" is rendered as HTML, with no font, colour or style
        /// applied; anything else becomes a text element using the font and colour at index font.
        /// </summary>
        public void AddText(string content, TextAlignment alignement, RectangleF box, int font, RectangleF debugBox, FuncApplySpecialStyle funcSpecialStyle = null)
        {
            double tx = InchToSize(0.04);
            double ty = InchToSize(0.02);
            System.Windows.Thickness decal = new System.Windows.Thickness(tx, ty, tx, ty);
            RectangleF rectangle = new RectangleF((float)(box.Left + decal.Left), (float)(box.Top + decal.Top), (float)(box.Width - decal.Left - decal.Right), (float)(box.Height - decal.Top - decal.Bottom));
            if (content.StartsWith("<html>", StringComparison.OrdinalIgnoreCase))
            {
                ExpertPdf.HtmlToPdfElement c = HtmlHelper.CreateHtmlToPdfElement(() =>
                    new ExpertPdf.HtmlToPdfElement(rectangle.Left, rectangle.Top, -1, content, "", (int)(rectangle.Width / 72 * 96)), content);
                c.BkgTransparency = 0;
                c.DrawBackground = false;
                CurrentPage.AddElement(c);
            }
            else
            {
                ExpertPdf.TextElement r = new ExpertPdf.TextElement(rectangle.Left, rectangle.Top, rectangle.Width, content, Doc.Fonts[font]);
                r.ForeColor = new ExpertPdf.PdfColor(fontColors[font]);
                r.TextAlign = GetAlignement(alignement);
                if (funcSpecialStyle != null)
                    funcSpecialStyle(r);
                CurrentPage.AddElement(r);
            }
            // Red 0.5 pt outline of the uninset cell box, drawn only when the layout's BoxVisible
            // flag is on.
            if (m_Content.Config.BoxVisible)
            {
                ExpertPdf.RectangleElement z = new ExpertPdf.RectangleElement(debugBox.Left, debugBox.Top, debugBox.Width, debugBox.Height);
                z.ForeColor = new ExpertPdf.PdfColor(Color.Red);
                z.LineStyle = new ExpertPdf.LineStyle(0.5f, ExpertPdf.LineDashStyle.Solid);
                CurrentPage.AddElement(z);
            }
        }

        /// <summary>
        /// Each outer pass makes one page. Each record region on it takes the current record and
        /// advances after drawing, and nextRecord tells the outer loop a fresh record is already
        /// loaded. A zero count makes no pages.
        /// </summary>
        protected virtual void ProcessRecords(IFieldRepeater repeat)
        {
            int count = repeat.InitRepeater("RPT");
            if (count > 0)
            {
                bool nextRecord = false;
                while (nextRecord || repeat.NextRepeatRecord())
                {
                    PreparePage();
                    foreach (JCRptRecord r in m_Content.Page.Records.OfType<JCRptRecord>())
                    {
                        foreach (JCRptCell c in r.RecordCells)
                        {
                            string txt = FusionText(c.Text);
                            AddText(txt, c);
                        }
                        nextRecord = repeat.NextRepeatRecord(true);
                    }
                }
            }
        }
        /// <summary>
        /// 72 points per inch.
        /// </summary>
        protected float InchToSize(double inch)
        {
            return (float)(inch * 72.0);
        }
        protected System.Windows.Thickness InchToSize(System.Windows.Thickness inch)
        {
            return new System.Windows.Thickness((double)InchToSize(inch.Left), (double)InchToSize(inch.Top), (double)InchToSize(inch.Right), (double)InchToSize(inch.Bottom));
        }
        /// <summary>
        /// The colour comes from the layout's font entry and goes into fontColors.
        /// </summary>
        public int CreateFont(JCRptFont rf)
        {
            return CreateFont(rf.Name, rf.Size, rf.Style, rf.FontColor.ToColor());
        }
        /// <summary>
        /// An empty name falls back to Cambria, and size is in points. The returned index is valid
        /// for Doc.Fonts, Measure.Fonts and fontColors, since each gets one entry per call.
        /// </summary>
        public int CreateFont(string name, double size, FontStyle? style = null, Color? color = null)
        {
            if (string.IsNullOrEmpty(name))
                name = "Cambria";
            var font1 = new Font(new FontFamily(name), (float)size, style ?? FontStyle.Regular, GraphicsUnit.Point);
            Doc.Fonts.Add(font1);
            var font2 = new Font(new FontFamily(name), (float)size, style ?? FontStyle.Regular, GraphicsUnit.Point);
            Measure.Fonts.Add(font1);
            int index = fontColors.Count;
            fontColors.Add(color ?? Color.Black);
            return index;
        }

        /// <summary>
        /// Any other value maps to Default.
        /// </summary>
        protected ExpertPdf.HorizontalTextAlign GetAlignement(TextAlignment alignement)
        {
            switch (alignement)
            {
                case TextAlignment.Center:
                    return ExpertPdf.HorizontalTextAlign.Center;
                case TextAlignment.Justify:
                    return ExpertPdf.HorizontalTextAlign.Justify;
                case TextAlignment.Left:
                    return ExpertPdf.HorizontalTextAlign.Left;
                case TextAlignment.Right:
                    return ExpertPdf.HorizontalTextAlign.Right;
            }
            return ExpertPdf.HorizontalTextAlign.Default;
        }

        /// <summary>
        /// Any value not listed, such as Stretch, maps to Middle.
        /// </summary>
        protected ExpertPdf.VerticalTextAlign GetVerticalAlignement(System.Windows.VerticalAlignment alignement)
        {
            switch (alignement)
            {
                case System.Windows.VerticalAlignment.Center:
                    return ExpertPdf.VerticalTextAlign.Middle;
                case System.Windows.VerticalAlignment.Top:
                    return ExpertPdf.VerticalTextAlign.Top;
                case System.Windows.VerticalAlignment.Bottom:
                    return ExpertPdf.VerticalTextAlign.Bottom;
            }
            return ExpertPdf.VerticalTextAlign.Middle;
        }

        public TextAccord AccordTo
        {
            get
            {
                if (m_AccordTo == null)
                {
                    m_AccordTo = new TextAccord(m_Context);
                }
                return m_AccordTo;
            }
        }

        public IFieldLoader Fields { get; set; }
        public IFieldRepeater Repeater { get; set; }

        protected ExpertPdf.PdfPage CurrentPage { get; set; }
        protected ExpertPdf.Document Doc { get; set; }
        protected ExpertPdf.Document Measure { get; set; }

        /// <summary>
        /// Reads only the first tag whose name matches, ignoring case. It does not parse
        /// attributes: the words "Landscape" and "Legal" (case-sensitive) anywhere in the tag
        /// decide the values, so &lt;JCPage Size="Legal"&gt; gives Portrait and Legal. With no tag
        /// the list is empty.
        /// </summary>
        private List<Tuple<string, string>> GetHtmlTagAttributes(string html, string tag)
        {
            List<Tuple<string, string>> attribute = new List<Tuple<string, string>>();
            int index = html.IndexOf("<" + tag, StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                int endIndex = html.IndexOfEndingSequence('<', '>', index);
                var page = html.Substring(index, endIndex - index);
                if (page.Contains("Landscape"))
                    attribute.Add(new Tuple<string, string>("Orientation", "Landscape"));
                else
                    attribute.Add(new Tuple<string, string>("Orientation", "Portrait"));
                if (page.Contains("Legal"))
                    attribute.Add(new Tuple<string, string>("Size", "Legal"));
                else
                    attribute.Add(new Tuple<string, string>("Size", "Letter"));
            }
            return attribute;
        }


       
        /// <summary>
        /// Key used to pass the section name to the loader as a report value.
        /// </summary>
        enum ReportInfoEnum
        {
            SectionName
        }
        /// <summary>
        /// Adjusts a text element, for example transparency or rotation, before it is added to a
        /// page.
        /// </summary>
        public delegate void FuncApplySpecialStyle(ExpertPdf.TextElement e);

    }

}
