/*
 * Fills a Word document or a single range from its field codes. It scans MERGEFIELD, ACCORD, JASK,
 * JLST and NEXT codes, has the field loader fetch the values, blocs, accords, repeaters and
 * questions they name, then replaces each field with text, inserted files or repeated blocs. Each
 * pass runs in a fixed order: clear the code sets, scan and load fields, download bloc files,
 * scan, load and answer questions, merge fields, then merge answers. Inserted files and NEXT
 * fields start a nested pass that reuses the same shared sets, and all placement goes through the
 * active window's selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Word;

using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.ValriRio.Fields;
using AlvoBex.Client;

namespace OBVATO.ValriRio.Word
{
    public partial class WebValriRioWordGenerator
    {
        /// <summary>
        /// Receives the selected range of a field and writes the replacement into it itself;
        /// SetField calls it instead of using a loaded bloc or value.
        /// </summary>
        public delegate void ReplaceRangeFunc(Range range);

        /// <summary>
        /// Called when a NEXT field is reached during merging; once it returns, the same range is
        /// scanned and merged again from the start.
        /// </summary>
        public delegate void NextFunc();
        /// <summary>
        /// Returns the answer text for a question; for a choice question several choices may be
        /// given, separated by line breaks.
        /// </summary>
        public delegate string AnswerQuestion(QuestionViewModel question);
        /// <summary>
        /// Returns the text to insert for a text bloc; it is used in place of the loader's merge
        /// unless the bloc has NoConfirmation set.
        /// </summary>
        public delegate string PreviewContentText(ContentTextViewModel elem);
        /// <summary>
        /// Maps a parsed field tag to a replacer, or to null so that the loader's bloc or value is
        /// used instead.
        /// </summary>
        public delegate ReplaceRangeFunc OverrideFieldFunc(string tag);

        /// <summary>
        /// Inline formatting tags. ProcessFormatTags applies them in this declared order, and
        /// FormatValue writes the tag text that ProcessFormat recognises, e.g. Bold as
        /// &lt;b&gt;...&lt;/b&gt;.
        /// </summary>
        public enum FormatTags
        {
            Bold = 0,
            NotBold,
            Italic,
            NotItalic,
            Underline,
            NotUnderline,
            Subscript_Fr,
            Subscript_En,
            Superscript_Fr,
            Superscript_En,
            Indent0,
            Indent10,
            ColBlack_Fr,
            ColBlack_En,
            ColRed_Fr,
            ColRed_En,
            ColDarkRed_Fr,
            ColDarkRed_En,
            ColPink_Fr,
            ColPink_En,
            ColBlue_Fr,
            ColBlue_En,
            Preview,
            AlignLeft,
            AlignRight,
            AlignCenter,
            AlignJustify
        }

        /// <summary>
        /// Created on first use by the Log property.
        /// </summary>
        Logger m_logger;

        /// <summary>
        /// Tracks merged MERGEFIELD codes and their positions within one range. Each range pass
        /// clears it, moves it to every field's code start and asks CanMerge before a MERGEFIELD is
        /// loaded or merged; codes it refuses are highlighted red.
        /// </summary>
        private WordCircularFieldChecker m_CircularRef = new WordCircularFieldChecker();
        
        /// <summary>
        /// MERGEFIELD codes gathered by the scan, always stored with their MERGEFIELD prefix;
        /// LoadFields loads them both as values and as blocs.
        /// </summary>
        readonly HashSet<string> m_FieldsToLoad = new HashSet<string>();
        /// <summary>
        /// JASK field codes gathered by ScanRangeQuestions for LoadQuestions.
        /// </summary>
        readonly HashSet<string> m_QuestionsToLoad = new HashSet<string>();
        /// <summary>
        /// Full JLST codes; each one names a repeater list for LoadFusionRepeaters.
        /// </summary>
        readonly HashSet<string> m_RepeatersToLoad = new HashSet<string>();
        /// <summary>
        /// Pairs of ACCORD code and current field result, kept free of duplicates. ClearCodesToLoad
        /// does not empty this list, so pairs gathered in earlier passes are loaded again in later
        /// ones.
        /// </summary>
        readonly List<Tuple<string, string>> m_AccordsToLoad = new List<Tuple<string, string>>();
        /// <summary>
        /// Answers cached by question text, ignoring case, so a question met again in a later or
        /// nested pass gets the same answer without calling OnAnswerQuestion again.
        /// </summary>
        Dictionary<string, string> m_AnsweredQuestions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        
        public WebValriRioWordGenerator(Document doc, FieldLoaderWeb90 loader, AlvoBexClient api)
        {
            Doc = doc;
            FieldLoader = loader;
            Api = api;
        }

        /// <summary>
        /// Leaves Doc null; it has to be set before any fusion, since every pass reads Doc and its
        /// active window.
        /// </summary>
        public WebValriRioWordGenerator(FieldLoaderWeb90 loader, AlvoBexClient api)
        {
            FieldLoader = loader;
            Api = api;
        }

        private Logger Log
        {
            get
            {
                // The logger is fetched once and reused for every later call.
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ValriRio.Word.WebValriRioWordGenerator");
                return m_logger;
            }
        }

        /// <summary>
        /// The document being merged; all selection moves and insertions go through its active
        /// window.
        /// </summary>
        public Document Doc { get; set; }

        public AlvoBexClient Api { get; set; }

        public FieldLoaderWeb90 FieldLoader { get; set; }

        public NextFunc DoNext { get; set; }
        
        public PreviewContentText OnPreviewContentText { get; set; }

        public AnswerQuestion OnAnswerQuestion { get; set; }
        
        /// <summary>
        /// Folder that downloaded bloc files are saved into and that FusionFile combines relative
        /// bloc paths with.
        /// </summary>
        public String ModelBasePath { get; set; }

        /// <summary>
        /// When set, plain values written by SetField are highlighted gray 25%.
        /// </summary>
        public bool IsPreview { get; set; }

        /// <summary>
        /// When set, ACCORD fields are replaced by their current result text instead of the loaded
        /// accord value.
        /// </summary>
        public bool OptDisableAccord { get; set; }

        /// <summary>
        /// When set, only blocs are merged: plain values, accords and red highlights for unknown
        /// fields are skipped, MERGEFIELD positions are not recorded, and text blocs keep their raw
        /// text.
        /// </summary>
        public bool OptMergeBlocOnly { get; set; }

        public OverrideFieldFunc OnOverrideField { get; set; }

        public bool IsMultipleFusion { get; set; }

        /// <summary>
        /// The order matters: DownloadBlocs reads the bloc list that LoadFields fills, questions
        /// are answered before anything is merged, and fields are merged before questions so a
        /// single choice answer can feed the fields loaded after it.
        /// </summary>
        public void FusionDocument()
        {
            ClearCodesToLoad();
            ScanDocumentFields();
            LoadFields();
            DownloadBlocs();
            ScanDocumentQuestions();
            LoadQuestions();
            ProcessQuestions();
            
            FusionDocumentFields();
            FusionDocumentQuestions();
        }

        /// <summary>
        /// Same sequence as FusionDocument, limited to one range. FusionFile and NEXT fields call
        /// it on freshly inserted or remaining content, so it can run inside an outer pass; it then
        /// clears and refills the shared code sets that the outer pass used.
        /// </summary>
        public void FusionRange(Range range)
        {
            ClearCodesToLoad();
            ScanRangeFields(range);
            LoadFields();
            DownloadBlocs();
            ScanRangeQuestions(range);
            LoadQuestions();
            ProcessQuestions();

            FusionRangeFields(range);
            FusionRangeQuestions(range, false);
        }

        /// <summary>
        /// Hands each story range given by ValriRioWordTools.ForEachStoryRange to the field scan.
        /// </summary>
        void ScanDocumentFields()
        {
            using (Log.CreateMethodLogger("ScanDocumentFields"))
            {
                // Merge fields
                ValriRioWordTools.ForEachStoryRange(Doc, ScanRangeFields);
            }
        }

        void ScanDocumentQuestions()
        {
            using (Log.CreateMethodLogger("ScanDocumentQuestions"))
            {
                // Merge fields
                ValriRioWordTools.ForEachStoryRange(Doc, ScanRangeQuestions);
            }
        }

        /// <summary>
        /// After every story is merged, the view is set to a single print-view pane and the
        /// selection collapsed to the end of the main text before Doc.Fields.Update refreshes the
        /// remaining fields. A failure in these final steps is logged as fatal and swallowed, so
        /// the merge itself still stands.
        /// </summary>
        void FusionDocumentFields()
        {
            using (Log.CreateMethodLogger("FusionDocumentFields"))
            {
                // Merge fields
                // replace all MERGEFIELD symbols
                // replace all repeaters
                ValriRioWordTools.ForEachStoryRange(Doc, FusionRangeFields);
                
                // Update fields
                try
                {
                    Doc.ActiveWindow.View.SplitSpecial = WdSpecialPane.wdPaneNone;
                    Doc.ActiveWindow.View.Type = WdViewType.wdPrintView;
                    Doc.StoryRanges[WdStoryType.wdMainTextStory].Select();

                    Selection Cursor = Doc.ActiveWindow.Selection;
                    object oDir = WdCollapseDirection.wdCollapseEnd;
                    Cursor.Collapse(ref oDir);
                    
                    Doc.Fields.Update();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, Logger.Level.FATAL);
                }
            }
        }

        /// <summary>
        /// Places the question answers in every story, then repeats the view reset and field update
        /// of FusionDocumentFields.
        /// </summary>
        void FusionDocumentQuestions()
        {
            using (Log.CreateMethodLogger("FusionDocumentQuestions"))
            {
                // Merge fields
                // replace all MERGEFIELD symbols
                // replace all repeaters
                ValriRioWordTools.ForEachStoryRange(Doc, range => FusionRangeQuestions(range, false));

                // Update fields
                try
                {
                    Doc.ActiveWindow.View.SplitSpecial = WdSpecialPane.wdPaneNone;
                    Doc.ActiveWindow.View.Type = WdViewType.wdPrintView;
                    Doc.StoryRanges[WdStoryType.wdMainTextStory].Select();

                    Selection Cursor = Doc.ActiveWindow.Selection;
                    object oDir = WdCollapseDirection.wdCollapseEnd;
                    Cursor.Collapse(ref oDir);

                    Doc.Fields.Update();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, Logger.Level.FATAL);
                }
            }
        }

        /// <summary>
        /// Collects what a range needs without changing its text: MERGEFIELD codes for values and
        /// blocs, ACCORD pairs, bloc tags named in JASK and JLST options, and JLST repeater codes.
        /// Scanning stops at the first NEXT field, skipping the later fields and the final update,
        /// because the merge pass scans the range again after DoNext. Errors on one field are
        /// swallowed so the rest are still scanned.
        /// </summary>
        void ScanRangeFields(Range range)
        {
            try
            {
                // Positions recorded for an earlier range do not apply to this one.
                m_CircularRef.Clear();

                // Merge Fields
                foreach (Field myMergeField in range.Fields)
                {
                    try
                    {
                        Range rngFieldCode = myMergeField.Code;
                        int nFieldCodeStart = rngFieldCode.Start;
                        // StoryLength is the length of the whole story, not of the field code;
                        // measuring it again later tells how much the story grew or shrank in
                        // between.
                        int nFieldCodeLength = rngFieldCode.StoryLength;
                        m_CircularRef.MoveTo(nFieldCodeStart);

                        #region process MERGEFIELD

                        // Leading spaces are trimmed so the keyword can be matched with
                        // StartsWith; the rest of the text, trailing spaces included, stays part
                        // of the key.
                        String FieldText = rngFieldCode.Text.TrimStart();
                        if (FieldText.StartsWith("MERGEFIELD "))
                        {
                            // if fusion bloc, Result.End = Code.End - 1

                            Int32 FieldEnd = Math.Max(myMergeField.Result.End, rngFieldCode.End);

                            // Codes the checker refuses are highlighted red in both code and
                            // result and are not added to the load set.
                            if (m_CircularRef.CanMerge(FieldText))
                            {
                                m_FieldsToLoad.Add(FieldText);

                                // extra character will be added at the end of field code if other fields are fusionned before
                                // extra characters will be removed from field code if other ranges are un-highlighed before

                                if (!OptMergeBlocOnly)
                                {
                                    int nFieldCodeEndNow = rngFieldCode.StoryLength;
                                    // The recorded end is shifted by the story's growth: if the
                                    // story measured 1000 before and 1040 now, a field end of 500
                                    // is recorded as 540, and the growth of 40 is passed as well.
                                    m_CircularRef.AddField(FieldText, nFieldCodeStart, FieldEnd + nFieldCodeEndNow - nFieldCodeLength, nFieldCodeEndNow - nFieldCodeLength);
                                }
                            }
                            else
                            {
                                rngFieldCode.HighlightColorIndex = WdColorIndex.wdRed;
                                myMergeField.Result.HighlightColorIndex = WdColorIndex.wdRed;
                            }
                        }

                        #endregion

                        #region process ACCORD

                        else if (FieldText.StartsWith("ACCORD "))
                        {
                            #region Compute

                            // With OptMergeBlocOnly accords are neither collected nor tracked.
                            if (!OptMergeBlocOnly)
                            {
                                // query accord input
                                if (!m_AccordsToLoad.Any(x => x.Item1 == FieldText && x.Item2 == myMergeField.Result.Text))
                                {
                                    // Deduplication uses both code and current result, so the same
                                    // ACCORD code with two different result texts is loaded twice,
                                    // matching SetAccord's lookup by both.
                                    m_AccordsToLoad.Add(new Tuple<string, string>(FieldText, myMergeField.Result.Text));
                                }

                                // extra character will be added at the end of field code if other fields are fusionned before
                                // extra characters will be removed from field code if other ranges are un-highlighed before

                                int nFieldCodeEndNow = rngFieldCode.StoryLength;
                                // Only the shift in story length is passed on, keeping the
                                // checker's later positions aligned with the text.
                                m_CircularRef.MoveBy(nFieldCodeEndNow - nFieldCodeLength);
                            }

                            #endregion
                        }

                        #endregion

                        #region process JASK

                        else if (FieldText.StartsWith("JASK"))
                        {
                            // The bloc tag named in the JASK options is loaded as a MERGEFIELD
                            // bloc so that choice answers can insert it later; with no bloc tag
                            // nothing is collected here.
                            JDAskOption askOption = new JDAskOption(FieldText);
                            if (!string.IsNullOrEmpty(askOption.BlocTag))
                            {
                                // The prefix makes the tag match the keys of MERGEFIELD codes,
                                // e.g. a bloc tag X becomes MERGEFIELD X.
                                if (!askOption.BlocTag.StartsWith("MERGEFIELD ", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    askOption.BlocTag = "MERGEFIELD " + askOption.BlocTag;
                                }
                                m_FieldsToLoad.Add(askOption.BlocTag);
                            }
                        }

                        #endregion

                        #region process JLST

                        else if (FieldText.StartsWith("JLST "))
                        {
                            // Both the bloc repeated for each item and the repeater list itself
                            // are collected; the full code text is the repeater key.
                            JDLstOption lstOption = new JDLstOption(FieldText);
                            if (!string.IsNullOrEmpty(lstOption.BlocTag))
                            {
                                if (!lstOption.BlocTag.StartsWith("MERGEFIELD ", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    lstOption.BlocTag = "MERGEFIELD " + lstOption.BlocTag;
                                }
                                m_FieldsToLoad.Add(lstOption.BlocTag);
                            }

                            m_RepeatersToLoad.Add(FieldText);
                        }

                        #endregion

                        #region process NEXT

                        else if (FieldText.StartsWith("NEXT"))
                        {
                            // next field - will be able to access following fields
                            // we assume there is only one next statement in range

                            return;
                        }
                        #endregion
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Cancellation is passed out so the whole pass stops; any other error on
                        // this field is ignored and the scan moves on.
                        throw ex;
                    }
                    catch
                    {
                    }
                } // end For Each Field

                // Update fields
                range.Fields.Update();
            }
            catch (OperationCanceledException ex)
            {
                throw ex;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gathers every field code starting with JASK in the range as a question to load. It runs
        /// after the blocs are downloaded and changes nothing besides the final fields update.
        /// </summary>
        void ScanRangeQuestions(Range range)
        {
            try
            {
                m_CircularRef.Clear();

                // Merge Fields
                foreach (Field myField in range.Fields)
                {
                    try
                    {
                        Range rngFieldCode = myField.Code;
                        int nFieldCodeStart = rngFieldCode.Start;
                        int nFieldCodeLength = rngFieldCode.StoryLength;
                        m_CircularRef.MoveTo(nFieldCodeStart);

                        #region process JASK
                        
                        String FieldText = rngFieldCode.Text.TrimStart();
                        if (FieldText.StartsWith("JASK"))
                        {
                            m_QuestionsToLoad.Add(FieldText);
                        }
                        #endregion
                    }
                    catch (OperationCanceledException ex)
                    {
                        throw ex;
                    }
                    catch
                    {
                    }
                } // end For Each Field

                // Update fields
                range.Fields.Update();
            }
            catch (OperationCanceledException ex)
            {
                throw ex;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Forgets cached answers and collected questions and empties the loader's question list,
        /// so the next pass asks every question again through OnAnswerQuestion.
        /// </summary>
        public void ClearQuestionAndAnswers()
        {
            m_AnsweredQuestions = new Dictionary<string, string>();
            m_QuestionsToLoad.Clear();

            // clear fieldloader's questions
            if (FieldLoader != null && FieldLoader.Questions.Count > 0)
            {
                FieldLoader.Questions.Clear();
            }
        }

        /// <summary>
        /// Replaces each field of the range in document order: MERGEFIELD with an override, bloc or
        /// value, ACCORD with its accord text, JLST with one bloc per repeater item, and NEXT by
        /// moving to the next record and merging the range again. JASK fields with a single choice
        /// answer only apply that choice here; the fields themselves are left for
        /// FusionRangeQuestions.
        /// </summary>
        private void FusionRangeFields(Range range)
        {
            try
            {
                m_CircularRef.Clear();

                // Merge Fields
                foreach (Field myField in range.Fields)
                {
                    try
                    {
                        Range rngFieldCode = myField.Code;
                        int nFieldCodeStart = rngFieldCode.Start;
                        int nFieldCodeLength = rngFieldCode.StoryLength;
                        m_CircularRef.MoveTo(nFieldCodeStart);

                        #region process MERGEFIELD

                        String FieldText = rngFieldCode.Text.TrimStart();
                        if (FieldText.StartsWith("MERGEFIELD "))
                        {
                            // if fusion bloc, Result.End = Code.End - 1

                            Int32 FieldEnd = Math.Max(myField.Result.End, rngFieldCode.End);

                            // Codes the checker refuses are highlighted red instead of being
                            // merged.
                            if (m_CircularRef.CanMerge(FieldText))
                            {
                                SetField(myField, FieldText);

                                // extra character will be added at the end of field code if other fields are fusionned before
                                // extra characters will be removed from field code if other ranges are un-highlighed before

                                if (!OptMergeBlocOnly)
                                {
                                    int nFieldCodeEndNow = rngFieldCode.StoryLength;
                                    // SetField has already changed the story, so the growth
                                    // measured here is real: a value 12 characters longer than the
                                    // field shifts later positions by 12.
                                    m_CircularRef.AddField(FieldText, nFieldCodeStart, FieldEnd + nFieldCodeEndNow - nFieldCodeLength, nFieldCodeEndNow - nFieldCodeLength);
                                }
                            }
                            else
                            {
                                rngFieldCode.HighlightColorIndex = WdColorIndex.wdRed;
                                myField.Result.HighlightColorIndex = WdColorIndex.wdRed;
                            }
                        }

                        #endregion
                        #region process ACCORD

                        else if (FieldText.StartsWith("ACCORD "))
                        {
                            #region Compute

                            if (!OptMergeBlocOnly)
                            {
                                if (!OptDisableAccord)
                                {
                                    SetAccord(myField, FieldText);
                                }
                                else
                                {
                                    // With accords disabled, the field is replaced by its current
                                    // result text, keeping what the document already showed, and
                                    // any inline tags in it are applied.
                                    string newValue = myField.Result.Text;
                                    myField.Select();

                                    Range rangeField = Doc.ActiveWindow.Selection.Range;
                                    rangeField.Text = newValue;
                                    
                                    if (newValue.Contains("</"))
                                    {
                                        ProcessFormatTags(rangeField);
                                    }
                                }

                                // extra character will be added at the end of field code if other fields are fusionned before
                                // extra characters will be removed from field code if other ranges are un-highlighed before

                                int nFieldCodeEndNow = rngFieldCode.StoryLength;
                                // Records the story's growth so the checker's later positions
                                // match the edited text.
                                m_CircularRef.MoveBy(nFieldCodeEndNow - nFieldCodeLength);
                            }

                            #endregion
                        }

                        #endregion
                        #region process JLST

                        else if (FieldText.StartsWith("JLST "))
                        {
                            JDLstOption lstOption = new JDLstOption(FieldText);

                            IEnumerable<FusionRepeaterViewModel> rdatas;
                            // Repeater data is looked up by the upper-cased code; a code with no
                            // entry leaves its field untouched, and an empty list deletes the
                            // field.
                            if (FieldLoader.Repeaters.TryGetValue(FieldText.ToUpper(), out rdatas) && rdatas != null)
                            {
                                int cnt = rdatas.Count();
                                if (cnt > 0)
                                {
                                    myField.Select();

                                    // insert new paragraphs
                                    bool noFirst = true;
                                    // Items are separated by a new line unless the options give a
                                    // separator.
                                    string addP = Environment.NewLine;
                                    if (lstOption.MultipleSeparator != null) addP = lstOption.MultipleSeparator;

                                    int nIndex = 0;

                                    int nCol = 1;

                                    // A table is used only when no separator is set and a column
                                    // count is given; its row count rounds up, e.g. 7 items in 3
                                    // columns give 3 rows.
                                    bool useTable = lstOption.MultipleSeparator == null && lstOption.NbrColumn > 0;
                                    Table table = null;

                                    if (useTable)
                                    {
                                        nCol = lstOption.NbrColumn;
                                        table = Doc.Tables.Add(Doc.ActiveWindow.Selection.Range, (int)Math.Ceiling((double)cnt / nCol), nCol, Missing.Value, Missing.Value);
                                    }

                                    foreach (FusionRepeaterViewModel vmd in rdatas)
                                    {
                                        // The loader holds one item's data while that item's bloc
                                        // is inserted and releases it afterwards.
                                        FieldLoader.SetRepeaterData(vmd);

                                        // insert bloc
                                        if (useTable)
                                        {
                                            // Items fill the table row by row: with 3 columns,
                                            // index 4 goes to row 4/3+1 = 2 and column 4%3+1 = 2.
                                            Microsoft.Office.Interop.Word.Cell cell = table.Cell(nIndex / nCol + 1, nIndex % nCol + 1);
                                            nIndex++;
                                            cell.Range.Select();
                                            SetBloc(lstOption.BlocTag);
                                        }
                                        else
                                        {
                                            // The separator goes before every item but the first;
                                            // the selection is then collapsed after it, so the
                                            // bloc follows the separator.
                                            if (!noFirst && !string.IsNullOrEmpty(addP))
                                            {
                                                Range adP = Doc.ActiveWindow.Selection.Range;
                                                adP.Text = addP;
                                                object idxE = adP.End;
                                                adP = Doc.Range(ref idxE, ref idxE);
                                                adP.Select();
                                            }
                                            else noFirst = false;
                                            SetBloc(lstOption.BlocTag);
                                        }

                                        FieldLoader.UnsetRepeaterData(vmd);

                                        // Field and accord values are reloaded after each item; a
                                        // nested FusionFile inside SetBloc may have refilled the
                                        // field set with the codes of the inserted range.
                                        if (m_FieldsToLoad.Any())
                                        {
                                            FieldLoader.LoadFields(m_FieldsToLoad);
                                        }

                                        if (m_AccordsToLoad.Count > 0)
                                        {
                                            FieldLoader.LoadAccords(m_AccordsToLoad);
                                        }
                                    }
                                }
                                else
                                {
                                    // A repeater with no items leaves no trace of its field.
                                    myField.Delete();
                                }
                            }
                        }
                        #endregion
                        #region process NEXT

                        else if (FieldText.StartsWith("NEXT"))
                        {
                            // goto next field - will be able to access following fields

                            myField.Select();
                            // The NEXT field is removed first so that the range merged again does
                            // not meet it a second time.
                            Doc.ActiveWindow.Selection.Text = "";

                            // Without DoNext the field is just removed and merging continues with
                            // the following fields.
                            if (DoNext != null)
                            {
                                DoNext();
                                // The whole range is scanned, loaded and merged again with the
                                // next record, so this loop ends because the nested call has
                                // handled the rest of the range.
                                FusionRange(range);
                                return;
                            }
                        }
                        #endregion

                        // A choice question with exactly one answer applies it to the loader and
                        // reloads every field key the loader holds, so later MERGEFIELD codes get
                        // that choice's values; several choices are left to FusionRangeQuestions.
                        if (FieldText.StartsWith("JASK "))
                        {
                            QuestionViewModel question;
                            if (FieldLoader.Questions.TryGetValue(FieldText.ToUpper(), out question))
                            {
                                // valid answer if not empty and not multiple if choice
                                if (!string.IsNullOrEmpty(question.Answer))
                                {
                                    // Splitting on each newline character with empty entries
                                    // removed turns "A\r\nB" into the two answers A and B.
                                    var answers = question.Answer.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                                    if (question.Type == QuestionType.Choice)
                                    {
                                        if (answers.Length == 1)
                                        {
                                            // load fields
                                            FieldLoader.ApplyChoiceAnswer(answers[0]);

                                            var keys = FieldLoader.Fields.Select(x => x.Key).Distinct();
                                            if (keys.Any())
                                            {
                                                FieldLoader.LoadFields(keys);
                                            }

                                            if (m_AccordsToLoad.Count > 0)
                                            {
                                                FieldLoader.LoadAccords(m_AccordsToLoad);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Cancellation stops the whole pass; any other error on this field is
                        // ignored.
                        throw ex;
                    }
                    catch 
                    {
                    }
                } // end For Each Field

                // Update fields
                range.Fields.Update();
            }
            catch (OperationCanceledException ex)
            {
                throw ex;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts the answers of the loaded questions in place of their JASK fields (after
        /// FusionRangeFields, which applies single choice answers to the fields). A choice answer
        /// with a bloc tag inserts the bloc once for each chosen object, separated by the
        /// question's separator (a new line by default); a choice without a bloc shows no text; a
        /// general answer is written as text. A question left without an answer is marked red, or
        /// removed with removeUnanswered.
        /// </summary>
        private void FusionRangeQuestions(Range range, bool removeUnanswered)
        {
            try
            {
                foreach (Field myField in range.Fields)
                {
                    try
                    {
                        String FieldText = myField.Code.Text.TrimStart();
                        if (!FieldText.StartsWith("JASK "))
                            continue;

                        QuestionViewModel question;
                        // A question counts as unanswered when it was not loaded, is null, or has
                        // an empty answer.
                        if (!FieldLoader.Questions.TryGetValue(FieldText.ToUpper(), out question) || question == null || string.IsNullOrEmpty(question.Answer))
                        {
                            // Both calls in this class pass false, so unanswered questions are
                            // highlighted red unless only blocs are merged.
                            if (removeUnanswered)
                                myField.Delete();
                            else if (!OptMergeBlocOnly)
                                myField.Result.HighlightColorIndex = WdColorIndex.wdRed;
                            continue;
                        }

                        JDAskOption askOption = new JDAskOption(FieldText);
                        // With OptMergeBlocOnly, a question without a bloc tag is left as it is.
                        if (OptMergeBlocOnly && string.IsNullOrEmpty(askOption.BlocTag))
                            continue;

                        myField.Select();
                        Range rangeField = Doc.ActiveWindow.Selection.Range;
                        if (question.Type == QuestionType.Choice)
                        {
                            // The field is cleared first, so a choice with no bloc tag leaves no
                            // text at all.
                            rangeField.Text = "";
                            if (string.IsNullOrEmpty(askOption.BlocTag))
                                continue;

                            var answers = question.Answer.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                            // A null separator becomes a new line, while an empty separator places
                            // the blocs right after each other.
                            string separator = askOption.MultipleSeparator ?? Environment.NewLine;
                            bool first = true;
                            foreach (string answer in answers)
                            {
                                if (!first && !string.IsNullOrEmpty(separator))
                                {
                                    Range adP = Doc.ActiveWindow.Selection.Range;
                                    adP.Text = separator;
                                    // Collapsing the selection after the separator puts the next
                                    // bloc behind it.
                                    Doc.Range(adP.End, adP.End).Select();
                                }
                                first = false;
                                // Each answer is applied before its bloc is inserted, so the
                                // bloc's fields see that choice.
                                FieldLoader.ApplyChoiceAnswer(answer);
                                SetBloc(askOption.BlocTag);
                            }
                        }
                        else
                        {
                            rangeField.Text = question.Answer;
                            // Only answers containing a closing tag marker go through the format
                            // pass.
                            if (question.Answer.Contains("</"))
                                ProcessFormatTags(rangeField);
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        throw ex;
                    }
                    catch
                    {
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                throw ex;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empties the field, question and repeater sets before each pass; accord pairs and the
        /// answer cache are kept.
        /// </summary>
        void ClearCodesToLoad()
        {
            m_FieldsToLoad.Clear();
            m_QuestionsToLoad.Clear();
            m_RepeatersToLoad.Clear();
        }

        /// <summary>
        /// Gives every loaded question an answer: a cached answer for the same question text when
        /// there is one, otherwise the callback's answer, which is then cached.
        /// </summary>
        void ProcessQuestions()
        {
            // Process result for loaded questions
            Dictionary<string, QuestionViewModel> questions = FieldLoader.Questions;

            if (questions.Count > 0)
            {
                foreach (var vmd in questions.Values)
                {
                    string ans;
                    if (m_AnsweredQuestions.TryGetValue(vmd.Question, out ans))
                    {
                        vmd.Answer = ans;
                        continue;
                    }
                    else
                    {
                        // Without a callback, an uncached question keeps whatever answer the
                        // loader gave it.
                        if (OnAnswerQuestion != null)
                        {
                            vmd.Answer = OnAnswerQuestion(vmd);
                            m_AnsweredQuestions[vmd.Question] = vmd.Answer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the collected codes to the loader; empty sets trigger no load call.
        /// </summary>
        void LoadFields()
        {
            if (m_FieldsToLoad.Count > 0)
            {
                FieldLoader.LoadFields(m_FieldsToLoad);
                // The same MERGEFIELD codes are loaded as blocs too, so one code can stand for
                // either a value or a bloc; SetField tries the bloc first.
                FieldLoader.LoadBlocs(m_FieldsToLoad);
            }
            if (m_AccordsToLoad.Count > 0)
            {
                FieldLoader.LoadAccords(m_AccordsToLoad);
            }
            if (m_RepeatersToLoad.Count > 0)
            {
                FieldLoader.LoadFusionRepeaters(m_RepeatersToLoad);
            }
        }

        /// <summary>
        /// Loads the collected JASK questions, if any, into FieldLoader.Questions for
        /// ProcessQuestions.
        /// </summary>
        void LoadQuestions()
        {
            if (m_QuestionsToLoad.Count > 0)
            {
                FieldLoader.LoadQuestions(m_QuestionsToLoad);
            }
        }

        /// <summary>
        /// this will completeley process blocs / generic queries and put them in the model directory
        /// </summary>
        void DownloadBlocs()
        {
            // Blocs come from LoadFields, so this has to run after it; an empty bloc list
            // downloads nothing.
            var blocs = FieldLoader.Blocs.Values;
            if (blocs.Count > 0)
            {
                // Each file named by the blocs is fetched into ModelBasePath, where FusionFile
                // later looks for it.
                IEnumerable<string> filenames = ATDocGenerator.ParseBlocFiles(blocs);
                foreach (string filename in filenames)
                {
                    ATDocGenerator.DownloadBloc(Api, ModelBasePath, filename, false);
                }
            }
        }

        /// <summary>
        /// Looks the accord up by the code and the field's current result joined with a space, e.g.
        /// code ACCORD X with result le gives the key ACCORD X le; with no match the field stays as
        /// it is.
        /// </summary>
        public void SetAccord(Field field, string Tag)
        {
            string value;
            if (FieldLoader.Accords.TryGetValue(Tag + " " + field.Result.Text, out value))
            {
                WdColorIndex bg = WdColorIndex.wdAuto;
                field.Select();
                
                Range rangeField = Doc.ActiveWindow.Selection.Range;
                // Setting the text of the selected range replaces the whole field, code and result
                // alike.
                rangeField.Text = value;

                if ((int)bg != 0) rangeField.Font.ColorIndex = bg;
            }
        }

        /// <summary>
        /// Replaces one MERGEFIELD, preferring the override callback, then a loaded bloc, then a
        /// loaded value. The loader is not consulted when the override returns a replacer. A field
        /// with none of these is highlighted red unless only blocs are merged.
        /// </summary>
        public void SetField(Field field, string tag)
        {
            ReplaceRangeFunc fieldOverrider = null;
            ContentBaseViewModel bloc = null;
            string value = null;

            JDFieldOption jdTag = new JDFieldOption(tag);
            if (OnOverrideField != null)
            {
                // The override receives the tag parsed out of the code by JDFieldOption, not the
                // full code text.
                fieldOverrider = OnOverrideField(jdTag.Tag);
            }
            if (fieldOverrider == null)
            {
                // Blocs win over values when both are stored under the same upper-cased code.
                if (!FieldLoader.Blocs.TryGetValue(tag.ToUpper(), out bloc))
                {
                    FieldLoader.Fields.TryGetValue(tag.ToUpper(), out value);
                }
            }

            if (fieldOverrider != null || bloc != null || value != null)
            {
                bool process = false;
                field.Select();
                
                Range rangeField = Doc.ActiveWindow.Selection.Range;
                if (fieldOverrider != null)
                {
                    fieldOverrider(rangeField);
                }
                else if (bloc != null)
                {
                    SetBloc(bloc);
                }
                else
                {
                    // With OptMergeBlocOnly a plain value is skipped and the field stays as it is.
                    if (!OptMergeBlocOnly)
                    {
                        rangeField.Text = value;
                        if (IsPreview) rangeField.HighlightColorIndex = WdColorIndex.wdGray25;

                        // Only values containing a closing tag marker, e.g. <b>x</b>, are sent
                        // through the format pass.
                        process = value.Contains("</");
                    }
                }

                if (process) ProcessFormatTags(rangeField);
            }
            else
            {
                if (!OptMergeBlocOnly)
                {
                    field.Select();
                    
                    Range rangeField = Doc.ActiveWindow.Selection.Range;
                    rangeField.HighlightColorIndex = WdColorIndex.wdRed;
                }
            }
        }

        /// <summary>
        /// Adds the MERGEFIELD prefix so the tag matches the loader's bloc keys, then looks it up
        /// upper-cased; an unknown bloc inserts nothing.
        /// </summary>
        public void SetBloc(string blocTag)
        {
            if (!blocTag.StartsWith("MERGEFIELD ", StringComparison.InvariantCultureIgnoreCase))
            {
                blocTag = "MERGEFIELD " + blocTag;
            }

            ContentBaseViewModel bloc;
            if (FieldLoader.Blocs.TryGetValue(blocTag.ToUpper(), out bloc))
            {
                SetBloc(bloc);
            }
        }

        /// <summary>
        /// Inserts a bloc at the current selection according to its type: chains and groups insert
        /// their parts in order, document, paper and template blocs insert a file, and text blocs
        /// insert merged text. Other types insert nothing.
        /// </summary>
        public void SetBloc(ContentBaseViewModel bloc)
        {
            switch (bloc.ElemType)
            {
                case ContentType.Chain:
                    FusionChainDoc((ContentChainViewModel)bloc);
                    break;
                case ContentType.Doc:
                    FusionContentDoc((ContentDocViewModel)bloc);
                    break;
                case ContentType.Group:
                    FusionGroupDoc((ContentGroupViewModel)bloc);
                    break;
                case ContentType.Paper:
                    FusionPaperDoc((ContentPaperViewModel)bloc);
                    break;
                case ContentType.Template:
                    FusionTemplateDoc((ContentTemplateViewModel)bloc);
                    break;
                case ContentType.Text:
                    FusionTextDoc((ContentTextViewModel)bloc);
                    break;
            }
        }

        /// <summary>
        /// A chain with no parts inserts nothing; each part goes in at the selection left by the
        /// one before it.
        /// </summary>
        void FusionChainDoc(ContentChainViewModel bloc)
        {
            if (bloc.Parts != null)
            {
                foreach (ContentBaseViewModel pbloc in bloc.Parts)
                {
                    SetBloc(pbloc);
                }
            }
        }
        
        void FusionContentDoc(ContentDocViewModel bloc)
        {
            FusionFile(bloc.Path);
        }
        
        /// <summary>
        /// Handled the same way as a chain: parts are inserted in order and missing parts insert
        /// nothing.
        /// </summary>
        void FusionGroupDoc(ContentGroupViewModel bloc)
        {
            if (bloc.Parts != null)
            {
                foreach (ContentBaseViewModel pbloc in bloc.Parts)
                {
                    SetBloc(pbloc);
                }
            }
        }
        
        void FusionPaperDoc(ContentPaperViewModel bloc)
        {
            FusionFile(bloc.Path);
        }
        
        void FusionTemplateDoc(ContentTemplateViewModel bloc)
        {
            FusionFile(bloc.Path);
        }
        
        void FusionTextDoc(ContentTextViewModel bloc)
        {
            FusionFlowDocument(bloc);
        }

        /// <summary>
        /// Inserts a bloc file from ModelBasePath at the selection and runs a full nested pass on
        /// the inserted content, leaving the cursor at its end. Errors during insertion or merging
        /// are swallowed.
        /// </summary>
        public void FusionFile(String file)
        {
            String sTemplatePath = System.IO.Path.Combine(ModelBasePath, file);
            if(System.IO.File.Exists(sTemplatePath))
            {
                try
                { 
                    // The start is taken before inserting so that the inserted content's range can
                    // be rebuilt afterwards.
                    int nStart = Doc.ActiveWindow.Selection.Range.Start;

			        Doc.ActiveWindow.Selection.InsertFile(sTemplatePath);
			        // The character just before the selection's end is deleted after the insert.
			        Doc.ActiveWindow.Selection.Start = Doc.ActiveWindow.Selection.End-1;
			        Doc.ActiveWindow.Selection.Delete();

                    // newContract covers the inserted content; Word moves its end as merging adds
                    // or removes text inside it, so it still marks the content's end afterwards.
                    Range newContract = Doc.Range(nStart, Doc.ActiveWindow.Selection.End+1);
                    Range rangeFieldsReplacement = Doc.Range(nStart, Doc.ActiveWindow.Selection.Start);

                    // The nested pass clears and reloads the shared code sets for the fields found
                    // in the inserted content.
                    FusionRange(rangeFieldsReplacement);

                    // The cursor goes just before the end of the merged content, so the next
                    // insertion follows it.
                    Range rngFinBloc = Doc.Range(newContract.End - 1, newContract.End - 1);
                    rngFinBloc.Select();
                }
                catch
                {
                }
            }
            else
            {
                // When the file is missing, the current selection is marked red instead.
                Doc.ActiveWindow.Selection.Range.HighlightColorIndex = WdColorIndex.wdRed;
            }
        }

        /// <summary>
        /// Writes a text bloc at the selection. The text comes from the preview callback when set
        /// and the bloc asks for confirmation, otherwise from the loader's merge, or unchanged with
        /// OptMergeBlocOnly.
        /// </summary>
        void FusionFlowDocument(ContentTextViewModel contentText)
        {
            Range oRange = Doc.ActiveWindow.Selection.Range;

            string text;
            if (OnPreviewContentText != null && !contentText.NoConfirmation)
            {
                text = OnPreviewContentText(contentText);
            }
            else if (!OptMergeBlocOnly)
            {
                text = FieldLoader.FusionFlowDocument(contentText.Text);
            }
            else
            {
                text = contentText.Text;
            }

            // The text is converted from XAML to tagged text, and the tags are then turned into
            // formatting.
            oRange.Text = XamlToJEWConverter.ConvertXamlToJEW(text);

            ProcessFormatTags(oRange);

            // The selection is collapsed after the inserted text so the next bloc follows it.
            Doc.ActiveWindow.Selection.Start = oRange.End;
            Doc.ActiveWindow.Selection.End = oRange.End;
        }
        
        /// <summary>
        /// Works on the whole document: when hidden, a wildcard replace-all deletes each tagged
        /// section together with its content; when visible, only the opening &lt;Tag&gt; and
        /// closing &lt;/Tag&gt; markers are removed and the content stays.
        /// </summary>
        public void ProcessSectionTag(string Tag, bool Visible)
        {
            object missing = Type.Missing;
            Find find = Doc.Range().Find;
            if (!Visible)
            {
                find.ClearFormatting();
                find.Replacement.Text = "";

                find.MatchWildcards = true;

                String sTag = String.Format("\\<({0})>(*)<\\1\\>", Tag);

                find.Execute(sTag, missing, missing, true, missing, missing, missing,
                          missing, missing, missing, WdReplace.wdReplaceAll,
                          missing, missing, missing, missing);
            }
            else
            {
                find.ClearFormatting();
                find.Replacement.Text = "";

                find.MatchWildcards = false;

                String sTag = String.Format("<{0}>", Tag);

                find.Execute(sTag, missing, missing, false, missing, missing, missing,
                          missing, missing, missing, WdReplace.wdReplaceAll,
                          missing, missing, missing, missing);

                sTag = String.Format("</{0}>", Tag);

                find.Execute(sTag, missing, missing, false, missing, missing, missing,
                          missing, missing, missing, WdReplace.wdReplaceAll,
                          missing, missing, missing, missing);
            }
        }

        /// <summary>
        /// Applies one format tag to a range: each tagged span has its tags stripped and the tag's
        /// formatting given to its content, all in one wildcard replace-all.
        /// </summary>
        protected void ProcessFormat(Range range, FormatTags format)
        {
            object missing = Type.Missing;
            Find find = range.Find;
            find.ClearFormatting();
            find.MatchWildcards = true;

            String sTag = "";
            find.Replacement.ClearFormatting();
            // \2 keeps only the content between the tags, and that content receives the
            // replacement formatting.
            find.Replacement.Text = @"\2";

            switch (format)
            {
                case FormatTags.Bold:
                    // Both b and g open bold, in either case; FormatValue writes b.
                    sTag = "[BbGg]";
                    find.Replacement.Font.Bold = 1;
                    break;

                case FormatTags.NotBold:
                    sTag = "[BbGg]0";
                    find.Replacement.Font.Bold = 0;
                    break;

                case FormatTags.Italic:
                    sTag = "[Ii]";
                    find.Replacement.Font.Italic = 1;
                    break;

                case FormatTags.NotItalic:
                    sTag = "[Ii]0";
                    find.Replacement.Font.Italic = 0;
                    break;

                case FormatTags.Underline:
                    // Both s and u open underline, in either case.
                    sTag = "[SsUu]";
                    find.Replacement.Font.Underline = WdUnderline.wdUnderlineSingle;
                    break;

                case FormatTags.NotUnderline:
                    sTag = "[SsUu]0";
                    find.Replacement.Font.Underline = WdUnderline.wdUnderlineNone;
                    break;

                case FormatTags.Subscript_Fr:
                    sTag = "[Ii][Nn]";
                    find.Replacement.Font.Subscript = 1;
                    break;

                case FormatTags.Subscript_En:
                    sTag = "[Ss][Bb]";
                    find.Replacement.Font.Subscript = 1;
                    break;

                case FormatTags.Superscript_Fr:
                    sTag = "[Ee][Xx]";
                    find.Replacement.Font.Superscript = 1;
                    break;

                case FormatTags.Superscript_En:
                    sTag = "[Ss][Uu]";
                    find.Replacement.Font.Superscript = 1;
                    break;

                case FormatTags.Indent0:
                    sTag = "[Ll][Ii]0";
                    find.Replacement.ParagraphFormat.LeftIndent = 0;
                    find.Replacement.ParagraphFormat.FirstLineIndent = 0;
                    break;

                case FormatTags.Indent10:
                    sTag = "[Ll][Ii]10";
                    // Indents are in points; both indent tags also reset the first-line indent to
                    // zero.
                    find.Replacement.ParagraphFormat.LeftIndent = 10;
                    find.Replacement.ParagraphFormat.FirstLineIndent = 0;
                    break;

                case FormatTags.ColRed_Fr:
                    sTag = "[Cc][Rr][Oo][Uu][Gg][Ee]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdRed;
                    break;

                case FormatTags.ColRed_En:
                    sTag = "[Cc][Rr][Ee][Dd]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdRed;
                    break;

                case FormatTags.ColDarkRed_Fr:
                    // crougef is not caught by the crouge pattern, because the pattern requires
                    // the > right after the tag; cred and credd are kept apart the same way.
                    sTag = "[Cc][Rr][Oo][Uu][Gg][Ee][Ff]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdDarkRed;
                    break;

                case FormatTags.ColDarkRed_En:
                    sTag = "[Cc][Rr][Ee][Dd][Dd]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdDarkRed;
                    break;

                case FormatTags.ColPink_Fr:
                    sTag = "[Cc][Rr][Oo][Ss][Ee]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdPink;
                    break;

                case FormatTags.ColPink_En:
                    sTag = "[Cc][Pp][Ii][Nn][Kk]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdPink;
                    break;

                case FormatTags.ColBlue_Fr:
                    sTag = "[Cc][Bb][Ll][Ee][Uu]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdBlue;
                    break;

                case FormatTags.ColBlue_En:
                    sTag = "[Cc][Bb][Ll][Uu][Ee]";
                    find.Replacement.Font.ColorIndex = WdColorIndex.wdBlue;
                    break;

                case FormatTags.Preview:
                    sTag = "[Pp][Vv]";
                    // Sets the application-wide default highlight color to gray 25%, which the
                    // replacement highlight then uses.
                    range.Application.Options.DefaultHighlightColorIndex = WdColorIndex.wdGray25;
                    find.Replacement.Highlight = 1;
                    break;

                case FormatTags.AlignLeft:
                    sTag = "[Aa][Ll]";
                    find.Replacement.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
                    break;

                case FormatTags.AlignRight:
                    sTag = "[Aa][Rr]";
                    find.Replacement.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    break;

                case FormatTags.AlignCenter:
                    sTag = "[Aa][Cc]";
                    find.Replacement.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                    break;

                case FormatTags.AlignJustify:
                    sTag = "[Aa][Jj]";
                    find.Replacement.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                    break;
            }

            if (!String.IsNullOrEmpty(sTag))
            {
                // For Bold the pattern reads \<([BbGg]\>)(*)\</\1: group 1 captures "b>", so
                // "<b>Hi</b>" matches and is replaced by a bold "Hi".
                sTag = String.Format(@"\<({0}\>)(*)\</\1", sTag);

                find.Execute(sTag, missing, missing, true, missing, missing, missing,
                          missing, missing, missing, WdReplace.wdReplaceAll,
                          missing, missing, missing, missing);
            }
        }

        /// <summary>
        /// Wraps a value in the tag that ProcessFormat recognises for the format; a format with no
        /// tag returns the value unchanged.
        /// </summary>
        public static String FormatValue(String value, FormatTags format)
        {
            String sTag = String.Empty;

            switch (format)
            {
                case FormatTags.Bold:
                    sTag = "b";
                    break;
                case FormatTags.NotBold:
                    sTag = "b0";
                    break;
                case FormatTags.Italic:
                    sTag = "i";
                    break;
                case FormatTags.NotItalic:
                    sTag = "i0";
                    break;
                case FormatTags.Underline:
                    sTag = "u";
                    break;
                case FormatTags.NotUnderline:
                    sTag = "u0";
                    break;
                case FormatTags.Subscript_Fr:
                    sTag = "in";
                    break;
                case FormatTags.Subscript_En:
                    sTag = "sb";
                    break;
                case FormatTags.Superscript_Fr:
                    sTag = "ex";
                    break;
                case FormatTags.Superscript_En:
                    sTag = "su";
                    break;
                case FormatTags.Indent0:
                    sTag = "li0";
                    break;
                case FormatTags.Indent10:
                    sTag = "li10";
                    break;
                case FormatTags.ColRed_Fr:
                    sTag = "crouge";
                    break;
                case FormatTags.ColRed_En:
                    sTag = "cred";
                    break;
                case FormatTags.ColDarkRed_Fr:
                    sTag = "crougef";
                    break;
                case FormatTags.ColDarkRed_En:
                    sTag = "credd";
                    break;
                case FormatTags.ColPink_Fr:
                    sTag = "crose";
                    break;
                case FormatTags.ColPink_En:
                    sTag = "cpink";
                    break;
                case FormatTags.ColBlue_Fr:
                    sTag = "cbleu";
                    break;
                case FormatTags.ColBlue_En:
                    sTag = "cblue";
                    break;
                case FormatTags.Preview:
                    sTag = "pv";
                    break;
                case FormatTags.AlignLeft:
                    sTag = "al";
                    break;
                case FormatTags.AlignRight:
                    sTag = "ar";
                    break;
                case FormatTags.AlignCenter:
                    sTag = "ac";
                    break;
                case FormatTags.AlignJustify:
                    sTag = "aj";
                    break;
            }

            // e.g. Bold with "Hi" gives "<b>Hi</b>".
            if (!string.IsNullOrEmpty(sTag)) return string.Format("<{0}>{1}</{0}>", sTag, value);
            else return value;
        }

        /// <summary>
        /// Runs one replace pass per FormatTags member over the range, in declared order; each pass
        /// strips only its own tag pair, so nested tags are each handled by their own pass.
        /// </summary>
        public void ProcessFormatTags(Range range)
        {
            foreach (FormatTags fmt in Enum.GetValues(typeof(FormatTags)).Cast<FormatTags>())
            {
                ProcessFormat(range, fmt);
            }
        }
    }
}
