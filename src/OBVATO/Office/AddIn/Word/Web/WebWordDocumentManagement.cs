/*
 * Links Word documents to a remote document store through a web session per document, and runs
 * opening, saving, versioning, template editing and template-field insertion from the add-in
 * ribbon. Nearly every public action first resolves the active document's session through
 * GetWordDocModel, which can connect it and ask for a matter, and stops when that gives null or a
 * disconnected session. Save paths write the document to disk or to a temp folder, open a read
 * stream on that file and upload it. During the upload they keep the session's Saving flag set,
 * then update DocSaved, JaltetroDocId and CurrentDocName, so the next Save can tell whether a
 * direct upload is possible. Field, question, list and agreement commands check the current field
 * selection to choose between editing a field and inserting a new one.
 */
using OBVATO.Office.Addin;
using OBVATO.Utilities.Logging;
using AlvoBex.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.Office.AddIn.Word.Web
{
    /// <summary>
    /// Word implementation of the base document management. The parameterless overrides act on the
    /// active Word document and hand it to overloads that take an explicit document.
    /// </summary>
    public class WebWordDocumentManagement : WebDocumentManagement
    {
        private const string c_PdfWordExtension = ".docxpdf";
        /// <summary>
        /// Added when a document name has no extension. For example, a new document named Document1
        /// is offered as Document1.docx in the save dialog, and a web document named Report with no
        /// extension gets a temp copy called Report.docx.
        /// </summary>
        private const string c_DefaultWordExtension = ".docx";

        #region Properties

        /// <summary>
        /// Backing field for the Log property. It stays null until the first log call creates the
        /// logger.
        /// </summary>
        private Logger m_logger = null;
        #endregion

        #region Constructor & Initialization

        /// <summary>
        /// Passes the add-in context to the base constructor. No session or logger is created here.
        /// </summary>
        public WebWordDocumentManagement(AddinWebInformations context) : base(context) { }
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Tries a silent connection for the given document. It returns true only when the session
        /// was disconnected and ConnectSession, called with false as its second argument, reports
        /// success. A session that is already connected returns false. When the document has no
        /// session, a new one is created here but not attached to the document.
        /// </summary>
        public bool TryAutoLogin(Microsoft.Office.Interop.Word.Document doc)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "TryAutoLogin"))
            {
                AddinWebSession wc = WebWordAddinHelper.GetWordDocSession(doc);
                if (wc == null)
                {
                    wc = new AddinWebSession();
                }
                if (!wc.IsConnected)
                {
                    return WebWordAddinHelper.ConnectSession(wc, false);
                }
                return false;
            }
        }

        /// <summary>
        /// Shows the document picker for the matter of the active document, then opens the chosen
        /// file in Word as a new document with its own session. GetWordDocModel, with both flags
        /// set, may connect and prompt for a matter first. If that gives no connected session, no
        /// picker is shown. Exceptions from this outer part are caught and dropped without a
        /// message.
        /// </summary>
        public override void Open()
        {
            try
            {
                AddinWebSession wc = GetWordDocModel(Globals.ThisAddIn.Application.ActiveDocument, true, true);
                if (wc == null || !wc.IsConnected)
                    return;

                // The callback receives a local file name and the store id of the picked document.
                // Only a non-empty name of a file that exists on disk is opened.
                new OBVATO.Business.UI.WebJaltetroDocOpenView(wc.Api, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)), wc.MatterId, (filename, gdedocId) =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(filename) && System.IO.File.Exists(filename))
                        {
                            var doc = Globals.ThisAddIn.Application.Documents.Open(filename);
                            if (doc != null)
                            {
                                // The opened document gets a new session built from the current
                                // one. That session is then given the picked document's store id
                                // and Word's full name for the file, which a later Save compares
                                // against.
                                var wcDoc = new AddinWebSession(wc);
                                wcDoc.JaltetroDocId = gdedocId;
                                wcDoc.CurrentDocName = doc.FullName;
                                WebWordAddinHelper.AttachSession(doc, wcDoc);
                                // Both flags are set after attaching, so the freshly opened file
                                // starts out unmodified for the add-in and for Word alike.
                                wcDoc.DocSaved = true;
                                doc.Saved = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while opening the file are caught inside the callback and shown
                        // to the user, so they do not escape into the picker dialog.
                        OBVATO.Core.UI.JCMsgBox.Show(ex.Message);
                    }
                }).ShowDialog();
                // Runs after the modal dialog closes, so the ribbon is redrawn once any picked
                // document has been opened and attached.
                AddinInfo.AddinRibbon.Refresh();

            }
            catch {
            }
        }
        /// <summary>
        /// Save to the current Model
        /// </summary>
        public override void Save()
        {
            // Uses whichever document is active at the moment of the call.
            var doc = Globals.ThisAddIn.Application.ActiveDocument;
            Save(doc);
        }

        /// <summary>
        /// Writes the document back to its store entry in the formats that the session's SaveFormat
        /// asks for, then reports the upload result. The ribbon refresh at the end is skipped when
        /// the method returns early for lack of a connected session with a matter, but it still
        /// runs after a logged exception.
        /// </summary>
        public void Save(Microsoft.Office.Interop.Word.Document wordDoc)
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                AddinWebSession wc = GetWordDocModel(wordDoc, true, true);
                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    // A direct upload needs a store id and an unchanged file location. A document
                    // saved elsewhere through Word's own dialog has a FullName that differs from
                    // CurrentDocName, so it goes through Save As instead. The parameterless SaveAs
                    // called here works on the active document, not on the wordDoc argument.
                    if (wc.JaltetroDocId == 0 || wc.CurrentDocName != wordDoc.FullName)
                    {
                        SaveAs();
                    }
                    else
                    {
                        var jaltetroDoc = ATJaltetro.GetJaltetroDoc(wc.Api, wc.JaltetroDocId);
                        // A null result means the store entry can no longer be read, so the user
                        // is sent to Save As to choose a new target.
                        if (jaltetroDoc == null)
                        {
                            SaveAs();
                        }
                        else
                        {
                            // Saving stays true for the whole property update, write and upload.
                            // The finally block resets it even when Word or the upload throws.
                            wc.Saving = true;

                            UploadResultViewModel uploadResult = null;
                            try
                            {
                                // The entity key and the entry's object id are written as custom
                                // document properties before any save, so the written file carries
                                // them.
                                UpdateDocLocation(wordDoc, wc.Api.EntityKey, jaltetroDoc.ObjectId.ToString());
                                // The chosen format is also stored in the document as
                                // JCSaveFormat, so it travels with the file.
                                OBVATO.ValriRio.Word.WordPropertiesHelper.SetCustomProperties("JCSaveFormat", wordDoc, wc.SaveFormat.ToString());
                                // SaveFormat selects the outputs: a value above 0 uploads a PDF,
                                // and a value below 2 uploads the Word file. So 0 uploads only the
                                // Word file, 1 uploads both and 2 uploads only the PDF. With 1,
                                // both blocks run and the Word upload's result replaces the PDF
                                // one, so only the second outcome is reported.
                                if (wc.SaveFormat > 0)
                                {
                                    // PDF
                                    var tmppdffilename = System.IO.Path.Combine(GetTempPath(), jaltetroDoc.Name);
                                    // The PDF takes the entry's name with its extension swapped.
                                    // For example, an entry named Letter.docx gives Letter.pdf in
                                    // the add-in temp folder, and the upload uses the short name
                                    // Letter.pdf.
                                    tmppdffilename = System.IO.Path.ChangeExtension(tmppdffilename, ".pdf");
                                    // Word writes the PDF to disk first, and the stream below then
                                    // reads that file. FileShare.ReadWrite lets the stream open a
                                    // file that another handle still holds with write access.
                                    wordDoc.SaveAs(tmppdffilename, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF);
                                    using (var fs = new System.IO.FileStream(tmppdffilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                    {
                                        uploadResult = ATJaltetro.UploadJaltetroDoc(wc.Api,
                                            System.IO.Path.GetFileName(tmppdffilename),
                                            jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId,
                                            fs, jaltetroDoc.FolderName, OBVATO.Core.BusinessTools.JaltetroDocSavingMethod.ArchiveBeforeUpdate);
                                    }
                                }
                                // Below 2, the Word file itself is saved and uploaded, after any
                                // PDF upload.
                                if (wc.SaveFormat < 2)
                                {
                                    wordDoc.Save();
                                    // The document is marked as modified right after saving and
                                    // marked clean again only once the upload step returns. An
                                    // exception during the upload therefore leaves Word treating
                                    // the document as unsaved.
                                    wordDoc.Saved = false;
                                    // Network file ?
                                    var actualFileName = wordDoc.FullName;
                                    // A document opened from a web location has a URL as its
                                    // FullName, and FileStream cannot open a URL. The content is
                                    // saved to a temp copy for the upload and then saved back to
                                    // the URL, so Word's document points at its web location
                                    // again. The temp copy is what gets streamed.
                                    if (actualFileName.StartsWith(@"http://") || actualFileName.StartsWith(@"https://"))
                                    {
                                        var docExt = System.IO.Path.GetExtension(actualFileName);
                                        docExt = !string.IsNullOrEmpty(docExt) ? docExt :  c_DefaultWordExtension;
                                        var lfilename = System.IO.Path.GetFileNameWithoutExtension(actualFileName) + docExt;
                                        var ldoc = System.IO.Path.Combine(GetTempPath(), lfilename);
                                        wordDoc.SaveAs(ldoc);
                                        wordDoc.SaveAs(actualFileName);
                                        actualFileName = ldoc;
                                    }
                                    // The upload keeps the entry's current name, whatever the
                                    // local or temp file is called.
                                    using (var fs = new System.IO.FileStream(actualFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                    {
                                        uploadResult = ATJaltetro.UploadJaltetroDoc(wc.Api, jaltetroDoc.Name,
                                            jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId,
                                            fs, jaltetroDoc.FolderName, OBVATO.Core.BusinessTools.JaltetroDocSavingMethod.ArchiveBeforeUpdate);
                                    }
                                    // Set as soon as the upload call returns, whether it reported
                                    // success or failure. Only an exception leaves the document
                                    // marked as modified.
                                    wordDoc.Saved = true;
                                }
                            }
                            finally
                            {
                                wc.Saving = false;
                            }
                            // A null result, possible only when the upload call itself returns
                            // null, produces neither message.
                            if (uploadResult != null && uploadResult.Success)
                            {
                                wc.DocSaved = true;
                                // DocSaved is set only when the store reports success.
                                OBVATO.Core.UI.JCMsgBox.ShowTimedInfo(Properties.Resources.TxtFileSaved, Properties.Resources.SaveButtonLabel, 1000);
                            }
                            if (uploadResult != null && !uploadResult.Success)
                            {
                                // A failed upload shows the error text from the store and leaves
                                // DocSaved unchanged.
                                OBVATO.Core.UI.JCMsgBox.ShowError(uploadResult.Error);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with their inner message and stack trace and are not
                    // shown to the user. If the failure happened during the upload, the inner
                    // finally has already reset Saving.
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
            // Skipped when the method returned early because no connected session with a matter
            // was available.
            AddinInfo.AddinRibbon.Refresh();
        }

        public override void SaveAs()
        {
            // Uses whichever document is active at the moment of the call.
            var doc = Globals.ThisAddIn.Application.ActiveDocument;
            SaveAs(doc);
        }

        /// <summary>
        /// Lets the user pick a name, format and target in the store, and saves the document
        /// through the dialog's save callback. A document without a store id is offered under the
        /// session's matter. A document with an id opens the dialog on that entry. The ribbon
        /// refresh at the end is skipped on an early return.
        /// </summary>
        public void SaveAs(Microsoft.Office.Interop.Word.Document wordDoc)
        {
            using (var logger = OBVATO.Utilities.Logging.LoggerHelper.CreateMethodLogger(Log, "SaveAs"))
            {
                var wc = GetWordDocModel(wordDoc, true, true);
                if (wc == null || !wc.IsConnected)
                    return;

                // Read before the try block. GetWordDocModel with needMatter set returns null when
                // no matter can be chosen, so a session that reaches this point has a nonzero
                // MatterId.
                int? matterId = wc.MatterId;

                try
                {
                    // The suggested name keeps the document's own name and extension. For example,
                    // Contract.doc stays Contract.doc, and an extensionless Document1 becomes
                    // Document1.docx.
                    var ext = System.IO.Path.GetExtension(wordDoc.FullName);
                    ext = !string.IsNullOrEmpty(ext) ? ext : c_DefaultWordExtension;
                    var defaultfilename = System.IO.Path.GetFileNameWithoutExtension(wordDoc.FullName) + ext;
                    OBVATO.Business.UI.WebJaltetroDocSaveAsView saveAsView = null;
                    // The dialog calls this with the chosen file name. It saves Word's document
                    // into the temp folder under that name, in the format the extension implies,
                    // and returns an open read stream of the result.
                    OBVATO.Business.UI.WebJaltetroDocSaveAsView.SaveFileDelegate saveFile = (fileName) =>
                    {
                        var tmpfilename = System.IO.Path.Combine(GetTempPath(), fileName);
                        // saveAsView is captured by the closure and assigned only after this
                        // delegate is created. The null check covers a call made before that
                        // assignment. Once the view is set, its ObjectId is written into the
                        // document properties.
                        if (saveAsView != null)
                        {
                            UpdateDocLocation(wordDoc, wc.Api.EntityKey, saveAsView.ObjectId.ToString());
                        }
                        // Save As always records format 0 in the file, whichever filter was picked
                        // in the dialog.
                        OBVATO.ValriRio.Word.WordPropertiesHelper.SetCustomProperties("JCSaveFormat", wordDoc, "0");
                        // The format comes from the extension of the chosen name. For example,
                        // Memo.pdf is saved as a PDF and Memo.odt as OpenDocument text.
                        wordDoc.SaveAs(tmpfilename, GetFormatFromFilename(tmpfilename));
                        return new System.IO.FileStream(tmpfilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    };
                    if (wc.JaltetroDocId == 0)
                    {
                        saveAsView = new OBVATO.Business.UI.WebJaltetroDocSaveAsView(wc.Api,
                        defaultfilename,
                        OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)),
                        matterId.Value,
                        saveFile);
                    }
                    else
                    {
                        saveAsView = new OBVATO.Business.UI.WebJaltetroDocSaveAsView(wc.Api, wc.JaltetroDocId,
                        saveFile);
                    }
                    // Filters are offered in this order. Each filter pairs a resource label with
                    // the extension it produces.
                    saveAsView.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.DocxFilterName, ".docx"));
                    saveAsView.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.DocFilterName, ".doc"));
                    saveAsView.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.DotxFilterName, ".dotx"));
                    saveAsView.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.DotFilterName, ".dot"));
                    saveAsView.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.PdfFilterName, ".pdf"));
                    saveAsView.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.XpsFilterName, ".xps"));
                    saveAsView.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.OdtFilterName, ".odt"));

                    // A combined filter that carries both .pdf and .docx. It is preselected when
                    // SaveFormat is 1, the value for which Save uploads both a PDF and the Word
                    // file.
                    var lPDFWordFormat = new OBVATO.Core.UI.FileExtensionFilter(Properties.Resources.PdfWordFilterName, new string[] { ".pdf", ".docx" });
                    saveAsView.Extensions.Add(lPDFWordFormat);

                    // The default is selected first, so the SaveFormat check below can override
                    // it.
                    saveAsView.SelectDefaultExtension();

                    if (wc.SaveFormat == 1)
                    {
                        saveAsView.SelectedExtension = lPDFWordFormat;
                    }

                    // Choosing another matter in the dialog updates the session's matter id and
                    // description. A null matter leaves both unchanged.
                    saveAsView.OnMatterChange = (matter) =>
                    {
                        if (matter != null)
                        {
                            wc.MatterId = matter.Id;
                            wc.MatterDescription = matter.Number;
                        }
                    };
                    // Session and document state change only when the dialog reports that every
                    // file was saved. The new store id lets later Save and CreateVersion calls
                    // upload directly.
                    saveAsView.OnFileSaved = (jaltetroDocId, allSaved) =>
                    {
                        if (allSaved && wc != null)
                        {
                            wc.JaltetroDocId = jaltetroDocId;
                            wc.DocSaved = true;
                            wordDoc.Saved = true;
                            OBVATO.Core.UI.JCMsgBox.ShowTimedInfo(Properties.Resources.TxtFileSaved, Properties.Resources.SaveAsButtonLabel, 1000);
                            // Recorded last, so it holds the document's FullName after the
                            // dialog's save. Save and CreateVersion compare against it to detect a
                            // later move of the file.
                            wc.CurrentDocName = wordDoc.FullName;
                        }
                    };
                    // Add the document classifications
                    int templateId = wc.TemplateId;
                    // Only a session built from a template, with a nonzero TemplateId, adds
                    // classifications. The template is read from the server each time Save As
                    // opens.
                    if (templateId != 0)
                    {
                        var tpl = ATDocGenerator.GetTemplate(wc.Api, templateId);
                        if (tpl != null && tpl.Classifications != null)
                        {
                            // Only classifications of the session's template whose definition
                            // links to the JaltetroDoc class are copied to the document. An item
                            // already present with the same Id is not added twice.
                            foreach (var classificationItem in tpl.Classifications.Where(x => x.ClassificationItem.Definition.DefLinks.Any(y => y.ObjectClassId == OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.JaltetroDoc)))).Select(x => x.ClassificationItem))
                            {
                                // Check if not already exist
                                if (!saveAsView.SelectedDoc.Classifications.Any(x => x.ClassificationItem != null && x.ClassificationItem.Id == classificationItem.Id))
                                {
                                    saveAsView.SelectedDoc.Classifications.Add(new ClassificationItemLinkViewModel() { ClassificationItem = classificationItem });
                                }
                            }
                        }
                    }
                    // Saving is true only while the modal dialog is open, which covers the save
                    // callback and the upload the dialog triggers.
                    wc.Saving = true;
                    saveAsView.ShowDialog();
                    wc.Saving = false;
                }
                catch (Exception ex)
                {
                    // Reset here as well, because an exception from ShowDialog or from the setup
                    // above would skip the reset after the dialog.
                    wc.Saving = false;
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
            AddinInfo.AddinRibbon.Refresh();
        }

        public override void CreateVersion()
        {
            // Uses whichever document is active at the moment of the call.
            var doc = Globals.ThisAddIn.Application.ActiveDocument;
            CreateVersion(doc);
        }

        /// <summary>
        /// Uploads the document as a new version with a comment from the user. The routing to Save
        /// As and the format handling follow Save. The differences are the comment prompt and the
        /// saving method passed with the Word upload.
        /// </summary>
        public void CreateVersion(Microsoft.Office.Interop.Word.Document wordDoc)
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "CreateVersion"))
            {
                AddinWebSession wc = GetWordDocModel(wordDoc, true, true);

                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    if (wc.JaltetroDocId == 0 || wc.CurrentDocName != wordDoc.FullName)
                    {
                        SaveAs();
                    }
                    else
                    {
                        var jaltetroDoc = ATJaltetro.GetJaltetroDoc(wc.Api, wc.JaltetroDocId);
                        if (jaltetroDoc == null)
                        {
                            SaveAs();
                        }
                        else
                        {
                            var comment = default(string);
                            // Nothing is saved when the prompt is cancelled or the comment is left
                            // empty. The method then only refreshes the ribbon.
                            if (OBVATO.Core.UI.JCSaveCancelInputDialog.AskInput(ref comment, jaltetroDoc.Name, OBVATO.Core.UI.UIStrings.TxtComment))
                            {
                                if (!string.IsNullOrEmpty(comment))
                                {
                                    wc.Saving = true;
                                    UploadResultViewModel uploadResult = null;
                                    try
                                    {
                                        UpdateDocLocation(wordDoc, wc.Api.EntityKey, jaltetroDoc.ObjectId.ToString());
                                        OBVATO.ValriRio.Word.WordPropertiesHelper.SetCustomProperties("JCSaveFormat", wordDoc, wc.SaveFormat.ToString());
                                        // The PDF copy is uploaded with the same saving method as
                                        // a plain Save and without the comment.
                                        if (wc.SaveFormat > 0)
                                        {
                                            // PDF
                                            var tmppdffilename = System.IO.Path.Combine(GetTempPath(), jaltetroDoc.Name);
                                            tmppdffilename = System.IO.Path.ChangeExtension(tmppdffilename, ".pdf");
                                            wordDoc.SaveAs(tmppdffilename, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF);
                                            using (var fs = new System.IO.FileStream(tmppdffilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                            {
                                                uploadResult = ATJaltetro.UploadJaltetroDoc(wc.Api,
                                                    System.IO.Path.GetFileName(tmppdffilename),
                                                    jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId,
                                                    fs, jaltetroDoc.FolderName, OBVATO.Core.BusinessTools.JaltetroDocSavingMethod.ArchiveBeforeUpdate);
                                            }
                                        }
                                        // Below 2, the Word file is saved locally and uploaded,
                                        // with the same handling of web locations as in Save.
                                        if (wc.SaveFormat < 2)
                                        {
                                            wordDoc.Save();
                                            wordDoc.Saved = false;
                                            // Network file ?
                                            var actualFileName = wordDoc.FullName;
                                            if (actualFileName.StartsWith(@"http://") || actualFileName.StartsWith(@"https://"))
                                            {
                                                var docExt = System.IO.Path.GetExtension(actualFileName);
                                                docExt = !string.IsNullOrEmpty(docExt) ? docExt : c_DefaultWordExtension;
                                                var lfilename = System.IO.Path.GetFileNameWithoutExtension(actualFileName)+docExt;
                                                var ldoc = System.IO.Path.Combine(GetTempPath(), lfilename);
                                                wordDoc.SaveAs(ldoc);
                                                wordDoc.SaveAs(actualFileName);
                                                actualFileName = ldoc;
                                            }
                                            using (var fs = new System.IO.FileStream(actualFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                            {
                                                // ArchiveAndCopy and the comment are passed only
                                                // with this upload. With SaveFormat 2 or higher,
                                                // only the PDF is uploaded, so no upload receives
                                                // the comment.
                                                uploadResult = ATJaltetro.UploadJaltetroDoc(wc.Api, jaltetroDoc.Name,
                                                    jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId,
                                                    fs, jaltetroDoc.FolderName, OBVATO.Core.BusinessTools.JaltetroDocSavingMethod.ArchiveAndCopy, null, null, null, false, comment);
                                            }
                                            wordDoc.Saved = true;
                                        }
                                    }
                                    finally
                                    {
                                        wc.Saving = false;
                                    }
                                    // Reporting matches Save, including the Save button label on
                                    // the timed message.
                                    if (uploadResult != null && uploadResult.Success)
                                    {
                                        wc.DocSaved = true;
                                        OBVATO.Core.UI.JCMsgBox.ShowTimedInfo(Properties.Resources.TxtFileSaved, Properties.Resources.SaveButtonLabel, 1000);
                                    }
                                    if (uploadResult != null && !uploadResult.Success)
                                    {
                                        OBVATO.Core.UI.JCMsgBox.ShowError(uploadResult.Error);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
            AddinInfo.AddinRibbon.Refresh();
        }

        /// <summary>
        /// Writes the entity key to JCEntity and the given id to JCDocMatterID as custom document
        /// properties. Callers pass a store entry's object id as the second value. A failure is
        /// logged as a warning and swallowed, so the calling save continues without the properties.
        /// </summary>
        private void UpdateDocLocation(Microsoft.Office.Interop.Word.Document wordDoc, string entity, string matterId)
        {
            try
            {
                OBVATO.ValriRio.Word.WordPropertiesHelper.SetCustomProperties("JCEntity", wordDoc, entity);
                OBVATO.ValriRio.Word.WordPropertiesHelper.SetCustomProperties("JCDocMatterID", wordDoc, matterId);
            }
            catch (Exception ex)
            {
                Log.Warn("Exception on UpdateDocLocation()");
                LoggerHelper.Exception(Log, ex);
            }
        }

        public override void Print()
        {
            var wc = GetWordDocModel(Globals.ThisAddIn.Application.ActiveDocument, true, true);
        }
        public override bool Load(string fileName)
        {
            return false;
        }
        #endregion

        #region Entity & Matter management

        /// <summary>
        /// Select another Entity
        /// </summary>
        public override void SelectEntity()
        {
            // Lets the user switch entity for the active document's session, connecting it first
            // when needed.
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "SelectEntity"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                // Neither flag is set, so a disconnected session comes back as it is instead of
                // being connected here. The branch below then chooses between connecting and
                // switching entity.
                var wc = GetWordDocModel(doc, false, false);
                if (wc == null)
                    return;
                try
                {
                    // With no API object or a dropped connection, the session is connected with
                    // true as the second argument. Otherwise, the entity is changed through
                    // SetEntity on the live connection.
                    if (wc.Api == null || !wc.Api.IsConnected())
                    {
                        WebWordAddinHelper.ConnectSession(wc, true);
                    }
                    else
                    {
                        WebAddinHelper.SetEntity(wc, null, true, true, null, true);
                    }
                    AddinInfo.AddinRibbon.Refresh();
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Select another Matter
        /// </summary>
        public override void SelectMatter()
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "SelectMatter"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                // needMatter is false, so GetWordDocModel does not prompt for a matter itself.
                // SetMatter is called below whether or not the session already has one.
                AddinWebSession wc = GetWordDocModel(doc, true, false);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    SetMatter(wc);
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }
        #endregion

        #region Template Management

        /// <summary>
        /// Save as model
        /// </summary>
        public void SaveModel()
        {
            // Uses whichever document is active at the moment of the call.
            var doc = Globals.ThisAddIn.Application.ActiveDocument;
            SaveModel(doc);
        }

        /// <summary>
        /// Uploads the document as the file of the template being edited. It runs only for a
        /// connected session in model-editing mode with a nonzero TemplateId, and returns false
        /// otherwise. Word saves the document, then the file on disk is streamed to
        /// SaveTemplateFile, whose result is returned.
        /// </summary>
        public bool SaveModel(Microsoft.Office.Interop.Word.Document wordDoc)
        {
            bool res = false;
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "SaveModel"))
            {
                AddinWebSession wc = GetWordDocModel(wordDoc, true, false);
                if (wc == null || !wc.IsConnected || !wc.IsEditingModel || wc.TemplateId == 0)
                    return res;
                try
                {
                    wc.Saving = true;
                    // Save file & submit content
                    wordDoc.Save();
                    // The document stays marked as modified until SaveTemplateFile returns true. A
                    // false result or an exception leaves it marked as modified.
                    wordDoc.Saved = false;
                    using (var docStream = new System.IO.FileStream(wordDoc.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                    {
                        res = ATDocGenerator.SaveTemplateFile(wc.Api, wc.TemplateId, docStream);
                    }
                    if (res)
                    {
                        wc.DocSaved = true;
                        wordDoc.Saved = true;
                        OBVATO.Core.UI.JCMsgBox.ShowTimedInfo(Properties.Resources.TxtFileSaved, Properties.Resources.SaveButtonLabel, 1000);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
                finally
                {
                    // Runs only when the try block was entered. The early return above leaves
                    // Saving untouched.
                    wc.Saving = false;
                }
            }
            return res;
        }
        /// <summary>
        /// Fuse model
        /// </summary>
        public void FuseModel()
        {
            // Generates a document from the session's template for its matter, inside a wizard. A
            // Preview folder under the temp model directory is created when missing. The matter
            // reference passed on holds the Matter class id, the matter id and the matter
            // description, in that order.
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "FuseModel"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true, true);
                // A session whose MatterId is still zero stops here as well.
                if (wc == null || !wc.IsConnected || wc.MatterId == 0)
                    return;

                try
                {
                    var wizardUI = new OBVATO.Core.UI.JCUndetermintateWizardModel(OBVATO.Business.UI.JDUIStrings.SelectProdContentTitle, OBVATO.Utilities.Singleton<OBVATO.Core.UI.JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as System.Windows.Style);

                    var basePath = OBVATO.ValriRio.Word.ValriRioWordHelper.GetTempModelDir();
                    basePath = System.IO.Path.Combine(basePath, "Preview");

                    if (!System.IO.Directory.Exists(basePath))
                    {
                        System.IO.Directory.CreateDirectory(basePath);
                    }
                    var matterRef = new Tuple<int, int, string>(OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)), wc.MatterId, wc.MatterDescription);
                    // Generation runs in the wizard's callback, and its errors are shown to the
                    // user there. Errors while preparing the wizard are only logged.
                    wizardUI.Start(() =>
                    {
                        try
                        {
                            OBVATO.ValriRio.Word.ValriRioWordHelper.GenerateWeb(wc.Api, basePath, wc.TemplateId, (x) =>
                            {
                                // Whatever GenerateWeb passes to this callback is handed to
                                // DoInitWorGeneratorUI together with the wizard.
                                OBVATO.Business.UI.ValriRio.WebDocGenerateCommand.DoInitWorGeneratorUI(x, wizardUI);
                            }, false, matterRef);
                        }
                        catch (Exception ex)
                        {
                            OBVATO.Core.UI.JCMsgBox.ShowError(ex.Message);
                        }
                    });
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }
        #endregion

        #region ValriRio Specific methods

        /// <summary>
        /// Insert Field
        /// </summary>
        public void InsertField()
        {
            // Inserts a template field, or edits the one under the cursor. The server's field list
            // is turned into JDField items carrying only code and description.
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "InsertBloc"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    var fieldlist = ATDocGenerator.GetFieldsList(wc.Api);
                    if (fieldlist != null)
                    {
                        var jdFields = fieldlist.ConvertAll((x) =>
                        {
                            return new OBVATO.ValriRio.Fields.JDField() { Code = x.Code, Description = x.Description };
                        });



                        // When the cursor is on a field option, the dialog opens on the listed
                        // field whose Code equals that option's Tag, and shows the option's
                        // current settings.
                        var cur = OBVATO.ValriRio.Word.WordApplicationHelper.GetSelectedFieldOption(doc);
                        var view = new OBVATO.Business.UI.ValriRio.WebDocFieldCollectionModel(new ObservableCollection<OBVATO.ValriRio.Fields.JDField>(jdFields), wc.Api);
                        if (cur != null)
                        {
                            // FirstOrDefault leaves the selection empty when no listed field has
                            // that code.
                            var fieldSelected = (view.Collection as ObservableCollection<OBVATO.ValriRio.Fields.JDField>).FirstOrDefault((x) => x.Code == cur.Tag);
                            view.SelectedItem = fieldSelected;
                            view.JDocFieldOptionModel = new OBVATO.Business.UI.ValriRio.WebDocFieldOptionModel(cur, wc.Api) { Data = cur };
                            view.SynchUI();
                        }
                        // Nothing changes unless the dialog is confirmed with a field selected and
                        // the option model returns an object. An existing field is edited in
                        // place. Otherwise, a new field is inserted.
                        if (view.ShowDialog() && view.SelectedItem != null)
                        {
                            var opt = view.JDocFieldOptionModel.FillFieldOptionObject();
                            if (opt != null)
                            {
                                if (cur != null)
                                {
                                    OBVATO.ValriRio.Word.WordApplicationHelper.EditFieldOption(opt, doc);
                                }
                                else
                                {
                                    OBVATO.ValriRio.Word.WordApplicationHelper.InsertFieldOption(opt, doc);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }
        /// <summary>
        /// Insert Bloc
        /// </summary>
        /// <param name="fuse"></param>
        public void InsertBlock(bool fuse = false)
        {
            // Lets the user pick a template or block from the store. When fuse is false, a
            // block-reference field is placed or rewritten at the selection. When fuse is true,
            // the chosen template is generated into the active document for the session's matter,
            // which is why fuse also decides whether GetWordDocModel requires a matter.
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "InsertField"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true, fuse);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    var blocView = new OBVATO.Business.UI.WebIndexedDocContentCollectionView(wc.Api, new DocContentListForm() { ContentTypeIds = new int[] { (int)OBVATO.Core.BusinessTools.DocContentBaseType.Template, (int)OBVATO.Core.BusinessTools.DocContentBaseType.Bloc } });
                    // Single selection only, and the dialog closes as soon as an item is picked.
                    blocView.AllowSelectionMultiple = false;
                    blocView.CloseOnSelect = true;
                    // Started without awaiting, before the modal dialog opens.
                    blocView.InitializeAsync();
                    if (blocView.ShowDialog())
                    {
                        var retVal = blocView.GetSelectedVirtualObject();
                        if (retVal != null)
                        {
                            if (fuse)
                            {
                                // Fetches the template by the picked item's id. A null template
                                // ends the fuse path without a message.
                                var tpl = ATDocGenerator.GetTemplate(wc.Api, retVal.Id);
                                if (tpl != null)
                                {
                                    // Field values are resolved against the session's matter
                                    // through the Matter class id and MatterId.
                                    var flWeb = new FieldLoaderWeb90(wc.Api);
                                    flWeb.SetRef(null, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)), wc.MatterId);
                                    var gen = new OBVATO.ValriRio.Word.WebValriRioWordGenerator(doc, flWeb, wc.Api);
                                    gen.ModelBasePath = OBVATO.ValriRio.Word.ValriRioWordHelper.GetTempModelDir();
                                    gen.OnOverrideField = OBVATO.ValriRio.Word.ValriRioWordHelper.OverrideFieldsWeb;
                                    // Every block file named by the template is downloaded into
                                    // the model directory before SetBloc runs.
                                    foreach (var subdocName in ATDocGenerator.ParseBlocFiles(tpl))
                                    {
                                        ATDocGenerator.DownloadBloc(wc.Api, gen.ModelBasePath, subdocName, true);
                                    }
                                    gen.SetBloc(tpl);
                                }
                            }
                            else
                            {
                                // With no field option under the cursor, a new field is created at
                                // the selection. Otherwise, the field at the selection is
                                // rewritten.
                                var cur = OBVATO.ValriRio.Word.WordApplicationHelper.GetSelectedFieldOption(doc);
                                if (cur == null)
                                {
                                    var selection = doc.ActiveWindow.Selection;
                                    var range = selection.Range;
                                    var fields = selection.Fields;
                                    var val = range;
                                    // An empty field type lets the converted code be used as
                                    // given. The last argument, false, is the PreserveFormatting
                                    // flag of Fields.Add.
                                    object nmb = Microsoft.Office.Interop.Word.WdFieldType.wdFieldEmpty;
                                    object codText = OBVATO.ValriRio.Word.WordApplicationHelper.ConvertBlockFieldCode(retVal.GetFieldCode());
                                    object save = false;
                                    Microsoft.Office.Interop.Word.Field field1 = fields.Add(val, ref nmb, ref codText, ref save);
                                    // The visible result shows the raw code in braces; for
                                    // example, a code X is displayed as {X}. Locking keeps Word
                                    // from updating the field over that text.
                                    field1.Result.Text = "{" + retVal.GetFieldCode() + "}";
                                    field1.Locked = true;
                                }
                                else
                                {
                                    var sel = OBVATO.ValriRio.Word.WordApplicationHelper.GetCurrentFieldSelection(doc);
                                    // Only a field with non-empty code text is rewritten. It is
                                    // unlocked while its result and code are replaced, then locked
                                    // again, matching a newly inserted field.
                                    if (sel != null && sel.Code != null && !string.IsNullOrEmpty(sel.Code.Text))
                                    {
                                        sel.Locked = false;
                                        sel.Result.Text = "{" + retVal.GetFieldCode() + "}";
                                        sel.Code.Text = OBVATO.ValriRio.Word.WordApplicationHelper.ConvertBlockFieldCode(retVal.GetFieldCode());
                                        sel.Locked = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }
        /// <summary>
        /// Insert question
        /// </summary>
        public void InsertQuestion()
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "InsertQuestion"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    // Check if we are in contextual menu mode
                    var sel = OBVATO.ValriRio.Word.WordApplicationHelper.GetCurrentFieldSelection(doc);
                    // A selected field's code text is parsed into the question options and edited
                    // in place. With no field selected, the selected text seeds a new question.
                    if (sel != null)
                    {
                        var jdQuestion = new OBVATO.ValriRio.Fields.JDAskOption(sel.Code.Text);
                        var view = new OBVATO.Business.UI.ValriRio.WebDocAskOptionView(wc.Api, jdQuestion);
                        if (view.ShowDialog())
                        {
                            OBVATO.ValriRio.Word.WordApplicationHelper.EditAsk(view.Data, doc);
                        }
                    }
                    else
                    {
                        var text = OBVATO.ValriRio.Word.WordApplicationHelper.GetCurrentTextSelection(doc);
                        var view = new OBVATO.Business.UI.ValriRio.WebDocAskOptionView(wc.Api, text);
                        if (view.ShowDialog())
                        {
                            OBVATO.ValriRio.Word.WordApplicationHelper.InsertAsk(view.Data, doc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }
        /// <summary>
        /// Insert list field
        /// </summary>
        public void InsertList()
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "InsertList"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    var sel = OBVATO.ValriRio.Word.WordApplicationHelper.GetCurrentFieldSelection(doc);
                    // Follows the same pattern as InsertQuestion: an existing field's code is
                    // parsed for editing, and otherwise the selected text seeds a new list. On the
                    // edit path, the dialog's filled object replaces jdList before it is written
                    // back.
                    if (sel != null)
                    {
                        var jdList = new OBVATO.ValriRio.Fields.JDLstOption(sel.Code.Text);
                        var view = new OBVATO.Business.UI.ValriRio.WebDocListOptionView(wc.Api, jdList);
                        if (view.ShowDialog())
                        {
                            jdList = view.FillFieldOptionObject();
                            OBVATO.ValriRio.Word.WordApplicationHelper.EditPERLst(jdList, doc);
                        }
                    }
                    else
                    {
                        var text = OBVATO.ValriRio.Word.WordApplicationHelper.GetCurrentTextSelection(doc);
                        var view = new OBVATO.Business.UI.ValriRio.WebDocListOptionView(wc.Api, text);
                        if (view.ShowDialog())
                        {
                            OBVATO.ValriRio.Word.WordApplicationHelper.InsertPERLst(view.FillFieldOptionObject(), doc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }
        /// <summary>
        /// Insert accord field
        /// </summary>
        public void InsertAccord()
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "InsertAccord"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    var sel = OBVATO.ValriRio.Word.WordApplicationHelper.GetCurrentFieldSelection(doc);
                    var text = string.Empty;

                    OBVATO.Business.UI.ValriRio.WebDocAccordOptionView view = null;
                    // The selection counts as an existing agreement field only when its code,
                    // after trimming, starts with ACCORD in any letter case. Any other field falls
                    // back to the selected text, although sel is still passed on below.
                    if (sel != null && sel.Code.Text.Trim().StartsWith("ACCORD", StringComparison.InvariantCultureIgnoreCase))
                    {
                        view = new OBVATO.Business.UI.ValriRio.WebDocAccordOptionView(wc.Api, sel);
                    }
                    else
                    {
                        text = OBVATO.ValriRio.Word.WordApplicationHelper.GetCurrentTextSelection(doc);
                        view = new OBVATO.Business.UI.ValriRio.WebDocAccordOptionView(wc.Api, text);
                    }
                    if (view.ShowDialog())
                    {
                        OBVATO.ValriRio.Word.WordApplicationHelper.AccordSelectionText(doc, view.Data, view.DefaultText, sel);
                        // When the dialog's default text has no entry in the plural form
                        // dictionary, the dictionary opens with a new item prefilled, using that
                        // text as the masculine singular.
                        if (!ATDocGenerator.AccordExists(wc.Api, view.DefaultText))
                        {
                            var accordsview = new OBVATO.Business.UI.WebPluralFormCollectionView(wc.Api, new OBVATO.WebApi.Client.ListForm());
                            accordsview.InitializeAsync();
                            accordsview.NewItem = new PluralFormViewModel() { MasculineSingular = view.DefaultText };
                            accordsview.ShowDialog();
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
                return;
            }
        }
        /// <summary>
        /// Manage models
        /// </summary>
        public void ManageModels()
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ManageModels"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    var modelsview = new OBVATO.Business.UI.WebIndexedDocContentCollectionView(wc.Api, new AlvoBex.Client.DocContentListForm());
                    // The handler may close the active document while the models dialog is open.
                    // It is removed after the modal dialog closes, so the view keeps no reference
                    // to this document.
                    EventHandler evt = (sender, e) =>
                    {
                        docContents_OnEditWebDoc(wc, doc);
                    };
                    modelsview.OnEditWebDoc += evt;
                    modelsview.InitializeAsync();
                    modelsview.ShowDialog();
                    modelsview.OnEditWebDoc -= evt;
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Closes the document without saving when its session has no template id. A session with a
        /// template keeps the document open.
        /// </summary>
        void docContents_OnEditWebDoc(AddinWebSession wc, Microsoft.Office.Interop.Word.Document wordDoc)
        {
            if (wc.TemplateId == 0)
            {
                wordDoc.Close(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);
            }
        }
        /// <summary>
        /// Show PLural form dictionary
        /// </summary>
        public void ShowDictionary()
        {
            // Opens the plural form dictionary with an empty list form. It needs a connected
            // session but no matter.
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ShowDictionary"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    var accordsview = new OBVATO.Business.UI.WebPluralFormCollectionView(wc.Api, new OBVATO.WebApi.Client.ListForm());
                    accordsview.InitializeAsync();
                    accordsview.ShowDialog();
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    if (ex.InnerException != null)
                        logger.Error(ex.InnerException.Message);
                    logger.Error(ex.StackTrace);
                }
            }
        }
        #endregion

        #region Misc

        /// <summary>
        /// Maps a file extension to a Word save format, ignoring letter case. .docx, an empty
        /// extension and any unlisted extension all give wdFormatDocumentDefault. For example,
        /// Memo.DOT gives wdFormatTemplate, while Memo.rtf gives the default.
        /// </summary>
        private Microsoft.Office.Interop.Word.WdSaveFormat GetFormatFromFilename(string fileName)
        {
            Microsoft.Office.Interop.Word.WdSaveFormat saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault;
            var ext = System.IO.Path.GetExtension(fileName).ToLower();
            if (!string.IsNullOrWhiteSpace(ext))
            {
                switch (ext)
                {
                    case ".doc":
                        saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument;
                        break;
                    case ".dot":
                        saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatTemplate;
                        break;
                    case ".dotx":
                        saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXMLTemplate;
                        break;
                    case ".pdf":
                        saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF;
                        break;
                    case ".xps":
                        saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS;
                        break;
                    case ".odt":
                        saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatOpenDocumentText;
                        break;
                    default:
                        // We default to docx
                        break;
                }
            }
            return saveFormat;
        }

        #endregion
        #region Context management

        private string GetTempPath()
        {
            // A subfolder of the user's temp folder, named after the calling assembly and created
            // when missing. PDF copies, Save As targets and local copies of web documents are
            // written there.
            var tmppath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            if (!System.IO.Directory.Exists(tmppath))
            {
                System.IO.Directory.CreateDirectory(tmppath);
            }
            return tmppath;
        }
        /// <summary>
        /// Finds or creates the session for a document and brings it to the level the caller asks
        /// for. A document without a session gets a new one, which is not attached here. Any
        /// exception is logged and gives null.
        /// </summary>
        public AddinWebSession GetWordDocModel(Microsoft.Office.Interop.Word.Document doc, bool needconnected = false, bool needMatter = false)
        {
            AddinWebSession wc = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetWordContext"))
            {
                try
                {
                    wc = WebWordAddinHelper.GetWordDocSession(doc);
                    if (wc == null)
                        wc = new AddinWebSession();

                    if (!wc.IsConnected)
                    {
                        // A disconnected session is returned unchanged only when neither flag is
                        // set. needMatter on its own also leads to a connection attempt.
                        if (!needconnected && !needMatter)
                        {
                            return wc;
                        }

                        // Connects with true as the second argument. If the session is still
                        // disconnected afterwards, the caller gets null.
                        WebWordAddinHelper.ConnectSession(wc, true);
                        if (!wc.IsConnected)
                            return null;
                    }
                    // With needMatter set, a session without a matter goes through SetMatter. Null
                    // is returned if MatterId is still 0, for example when no matter is chosen.
                    if (needMatter && wc.MatterId == 0)
                    {
                        SetMatter(wc);
                        if (wc.MatterId == 0)
                            return null;
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                    Log.Error(ex.StackTrace);
                    return null;
                }
            }
            return wc;
        }
        /// <summary>
        /// Closes the active document, passing true as the save-changes argument, but only when a
        /// connected session exists. Failures while closing are logged.
        /// </summary>
        public void CompleteDoc()
        {
            using (LoggerHelper.CreateMethodLogger(Log, "CompleteDoc"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                AddinWebSession wc = GetWordDocModel(doc, true);
                if (wc != null && wc.IsConnected)
                {
                    try
                    {
                        doc.Close(true);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Exception(Log, ex);
                    }
                }
                return;
            }
        }
        /// <summary>
        /// Cancel doc modification and close
        /// </summary>
        public void CancelDoc()
        {
            // Closes the active document and discards changes. The confirmation is skipped when
            // Word reports no unsaved changes. Otherwise, the document closes only when the user
            // answers Yes. No session is needed.
            using (LoggerHelper.CreateMethodLogger(Log, "CancelDoc"))
            {
                var doc = Globals.ThisAddIn.Application.ActiveDocument;
                try
                {
                    if (doc.Saved || System.Windows.MessageBox.Show(Properties.Resources.TxtConfirmCancel, Properties.Resources.TxtConfirmation, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
                    {
                        doc.Close(false);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
                return;
            }
        }
        #endregion
        #region logging

        /// <summary>
        /// Created on first use and cached. Every method logs under this class's full name.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Word.Web.WebWordDocumentManagement");
                }
                return m_logger;
            }
        }
        #endregion

    }
}
