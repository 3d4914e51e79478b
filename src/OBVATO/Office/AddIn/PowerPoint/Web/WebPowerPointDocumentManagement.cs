/*
 * Runs the PowerPoint side of the add-in's document commands against a remote document server:
 * choosing entity and matter, opening a stored document, saving, saving as, creating a version and
 * uploading a template. Each command first resolves the active presentation's session through
 * GetPresentationModel, which can connect the session and prompt for a matter, and returns early
 * when that yields null or an unconnected session. Save and CreateVersion fall back to SaveAs when
 * the session has no document id, the presentation's path changed, or the server returns no
 * document. Uploads stamp custom document properties, write the file or a copy to a per-assembly
 * temp folder, stream it to the server, then set the Saved and DocSaved flags. Several commands
 * end by refreshing the ribbon so it reflects the new session state.
 */
using OBVATO.Business.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Office.AddIn;
using OBVATO.Office.Addin.PowerPoint.Wizard;
using OBVATO.Utilities.Logging;
using AlvoBex.Client;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.IO;
using System.Reflection;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Office.Addin.Commands;

namespace OBVATO.Office.Addin.PowerPoint.Web
{
    public class WebPowerPointDocumentManagement : WebDocumentManagement
	{

        /// <summary>
        /// Fallback extension for names that have none, e.g. a FullName of "Deck" becomes
        /// "Deck.pptx"; also the key GetFormatFromFilename maps to the OpenXML format.
        /// </summary>
        private const string c_DefaultPptExtension = ".pptx";

        /// <summary>
        /// Backing field for the Log property, created on first use and then reused.
        /// </summary>
        private Logger m_logger;

        public WebPowerPointDocumentManagement(AddinWebInformations context)
            : base(context)
		{
        }

        /// <summary>
        /// Looks up the session attached to the presentation, or builds a fresh one that this
        /// method does not attach. An already connected session returns false; otherwise the result
        /// is whatever ConnectSession reports when given false as its second argument, where the
        /// other commands pass true.
        /// </summary>
        public bool TryAutoLogin(Presentation presentation)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "TryAutoLogin"))
            {
                AddinWebSession wc = WebPowerPointAddinHelper.GetPresentationSession(presentation);

                if (wc == null)
                    wc = new OBVATO.Office.AddIn.AddinWebSession();

                if (!wc.IsConnected)
                    return WebPowerPointAddinHelper.ConnectSession(wc, false);
                else
                    return false;
            }
        }

        /// <summary>
        /// Asks GetPresentationModel for a session without forcing a connection, so an unconnected
        /// session is connected here by ConnectSession instead of being asked to pick an entity.
        /// Only an already connected session goes to SetEntity. On an exception, the message, inner
        /// message and stack trace are logged and the ribbon refresh is skipped.
        /// </summary>
        public override void SelectEntity()
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "SelectEntity"))
            {
                Presentation presentation = Globals.ThisAddIn.Application.ActivePresentation;

                AddinWebSession wc = this.GetPresentationModel(presentation, false);

                if (wc == null)
                    return;

                try
                {
                    if (wc.Api == null || !wc.Api.IsConnected())
                    {
                        WebPowerPointAddinHelper.ConnectSession(wc, true);
                    }
                    else
                    {
                        WebAddinHelper.SetEntity(wc);
                    }

                    AddinInfo.AddinRibbon.Refresh();
                }
                catch (Exception e)
                {
                    ml.Error(e.Message);
                    if (e.InnerException != null) ml.Error(e.InnerException.Message);
                    ml.Error(e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Requests a connected session but leaves needMatter false, so GetPresentationModel does
        /// not run SetMatter itself and the user sees the matter prompt only once, from the call
        /// below. Exceptions from SetMatter are ignored.
        /// </summary>
        public override void SelectMatter()
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "SelectMatter"))
            {
				Presentation presentation =Globals.ThisAddIn.Application.ActivePresentation;

                AddinWebSession wc = this.GetPresentationModel(presentation, true);

                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    this.SetMatter(wc);
                }
                catch
                {
                    // swallow
                }
            }
        }

        /// <summary>
        /// Needs a connected session with a matter, then shows the document picker for that matter.
        /// Each document the picker delivers opens in PowerPoint through the callback below. Any
        /// exception outside the callback is ignored, which also skips the ribbon refresh.
        /// </summary>
        public override void Open()
        {
            try
            {
                AddinWebSession wc = this.GetPresentationModel(Globals.ThisAddIn.Application.ActivePresentation, true, true);

                if (wc == null || !wc.IsConnected)
                    return;

                // The picker is scoped to the Matter class id and the session's current matter id.
                WebJaltetroDocOpenView dov = new WebJaltetroDocOpenView(wc.Api, ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)),
                    wc.MatterId, delegate(string filename, int jaltetroDocId)
                    {
                        try
                        {
                            // An empty file name or a path that does not exist opens nothing and
                            // shows no message.
                            if (!String.IsNullOrEmpty(filename))
                            {
                                if (File.Exists(filename) == true)
                                {
                                    // The three flags open the file read-write, as a titled
                                    // presentation, in a visible window.
                                    Presentation presentation = Globals.ThisAddIn.Application.Presentations.Open(filename,
                                        MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);

                                    if (presentation != null)
                                    {
                                        // The opened presentation gets its own session, built from
                                        // the current one and then attached, so its document id
                                        // does not overwrite the one already in use.
                                        AddinWebSession newWc = new AddinWebSession(wc);

                                        newWc.JaltetroDocId = jaltetroDocId;
                                        // Recording FullName lets Save and CreateVersion detect a
                                        // later rename: if the path differs from this value they
                                        // route to SaveAs.
                                        newWc.CurrentDocName = presentation.FullName;

                                        WebPowerPointAddinHelper.AttachSession(
                                            presentation, newWc);

                                        // Both flags are set after the session is attached, so a
                                        // freshly opened document does not count as modified.
                                        newWc.DocSaved = true;
                                        presentation.Saved = MsoTriState.msoTrue;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            JCMsgBox.Show(ex.Message);
                        }

                    }, null);

                dov.ShowDialog();

                this.AddinInfo.AddinRibbon.Refresh();
            }
            catch
            {
                // swallow
            }
        }

        public override void Save()
        {
            Presentation presentation = Globals.ThisAddIn.Application.ActivePresentation;

            this.Save(presentation);
        }

        /// <summary>
        /// Saves the given presentation back to its stored server document, or falls back to
        /// SaveAs. Requires a connected session with a matter. The ribbon refresh at the end is
        /// skipped on those early returns, but it still runs after a logged exception.
        /// </summary>
        public void Save(Presentation presentation)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                AddinWebSession wc = this.GetPresentationModel(presentation, true, true);

                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    // Example: a session with document id 0, or one whose CurrentDocName is
                    // C:\a.pptx while FullName is now C:\b.pptx, goes to SaveAs instead of
                    // overwriting the stored document.
                    if (wc.JaltetroDocId == 0 ||
                        wc.CurrentDocName != presentation.FullName)
                    {
                        this.SaveAs(presentation);
                    }
                    else
                    {
                        // A document id the server no longer resolves also falls back to SaveAs.
                        JaltetroDocViewModel jaltetroDocView = wc.Api.GetJaltetroDoc(wc.JaltetroDocId);

                        if (jaltetroDocView == null)
                        {
                            this.SaveAs(presentation);
                        }
                        else
                        {
                            // Saving stays true for the whole export and upload; the finally block
                            // below clears it even when a step throws.
                            wc.Saving = true;

                            UploadResultViewModel urResult = null;

                            try
                            {
                                // The entity key and the document's ObjectId are stamped into
                                // custom properties before the file is written, so the saved
                                // presentation carries them.
                                this.UpdateDocLocation(presentation, wc.Api.EntityKey, jaltetroDocView.ObjectId.ToString());

                                PowerPointPropertiesHelper.SetCustomProperties("JCSaveFormat", presentation, wc.SaveFormat.ToString());

                                // SaveFormat decides what is uploaded: 0 sends only the
                                // presentation, 1 sends a PDF and then the presentation, 2 or more
                                // sends only the PDF. When both run, urResult holds only the
                                // second upload's result, so the PDF upload's outcome is not
                                // reported.
                                if (wc.SaveFormat > 0)
                                {
                                    // The PDF name comes from the stored document name, e.g.
                                    // "Report.pptx" becomes Report.pdf in the add-in's temp
                                    // folder.
                                    string pdfPath = Path.Combine(GetTempPath(), jaltetroDocView.Name);
                                    pdfPath = Path.ChangeExtension(pdfPath, ".pdf");

                                    presentation.SaveAs(pdfPath, PpSaveAsFileType.ppSaveAsPDF,
                                        MsoTriState.msoTriStateMixed);

                                    // FileShare.ReadWrite lets the file open for reading even if
                                    // another handle still has it open for writing.
                                    using (FileStream fileStream = new FileStream(pdfPath,
                                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        urResult = wc.Api.UploadJaltetroDoc(Path.GetFileName(pdfPath),
                                            jaltetroDocView.ObjectClassId, jaltetroDocView.ObjectId, fileStream, jaltetroDocView.FolderName,
                                            JaltetroDocSavingMethod.Checkin, null, null, null);
                                    }
                                }

                                if (wc.SaveFormat < 2)
                                {
                                    // Saved is forced back to false right after the disk save, so
                                    // a throwing upload leaves the presentation marked unsaved. It
                                    // becomes true again only after the upload call returns.
                                    presentation.Save();
                                    presentation.Saved = MsoTriState.msoFalse;

                                    string fileName = presentation.FullName;

                                    if (fileName.StartsWith("http://") || fileName.StartsWith("https://"))
                                    {
                                        string ext = Path.GetExtension(fileName);
                                        ext = !string.IsNullOrEmpty(ext) ? ext : c_DefaultPptExtension;
                                        string tempFileName = Path.GetFileNameWithoutExtension(fileName) + ext;

                                        string newFileName = Path.Combine(GetTempPath(), tempFileName);

                                        presentation.SaveAs(newFileName, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                                        // SaveAs retargets the presentation to the temp copy.
                                        // Saving back to the web address restores FullName, so it
                                        // still matches CurrentDocName on the next Save.
                                        presentation.SaveAs(fileName, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);

                                        fileName = newFileName;
                                    }

                                    using (FileStream fileStream = new FileStream(fileName,
                                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        // The upload uses the stored document name, not the local
                                        // file name, so the server keeps its existing name.
                                        urResult = wc.Api.UploadJaltetroDoc(jaltetroDocView.Name,
                                                jaltetroDocView.ObjectClassId, jaltetroDocView.ObjectId, fileStream, jaltetroDocView.FolderName,
                                                JaltetroDocSavingMethod.Checkin, null, null, null);
                                    }

                                    presentation.Saved = MsoTriState.msoTrue;
                                }
                            }
                            finally
                            {
                                wc.Saving = false;
                            }

                            if (urResult != null && urResult.Success)
                            {
                                wc.DocSaved = true;

                                // Confirmation disappears after 1000 milliseconds.
                                JCMsgBox.ShowTimedInfo(Properties.Resources.TxtFileSaved, "", 1000);
                            }

                            if (urResult != null && !urResult.Success)
                            {
                                JCMsgBox.ShowError(urResult.Error);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors here are only logged; the user sees no message.
                    ml.Error(e.Message);
                    if (e.InnerException != null) ml.Error(e.InnerException.Message);
                    ml.Error(e.StackTrace);
                }
            }

            this.AddinInfo.AddinRibbon.Refresh();
        }

        public override void SaveAs()
        {
            Presentation presentation = Globals.ThisAddIn.Application.ActivePresentation;

            this.SaveAs(presentation);
        }

        /// <summary>
        /// Saves the presentation through the save-as dialog, either as a new document under the
        /// session's matter or over the session's existing document. The dialog calls back to write
        /// the file in the chosen format and reports completion, which records the new document id
        /// and path on the session.
        /// </summary>
        public void SaveAs(Presentation presentation)
        {
            AddinWebSession wc;

            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "SaveAs"))
            {
                wc = this.GetPresentationModel(presentation, true, true);

                if (wc == null || !wc.IsConnected)
                    return;

                // The matter id is captured before the dialog opens, because OnMatterChange can
                // change wc.MatterId while the dialog is showing.
                int matterId = wc.MatterId;

                try
                {
                    // The suggested name keeps the current extension or falls back to .pptx; a
                    // web-address FullName yields just its last segment.
                    string ext = Path.GetExtension(presentation.FullName);
                    ext = !string.IsNullOrEmpty(ext) ? ext : c_DefaultPptExtension;
                    string filename = Path.GetFileNameWithoutExtension(presentation.FullName) + ext;

                    WebJaltetroDocSaveAsView saveAsView = null;

                    // The dialog invokes this callback with the chosen file name. It writes the
                    // presentation to the temp folder in the format matching that name's extension
                    // and returns a read stream over the written file.
                    WebJaltetroDocSaveAsView.SaveFileDelegate saveFileCallback = ((string fileName) =>
                    {
                        string tempFileName = Path.Combine(GetTempPath(), fileName);

                        // The lambda captures saveAsView, which is still null if the dialog calls
                        // back while it is being constructed; in that case the document location
                        // properties are not written.
                        if (saveAsView != null)
                        {
                            this.UpdateDocLocation(presentation, wc.Api.EntityKey, saveAsView.ObjectId.ToString());
                        }

                        // A file saved through this dialog has JCSaveFormat reset to 0.
                        string format = "0";

                        PowerPointPropertiesHelper.SetCustomProperties("JCSaveFormat", presentation, format);

                        var format2 = GetFormatFromFilename(tempFileName);

                        // Alerts are turned off so that overwriting an existing temp file does not
                        // block on a prompt. They are restored once the export ends, even if it fails.
                        Globals.ThisAddIn.Application.DisplayAlerts = PpAlertLevel.ppAlertsNone;
                        try
                        {
                            // Saving under a non-PDF format retargets the presentation to this
                            // temp path, and OnFileSaved later stores that path as CurrentDocName.
                            presentation.SaveAs(tempFileName, format2, MsoTriState.msoTriStateMixed);
                        }
                        finally
                        {
                            Globals.ThisAddIn.Application.DisplayAlerts = PpAlertLevel.ppAlertsAll;
                        }

                        return new FileStream(tempFileName,
                            FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    });

                    // Document id 0 opens the dialog for a new document under the matter;
                    // otherwise it opens for the existing document.
                    if (wc.JaltetroDocId == 0)
                    {
                        saveAsView = new WebJaltetroDocSaveAsView(wc.Api, filename, ClassIds.Get(typeof(Matter)), matterId, saveFileCallback, null);
                    }
                    else
                    {
                        saveAsView = new WebJaltetroDocSaveAsView(wc.Api, wc.JaltetroDocId, saveFileCallback, null);
                    }

                    saveAsView.Extensions.Add(new FileExtensionFilter(Properties.Resources.PptxFilterName, c_DefaultPptExtension));
                    saveAsView.Extensions.Add(new FileExtensionFilter(Properties.Resources.PptmFilterName, ".pptm"));
                    saveAsView.Extensions.Add(new FileExtensionFilter(Properties.Resources.PdfFilterName, ".pdf"));
                    saveAsView.Extensions.Add(new FileExtensionFilter(Properties.Resources.XpsFilterName, ".xps"));
                    saveAsView.Extensions.Add(new FileExtensionFilter(Properties.Resources.OdpFilterName, ".odp"));

                    // Combined filter covering both PDF and .pptx. It is preselected below when
                    // SaveFormat is 1, the same value under which Save uploads both a PDF and the
                    // presentation.
                    FileExtensionFilter pdfPptxFilter = new FileExtensionFilter(Properties.Resources.PdfPresentationFilterName, new string[] { ".pdf", c_DefaultPptExtension });
                    saveAsView.Extensions.Add(pdfPptxFilter);

                    saveAsView.SelectDefaultExtension();

                    if (wc.SaveFormat == 1) saveAsView.SelectedExtension = pdfPptxFilter;

                    // A matter picked in the dialog becomes the session's matter, so later
                    // commands use it without prompting.
                    saveAsView.OnMatterChange = delegate(IndexedMatterViewModel matter)
                    {
                        if (matter != null)
                        {
                            wc.MatterId = matter.Id;
                            wc.MatterDescription = matter.Number;
                        }
                    };

                    // Only a fully successful save updates the session. It records the new
                    // document id and the presentation's current path, so the next Save takes the
                    // direct upload path instead of reopening this dialog.
                    saveAsView.OnFileSaved = delegate (int jaltetroDocId, bool allSaved)
                    {
                        if (allSaved && wc != null)
                        {
                            wc.JaltetroDocId = jaltetroDocId;
                            wc.DocSaved = true;
                            presentation.Saved = MsoTriState.msoTrue;

                            JCMsgBox.ShowTimedInfo(OBVATO.Office.Addin.Properties.Resources.TxtFileSaved,
                                OBVATO.Office.Addin.Properties.Resources.SaveAsButtonLabel, 1000);
                            wc.CurrentDocName = presentation.FullName;
                        }
                    };

                    // Saving is held true while the modal dialog runs; the catch below also clears
                    // it if the dialog throws.
                    wc.Saving = true;

                    saveAsView.ShowDialog();

                    wc.Saving = false;
                }
                catch (Exception e)
                {
                    wc.Saving = false;
                    ml.Error(e.Message);
                    if (e.InnerException != null) ml.Error(e.InnerException.Message);
                    ml.Error(e.StackTrace);
                }
            }

            this.AddinInfo.AddinRibbon.Refresh();
        }

        public override void CreateVersion()
        {
            Presentation presentation = Globals.ThisAddIn.Application.ActivePresentation;

            this.CreateVersion(presentation);
        }

        /// <summary>
        /// Uploads the presentation as a new server version with a user comment. It uses the same
        /// routing to SaveAs as Save and the same upload steps. Cancelling the comment dialog or
        /// entering an empty comment uploads nothing, but the ribbon is still refreshed.
        /// </summary>
        public void CreateVersion(Presentation presentation)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "CreateVersion"))
            {
                AddinWebSession wc = this.GetPresentationModel(presentation, true, true);

                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    if (wc.JaltetroDocId == 0 ||
                        wc.CurrentDocName != presentation.FullName)
                    {
                        this.SaveAs(presentation);
                    }
                    else
                    {
                        JaltetroDocViewModel jaltetroDocView = wc.Api.GetJaltetroDoc(wc.JaltetroDocId);

                        if (jaltetroDocView == null)
                        {
                            this.SaveAs(presentation);
                        }
                        else
                        {
                            string comment = null;

                            if (JCSaveCancelInputDialog.AskInput(ref comment, jaltetroDocView.Name, UIStrings.TxtComment))
                            {
                                if (!String.IsNullOrEmpty(comment))
                                {
                                    wc.Saving = true;

                                    UploadResultViewModel urResult = null;

                                    try
                                    {
								        this.UpdateDocLocation(presentation, wc.Api.EntityKey, jaltetroDocView.ObjectId.ToString());

                                        PowerPointPropertiesHelper.SetCustomProperties("JCSaveFormat", presentation, wc.SaveFormat.ToString());

                                        if (wc.SaveFormat > 0)
                                        {
                                            string pdfPath = Path.Combine(GetTempPath(), jaltetroDocView.Name);
                                            pdfPath = Path.ChangeExtension(pdfPath, ".pdf");

                                            presentation.SaveAs(pdfPath, PpSaveAsFileType.ppSaveAsPDF,
                                                MsoTriState.msoTriStateMixed);

                                            using (FileStream fileStream = new FileStream(pdfPath,
                                                FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                            {
                                                // The PDF copy is still uploaded as a check-in. Only
                                                // the presentation upload below creates a version
                                                // and carries the comment.
                                                urResult = wc.Api.UploadJaltetroDoc(Path.GetFileName(pdfPath),
                                                    jaltetroDocView.ObjectClassId, jaltetroDocView.ObjectId, fileStream, jaltetroDocView.FolderName,
                                                    JaltetroDocSavingMethod.Checkin, null, null, null);
                                            }
                                        }

                                        if (wc.SaveFormat < 2)
                                        {
                                            presentation.Save();
                                            presentation.Saved = MsoTriState.msoFalse;

                                            string fileName = presentation.FullName;

                                            if (fileName.StartsWith("http://") || fileName.StartsWith("https://"))
                                            {
                                                string ext = Path.GetExtension(fileName);
                                                ext = !string.IsNullOrEmpty(ext) ? ext : c_DefaultPptExtension;
                                                string tempFileName = Path.GetFileNameWithoutExtension(fileName) + ext;

                                                string newFileName = Path.Combine(GetTempPath(), tempFileName);

                                                presentation.SaveAs(newFileName, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                                                presentation.SaveAs(fileName, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);

                                                fileName = newFileName;
                                            }

                                            using (FileStream fileStream = new FileStream(fileName,
                                                FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                            {
                                                // The comment is passed as the final argument
                                                // together with the CreateVersion saving method.
                                                urResult = wc.Api.UploadJaltetroDoc(jaltetroDocView.Name,
                                                    jaltetroDocView.ObjectClassId, jaltetroDocView.ObjectId, fileStream, jaltetroDocView.FolderName,
                                                    JaltetroDocSavingMethod.CreateVersion, null, null, comment);
                                            }

                                            presentation.Saved = MsoTriState.msoTrue;
                                        }
                                    }
                                    finally
                                    {
                                        wc.Saving = false;
                                    }

                                    if (urResult != null && urResult.Success)
                                    {
                                        wc.DocSaved = true;

                                        JCMsgBox.ShowTimedInfo(OBVATO.Office.Addin.PowerPoint.Web.Properties.Resources.TxtFileSaved, "", 1000);
                                    }

                                    if (urResult != null && !urResult.Success)
                                    {
                                        JCMsgBox.ShowError(urResult.Error);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ml.Error(e.Message);
                    if (e.InnerException != null) ml.Error(e.InnerException.Message);
                    ml.Error(e.StackTrace);
                }
            }

            this.AddinInfo.AddinRibbon.Refresh();
        }

        /// <summary>
        /// Writes the entity key and the given id into custom properties. A failure is logged as a
        /// warning plus an error and then swallowed, so the calling save continues without the
        /// properties.
        /// </summary>
        private void UpdateDocLocation(Presentation presentation, string entity, string matterId)
        {
            try
            {
	            PowerPointPropertiesHelper.SetCustomProperties("JCEntity", presentation, entity);
	            PowerPointPropertiesHelper.SetCustomProperties("JCDocMatterID", presentation, matterId);
            }
            catch(Exception ex)
            {
                this.Log.Warn("Exception on UpdateDocLocation()");
                LoggerHelper.Exception(this.Log, ex, Logger.Level.Error);
            }
        }

        public override void Print()
        {
            AddinWebSession wc = this.GetPresentationModel(Globals.ThisAddIn.Application.ActivePresentation, true, true);

            if (wc != null && wc.IsConnected)
            {
            }
        }

        public override bool Load(string fileName)
        {
            return false;
        }

        /// <summary>
        /// Uploads the presentation as the session's template file. It runs only while the session
        /// is connected, in template-editing mode and has a nonzero template id; otherwise it
        /// returns silently.
        /// </summary>
        public void SaveModel()
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "SaveModel"))
            {
                Presentation presentation = Globals.ThisAddIn.Application.ActivePresentation;
                AddinWebSession wc = this.GetPresentationModel(presentation, true);

                if (wc == null || !wc.IsConnected || !wc.IsEditingModel || wc.TemplateId == 0)
                    return;

                try
                {
                    // Alerts are off so saving over the existing file does not stop on an
                    // overwrite prompt. They are restored right after the save and again in the
                    // finally block, in case the save throws.
                    Globals.ThisAddIn.Application.DisplayAlerts = PpAlertLevel.ppAlertsNone;

                    string fileName = presentation.FullName;

                    presentation.SaveAs(fileName, PpSaveAsFileType.ppSaveAsPresentation, MsoTriState.msoTriStateMixed);

                    // FullName is re-read after SaveAs, so the upload opens the path PowerPoint
                    // actually wrote.
                    fileName = presentation.FullName;

                    Globals.ThisAddIn.Application.DisplayAlerts = PpAlertLevel.ppAlertsAll;

                    // Marked unsaved before the upload, so a rejected or throwing upload leaves
                    // the presentation dirty.
                    presentation.Saved = MsoTriState.msoFalse;

                    // Upload file; the presentation is marked saved only when the server took it.
                    if (wc.Api.SaveExcelTemplateFile(wc.TemplateId, new FileStream(fileName,
                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        presentation.Saved = MsoTriState.msoTrue;
                }
                catch (Exception e)
                {
                    ml.Error(e.Message);
                    if (e.InnerException != null) ml.Error(e.InnerException.Message);
                    ml.Error(e.StackTrace);
                }
                finally
                {
                    Globals.ThisAddIn.Application.DisplayAlerts = PpAlertLevel.ppAlertsAll;
                }
            }
        }


        /// <summary>
        /// Closes the presentation when the session has no template id; with a template id it
        /// leaves the presentation open.
        /// </summary>
        private void excelTemplates_OnEditExcelTemplate(AddinWebSession wc, Presentation presentation)
        {
            if (wc.TemplateId == 0)
            {
                presentation.Close();
            }
        }

        /// <summary>
        /// Maps a file extension to a PowerPoint save format, ignoring case: "Deck.PDF" gives
        /// ".pdf" and then ppSaveAsPDF. A name with no extension or an unlisted one, e.g. ".ppt",
        /// falls back to the OpenXML presentation format.
        /// </summary>
        private PpSaveAsFileType GetFormatFromFilename(string fileName)
        {
            PpSaveAsFileType format = PpSaveAsFileType.ppSaveAsOpenXMLPresentation;

            string ext = Path.GetExtension(fileName).ToLower();

            if (!string.IsNullOrWhiteSpace(ext))
            {
                switch (ext)
                {
                    case c_DefaultPptExtension:
                        format = PpSaveAsFileType.ppSaveAsOpenXMLPresentation;
                        break;
                    case ".pptm":
                        format = PpSaveAsFileType.ppSaveAsOpenXMLPresentationMacroEnabled;
                        break;
                    case ".pdf":
                        format = PpSaveAsFileType.ppSaveAsPDF;
                        break;
                    case ".xps":
                        format = PpSaveAsFileType.ppSaveAsXPS;
                        break;
                    case ".odp":
                        format = PpSaveAsFileType.ppSaveAsOpenDocumentPresentation;
                        break;
                }
            }

            return format;
        }

        /// <summary>
        /// Returns a subfolder of the system temp folder named after the assembly from
        /// GetCallingAssembly. It is created when missing, so callers can write into it directly;
        /// later calls reuse the existing folder.
        /// </summary>
        private string GetTempPath()
        {
            string path = Path.Combine(Path.GetTempPath(), Assembly.GetCallingAssembly().GetName().Name);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Returns the presentation's attached session, or a new one that this method does not
        /// attach. A new or unconnected session comes back as-is when neither flag is set. If
        /// either flag is set, it is connected and null is returned if that fails. With needMatter,
        /// a missing matter id is prompted for, and null is returned if it is still 0. Any
        /// exception is logged and also yields null.
        /// </summary>
        public AddinWebSession GetPresentationModel(
            Microsoft.Office.Interop.PowerPoint.Presentation presentation,
            bool needconnected = false,
            bool needMatter = false)
        {
            AddinWebSession wc = null;

            using (LoggerHelper.CreateMethodLogger(Log, "GetWordContext"))
            {
                try
                {
                    wc = WebPowerPointAddinHelper.GetPresentationSession(presentation);

                    if (wc == null)
                        wc = new AddinWebSession();

                    if (wc.IsConnected == false)
                    {
                        // needMatter alone also forces a connection, since choosing a matter needs
                        // the server.
                        if (needconnected == false && needMatter == false)
                            return wc;

                        WebPowerPointAddinHelper.ConnectSession(wc, true);

                        if (wc.IsConnected == false) return null;
                    }

                    if (needMatter && wc.MatterId == 0)
                    {
                        this.SetMatter(wc);

                        if (wc.MatterId == 0) return null;
                    }
                }
                catch (System.Exception e)
                {
                    LoggerHelper.Exception(this.Log, e, OBVATO.Utilities.Logging.Logger.Level.Error);
                    this.Log.Error(e.StackTrace);
                    return null;
                }
            }

            return wc;
        }

        /// <summary>
        /// Creates the logger on first access and reuses it afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Excel.Web.WebExcelDocumentManagement");
                }

                return m_logger;
            }
        }
    }
}
