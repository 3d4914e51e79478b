using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.ValriRio.Fields;
using Microsoft.Office.Interop.Word;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace OBVATO.ValriRio.Word
{
    /// <summary>
    /// Word automation of the document generator: attaches to Word (or starts it), opens and
    /// creates documents, and reads or writes the generator's fields at the cursor. A field is
    /// written as Word writes a field code ({ MERGEFIELD TAG \sw value }, { JASK ... },
    /// { JLST ... }, { ACCORD ... }), locked so that a field update keeps the text shown in it.
    /// </summary>
    public static class WordApplicationHelper
    {
        #region Word App
        private static OBVATO.Utilities.Logging.Logger m_logger;

        [System.Diagnostics.DebuggerStepThrough]
        private static Microsoft.Office.Interop.Word.Application GetCurrentWordApplication()
        {
            Microsoft.Office.Interop.Word.Application word = null;
            try
            {
                word = Marshal.GetActiveObject("Word.Application") as Microsoft.Office.Interop.Word.Application;
            }
            catch
            {
            }
            return word;
        }

        private static Microsoft.Office.Interop.Word.Application CreateWordApplication()
        {
            Type wordType = Type.GetTypeFromProgID("Word.Application");
            return wordType == null ? null : Activator.CreateInstance(wordType) as Microsoft.Office.Interop.Word.Application;
        }

        /// <summary>
        /// Attaches to a running Word or starts one, retrying once after 500 ms; null when Word is
        /// not installed.
        /// </summary>
        public static Microsoft.Office.Interop.Word.Application WordApplication
        {
            get
            {
                Microsoft.Office.Interop.Word.Application word = GetCurrentWordApplication();
                if (word == null)
                {
                    try
                    {
                        word = CreateWordApplication();
                    }
                    catch
                    {
                    }
                    if (word == null)
                    {
                        Thread.Sleep(500);
                        try
                        {
                            word = CreateWordApplication();
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Exception(Log, ex);
                        }
                    }
                }
                return word;
            }
        }
        #endregion

        #region Documents
        /// <summary>
        /// A new blank document; null when Word is not available.
        /// </summary>
        public static Document NewDocument(bool visible = true)
        {
            Document doc = null;
            var word = WordApplication;
            if (word != null)
            {
                doc = word.Documents.Add(Visible: visible);
                if (visible)
                    ShowDocument(doc);
            }
            return doc;
        }

        /// <summary>
        /// A document made from a template or model file; a relative path is taken under the model
        /// folder of the context. With writable, the file itself is opened for editing instead of
        /// a new document being made from it. Null when the file does not exist or Word is not
        /// available.
        /// </summary>
        public static Document NewDocument(string path, bool writable, Context context = null)
        {
            string fullPath = GetModelPath(path, context);
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
            {
                Log.Error("NewDocument: file not found {0}", fullPath);
                return null;
            }
            if (writable)
                return OpenDocument(fullPath, true);

            Document doc = null;
            var word = WordApplication;
            if (word != null)
            {
                doc = word.Documents.Add(Template: fullPath, Visible: true);
                ShowDocument(doc);
            }
            return doc;
        }

        /// <summary>
        /// Opens a file for editing; null when the file does not exist, Word is not available or
        /// the opening fails.
        /// </summary>
        public static Document OpenDocument(string path, bool visible = true)
        {
            return Open(path, false, visible);
        }

        public static Document OpenReadOnly(string path, bool visible = true)
        {
            return Open(path, true, visible);
        }

        private static Document Open(string path, bool readOnly, bool visible)
        {
            Document doc = null;
            using (LoggerHelper.CreateMethodLogger(Log, "Open"))
            {
                try
                {
                    if (File.Exists(path))
                    {
                        var word = WordApplication;
                        if (word != null)
                        {
                            doc = word.Documents.Open(path, ReadOnly: readOnly, AddToRecentFiles: false, Visible: visible);
                            if (doc != null && visible)
                                ShowDocument(doc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }
            return doc;
        }

        /// <summary>
        /// Closes without asking; the changes are saved only with saveChanges.
        /// </summary>
        public static void CloseDocument(Document doc, bool saveChanges)
        {
            if (doc == null)
                return;
            try
            {
                doc.Close(saveChanges ? WdSaveOptions.wdSaveChanges : WdSaveOptions.wdDoNotSaveChanges);
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
            }
        }

        /// <summary>
        /// Window activation failures are only logged: the document stays usable.
        /// </summary>
        private static void ShowDocument(Document doc)
        {
            if (doc == null)
                return;
            try
            {
                doc.Application.Visible = true;
                doc.ActiveWindow.Visible = true;
                doc.ActiveWindow.Activate();
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
            }
        }

        /// <summary>
        /// The path of a Word template of the model folder of the context; "" gives the folder
        /// itself (with its trailing separator).
        /// </summary>
        public static string GetWordTemplate(string name, Context context)
        {
            return GetModelPath(name ?? "", context);
        }

        private static string GetModelPath(string path, Context context)
        {
            if (path != null && Path.IsPathRooted(path))
                return path;
            if (context == null)
                context = Singleton<Contexts>.Instance.CurrentContext;
            string modelDir = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_Modele) ?? "";
            if (string.IsNullOrEmpty(path))
                return modelDir.Length > 0 && !modelDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? modelDir + Path.DirectorySeparatorChar : modelDir;
            return Path.Combine(modelDir, path);
        }

        /// <summary>
        /// The folder that Word offers when the document is saved the first time.
        /// </summary>
        public static void SetDefaultSavePath(Document doc, string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                dynamic word = doc.Application;
                word.ChangeFileOpenDirectory(path);
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
            }
        }

        /// <summary>
        /// The file name that Word offers when the document is saved the first time: Word takes
        /// it from the document's title.
        /// </summary>
        public static void SetDefaultSaveName(Document doc, string name)
        {
            try
            {
                dynamic document = doc;
                dynamic properties = document.BuiltInDocumentProperties;
                properties["Title"].Value = name;
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
            }
        }
        #endregion

        #region Selection
        /// <summary>
        /// The field under the cursor or selection (in the selection, or around it); null when
        /// there is none.
        /// </summary>
        public static Field GetCurrentFieldSelection(Document doc)
        {
            try
            {
                Selection selection = doc.ActiveWindow.Selection;
                Range range = selection.Range;
                if (range.Fields.Count > 0)
                    return range.Fields[1];

                int start = selection.Start;
                int end = selection.End;
                foreach (Field field in doc.Fields)
                {
                    // A field runs from its opening brace, just before its code, to its closing
                    // brace, just after its result.
                    int fieldStart = field.Code.Start - 1;
                    int fieldEnd = Math.Max(field.Code.End, field.Result.End) + 1;
                    if (start >= fieldStart && end <= fieldEnd)
                        return field;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
            }
            return null;
        }

        /// <summary>
        /// The selected text without its trailing paragraph mark; "" for a bare cursor.
        /// </summary>
        public static string GetCurrentTextSelection(Document doc)
        {
            try
            {
                Selection selection = doc.ActiveWindow.Selection;
                if (selection.Start == selection.End)
                    return string.Empty;
                return (selection.Text ?? string.Empty).TrimEnd('\r', '\n', '\a').Trim();
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
            }
            return string.Empty;
        }

        private static string GetFieldCode(Field field)
        {
            return field == null || field.Code == null ? null : (field.Code.Text ?? string.Empty).Trim();
        }

        private static bool IsMergeField(string code)
        {
            return code != null && code.StartsWith("MERGEFIELD ", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The options of the merge field under the cursor; null when the cursor is not on a
        /// MERGEFIELD.
        /// </summary>
        public static JDFieldOption GetSelectedFieldOption(Document doc)
        {
            string code = GetFieldCode(GetCurrentFieldSelection(doc));
            return IsMergeField(code) ? new JDFieldOption(code) : null;
        }

        /// <summary>
        /// The bloc (document, text or group) whose field code is the tag of the merge field under
        /// the cursor, ignoring case; null when there is none.
        /// </summary>
        public static ContentBase GetSelectedBlock(Document doc, Context context)
        {
            string code = GetFieldCode(GetCurrentFieldSelection(doc));
            if (!IsMergeField(code))
                return null;
            string tag = new JDFieldOption(code).Tag;
            return ContentBaseCollection.GetContentOfTypes(context, ContentType.Doc, ContentType.Text, ContentType.Group)
                .FirstOrDefault(x => !string.IsNullOrEmpty(x.FieldCode) && string.Equals(x.FieldCode, tag, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The field code that inserts a bloc: the bloc's field code as a MERGEFIELD.
        /// </summary>
        public static string ConvertBlockFieldCode(string fieldCode)
        {
            string code = (fieldCode ?? string.Empty).Trim();
            if (!IsMergeField(code))
                code = "MERGEFIELD " + code;
            return " " + code + " ";
        }
        #endregion

        #region Insert / Edit
        /// <summary>
        /// Replaces the selection with a locked field of that code showing that text.
        /// </summary>
        private static Field AddField(Document doc, string code, string text)
        {
            Range range = doc.ActiveWindow.Selection.Range;
            Field field = range.Fields.Add(range, WdFieldType.wdFieldEmpty, code, false);
            field.Result.Text = text;
            field.Locked = true;
            return field;
        }

        /// <summary>
        /// Rewrites the field under the cursor, or inserts one when there is none.
        /// </summary>
        private static Field SetField(Document doc, Field field, string code, string text)
        {
            if (field == null)
                return AddField(doc, code, text);
            field.Locked = false;
            field.Code.Text = code;
            field.Result.Text = text;
            field.Locked = true;
            return field;
        }

        private static string Placeholder(string text)
        {
            return "{" + text + "}";
        }

        public static void InsertFieldOption(JDFieldOption option, Document doc)
        {
            AddField(doc, option.Code, Placeholder(option.Tag));
        }

        public static void EditFieldOption(JDFieldOption option, Document doc)
        {
            SetField(doc, GetCurrentFieldSelection(doc), option.Code, Placeholder(option.Tag));
        }

        public static void InsertBlock(ContentBase block, Document doc)
        {
            AddField(doc, ConvertBlockFieldCode(block.FieldCode), Placeholder(block.FieldCode));
        }

        public static void EditBlock(ContentBase block, Document doc)
        {
            SetField(doc, GetCurrentFieldSelection(doc), ConvertBlockFieldCode(block.FieldCode), Placeholder(block.FieldCode));
        }

        public static void InsertAsk(JDAskOption option, Document doc)
        {
            AddField(doc, option.Code, Placeholder(option.Question));
        }

        public static void EditAsk(JDAskOption option, Document doc)
        {
            SetField(doc, GetCurrentFieldSelection(doc), option.Code, Placeholder(option.Question));
        }

        public static void InsertPERLst(JDLstOption option, Document doc)
        {
            AddField(doc, option.Code, Placeholder(option.Tag));
        }

        public static void EditPERLst(JDLstOption option, Document doc)
        {
            SetField(doc, GetCurrentFieldSelection(doc), option.Code, Placeholder(option.Tag));
        }

        /// <summary>
        /// Puts the text to agree in an ACCORD field: the field shows the text, its code holds the
        /// agreement options. An existing field is rewritten, else the selection becomes the field.
        /// </summary>
        public static void AccordSelectionText(Document doc, JDAccordOption option, string text, Field field)
        {
            SetField(doc, field, option.Code, text ?? string.Empty);
        }

        /// <summary>
        /// The text when the agreement dictionary has no entry for it (so that one can be added),
        /// "" when it has one or the text is empty.
        /// </summary>
        public static string CheckIfAccordAlreadyInDictionary(string text, Context context)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;
            string key = text.Replace('’', '\'').Replace('‘', '\'');
            var dictionary = new OBVATO.Core.DocGenerator.TextAccord(context).SPDict;
            bool found = dictionary.ContainsKey(key) || dictionary.Keys.Any(x => string.Equals(x, key, StringComparison.CurrentCultureIgnoreCase));
            return found ? string.Empty : text;
        }
        #endregion

        private static OBVATO.Utilities.Logging.Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ValriRio.Word.WordApplicationHelper"); return m_logger; } }
    }
}
