// Stand-in for the Word object model (Microsoft.Office.Interop.Word) (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Unlike the Office interop assembly, Application here has no CoClass attribute, so new
    /// Application() cannot create and start Word through it; an instance can only come from the
    /// host. It also lacks the ApplicationEvents4_Event base that Word's Application interface has,
    /// so Word's application events cannot be subscribed through it.
    /// </summary>
    [ComImport, Guid("a1df8b31-e9ef-52ba-9b03-f2404ceca3d9"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Application
    {
        Document ActiveDocument { get; }
        Documents Documents { get; }
        Selection Selection { get; }
        Options Options { get; }
        bool Visible { get; set; }
        void Activate();
        void Quit([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
    }

    [ComImport, Guid("69b72c00-4c51-533f-bab7-0c2fe07cce61"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Options
    {
        WdColorIndex DefaultHighlightColorIndex { get; set; }
    }

    [ComImport, Guid("46ec1619-5e41-5630-bb00-2eb376b22035"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Documents
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Document Add([Optional] ref object Template, [Optional] ref object NewTemplate, [Optional] ref object DocumentType, [Optional] ref object Visible);
        Document Open([In] ref object FileName, [Optional] ref object ConfirmConversions, [Optional] ref object ReadOnly, [Optional] ref object AddToRecentFiles, [Optional] ref object PasswordDocument, [Optional] ref object PasswordTemplate, [Optional] ref object Revert, [Optional] ref object WritePasswordDocument, [Optional] ref object WritePasswordTemplate, [Optional] ref object Format, [Optional] ref object Encoding, [Optional] ref object Visible, [Optional] ref object OpenAndRepair, [Optional] ref object DocumentDirection, [Optional] ref object NoEncodingDialog, [Optional] ref object XMLTransform);
    }

    /// <summary>
    /// Document derives only from _Document here. In Word's interop assembly, Document also derives
    /// from DocumentEvents2_Event and names DocumentClass as its CoClass, so this one offers
    /// neither the document's Open, New and Close events nor new Document().
    /// </summary>
    [ComImport, Guid("9c65aa23-e913-596f-854d-ada2e6176613"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Document : _Document
    {
    }

    [ComImport, Guid("f37d3591-050f-55cf-aec8-7ada09aa6e18"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _Document
    {
        Application Application { get; }
        Window ActiveWindow { get; }
        object CustomDocumentProperties { get; }
        Fields Fields { get; }
        FormFields FormFields { get; }
        Tables Tables { get; }
        string FullName { get; }
        string Name { get; }
        string Path { get; }
        bool Saved { get; set; }
        StoryRanges StoryRanges { get; }
        Shapes Shapes { get; }
        ContentControls ContentControls { get; }
        Range Range([Optional] ref object Start, [Optional] ref object End);
        void Save();
        void Activate();
        void SaveAs([Optional] ref object FileName, [Optional] ref object FileFormat, [Optional] ref object LockComments, [Optional] ref object Password, [Optional] ref object AddToRecentFiles, [Optional] ref object WritePassword, [Optional] ref object ReadOnlyRecommended, [Optional] ref object EmbedTrueTypeFonts, [Optional] ref object SaveNativePictureFormat, [Optional] ref object SaveFormsData, [Optional] ref object SaveAsAOCELetter, [Optional] ref object Encoding, [Optional] ref object InsertLineBreaks, [Optional] ref object AllowSubstitutions, [Optional] ref object LineEnding, [Optional] ref object AddBiDiMarks);
        void Close([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
        int ComputeStatistics(WdStatistic Statistic, [Optional] ref object IncludeFootnotesAndEndnotes);
    }

    [ComImport, Guid("69b77806-fa0e-522c-9099-e66d268406d4"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface StoryRanges
    {
        IEnumerator GetEnumerator();
        Range this[WdStoryType Index] { get; }
    }

    [ComImport, Guid("b0967434-de34-5d4e-a884-9912a3d21aad"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Window
    {
        Selection Selection { get; }
        bool Visible { get; set; }
        string Caption { get; set; }
        View View { get; }
        Pane ActivePane { get; }
        void Activate();
    }

    [ComImport, Guid("bf7cfaf1-027d-55a0-b4ee-b66c0110e356"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface View
    {
        WdViewType Type { get; set; }
        WdSpecialPane SeekView { get; set; }
        WdSpecialPane SplitSpecial { get; set; }
        bool ShowAll { get; set; }
    }

    [ComImport, Guid("bbead949-5a12-55b5-85fe-94e60196fc2b"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Pane
    {
        View View { get; }
    }

    [ComImport, Guid("de76d19f-6714-509e-91c7-e6a76af72209"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Range
    {
        Application Application { get; }
        Document Document { get; }
        int Start { get; set; }
        int End { get; set; }
        int StoryLength { get; }
        string Text { get; set; }
        Fields Fields { get; }
        Find Find { get; }
        Font Font { get; }
        WdColorIndex HighlightColorIndex { get; set; }
        ShapeRange ShapeRange { get; }
        Tables Tables { get; }
        ContentControls ContentControls { get; }
        FormFields FormFields { get; }
        ParagraphFormat ParagraphFormat { get; }
        WdParagraphAlignment ParagraphAlignment { get; set; }
        Cells Cells { get; }
        Range NextStoryRange { get; }
        void Select();
        int Delete([Optional] ref object Unit, [Optional] ref object Count);
        void Collapse([Optional] ref object Direction);
        void InsertAfter(string Text);
        void InsertBefore(string Text);
    }

    [ComImport, Guid("095c70dc-73bb-533e-95e0-c78f4f22f171"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ParagraphFormat
    {
        float LeftIndent { get; set; }
        float FirstLineIndent { get; set; }
        float RightIndent { get; set; }
        float SpaceAfter { get; set; }
        float SpaceBefore { get; set; }
        WdParagraphAlignment Alignment { get; set; }
        TabStops TabStops { get; }
    }

    [ComImport, Guid("ecd969fd-d72e-429d-a39e-e2664146de65"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface TabStops
    {
        void ClearAll();
    }

    [ComImport, Guid("f72928c2-be74-56aa-9361-3c71fe2fab71"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Font
    {
        WdColorIndex ColorIndex { get; set; }
        int Bold { get; set; }
        int Italic { get; set; }
        WdUnderline Underline { get; set; }
        float Size { get; set; }
        string Name { get; set; }
        int Hidden { get; set; }
        int Subscript { get; set; }
        int Superscript { get; set; }
    }

    [ComImport, Guid("1e7b5d0a-5c12-59ce-a9ba-443355e2aae7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Selection
    {
        Range Range { get; }
        ParagraphFormat ParagraphFormat { get; }
        int Start { get; set; }
        int End { get; set; }
        string Text { get; set; }
        Fields Fields { get; }
        FormFields FormFields { get; }
        Font Font { get; }
        void Collapse([Optional] ref object Direction);
        int Delete([Optional] ref object Unit, [Optional] ref object Count);
        void TypeText(string Text);
        void TypeParagraph();
        int EndKey([Optional] ref object Unit, [Optional] ref object Extend);
        int HomeKey([Optional] ref object Unit, [Optional] ref object Extend);
        void WholeStory();
        void InsertFile(string FileName, [Optional] ref object Range, [Optional] ref object ConfirmConversions, [Optional] ref object Link, [Optional] ref object Attachment);
    }

    [ComImport, Guid("4d74bf34-8cc8-5a23-951b-83d27e11a063"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Fields : IEnumerable
    {
        new IEnumerator GetEnumerator();
        int Count { get; }
        Field this[int Index] { get; }
        int Update();
        Field Add(Range Range, [Optional] ref object Type, [Optional] ref object Text, [Optional] ref object PreserveFormatting);
    }

    [ComImport, Guid("d43c2087-62bc-5e4a-af18-29ee024a7b5a"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Field
    {
        Range Code { get; }
        Range Result { get; }
        bool Locked { get; set; }
        WdFieldType Type { get; }
        void Delete();
        void Select();
        bool Update();
        void Unlink();
    }

    [ComImport, Guid("e08727e6-72af-510a-8725-90f58ae04f87"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface FormFields
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        FormField Add(Range Range, WdFieldType Type);
    }

    [ComImport, Guid("b17cb28b-e0c9-58fa-9e5f-d6fa784d386d"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface FormField
    {
        TextInput TextInput { get; }
        string Result { get; set; }
        string Name { get; set; }
        Range Range { get; }
    }

    [ComImport, Guid("f081a02d-26d4-522b-b3e3-d698907f5b1f"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface TextInput
    {
        string Default { get; set; }
        void EditType(WdTextFormFieldType Type, [Optional] ref object Default, [Optional] ref object Format, [Optional] ref object Enabled);
    }

    [ComImport, Guid("86414733-0b82-548c-82f6-87cfd40b893c"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Find
    {
        Replacement Replacement { get; }
        bool MatchWildcards { get; set; }
        string Text { get; set; }
        bool Forward { get; set; }
        WdFindWrap Wrap { get; set; }
        void ClearFormatting();
        bool Execute([Optional] ref object FindText, [Optional] ref object MatchCase, [Optional] ref object MatchWholeWord, [Optional] ref object MatchWildcards, [Optional] ref object MatchSoundsLike, [Optional] ref object MatchAllWordForms, [Optional] ref object Forward, [Optional] ref object Wrap, [Optional] ref object Format, [Optional] ref object ReplaceWith, [Optional] ref object Replace, [Optional] ref object MatchKashida, [Optional] ref object MatchDiacritics, [Optional] ref object MatchAlefHamza, [Optional] ref object MatchControl);
    }

    [ComImport, Guid("c56ad060-d3dc-5d88-ba65-cc50e26bf217"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Replacement
    {
        string Text { get; set; }
        Font Font { get; }
        ParagraphFormat ParagraphFormat { get; }
        int Highlight { get; set; }
        void ClearFormatting();
    }

    [ComImport, Guid("9efc8c20-0cb1-573a-a5f6-43502a3cb965"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Shapes
    {
        IEnumerator GetEnumerator();
        int Count { get; }
    }

    [ComImport, Guid("be4ef724-f191-5a1c-a76b-25648b450e6e"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ShapeRange
    {
        IEnumerator GetEnumerator();
        int Count { get; }
    }

    [ComImport, Guid("54d0c19e-b02a-5784-9b40-2a7cb12a325b"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Shape
    {
        TextFrame TextFrame { get; }
    }

    [ComImport, Guid("1d79da78-a31b-525d-b570-62a859dcd970"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface TextFrame
    {
        Range ContainingRange { get; }
        Range TextRange { get; }
        int HasText { get; }
    }

    [ComImport, Guid("ced5d5d7-26e2-5c94-b5e1-c3f1adcbd1b5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Tables
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Table this[int Index] { get; }
        Table Add(Range Range, int NumRows, int NumColumns, [Optional] ref object DefaultTableBehavior, [Optional] ref object AutoFitBehavior);
    }

    [ComImport, Guid("5f6b7233-7af5-5f5e-a74f-01961fb19562"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Table
    {
        Borders Borders { get; }
        Columns Columns { get; }
        Rows Rows { get; }
        Range Range { get; }
        Cell Cell(int Row, int Column);
        void Select();
        void Delete();
    }

    [ComImport, Guid("71df3875-ad81-5878-95db-80a8cd8a4ad9"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Columns
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Column this[int Index] { get; }
    }

    [ComImport, Guid("b7f88d69-f28a-5225-acbd-cce2ca9c9898"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Column
    {
        void SetWidth(float ColumnWidth, WdRulerStyle RulerStyle);
        float Width { get; set; }
    }

    [ComImport, Guid("3006cfc2-1837-590d-902d-e07cbbb2f160"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Rows
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Row this[int Index] { get; }
        float LeftIndent { get; set; }
    }

    [ComImport, Guid("9a7d97c2-9b45-5392-9d5c-3a2767cbdfeb"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Row
    {
        Cells Cells { get; }
        float Height { get; set; }
        Range Range { get; }
        Shading Shading { get; }
        Borders Borders { get; }
    }

    [ComImport, Guid("29f7b90b-a0f6-5305-aaef-d19df564e251"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Cells
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Cell this[int Index] { get; }
        void Merge();
        WdCellVerticalAlignment VerticalAlignment { get; set; }
    }

    [ComImport, Guid("c5be0ece-e2fc-5cc1-a1f6-b065a7e32bac"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Cell
    {
        Borders Borders { get; }
        Range Range { get; }
        WdCellVerticalAlignment VerticalAlignment { get; set; }
        Shading Shading { get; }
        float Width { get; set; }
        void Select();
    }

    [ComImport, Guid("ad200192-5218-5fbc-906c-18ea89e23c70"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Borders
    {
        Border this[WdBorderType Index] { get; }
        WdLineStyle OutsideLineStyle { get; set; }
        WdLineStyle InsideLineStyle { get; set; }
        int Enable { get; set; }
        WdColorIndex OutsideColorIndex { get; set; }
        WdColorIndex InsideColorIndex { get; set; }
    }

    [ComImport, Guid("96649510-3654-57af-a113-0969f54c2510"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Border
    {
        WdLineStyle LineStyle { get; set; }
    }

    [ComImport, Guid("6ecb22ab-617c-5ba3-b573-a5d398783274"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Shading
    {
        WdTextureIndex Texture { get; set; }
        /// <summary>
        /// BackgroundPatternColor is an int here, where Word's interop types it as the WdColor
        /// enumeration, so callers set it by number rather than by a WdColor name.
        /// </summary>
        int BackgroundPatternColor { get; set; }
        WdColorIndex BackgroundPatternColorIndex { get; set; }
    }

    [ComImport, Guid("8f19dae2-147d-555a-ae67-e24c19c1a3ed"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ContentControls
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        ContentControl Add(WdContentControlType Type, [Optional] ref object Range);
    }

    [ComImport, Guid("54e988a3-25b4-5785-aca1-57956965aad8"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ContentControl
    {
        Range Range { get; }
        string DateDisplayFormat { get; set; }
        string Title { get; set; }
        string Tag { get; set; }
        void SetPlaceholderText(BuildingBlock BuildingBlock = null, Range Range = null, string Text = "");
    }

    [ComImport, Guid("63f239cd-a754-5d3e-bf88-138405dcb888"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface BuildingBlock
    {
        string Name { get; }
    }

    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatTemplate = 1,
        wdFormatHTML = 8,
        wdFormatFilteredHTML = 10,
        wdFormatXMLDocument = 12,
        wdFormatXMLTemplate = 14,
        wdFormatDocumentDefault = 16,
        wdFormatPDF = 17,
        wdFormatXPS = 18,
        wdFormatOpenDocumentText = 23,
    }

    /// <summary>
    /// Only some of Word's color indexes are declared, with the same numbers Word uses; Word's
    /// other indexes are missing here and can be reached only by casting a number to WdColorIndex.
    /// </summary>
    public enum WdColorIndex
    {
        wdAuto = 0,
        wdBlack = 1,
        wdBlue = 2,
        wdPink = 5,
        wdRed = 6,
        wdYellow = 7,
        wdDarkRed = 13,
        wdGray25 = 16,
    }

    public enum WdReplace
    {
        wdReplaceNone = 0,
        wdReplaceOne = 1,
        wdReplaceAll = 2,
    }

    public enum WdParagraphAlignment
    {
        wdAlignParagraphLeft = 0,
        wdAlignParagraphCenter = 1,
        wdAlignParagraphRight = 2,
        wdAlignParagraphJustify = 3,
    }

    public enum WdFieldType
    {
        wdFieldEmpty = -1,
        wdFieldFormTextInput = 70,
    }

    public enum WdUnderline
    {
        wdUnderlineNone = 0,
        wdUnderlineSingle = 1,
    }

    public enum WdLineStyle
    {
        wdLineStyleNone = 0,
        wdLineStyleSingle = 1,
    }

    public enum WdCollapseDirection
    {
        wdCollapseEnd = 0,
        wdCollapseStart = 1,
    }

    public enum WdViewType
    {
        wdNormalView = 1,
        wdPrintView = 3,
    }

    public enum WdStoryType
    {
        wdMainTextStory = 1,
    }

    public enum WdSpecialPane
    {
        wdPaneNone = 0,
    }

    public enum WdSaveOptions
    {
        wdPromptToSaveChanges = -2,
        wdSaveChanges = -1,
        wdDoNotSaveChanges = 0,
    }

    public enum WdCellVerticalAlignment
    {
        wdCellAlignVerticalTop = 0,
        wdCellAlignVerticalCenter = 1,
        wdCellAlignVerticalBottom = 3,
    }

    public enum WdRulerStyle
    {
        wdAdjustNone = 0,
        wdAdjustProportional = 1,
        wdAdjustFirstColumn = 2,
        wdAdjustSameWidth = 3,
    }

    public enum WdUnits
    {
        wdCharacter = 1,
        wdWord = 2,
        wdSentence = 3,
        wdParagraph = 4,
        wdLine = 5,
        wdStory = 6,
    }

    public enum WdBorderType
    {
        wdBorderTop = -1,
        wdBorderLeft = -2,
        wdBorderBottom = -3,
        wdBorderRight = -4,
    }

    public enum WdContentControlType
    {
        wdContentControlRichText = 0,
        wdContentControlText = 1,
        wdContentControlDate = 6,
    }

    public enum WdTextureIndex
    {
        wdTextureNone = 0,
    }

    public enum WdStatistic
    {
        wdStatisticWords = 0,
        wdStatisticLines = 1,
        wdStatisticPages = 2,
    }

    public enum WdFindWrap
    {
        wdFindStop = 0,
        wdFindContinue = 1,
        wdFindAsk = 2,
    }

    public enum WdTextFormFieldType
    {
        wdRegularText = 0,
    }
}
