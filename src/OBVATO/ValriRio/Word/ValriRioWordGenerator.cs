/*
 * Merges data into a Word document through COM interop. FusionDocument hands each story range that
 * ValriRioWordTools.ForEachStoryRange yields to FusionRange, which reads MERGEFIELD, ACCORD, JASK,
 * JLST and NEXT field codes. Each field's value comes from the ReplaceWith overrides first and
 * from the field loader otherwise. A value can be a string, a formatter, a range callback or a
 * content bloc, and blocs are inserted at the Word selection and merged in turn. Brace tags inside
 * strings and FlowDocuments are expanded by FusionText and FusionFlowDocument, and inline markup
 * such as <b>…</b> becomes Word formatting through wildcard find/replace in ProcessFormatTags.
 * Almost every write selects a field and then writes through the active window's selection, so the
 * caller must supply a document that has an active window, and the select-then-write order
 * matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Office.Interop.Word;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Fields;

using OBVATO.Core.Utils;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.ValriRio.Word;
using System.Xml.Serialization;
using System.Windows.Documents;

namespace OBVATO.ValriRio.Word
{
    using Word = Microsoft.Office.Interop.Word;

    public partial class ValriRioWordGenerator
    {
        /// <summary>
        /// Passed to the context check, the TextAccord engine, every WordFusionHelper and the model
        /// path lookup.
        /// </summary>
        Context m_Context;
        /// <summary>
        /// Stays null when the loader-only constructor is used; the merge, format and preview
        /// methods all dereference it.
        /// </summary>
        Microsoft.Office.Interop.Word.Document m_Doc;

        IFieldLoader m_FieldLoader;
        /// <summary>
        /// Created lazily by the AccordTo getter, so it is never read directly elsewhere.
        /// </summary>
        TextAccord m_AccordTo;
        bool m_IsPreview = false;
        bool m_OptDisableAccord = false;
        bool m_OptMergeBlocOnly = false;
        /// <summary>
        /// Cached result of the model path lookup; it is resolved again while it is null or empty.
        /// </summary>
        string m_ModelBasePath;

        /// <summary>
        /// Per-tag overrides, matched ignoring case with the invariant culture. Values may be
        /// strings, ReplaceRangeFunc, ContentBase or IFieldFormatter, and FusionField dispatches on
        /// that runtime type.
        /// </summary>
        Dictionary<string, object> m_replaceWith = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Cleared at the start of every FusionRange call, including the recursive call made after
        /// NEXT. It tracks the spans produced by merged MERGEFIELDs so that a field met again
        /// inside its own output is not merged a second time.
        /// </summary>
        WordCircularFieldChecker m_CircularRef = new WordCircularFieldChecker();
        /// <summary>
        /// Answers keyed by question text, ignoring case. It lives as long as the generator, so a
        /// kept answer is reused across story ranges and across NEXT records.
        /// </summary>
        Dictionary<string, IJDFieldQuestion> m_QuestionAndAnswer = new Dictionary<string, IJDFieldQuestion>(StringComparer.OrdinalIgnoreCase);

        public ValriRioWordGenerator(Microsoft.Office.Interop.Word.Document doc, IFieldLoader loader, Context context)
        {
            // The context is checked before any field is stored, so a rejected context leaves no
            // half-built generator.
            ValriRioWordHelper.CheckDocGeneratorContext(context);
            this.m_Doc = doc;
            this.m_FieldLoader = loader;
            this.m_Context = context;
        }

        public ValriRioWordGenerator(IFieldLoader loader, Context context)
        {
            // With this constructor Doc stays null, so only the text-level helpers that do not
            // reach Doc (FusionText, GetReplaceWith) can be used.
            ValriRioWordHelper.CheckDocGeneratorContext(context);
            this.m_FieldLoader = loader;
            this.m_Context = context;
        }

        /// <summary>
        /// Permet de définir des valeurs spécifiques pour un tag.
        /// Nomalment, les valeurs sont chargée depuis le Field Loader.
        /// </summary>
        public Dictionary<string, object> ReplaceWith
        {
            get
            {
                // Returns the live dictionary: entries added here bypass the typed
                // SetTagReplacement overloads and may hold any object, which FusionField then
                // ignores if the type is not one it dispatches on.
                return m_replaceWith;
            }
        }

        public IFieldLoader FieldLoader
        {
            get
            {
                return m_FieldLoader;
            }
        }

        /// <summary>
        /// Moteur d'alignement de textes
        /// </summary>
        public TextAccord AccordTo
        {
            get
            {
                // Built on first use with the generator's context; assigning null through the
                // setter makes the next read build a fresh engine.
                if (m_AccordTo is null)
                    m_AccordTo = new TextAccord(m_Context);

                return m_AccordTo;
            }
            set
            {
                if (m_AccordTo != value)
                {
                    m_AccordTo = value;
                }
            }
        }

        /// <summary>
        /// When true, string values written by FusionField are highlighted in 25% gray.
        /// </summary>
        public bool IsPreview
        {
            get
            {
                return m_IsPreview;
            }
            set
            {
                if (m_IsPreview != value)
                {
                    m_IsPreview = value;
                }
            }
        }

        public Microsoft.Office.Interop.Word.Document Doc
        {
            get
            {
                return m_Doc;
            }
        }

        #region OPTIONS
        /// <summary>
        /// When true, ACCORD fields are replaced by their current result text unchanged instead of
        /// being put in agreement.
        /// </summary>
        public bool OptDisableAccord
        {
            get { return m_OptDisableAccord; }
            set
            {
                m_OptDisableAccord = value;
            }
        }

        /// <summary>
        /// When true, only blocs (ContentBase values) and ReplaceRangeFunc callbacks are merged;
        /// strings, formatters, ACCORD, JASK and JLST fields are left as they are.
        /// </summary>
        public bool OptMergeBlocOnly
        {
            get { return m_OptMergeBlocOnly; }
            set
            {
                m_OptMergeBlocOnly = value;
            }
        }
        #endregion

        /// <summary>
        /// Remplace un tag et sa valeur.
        /// </summary>
        /// <param name="Tag">Tag ...</param>
        /// <param name="Value"></param>
        /// Normalement le tag et sa valeur
        /// sont chargée depuis le Field Loader.
        /// Mais il peut avoir des cas particuliers pour lesquels vous souhaitez
        /// forcer l'intégration d'une valeur.
        public void SetTagReplacement(string Tag, string Value)
        {
            // The key must equal the tag that JDFieldOption parses out of the field code (case
            // ignored), because GetReplaceWith looks up tag.Tag. A null value counts as absent, so
            // the loader value is used instead.
            m_replaceWith[Tag] = Value;
        }
        /// <summary>
        /// Remplace un tag et sa valeur.
        /// </summary>
        /// <param name="Tag">Tag ...</param>
        /// <param name="Value"></param>
        /// Normalement le tag et sa valeur
        /// sont chargée depuis le Field Loader.
        /// Mais il peut avoir des cas particuliers pour lesquels vous souhaitez
        /// forcer l'intégration d'une valeur.
        public void SetTagReplacement(string Tag, ReplaceRangeFunc Value)
        {
            // A callback value is invoked by FusionField with the selected field range; it writes
            // the range itself and returns whether markup tags must then be processed.
            m_replaceWith[Tag] = Value;
        }
        /// <summary>
        /// Remplace un tag et sa valeur.
        /// </summary>
        /// <param name="Tag">Tag ...</param>
        /// <param name="Value"></param>
        /// Normalement le tag et sa valeur
        /// sont chargée depuis le Field Loader.
        /// Mais il peut avoir des cas particuliers pour lesquels vous souhaitez
        /// forcer l'intégration d'une valeur.
        public void SetTagReplacement(string Tag, ContentBase Value)
        {
            // A bloc value is inserted through FusionElem at the place of the field, even when
            // OptMergeBlocOnly is set.
            m_replaceWith[Tag] = Value;
        }
        public void SetTagReplacement(string Tag, IFieldFormatter Value)
        {
            // A formatter value is asked for its text with the parsed field option, and that text
            // is written without markup processing.
            m_replaceWith[Tag] = Value;
        }

        /// <summary>
        /// Retourne la valeur d'un tag en fonction du loader.
        /// </summary>
        /// <param name="Tag"></param>
        public object GetReplaceWith(string tag)
        {
            // The plain tag string is parsed as a field code by JDFieldOption before the lookup.
            return GetReplaceWith(new JDFieldOption(tag));
        }

        public object GetReplaceWith(JDFieldOption tag)
        {
            object r = null;
            // Only the parsed Tag is used as the key, so options in the field code do not change
            // which override is found; a stored null falls through to the loader.
            if (!m_replaceWith.TryGetValue(tag.Tag, out r) || (r == null))
            {
                r = FieldLoader.GetValue(tag);
            }
            return r;
        }

        ///////////////////////////////////////////////////////////////
        /// <summary>
        /// Call this function to merge all fields.
        /// </summary>
        public void FusionDocument()
        {
            // The method logger wraps the whole merge, including the view reset below.
            using (LoggerHelper.CreateMethodLogger(Log, "FusionDocument"))
            {
                // Every field of each story range is merged before the view is touched.
                ValriRioWordTools.ForEachStoryRange(m_Doc, FusionRange);

                // The view reset can fail, for instance when the window state does not allow it;
                // the failure is logged and the merged content is kept.
                try
                {
                    m_Doc.ActiveWindow.View.SplitSpecial = Word.WdSpecialPane.wdPaneNone;
                    m_Doc.ActiveWindow.View.Type = Word.WdViewType.wdPrintView;

                    // Selecting the main story and collapsing to its end leaves the cursor after
                    // the text rather than on the last inserted bloc.
                    m_Doc.StoryRanges[Word.WdStoryType.wdMainTextStory].Select();
                    object what = Word.WdCollapseDirection.wdCollapseEnd;
                    m_Doc.ActiveWindow.Selection.Collapse(ref what);
                    // Refreshes the fields that are still in the document once the merge has
                    // replaced the others.
                    m_Doc.Fields.Update();
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex, Logger.Level.METHOD_ERROR);
                }
            }
        }

        /// <summary>
        /// Merges the fields of one range in document order: MERGEFIELD values and blocs (a field
        /// met again inside the bloc it inserts is marked red instead of being merged again),
        /// ACCORD agreement, JASK questions, JLST lists and NEXT records. A bloc inserted by a
        /// field is merged as the enumeration reaches its fields.
        /// </summary>
        public void FusionRange(Range range)
        {
            try
            {
                // The checker is reset per range, so spans recorded in one story never block
                // fields in another.
                m_CircularRef.Clear();

                foreach (Field field in range.Fields)
                {
                    try
                    {
                        Range rngFieldCode = field.Code;
                        int nFieldCodeStart = rngFieldCode.Start;
                        // StoryLength is read before and after the merge; the difference is the
                        // number of characters the field's value added or removed.
                        int nFieldCodeLength = rngFieldCode.StoryLength;
                        // Positions the checker at this field so it can tell whether the field
                        // lies inside an earlier field's output.
                        m_CircularRef.MoveTo(nFieldCodeStart);

                        // Field codes usually start with a space, hence the trim; the keyword
                        // tests that follow are case-sensitive.
                        String fieldText = rngFieldCode.Text.TrimStart();
                        if (fieldText.StartsWith("MERGEFIELD "))
                        {
                            // The span end takes the later of the result end and the code end, so
                            // both shown and hidden field text are covered.
                            Int32 fieldEnd = Math.Max(field.Result.End, rngFieldCode.End);
                            if (m_CircularRef.CanMerge(fieldText))
                            {
                                FusionField(field, new JDFieldOption(fieldText));

                                // The story length change moves the end of what this field
                                // inserted, as in the web generator.
                                int nFieldCodeEndNow = rngFieldCode.StoryLength;
                                // Worked example: code start 100, story length 5000 before,
                                // fieldEnd 120, length 5300 after. The span recorded is 100 to
                                // 420, and the later text is shifted by 300.
                                m_CircularRef.AddField(fieldText, nFieldCodeStart, fieldEnd + nFieldCodeEndNow - nFieldCodeLength, nFieldCodeEndNow - nFieldCodeLength);
                            }
                            else
                            {
                                // A field that would merge inside its own output is marked red in
                                // both code and result instead of being merged.
                                rngFieldCode.HighlightColorIndex = WdColorIndex.wdRed;
                                field.Result.HighlightColorIndex = WdColorIndex.wdRed;
                            }
                        }
                        else if (fieldText.StartsWith("ACCORD "))
                        {
                            if (!this.OptMergeBlocOnly)
                            {
                                // The current result of the ACCORD field is the word to put in
                                // agreement.
                                string text = field.Result.Text;
                                if (!this.OptDisableAccord)
                                {
                                    // "ACCORD X \si Y" agrees with the value of "MERGEFIELD X \si Y".
                                    FusionSPField(field, "MERGEFIELD " + fieldText.Substring("ACCORD ".Length), text);
                                }
                                else
                                {
                                    // With agreement disabled, the field is swapped for its own
                                    // result text as plain text.
                                    field.Select();
                                    Range rangeField = this.Doc.ActiveWindow.Selection.Range;
                                    rangeField.Text = text;
                                    if (text.Contains("</"))
                                        ProcessFormatTags(rangeField);
                                }
                                // ACCORD output changes the story length, so the checker's
                                // recorded positions are shifted by that difference.
                                m_CircularRef.MoveBy(rngFieldCode.StoryLength - nFieldCodeLength);
                            }
                        }
                        else if (fieldText.StartsWith("JASK "))
                        {
                            // The answer is asked or reused by GetQuestionAnswer and written in
                            // place of the field.
                            if (!this.OptMergeBlocOnly)
                                FusionAskField(field, fieldText);
                        }
                        else if (fieldText.StartsWith("JLST "))
                        {
                            // The repeater named by the field decides how many times its bloc is
                            // inserted.
                            if (!this.OptMergeBlocOnly)
                                FusionListField(field, fieldText);
                        }
                        else if (fieldText.StartsWith("NEXT"))
                        {
                            // The NEXT field is removed before moving to the next record, so the
                            // range merged again does not meet it.
                            field.Select();
                            this.Doc.ActiveWindow.Selection.Text = "";
                            // Without a DoNext hook the NEXT field is only removed and the
                            // enumeration carries on.
                            if (DoNext != null)
                            {
                                DoNext();
                                // After moving to the next record, the whole range is merged again
                                // from its start.
                                FusionRange(range);
                                // Returning stops the outer enumeration, whose field collection
                                // was changed by the recursive merge.
                                return;
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Exception(Log, ex, Logger.Level.METHOD_ERROR);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex, Logger.Level.METHOD_ERROR);
            }
        }

        /// <summary>
        /// The answer to a JASK question: asked through DoQuestion once per question text, then
        /// reused. An answer starting with "*" holds for this merge only (a mail merge answers
        /// the repeater's question once per record): it is returned without the "*" and not kept.
        /// </summary>
        string GetQuestionAnswer(string code, JDAskOption option)
        {
            // A cached answer is returned without building the question or calling the hook again.
            IJDFieldQuestion question;
            if (m_QuestionAndAnswer.TryGetValue(option.Question, out question))
                return question.Anwser;

            // The question is built from this single field code; FieldLoader is passed as
            // FieldLoader90, which the cast turns into null for any other loader type.
            question = OBVATO.ValriRio.Fields.BusinessTools.BTAskOption.GetQuestionsFromCodes(new[] { code }, FieldLoader as FieldLoader90, new WordFusionHelper(FieldLoader, m_Context)).Values.FirstOrDefault();
            if (question == null)
                return null;

            // Without a DoQuestion hook, the question's own default answer is used.
            string answer = DoQuestion != null ? DoQuestion(question) : question.Anwser;
            if (answer != null && answer.StartsWith("*"))
                return answer.Substring(1);

            // Only answers without the "*" prefix reach the cache.
            question.Anwser = answer;
            m_QuestionAndAnswer[option.Question] = question;
            return answer;
        }

        /// <summary>
        /// Puts the answer in place of a JASK field. A choice answer ("[GROUP:classId:id]", several
        /// joined by "&amp;") moves the loader onto the chosen object and shows no text; with a
        /// bloc tag, the bloc is inserted once for each chosen object, separated by the question's
        /// separator (a new line by default). Any other answer is written as text.
        /// </summary>
        void FusionAskField(Field field, string code)
        {
            JDAskOption option = new JDAskOption(code);
            string answer = GetQuestionAnswer(code, option);

            field.Select();
            // Selecting the field first makes the range cover the whole field, so writing to it
            // replaces the field.
            Range range = this.Doc.ActiveWindow.Selection.Range;
            if (string.IsNullOrEmpty(answer))
            {
                // A null or empty answer deletes the field and writes nothing.
                range.Text = "";
                return;
            }

            // An answer is treated as a choice list only when it both starts with "[" and ends
            // with "]".
            if (answer.StartsWith("[") && answer.EndsWith("]"))
            {
                FieldLoader90 loader = FieldLoader as FieldLoader90;
                // Empty pieces are dropped, so "[G:1:5]&[G:1:7]" gives the two choices "[G:1:5]"
                // and "[G:1:7]".
                string[] choices = answer.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                range.Text = "";
                if (string.IsNullOrEmpty(option.BlocTag))
                {
                    // Without a bloc tag only the first choice moves the loader; with a loader
                    // that is not FieldLoader90 nothing is applied.
                    loader?.ApplyChoiceAnswer(choices[0]);
                    return;
                }

                string separator = option.MultipleSeparator ?? Environment.NewLine;
                bool first = true;
                foreach (string choice in choices)
                {
                    // The separator goes before every choice but the first, so two choices give
                    // bloc, separator, bloc.
                    if (!first)
                        InsertAtSelection(separator);
                    first = false;
                    loader?.ApplyChoiceAnswer(choice);
                    // The loader is moved first, so each inserted bloc reads the values of its own
                    // chosen object.
                    FusionBloc(option.BlocTag);
                }
            }
            else
            {
                range.Text = answer;
                // Markup tags in a free-text answer are turned into formatting over the written
                // range.
                if (answer.Contains("</"))
                    ProcessFormatTags(range);
            }
        }

        /// <summary>
        /// Puts a JLST list in place of its field: the bloc once for each record of the list's
        /// repeater, separated by the list's separator (a new line by default), or in a table of
        /// NbrColumn columns when no separator is given. An empty list removes the field.
        /// </summary>
        void FusionListField(Field field, string code)
        {
            JDLstOption option = new JDLstOption(code);
            int count;
            // The helper resolves the repeater from the field code and reports the record count
            // through count.
            IFieldRepeater repeater = new WordFusionHelper(FieldLoader, m_Context).GetRepeater(code, out count);

            field.Select();
            // The field is removed before anything is inserted, leaving the selection where the
            // field was.
            this.Doc.ActiveWindow.Selection.Range.Text = "";
            if (repeater == null || count <= 0)
                return;

            // A table is used only when no separator is set and NbrColumn is positive; otherwise
            // records run inline.
            bool useTable = option.MultipleSeparator == null && option.NbrColumn > 0;
            int nCol = useTable ? option.NbrColumn : 1;
            // Rows are the record count divided by columns, rounded up: 7 records and 3 columns
            // give 3 rows.
            Word.Table table = useTable
                ? this.Doc.Tables.Add(this.Doc.ActiveWindow.Selection.Range, (int)Math.Ceiling((double)count / nCol), nCol)
                : null;
            string separator = option.MultipleSeparator ?? Environment.NewLine;

            int index = 0;
            // The count only sizes the table; the loop runs for as long as the repeater yields
            // records.
            while (repeater.NextRepeatRecord(false))
            {
                if (useTable)
                {
                    // Record index 4 with 3 columns lands in row 4/3+1 = 2, column 4%3+1 = 2.
                    table.Cell(index / nCol + 1, index % nCol + 1).Range.Select();
                    // Collapsing to the start of the cell makes the bloc insertion write inside
                    // that cell.
                    this.Doc.ActiveWindow.Selection.Collapse(WdCollapseDirection.wdCollapseStart);
                }
                else if (index > 0)
                {
                    InsertAtSelection(separator);
                }
                index++;
                // Each bloc is merged while the repeater sits on the current record.
                FusionBloc(option.BlocTag);
            }
        }

        /// <summary>
        /// Inserts the bloc whose field code is given (with or without "MERGEFIELD") at the
        /// selection.
        /// </summary>
        void FusionBloc(string blocTag)
        {
            if (string.IsNullOrEmpty(blocTag))
                return;
            // The prefix check ignores case and leading spaces, so "Bloc" and "mergefield Bloc"
            // both become valid codes.
            if (!blocTag.TrimStart().StartsWith("MERGEFIELD ", StringComparison.OrdinalIgnoreCase))
                blocTag = "MERGEFIELD " + blocTag;
            // A value that is not a ContentBase, such as a string, inserts nothing.
            ContentBase bloc = GetReplaceWith(new JDFieldOption(blocTag)) as ContentBase;
            if (bloc != null)
                FusionElem(bloc);
        }

        /// <summary>
        /// Writes the text at the selection and leaves the cursor after it.
        /// </summary>
        void InsertAtSelection(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            Range range = this.Doc.ActiveWindow.Selection.Range;
            range.Text = text;
            // An empty range at the end of the written text is selected, so the next insertion
            // follows it.
            this.Doc.Range(range.End, range.End).Select();
        }

        public void FusionSPField(Microsoft.Office.Interop.Word.Field field, string Tag, String text)
        {
            // The value of the matching MERGEFIELD serves as the agreement code, such as "PM",
            // passed to AccordText as a string.
            object r = GetReplaceWith(Tag);
            // When that value is null the ACCORD field is left untouched.
            if (r != null)
            {
                String accordedText = text;
                WdColorIndex color = WdColorIndex.wdAuto;

                String strFormatter = r.ToString();
                if (AccordTo.AccordText(text, strFormatter, out accordedText))
                {
                    // Every listed code falls through to default, so the case rule below applies
                    // whatever the code is.
                    switch (strFormatter)
                    {
                        case "PM"://PluriMasculin => PluridFemin
                        case "MP":
                        case "PF"://Pluriel-Féminin => PluridMasculin
                        case "FP":
                        case "SM"://Singulier-Masculin => SgFemin
                        case "MS":
                        case "SF"://SgFemin => Singulier-Masculin
                        case "FS":
                        default:
                            // If the original is all upper case the agreed word is upper-cased too
                            // ("CHER" keeps full capitals); otherwise a capital first letter is
                            // carried over ("Cher"). An empty original makes text[0] throw, which
                            // FusionRange logs.
                            if (String.Equals(text.ToUpper(), text, StringComparison.InvariantCulture))
                                accordedText = accordedText.ToUpper();
                            else if (char.IsUpper(text[0]))
                                accordedText = char.ToUpper(accordedText[0]) + accordedText.Substring(1);
                            break;
                    }
                }
                else
                {
                    // When agreement fails, the original word is kept and coloured dark red so it
                    // can be spotted.
                    accordedText = text;
                    color = WdColorIndex.wdDarkRed;
                }

                field.Select();
                Range range = this.Doc.ActiveWindow.Selection.Range;

                // Writing to the selected field range replaces the field with the agreed word.
                range.Text = accordedText;

                if (color != WdColorIndex.wdAuto)
                    range.Font.ColorIndex = color;
            }
        }

        public void FusionField(Microsoft.Office.Interop.Word.Field field, String tag)
        {
            // The tag is set directly on the option, without parsing it as a field code.
            FusionField(field, new JDFieldOption() { Tag = tag });
        }

        public void FusionField(Microsoft.Office.Interop.Word.Field field, JDFieldOption tag)
        {
            object r = GetReplaceWith(tag);
            if (r != null)
            {
                bool containsEndTag = false;
                // The field is selected before dispatch because ContentBase values are inserted at
                // the selection, which must be the field.
                field.Select();
                Range range = this.Doc.ActiveWindow.Selection.Range;

                if (r is string)
                {
                    if (!this.OptMergeBlocOnly)
                    {
                        // Strings pass through FusionText, so brace tags inside a value expand
                        // before being written.
                        string txt = FusionText(r.ToString());
                        range.Text = txt;
                        if (this.IsPreview)
                            range.HighlightColorIndex = WdColorIndex.wdGray25;

                        // The presence of "</" is the only test for markup; formatting is applied
                        // after the dispatch.
                        containsEndTag = txt.Contains("</");
                    }
                }
                else if (r is ReplaceRangeFunc)
                {
                    ReplaceRangeFunc rplFcn = r as ReplaceRangeFunc;
                    containsEndTag = rplFcn(range, this);
                }
                else if (r is IFieldFormatter)
                {
                    if (!this.OptMergeBlocOnly)
                    {
                        range.Text = (r as IFieldFormatter).GetValue(tag);
                        containsEndTag = false;
                    }
                }
                else if (r is ContentBase)
                {
                    ContentBase ccc;
                    // A bloc tag holding braces names its bloc dynamically: "Bloc_{Ville}" is
                    // expanded by FusionText, run through RemoveDiatrics with spaces turned to
                    // underscores, and looked up again.
                    if (tag.Tag.Contains("{") && tag.Tag.Contains("}"))
                    {
                        string tagName = FusionText(tag.Tag);
                        var replaceByName = GetReplaceWith(tagName.RemoveDiatrics().Replace(" ", "_"));
                        // The renamed bloc is used only if it resolves to a ContentBase; otherwise
                        // the original bloc is kept.
                        if (replaceByName != null && replaceByName is ContentBase)
                        {
                            r = replaceByName;
                        }
                    }

                    ccc = r as ContentBase;
                    // The bloc is written at the selected field and so takes its place.
                    FusionElem(ccc);
                }

                if (containsEndTag)
                    ProcessFormatTags(range);
            }
            else
            {
                // With no value, PIN_Date_ fields are deleted silently while other fields stay in
                // place highlighted red, unless only blocs are being merged.
                if (tag.Tag.StartsWith("PIN_Date_"))
                {
                    field.Select();
                    Range range = this.Doc.ActiveWindow.Selection.Range;

                    range.Text = "";
                }
                else if (!this.OptMergeBlocOnly)
                {
                    field.Select();
                    Range range = this.Doc.ActiveWindow.Selection.Range;
                    range.HighlightColorIndex = WdColorIndex.wdRed;
                }
            }
        }

        public String FusionText(string txt)
        {
            // A null text yields an empty string rather than null.
            if (txt is null)
                return "";

            int posOpenTag = txt.IndexOf('{');
            // The first "}" after the first "{" closes the tag; ACCORD_ tags recompute this to
            // allow nesting.
            int posCloseTag = posOpenTag < 0 ? -1 : txt.IndexOf('}', posOpenTag);

            while (posOpenTag >= 0 && posCloseTag >= 0)
            {
                string fldtext = txt.Substring(posOpenTag + 1, posCloseTag - posOpenTag - 1);

                if (fldtext.TrimStart().StartsWith("ACCORD_", StringComparison.OrdinalIgnoreCase))
                {
                    // ACCORD_ tags may hold nested braces, so the matching close brace is found by
                    // IndexOfEndingSequence.
                    posCloseTag = StringExtensions.IndexOfEndingSequence(txt, '{', '}', posOpenTag);

                    string fldstring = txt.Substring(posOpenTag + 1, posCloseTag - posOpenTag - 1);
                    string strAccord = fldstring.TrimStart();
                    int pos2 = strAccord.IndexOf(' ');
                    // Without a space there is nothing to agree, and the tag is left in the text
                    // as it stands.
                    if (pos2 > 0)
                    {
                        string toaccord = strAccord.Substring(pos2 + 1);
                        // Worked example: "{ACCORD_Genre-si-X {Titre}}" agrees the expansion of
                        // "{Titre}" with the value of "{Genre \si X}".
                        strAccord = strAccord.Substring(0, pos2).Substring("ACCORD_".Length).Replace("-si-", " \\si ").Replace("-sr-", " \\sr ");

                        String strToaccord = FusionText(toaccord);
                        String altxt;
                        // The result of AccordText is not checked; altxt is written either way.
                        AccordTo.AccordText(strToaccord, FusionText("{" + strAccord + "}"), out altxt);

                        // ReplaceFirst swaps the first occurrence of the whole braced span for the
                        // agreed word.
                        txt = txt.ReplaceFirst(txt.Substring(posOpenTag, posCloseTag - posOpenTag + 1), altxt);
                    }
                }
                else
                {
                    // Tags without the keyword get "MERGEFIELD " so JDFieldOption parses them like
                    // field codes.
                    if (!fldtext.TrimStart().StartsWith("MERGEFIELD".ToUpper() + " "))
                        fldtext = "MERGEFIELD".ToUpper() + " " + fldtext;

                    JDFieldOption tag = new JDFieldOption(fldtext);

                    // Only string values are written; bloc values and missing values leave the
                    // braces in the text.
                    object r = this.GetReplaceWith(tag);
                    if (r != null)
                    {
                        if (r is String)
                        {
                            if (!string.IsNullOrEmpty(tag.LineFeed))
                            {
                                // A LineFeed option replaces each Environment.NewLine in the value
                                // with the given sequence.
                                r = ((string)r).Replace(Environment.NewLine, tag.LineFeed);
                            }

                            txt = txt.ReplaceFirst(txt.Substring(posOpenTag, posCloseTag - posOpenTag + 1), (string)r);

                            // After an empty value, the text that followed the tag now starts at
                            // posOpenTag; stepping back one makes the next search start there, so
                            // "{A}{B}" with A empty still finds B.
                            if (string.IsNullOrEmpty((string)r))
                                posOpenTag--;
                        }
                    }
                }

                // The next search starts one character after the tag start, so a value that
                // contains braces after its first character is expanded too.
                posOpenTag = posOpenTag < txt.Length - 1 ? txt.IndexOf('{', posOpenTag + 1) : -1;
                posCloseTag = posOpenTag < 0 ? -1 : txt.IndexOf('}', posOpenTag + 1);
            }

            return txt;
        }

        public FlowDocument FusionFlowDocument(FlowDocument flow)
        {
            // Tags are found in the plain text of the document, while the edits are applied to
            // result, a copy made by FlowDocumentHelper.Copy, by matching text.
            var stringTest = new TextRange(flow.ContentStart, flow.ContentEnd).Text;

            FlowDocument result = FlowDocumentHelper.Copy(flow);

            int posOpenTag = stringTest.IndexOf('{');
            int posCloseTag = posOpenTag < 0 ? -1 : stringTest.IndexOf('}', posOpenTag);

            while (posOpenTag >= 0 && posCloseTag >= 0)
            {
                string fldtext = stringTest.Substring(posOpenTag + 1, posCloseTag - posOpenTag - 1);

                if (fldtext.TrimStart().StartsWith("ACCORD_", StringComparison.OrdinalIgnoreCase))
                {
                    // Same ACCORD_ handling as FusionText, with each replacement applied both to
                    // the plain text and to result.
                    posCloseTag = StringExtensions.IndexOfEndingSequence(stringTest, '{', '}', posOpenTag);

                    string fldstring = stringTest.Substring(posOpenTag + 1, posCloseTag - posOpenTag - 1);
                    string strAccord = fldstring.TrimStart();
                    int pos2 = strAccord.IndexOf(' ');
                    if (pos2 > 0)
                    {
                        string toaccord = strAccord.Substring(pos2 + 1);
                        strAccord = strAccord.Substring(0, pos2).Substring("ACCORD_".Length).Replace("-si-", " \\si ").Replace("-sr-", " \\sr ");

                        String strToaccord = FusionText(toaccord);
                        String altxt;
                        AccordTo.AccordText(strToaccord, FusionText("{" + strAccord + "}"), out altxt);

                        string toreplace = stringTest.Substring(posOpenTag, posCloseTag - posOpenTag + 1);

                        stringTest = stringTest.ReplaceFirst(toreplace, altxt);

                        FlowDocumentHelper.ReplaceText(result, toreplace, altxt);
                    }
                }
                else if (fldtext.TrimStart().StartsWith("SLS_", StringComparison.OrdinalIgnoreCase))
                {
                    posCloseTag = StringExtensions.IndexOfEndingSequence(stringTest, '{', '}', posOpenTag);

                    string strOptions = "";
                    string fldstring = stringTest.Substring(posOpenTag + 1, posCloseTag - posOpenTag - 1);
                    string strSLS = fldstring.TrimStart();
                    int pos2 = strSLS.IndexOf(' ');
                    if (pos2 > 0)
                    {
                        strOptions = strSLS.Substring(pos2 + 1);
                        strSLS = strSLS.Substring(0, pos2);
                    }

                    string toreplaceSLS = stringTest.Substring(posOpenTag, posCloseTag - posOpenTag + 1);

                    var startRange = FlowDocumentHelper.FindText(result, toreplaceSLS);
                    // The closing tag is the opening name with SLS_ changed to ELS_, so "{SLS_Lots
                    // ^p}" pairs with "{ELS_Lots}".
                    var endRange = FlowDocumentHelper.FindText(result, "{" + strSLS.Replace("SLS_", "ELS_") + "}");
                    // Only the content between the two markers is repeated; the markers themselves
                    // are dropped.
                    var repeateRange = new TextRange(startRange.End, endRange.Start);

                    var toRepeate = repeateRange.Text;

                    string repeatMode = "";
                    string newRepeat = "";
                    string separator = strOptions.Replace("^p", Environment.NewLine);
                    FlowDocument rebuild = new FlowDocument();
                    var wrepeater = new WorkerRepeater(FieldLoader);
                    // The repeater name is the text after the four-character "SLS_" prefix.
                    int repetitionCount = wrepeater.InitRepeater(strSLS.Substring(4), "");
                    if (repetitionCount > 0)
                    {
                        bool first = true;
                        while (wrepeater.NextRepeatRecord(false))
                        {
                            if (!first)
                            {
                                // The separator is appended before every record but the first.
                                new TextRange(rebuild.ContentEnd, rebuild.ContentEnd).Text = separator;
                            }

                            first = false;
                            var previous = new TextRange(rebuild.ContentStart, rebuild.ContentEnd).Text;
                            //Repete everything
                            var docRep = FlowDocumentHelper.RangeToFlowDocument(repeateRange);

                            repeatMode = new TextRange(docRep.ContentStart, docRep.ContentEnd).Text;
                            // Each record gets a fresh copy of the section, merged recursively
                            // while the repeater sits on that record.
                            docRep = FusionFlowDocument(docRep);
                            repeatMode = new TextRange(docRep.ContentStart, docRep.ContentEnd).Text;

                            //Add after previous
                            FlowDocumentHelper.ReplaceText(new TextRange(rebuild.ContentEnd, rebuild.ContentEnd), docRep);

                            previous = new TextRange(rebuild.ContentStart, rebuild.ContentEnd).Text;
                        }

                        //Replace range 
                        FlowDocumentHelper.ReplaceText(new TextRange(startRange.Start, endRange.End), rebuild);

                        //Replace local source
                        string toSkip = "{" + strSLS.Replace("SLS_", "ELS_") + "}";
                        var posEndsLs = stringTest.IndexOf(toSkip, posOpenTag) + toSkip.Length;

                        // In the plain text the section is collapsed to " Skipped ", so the scan
                        // does not enter content that has already been merged.
                        stringTest = stringTest.ReplaceFirst(stringTest.Substring(posOpenTag, posEndsLs - posOpenTag), " Skipped ");
                    }
                    else
                    {
                        // With no records, only the two markers are erased; the section's content
                        // stays and is merged by the rest of the scan.
                        startRange.Text = "";
                        endRange.Text = "";
                        stringTest = stringTest.ReplaceFirst(stringTest.Substring(posOpenTag, posCloseTag - posOpenTag + 1), " Skipped ");
                    }
                }
                else if (fldtext.TrimStart().StartsWith("ELS_", StringComparison.OrdinalIgnoreCase))
                {
                    //Skipped
                    stringTest = stringTest.ReplaceFirst(stringTest.Substring(posOpenTag, posCloseTag - posOpenTag + 1), "Skipped");
                }
                else
                {
                    if (!fldtext.TrimStart().StartsWith("MERGEFIELD".ToUpper() + " "))
                        fldtext = "MERGEFIELD".ToUpper() + " " + fldtext;

                    JDFieldOption tag = new JDFieldOption(fldtext);

                    object r = this.GetReplaceWith(tag);
                    if (r != null)
                    {
                        if (r is string)
                        {
                            if (!string.IsNullOrEmpty(tag.LineFeed))
                            {
                                r = ((string)r).Replace(Environment.NewLine, tag.LineFeed);
                            }

                            string toreplace = stringTest.Substring(posOpenTag, posCloseTag - posOpenTag + 1);

                            stringTest = stringTest.ReplaceFirst(toreplace, (string)r);
                            // The same replacement is mirrored into result so that both stay
                            // aligned.
                            FlowDocumentHelper.ReplaceText(result, toreplace, (string)r);


                            if (string.IsNullOrEmpty((string)r))
                                posOpenTag--;
                        }
                        else if (r is ContentText)
                        {
                            // A ContentText value is converted to a FlowDocument, merged
                            // recursively, and put in place of the tag in result only; the plain
                            // text keeps the tag.
                            FlowDocument text = r.CastTo<ContentText>().Text.ToFlowDocument();
                            text = FusionFlowDocument(text);
                            string toreplace = stringTest.Substring(posOpenTag, posCloseTag - posOpenTag + 1);

                            FlowDocumentHelper.ReplaceText(result, toreplace, text);
                        }
                    }
                }

                posOpenTag = posOpenTag < stringTest.Length - 1 ? stringTest.IndexOf('{', posOpenTag + 1) : -1;
                posCloseTag = posOpenTag < 0 ? -1 : stringTest.IndexOf('}', posOpenTag + 1);
            }

            return result;
        }

        ///////////////////////////////////////////////////////////////
        /// <summary>
        /// Merge an element
        /// </summary>
        /// <param name="elem"></param>
        public void FusionElem(object elem)
        {
            // Groups and part collections come back here for each part, so blocs nest to any
            // depth; any other type inserts nothing.
            if (elem is ContentDoc)
            {
                FusionElemDoc((ContentDoc)elem);
            }
            else if (elem is ContentText)
            {
                FusionElemText((ContentText)elem);
            }
            else if (elem is ContentGroup)
            {
                FusionElemGroup((ContentGroup)elem);
            }
            else if (elem is ContentTemplate)
            {
                FusionElemTemplate((ContentTemplate)elem);
            }
            else if (elem is ContentPartsCollection)
            {
                FusionElemParts((ContentPartsCollection)elem);
            }
        }

        /// <summary>
        /// Used by FusionElemText unless the bloc sets NoConfirmation; its return value is treated
        /// as XAML.
        /// </summary>
        public PreviewContentTextUIFunc DoPreviewContentText { get; set; }

        /// <summary>
        /// Asked once per question text, since GetQuestionAnswer caches answers.
        /// </summary>
        public QuestionUIFunc DoQuestion { get; set; }

        /// <summary>
        /// Called for a NEXT field; FusionRange then merges the same range again.
        /// </summary>
        public NextFunc DoNext { get; set; }

        protected void FusionElemText(ContentText elem)
        {
            // The range is taken from the selection before writing, so it marks where the bloc
            // text goes.
            Range range = this.Doc.ActiveWindow.Selection.Range;


            String xml = string.Empty;

            // When the preview hook is used, its returned XAML is written as is, with no
            // FusionFlowDocument pass here.
            if (DoPreviewContentText != null && !elem.NoConfirmation)
            {
                xml = DoPreviewContentText(this, elem);
            }
            else
            {
                var toMerge = elem.Text.ToFlowDocument();

                // With OptMergeBlocOnly set, the bloc's text is inserted without expanding its
                // brace tags.
                if (!this.OptMergeBlocOnly)
                {
                    toMerge = FusionFlowDocument(toMerge);
                }

                xml = FlowDocumentHelper.GetXaml(toMerge);
            }
            //FlowDocument------------------------

            range.Text = XamlToJEWConverter.ConvertXamlToJEW(xml);

            // The markup produced by the conversion becomes Word formatting over the selection's
            // range.
            ProcessFormatTags(this.Doc.ActiveWindow.Selection.Range);

            // The cursor moves to the end of the inserted text so a following bloc is appended
            // after it.
            this.Doc.ActiveWindow.Selection.Start = range.End;
            this.Doc.ActiveWindow.Selection.End = range.End;
        }

        public string ModelBasePath
        {
            get
            {
                if (string.IsNullOrEmpty(this.m_ModelBasePath))
                {
                    this.m_ModelBasePath = JCPathHelper.GetJcSrvPathFromContext(this.m_Context, JCPathHelper.c_Modele);
                }
                return this.m_ModelBasePath;
            }
        }

        protected void FusionElemDoc(ContentDoc elem)
        {
            // The bloc's path is resolved against the model base path.
            string filename = elem.GetFullPath(this.ModelBasePath);
            if (System.IO.File.Exists(filename))
            {
                FusionFile(filename);
            }
            else
            {
                // A missing file inserts nothing and highlights the selection red instead.
                this.Doc.ActiveWindow.Selection.Range.HighlightColorIndex = Word.WdColorIndex.wdRed;
            }
        }

        public void FusionFile(string filename)
        {
            try
            {
                // The file's content is inserted at the selection, which is where the field or the
                // previous bloc left the cursor.
                this.Doc.ActiveWindow.Selection.InsertFile(filename);

                // Efface le dernier \r inséré ...
                this.Doc.ActiveWindow.Selection.Start = this.Doc.ActiveWindow.Selection.End - 1;
                // Any failure while inserting or trimming is swallowed without logging, so nothing
                // is inserted.
                this.Doc.ActiveWindow.Selection.Delete();
            }
            catch
            {
            }
        }

        protected void FusionElemTemplate(ContentTemplate elem)
        {
            // Unlike ContentDoc there is no existence check; a missing file ends in FusionFile's
            // silent catch.
            FusionFile(elem.GetFullPath(this.ModelBasePath));
        }

        protected void FusionElemGroup(ContentGroup elem)
        {
            FusionElemParts(elem.Parts);
        }

        protected void FusionElemParts(ContentPartsCollection parts)
        {
            // Parts are inserted in Position order, whatever their order in the collection.
            foreach (ContentParts part in parts.OrderBy(x => x.Position))
            {
                FusionElem(part.ContentRef);
            }
        }

        public List<String> ListDocTags(Word.Document doc)
        {
            List<String> result = new List<string>();

            // The document passed in is scanned, not m_Doc, so tags can be listed for any open
            // document.
            foreach (Word.Range storyrange in doc.StoryRanges)
            {
                ListRangeTags(storyrange, result);

                try
                {
                    // Text frames of the shapes in each story are scanned as well; a shape without
                    // a text frame, or a story whose shapes cannot be read, is skipped.
                    foreach (Word.Shape shape in storyrange.ShapeRange)
                    {
                        try
                        {
                            ListRangeTags(shape.TextFrame.ContainingRange, result);
                        }
                        catch { }
                    }
                }
                catch { }
            }
            return result;
        }

        public void ListRangeTags(Word.Range range, List<String> list)
        {
            try
            {
                foreach (Word.Field field in range.Fields)
                {
                    try
                    {
                        Word.Range r2 = field.Code;
                        string txt = r2.Text.TrimStart();
                        // Only codes starting with upper-case "MERGEFIELD " are listed.
                        if (txt.StartsWith("MERGEFIELD".ToUpper() + " "))
                        {
                            JDFieldOption tag = new JDFieldOption(txt);
                            txt = tag.Tag;
                            // This duplicate check is case-sensitive, unlike the lookup in
                            // m_replaceWith, so tags that differ only in case are listed twice.
                            if (!list.Contains(txt))
                                list.Add(txt);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch {; }
        }

        public void ProcessSectionTag(String Tag, bool Visible)
        {
            // Type.Missing leaves the optional COM arguments of Find.Execute at their defaults.
            object missing = System.Type.Missing;
            Word.Range Range = this.m_Doc.Range();
            Word.Find Find = Range.Find;
            if (!Visible)
            {
                Find.ClearFormatting();
                Find.Replacement.Text = "";
                Find.MatchWildcards = true;

                // The tag is inserted into a wildcard pattern as is, so wildcard characters in it
                // act as wildcards; the span from the opening tag to its closing tag, content
                // included, is removed.
                string strSearch = string.Format(@"\<({0})>(*)<\1\>", Tag);

                // The fourth argument turns wildcards on, and wdReplaceAll removes every match in
                // the document.
                Find.Execute(strSearch, missing, missing, true, missing, missing, missing, missing, missing, missing, Word.WdReplace.wdReplaceAll);
            }
            else
            {
                Find.ClearFormatting();
                Find.Replacement.Text = "";
                Find.MatchWildcards = false;

                // When visible, only the markers are deleted, by plain-text search, and the
                // content between them stays.
                string strSearch = string.Format("<{0}>", Tag);

                Find.Execute(strSearch, missing, missing, false, missing, missing, missing, missing, missing, missing, Word.WdReplace.wdReplaceAll);

                strSearch = string.Format("</{0}>", Tag);

                Find.Execute(strSearch, missing, missing, false, missing, missing, missing, missing, missing, missing, Word.WdReplace.wdReplaceAll);
            }
        }

        /// <summary>
        /// ProcessFormatTags walks these values in declaration order, one find/replace pass each.
        /// </summary>
        public enum FormatTags
        {
            Bold, NotBold, Italic, NotItalic, Underline, NotUnderline,
            Subscript_Fr, Subscript_En,
            Superscript_Fr, Superscript_En,
            Indent0, Indent10,
            ColBlack_Fr, ColBlack_En,
            ColRed_Fr, ColRed_En, ColDarkRed_Fr, ColDarkRed_En,
            ColPink_Fr, ColPink_En,
            ColBlue_Fr, ColBlue_En,
            Preview,
            AlignLeft, AlignRight, AlignCenter, AlignJustify
        }

        public void ProcessFormatTags(Word.Range range)
        {
            // Each value gets its own pass over the same range, so nested tags such as
            // <b><i>x</i></b> are handled in two passes.
            foreach (FormatTags tag in Enum.GetValues(typeof(FormatTags)))
            {
                ProcessFormat(range, tag);
            }
        }

        /// <summary>
        /// Wraps a value in the short markup tag that ProcessFormat recognises. ColBlack has no
        /// tag, so its value is returned unwrapped. Without a format the value is set in bold.
        /// </summary>
        public static String FormatValue(String value, FormatTags format = FormatTags.Bold)
        {
            // The tag names written here are the ones the patterns in ProcessFormat match:
            // FormatValue("x", FormatTags.ColRed_Fr) gives "<crouge>x</crouge>".
            string acttag = String.Empty;

            switch (format)
            {
                case FormatTags.Bold:
                    acttag = "b";
                    break;

                case FormatTags.NotBold:
                    acttag = "b0";
                    break;

                case FormatTags.Italic:
                    acttag = "i";
                    break;

                case FormatTags.NotItalic:
                    acttag = "i0";
                    break;

                case FormatTags.Underline:
                    acttag = "u";
                    break;

                case FormatTags.NotUnderline:
                    acttag = "u0";
                    break;

                case FormatTags.Subscript_Fr:
                    acttag = "in";
                    break;

                case FormatTags.Subscript_En:
                    acttag = "sb";
                    break;

                case FormatTags.Superscript_Fr:
                    acttag = "ex";
                    break;

                case FormatTags.Superscript_En:
                    acttag = "su";
                    break;

                case FormatTags.Indent0:
                    acttag = "li0";
                    break;

                case FormatTags.Indent10:
                    acttag = "li10";
                    break;

                case FormatTags.ColRed_Fr:
                    acttag = "crouge";
                    break;

                case FormatTags.ColRed_En:
                    acttag = "cred";
                    break;

                case FormatTags.ColDarkRed_Fr:
                    acttag = "crougef";
                    break;

                case FormatTags.ColDarkRed_En:
                    acttag = "credd";
                    break;

                case FormatTags.ColPink_Fr:
                    acttag = "crose";
                    break;

                case FormatTags.ColPink_En:
                    acttag = "cpink";
                    break;

                case FormatTags.ColBlue_Fr:
                    acttag = "cbleu";
                    break;

                case FormatTags.ColBlue_En:
                    acttag = "cblue";
                    break;

                case FormatTags.Preview:
                    acttag = "pv";
                    break;

                case FormatTags.AlignLeft:
                    acttag = "al";
                    break;

                case FormatTags.AlignRight:
                    acttag = "ar";
                    break;

                case FormatTags.AlignCenter:
                    acttag = "ac";
                    break;

                case FormatTags.AlignJustify:
                    acttag = "aj";
                    break;
            }

            if (!string.IsNullOrEmpty(acttag))
                return string.Format("<{0}>{1}</{0}>", acttag, value);
            else
                return value;
        }

        protected void ProcessFormat(Word.Range range, FormatTags format)
        {
            // ClearFormatting on both sides stops formatting left over from an earlier pass from
            // narrowing the search or leaking into this replacement.
            Word.Find Find = range.Find;
            Find.ClearFormatting();
            Find.MatchWildcards = true;

            string tag = "";
            Find.Replacement.ClearFormatting();
            // The replacement keeps only the second group, the text between the tags, and gives it
            // the formatting set below.
            Find.Replacement.Text = @"\2";

            switch (format)
            {
                case FormatTags.Bold:
                    // The bracketed classes make the tags case-insensitive and accept
                    // alternatives: "<g>" makes bold just as "<b>" does.
                    tag = "[BbGg]";
                    Find.Replacement.Font.Bold = 1;
                    break;

                case FormatTags.NotBold:
                    tag = "[BbGg]0";
                    Find.Replacement.Font.Bold = 0;
                    break;

                case FormatTags.Italic:
                    tag = "[Ii]";
                    Find.Replacement.Font.Italic = 1;
                    break;

                case FormatTags.NotItalic:
                    tag = "[Ii]0";
                    Find.Replacement.Font.Italic = 0;
                    break;

                case FormatTags.Underline:
                    tag = "[SsUu]";
                    Find.Replacement.Font.Underline = Word.WdUnderline.wdUnderlineSingle;
                    break;

                case FormatTags.NotUnderline:
                    tag = "[SsUu]0";
                    Find.Replacement.Font.Underline = Word.WdUnderline.wdUnderlineNone;
                    break;

                case FormatTags.Subscript_Fr:
                    tag = "[Ii][Nn]";
                    Find.Replacement.Font.Subscript = 1;
                    break;
                case FormatTags.Subscript_En:
                    tag = "[Ss][Bb]";
                    Find.Replacement.Font.Subscript = 1;
                    break;
                case FormatTags.Superscript_Fr:
                    tag = "[Ee][Xx]";
                    Find.Replacement.Font.Superscript = 1;
                    break;
                case FormatTags.Superscript_En:
                    tag = "[Ss][Uu]";
                    Find.Replacement.Font.Superscript = 1;
                    break;

                case FormatTags.Indent0:
                    tag = "[Ll][Ii]0";
                    Find.Replacement.ParagraphFormat.LeftIndent = 0;
                    Find.Replacement.ParagraphFormat.FirstLineIndent = 0;
                    break;
                case FormatTags.Indent10:
                    tag = "[Ll][Ii]10";
                    // Word paragraph indents are in points.
                    Find.Replacement.ParagraphFormat.LeftIndent = 10;
                    Find.Replacement.ParagraphFormat.FirstLineIndent = 0;
                    break;

                case FormatTags.ColRed_Fr:
                    tag = "[Cc][Rr][Oo][Uu][Gg][Ee]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdRed;
                    break;

                case FormatTags.ColRed_En:
                    tag = "[Cc][Rr][Ee][Dd]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdRed;
                    break;

                case FormatTags.ColDarkRed_Fr:
                    tag = "[Cc][Rr][Oo][Uu][Gg][Ee][Ff]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdDarkRed;
                    break;

                case FormatTags.ColDarkRed_En:
                    tag = "[Cc][Rr][Ee][Dd][Dd]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdDarkRed;
                    break;

                case FormatTags.ColPink_Fr:
                    tag = "[Cc][Rr][Oo][Ss][Ee]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdPink;
                    break;

                case FormatTags.ColPink_En:
                    tag = "[Cc][Pp][Ii][Nn][Kk]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdPink;
                    break;

                case FormatTags.ColBlue_Fr:
                    tag = "[Cc][Bb][Ll][Ee][Uu]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdBlue;
                    break;

                case FormatTags.ColBlue_En:
                    tag = "[Cc][Bb][Ll][Uu][Ee]";
                    Find.Replacement.Font.ColorIndex = Word.WdColorIndex.wdBlue;
                    break;

                case FormatTags.Preview:
                    tag = "[Pp][Vv]";
                    // This sets Word's application-wide default highlight colour, which stays in
                    // force after the pass.
                    range.Application.Options.DefaultHighlightColorIndex = Word.WdColorIndex.wdGray25;
                    Find.Replacement.Highlight = 1;
                    break;

                case FormatTags.AlignLeft:
                    tag = "[Aa][Ll]";
                    Find.Replacement.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    break;

                case FormatTags.AlignRight:
                    tag = "[Aa][Rr]";
                    Find.Replacement.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
                    break;

                case FormatTags.AlignCenter:
                    tag = "[Aa][Cc]";
                    Find.Replacement.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                    break;

                case FormatTags.AlignJustify:
                    tag = "[Aa][Jj]";
                    Find.Replacement.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphJustify;
                    break;
            }

            // ColBlack has no pattern, so no pass is run for it.
            if (!string.IsNullOrEmpty(tag))
            {
                object missing = System.Type.Missing;
                // Worked example: "<b>Nom</b>" gives group 1 "b>" and group 2 "Nom", and the
                // closing tag must repeat group 1 exactly, so "<B>x</b>" is not matched. The
                // escaped ">" after the tag also keeps "crouge" from matching "<crougef>".
                tag = string.Format(@"\<({0}\>)(*)\</\1", tag);
                Find.Execute(tag,
                                missing, missing, true, missing, missing, missing, missing, missing, missing,
                                Word.WdReplace.wdReplaceAll, missing, missing, missing, missing);
            }
        }

        protected void ProcessFormText(Word.Range range)
        {
            object missing = System.Type.Missing;
            Word.Find Find = range.Find;
            Find.ClearFormatting();
            // "..." is searched as a whole word with wildcards off; on a hit, Find moves the range
            // onto the match.
            bool found = Find.Execute("...", missing, true, false,
                                missing, missing, missing, missing, missing, missing,
                                missing, missing, missing, missing, missing);
            while (found)
            {
                range.Select();
                Word.Selection sel = this.Doc.ActiveWindow.Selection;
                // Each match gets a text input form field, and the loop searches forward from
                // there without wrapping until no match is left.
                Word.FormField ffld = sel.FormFields.Add(range, Word.WdFieldType.wdFieldFormTextInput);
                ffld.TextInput.Default = ".1.2.3";
                range.Fields.Update();

                found = Find.Execute("...", missing, true, false,
                                         missing, missing, true, false, missing, missing,
                                         missing, missing, missing, missing, missing);
            }
        }

        public string GetHtmlPreview()
        {
            // The file gets a random name in the temp folder, so repeated previews do not collide.
            string htmlFilename = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".html");

            try
            {
                this.Doc.SaveAs(htmlFilename, Word.WdSaveFormat.wdFormatHTML, AddToRecentFiles: false);
            }
            catch
            {
                // A failed save returns an empty string instead of a path.
                htmlFilename = string.Empty;
            }
            return htmlFilename;
        }

        internal String GetHtmlPreview(string fieldCode = null)
        {
            // The code is set as the tag directly, without parsing.
            var fielCode = new JDFieldOption() { Tag = fieldCode };
            return GetHtmlPreview(fielCode);
        }

        internal String GetHtmlPreview(JDFieldOption fieldCode)
        {
            string htmlFilename = "";

            return htmlFilename;
        }

        #region Logging
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                // The logger is created on first use under the full class name.
                if (m_logger is null)
                    m_logger = Logger.GetLogger("OBVATO.ValriRio.Word.ValriRioWordGenerator");

                return m_logger;
            }
        }
        #endregion
        
        #region Delegates
        /// <summary>
        /// Returns XAML that FusionElemText converts and writes in place of the bloc.
        /// </summary>
        public delegate string PreviewContentTextUIFunc(ValriRioWordGenerator generator, ContentText elem);

        /// <summary>
        /// Returns the answer text; a leading "*" makes GetQuestionAnswer use it once without
        /// caching it.
        /// </summary>
        public delegate string QuestionUIFunc(IJDFieldQuestion question);

        /// <summary>
        /// Receives the selected field range and the generator, writes the range itself, and
        /// returns true when the written text holds markup tags to format.
        /// </summary>
        public delegate bool ReplaceRangeFunc(Range range, ValriRioWordGenerator wf);

        /// <summary>
        /// Moves the data source to its next record before FusionRange merges the range again.
        /// </summary>
        public delegate void NextFunc();
        #endregion
    }
}
