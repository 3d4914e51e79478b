/*
 * Runs the add-in's Excel document commands against a web session: choosing entity and matter,
 * opening server documents, saving, save-as, new versions and Excel template editing. Nearly every
 * command first resolves the active workbook's AddinWebSession through GetExcelWorkbookModel,
 * which can connect the session and ask for a matter before the command goes on. Save and
 * CreateVersion fall back to SaveAs when the workbook has no server document id or its path
 * changed since the last server save. Uploads read a local file, so a workbook whose path is a URL
 * is first copied to a per-assembly temp folder. The session's Saving flag is set around each
 * upload or save dialog and cleared afterwards.
 */
using System;
using System.Reflection;
using System.Windows;
using OBVATO.Business.UI;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.ValriRio.Excel;
using OBVATO.Office.AddIn.Excel.Web.Properties;
using OBVATO.Office.Addin;
using OBVATO.Office.Addin.Services;
using OBVATO.Office.Addin.Utils;
using OBVATO.Utilities.Logging;
using AlvoBex.Client;
using msoficeExcel = Microsoft.Office.Interop.Excel;
using AddInResources = OBVATO.Office.Addin.Properties.Resources;

using System.IO;

namespace OBVATO.Office.AddIn.Excel.Web
{
    /// <summary>
    /// Inherits the generic web document commands and overrides them with Excel interop calls on
    /// the active workbook.
    /// </summary>
    public class WebExcelDocumentManagement : WebDocumentManagement
    {
        /// <summary>
        /// Used where a workbook name has no extension, as the first save-as filter and as the
        /// companion extension of the PDF-plus-workbook filter.
        /// </summary>
        private const string c_DefaultExcelExtension = ".xlsx";
        /// <summary>
        /// Backing field for the lazily created Log property; stays null until first use.
        /// </summary>
        private Logger m_logger;

        #region Constructor
        public WebExcelDocumentManagement(AddinWebInformations context)
            : base(context)
        {
        }
        #endregion Constructor

        #region Auto Login
        /// <summary>
        /// Returns false when the workbook's session is already connected. Otherwise it returns the
        /// result of ConnectSession called with false, where the interactive commands pass true. A
        /// workbook without a session gets a fresh AddinWebSession for the attempt.
        /// </summary>
        public bool TryAutoLogin(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "TryAutoLogin"))
            {
                AddinWebSession wc = WebExcelAddinHelper.GetExcelWorkbookSession(workbook);
                if (wc == null)
                    wc = new AddinWebSession();

                if (!wc.IsConnected)
                    return WebExcelAddinHelper.ConnectSession(wc, false);
                else
                    return false;
            }
        }

        #endregion Auto Login

        /// <summary>
        /// Asks for no connection or matter up front, so GetExcelWorkbookModel can return an
        /// unconnected session and this method decides between connecting and changing the entity.
        /// </summary>
        public override void SelectEntity()
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "SelectEntity"))
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                AddinWebSession wc = GetExcelWorkbookModel(workbook);
                if (wc == null)
                    return;

                try
                {
                    // A missing Api object counts the same as a disconnected one; in either case
                    // the session is connected with true instead of changing the entity.
                    if (wc.Api == null || !wc.Api.IsConnected())
                    {
                        WebExcelAddinHelper.ConnectSession(wc, true);
                    }
                    else
                    {
                        WebAddinHelper.SetEntity(wc, null, true, true, null, true);
                    }
                    // Runs after either branch so the ribbon shows the new connection or entity
                    // state; it is skipped if an exception was thrown.
                    AddinInfo.AddinRibbon.Refresh();
                }
                catch (Exception e)
                {
                    // Failures are only logged (message, inner message, stack trace) and never
                    // shown to the user.
                    logger.Error(e.Message);
                    if (e.InnerException != null)
                        logger.Error(e.InnerException.Message);
                    logger.Error(e.StackTrace);
                }
            }
        }

        public override void SelectMatter()
        {
            using (LoggerHelper.CreateMethodLogger(Log, "SelectMatter"))
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                // Requires a connected session but no matter, since the matter is what is being
                // chosen here.
                AddinWebSession wc = GetExcelWorkbookModel(workbook, true);
                if (wc == null || !wc.IsConnected)
                    return;
                try
                {
                    // Any exception from the matter choice is swallowed without logging.
                    SetMatter(wc, null);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public override void Open()
        {
            try
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

                // Requires both a connection and a matter; the matter id filters which documents
                // the open dialog lists.
                AddinWebSession wc = GetExcelWorkbookModel(workbook, true, true);
                if (wc == null || !wc.IsConnected)
                    return;

                // The callback gets a local file name and the server document id for each document
                // the user opens from the dialog.
                WebJaltetroDocOpenView docOpenView = new WebJaltetroDocOpenView(wc.Api, ClassIds.Get(typeof(Matter)), wc.MatterId, (filename, jaltetroDocId) =>
                {
                    try
                    {
                        // A null or empty name, or a path with no file on disk, is ignored
                        // silently.
                        if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                        {
                            Microsoft.Office.Interop.Excel.Workbook wbk = Globals.ThisAddIn.Application.Workbooks.Open(filename);
                            if (wbk != null)
                            {
                                // Each opened workbook gets its own session built from the current
                                // one, carrying the new document id and full name so a later Save
                                // on it uploads to that document.
                                AddinWebSession newWc = new AddinWebSession(wc);
                                newWc.JaltetroDocId = jaltetroDocId;
                                newWc.CurrentDocName = wbk.FullName;

                                WebExcelAddinHelper.AttachSession(wbk, newWc);

                                // Both flags are set after attaching so the freshly opened
                                // workbook reads as unchanged, both in the session and to Excel.
                                newWc.DocSaved = true;
                                wbk.Saved = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while opening one file are shown in a message box and do not
                        // close the dialog.
                        JCMsgBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Question, MessageBoxYesNoAction.No, null);
                    }
                });
                docOpenView.ShowDialog();

                AddinInfo.AddinRibbon.Refresh();
            }
            catch { }
        }

        public override void Save()
        {
            Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
            // Always acts on whichever workbook is active at the time of the call.
            Save(workbook);
        }

        public void Save(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                // Requires a connected session with a matter; either prompt may have run by the
                // time this returns.
                AddinWebSession wc = GetExcelWorkbookModel(workbook, true, true);
                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    // No server document yet, or a workbook renamed or moved since its last server
                    // save, sends the user to the SaveAs dialog. SaveAs() takes the active
                    // workbook, not the one passed in.
                    if (wc.JaltetroDocId == 0 || wc.CurrentDocName != workbook.FullName)
                    {
                        SaveAs();
                    }
                    else
                    {
                        // If the stored server document can no longer be fetched, the user is
                        // again sent to SaveAs.
                        JaltetroDocViewModel gv = ATJaltetro.GetJaltetroDoc(wc.Api, wc.JaltetroDocId);

                        if (gv == null)
                        {
                            SaveAs();
                        }
                        else
                        {
                            wc.Saving = true;
                            UploadResultViewModel uresult = null;

                            try
                            {
                                // Writes the entity key and the document's object id into the
                                // workbook's custom properties before any file is written, so both
                                // uploaded copies carry them.
                                UpdateDocLocation(workbook, wc.Api.EntityKey, gv.ObjectId.ToString());
                                ExcelPropertiesHelper.SetCustomProperties("JCSaveFormat", workbook, wc.SaveFormat.ToString());

                                // SaveFormat picks what is uploaded: 0 uploads only the workbook,
                                // 1 uploads a PDF and then the workbook, 2 or more uploads only
                                // the PDF. For example, with 1 both branches run and uresult holds
                                // the second upload's result.
                                if (wc.SaveFormat > 0)
                                {
                                    // The PDF takes the server name with its extension swapped,
                                    // e.g. "Budget.xlsx" becomes "Budget.pdf" in the temp folder,
                                    // and is uploaded under that file name.
                                    string path = System.IO.Path.Combine(GetTempPath(), gv.Name);
                                    path = System.IO.Path.ChangeExtension(path, ".pdf");
                                    workbook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF, path);

                                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        uresult = ATJaltetro.UploadJaltetroDoc(wc.Api, System.IO.Path.GetFileName(path), gv.ObjectClassId, gv.ObjectId,
                                                                     fs, gv.FolderName, JaltetroDocSavingMethod.CreateNewDocumentOrVersion);
                                    }
                                }

                                if (wc.SaveFormat < 2)
                                {
                                    // The workbook is saved to its own location first, then
                                    // flagged unsaved until the upload succeeds, so a failed
                                    // upload leaves Excel treating it as changed.
                                    workbook.Save();

                                    workbook.Saved = false;

                                    string checkpath = workbook.FullName;
                                    string temppath = "";
                                    // A URL cannot be opened as a FileStream, so a local copy is
                                    // written to the temp folder and the workbook is saved back to
                                    // the URL. The workbook then still points at its URL while
                                    // checkpath points at the local copy.
                                    if (checkpath.StartsWith(@"http://") || checkpath.StartsWith(@"https://"))
                                    {
                                        string docextension = System.IO.Path.GetExtension(checkpath);
                                        docextension = !string.IsNullOrEmpty(docextension) ? docextension : c_DefaultExcelExtension;
                                        // Despite its name this holds the full file name with
                                        // extension, e.g. "Report" with no extension becomes
                                        // "Report.xlsx".
                                        string docnamewoext = System.IO.Path.GetFileNameWithoutExtension(checkpath) + docextension;
                                        temppath = System.IO.Path.Combine(GetTempPath(), docnamewoext);
                                        workbook.SaveAs(temppath);
                                        workbook.SaveAs(checkpath);
                                        checkpath = temppath;
                                    }

                                    using (FileStream fs = new FileStream(checkpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        // The workbook copy is uploaded under the server
                                        // document's existing name, unlike the PDF which uses its
                                        // own file name.
                                        uresult = ATJaltetro.UploadJaltetroDoc(wc.Api, gv.Name, gv.ObjectClassId, gv.ObjectId,
                                                                                 fs, gv.FolderName, JaltetroDocSavingMethod.CreateNewDocumentOrVersion);
                                    }
                                    workbook.Saved = true;
                                }
                            }
                            finally
                            {
                                // Cleared even if an export, save or upload throws; the exception
                                // then reaches the outer catch.
                                wc.Saving = false;
                            }

                            // A null result means nothing was uploaded, and neither message is
                            // shown.
                            if (uresult != null && uresult.Success)
                            {
                                wc.DocSaved = true;
                                JCMsgBox.ShowTimedInfo(Resources.TxtFileSaved, "");
                            }
                            if (uresult != null && !uresult.Success)
                            {
                                JCMsgBox.ShowError(uresult.Error, "", null);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                    if (e.InnerException != null)
                        logger.Error(e.InnerException.Message);
                    logger.Error(e.StackTrace);
                }
            }

            // Runs after the logger scope ends, including after early returns are skipped: it is
            // reached only when the method did not return early.
            AddinInfo.AddinRibbon.Refresh();
        }

        public override void SaveAs()
        {
            Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

            SaveAs(workbook);
        }

        public void SaveAs(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "SaveAs"))
            {
                // The same session rules as Save apply; the matter id is read once here for a
                // first-time save.
                AddinWebSession wc = GetExcelWorkbookModel(workbook, true, true);
                if (wc == null || !wc.IsConnected)
                    return;

                int matterId = wc.MatterId;

                try
                {
                    // Builds the default name offered in the dialog, e.g. a new workbook named
                    // "Book1" is offered as "Book1.xlsx".
                    string docextension = System.IO.Path.GetExtension(workbook.FullName);
                    docextension = !string.IsNullOrEmpty(docextension) ? docextension : c_DefaultExcelExtension;
                    string documentname = System.IO.Path.GetFileNameWithoutExtension(workbook.FullName) + docextension;

                    WebJaltetroDocSaveAsView docsave = null;

                    // The dialog calls this with the chosen file name; the workbook is written to
                    // the temp folder under that name and an open read stream of it is returned
                    // for upload.
                    WebJaltetroDocSaveAsView.SaveFileDelegate savefile = new WebJaltetroDocSaveAsView.SaveFileDelegate((fileName) =>
                    {
                        string path = System.IO.Path.Combine(GetTempPath(), fileName);

                        // docsave is assigned only after this delegate is created, so the check
                        // covers a call before the assignment. Once set, its ObjectId goes into
                        // the workbook properties.
                        if (docsave != null)
                        {
                            UpdateDocLocation(workbook, wc.Api.EntityKey, docsave.ObjectId.ToString());
                        }

                        // The save format property is reset to 0 here, whatever extension was
                        // chosen.
                        ExcelPropertiesHelper.SetCustomProperties("JCSaveFormat", workbook, "0");

                        // The extension decides between a fixed-format export (PDF or XPS) and a
                        // normal SaveAs with an XlFileFormat; see GetFormatFromFilename.
                        object o = GetFormatFromFilename(path);
                        // Alerts are turned off so overwrite and format prompts do not block the
                        // write. They are turned back on once the write ends, even if it fails.
                        Globals.ThisAddIn.Application.DisplayAlerts = false;
                        try
                        {

                        if (o is Microsoft.Office.Interop.Excel.XlFixedFormatType)
                        {
                            workbook.ExportAsFixedFormat((Microsoft.Office.Interop.Excel.XlFixedFormatType)o, path);
                        }
                        else
                        {
                            workbook.SaveAs(path, o);
                        }

                        }
                        finally
                        {
                            Globals.ThisAddIn.Application.DisplayAlerts = true;
                        }

                        // The stream is returned open; the dialog receives it.
                        return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    });

                    // A workbook with no server document id is saved as a new document under the
                    // session's matter; otherwise the dialog is opened on the existing document.
                    if (wc.JaltetroDocId == 0)
                    {
                        docsave = new WebJaltetroDocSaveAsView(wc.Api, documentname, ClassIds.Get(typeof(Matter)), matterId,
                                   savefile);
                    }
                    else
                    {
                        docsave = new WebJaltetroDocSaveAsView(wc.Api, wc.JaltetroDocId, savefile);
                    }

                    docsave.Extensions.Add(new FileExtensionFilter(Resources.XlsxFilterName, c_DefaultExcelExtension));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.XlsmFilterName, ".xlsm"));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.XlsFilterName, ".xls"));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.XltxFilterName, ".xltx"));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.XltmFilterName, ".xltm"));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.XltFilterName, ".xlt"));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.PdfFilterName, ".pdf"));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.XpsFilterName, ".xps"));
                    docsave.Extensions.Add(new FileExtensionFilter(Resources.OdsFilterName, ".ods"));
                    // This second PDF filter carries the workbook extension as well, unlike the
                    // plain PDF filter above.
                    FileExtensionFilter filterPdfFull = new FileExtensionFilter(Resources.PdfWorkbookFilterName, ".pdf", c_DefaultExcelExtension);
                    docsave.Extensions.Add(filterPdfFull);
                    // The default is chosen first and then replaced by the PDF-plus-workbook
                    // filter when SaveFormat is 1, the mode in which Save uploads both a PDF and
                    // the workbook.
                    docsave.SelectDefaultExtension();
                    if(wc.SaveFormat == 1)
                    {
                        docsave.SelectedExtension = filterPdfFull;
                    }

                    // A matter picked in the dialog is written back to the session, so later
                    // commands use it; a null matter leaves the session unchanged.
                    docsave.OnMatterChange = new WebJaltetroDocSaveAsView.MatterChangeDelegate((matter) =>
                    {
                        if (matter != null)
                        {
                            wc.MatterId = matter.Id;
                            wc.MatterDescription = matter.Number;
                        }
                    });

                    // Only when allSaved is true are the id, saved flags and CurrentDocName
                    // updated. Recording the current FullName lets a later Save skip the dialog
                    // and upload straight to this document.
                    docsave.OnFileSaved = new WebJaltetroDocSaveAsView.FileSavedDelegate((jaltetroDocId, allSaved) =>
                    {
                        if (allSaved)
                        {
                            if (wc != null)
                            {
                                wc.JaltetroDocId = jaltetroDocId;
                                wc.DocSaved = true;
                                workbook.Saved = true;
                                JCMsgBox.ShowTimedInfo(AddInResources.TxtFileSaved, AddInResources.SaveAsButtonLabel);
                                wc.CurrentDocName = workbook.FullName;
                            }
                        }
                    });

                    // Saving stays true for as long as the modal dialog is open, covering the
                    // uploads it runs.
                    wc.Saving = true;
                    docsave.ShowDialog();
                    wc.Saving = false;
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                    if (e.InnerException != null)
                        logger.Error(e.InnerException.Message);
                    logger.Error(e.StackTrace);
                }
            }

            AddinInfo.AddinRibbon.Refresh();
        }

        public override void CreateVersion()
        {
            Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
            CreateVersion(workbook);
        }

        public void CreateVersion(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "CreateVersion"))
            {
                // Same session requirements as Save: connected and with a matter.
                AddinWebSession wc = GetExcelWorkbookModel(workbook, true, true);
                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    // As in Save, no server id or a changed path goes to SaveAs on the active
                    // workbook instead of creating a version.
                    if (wc.JaltetroDocId == 0 || wc.CurrentDocName != workbook.FullName)
                    {
                        SaveAs();
                    }
                    else
                    {
                        JaltetroDocViewModel gv = ATJaltetro.GetJaltetroDoc(wc.Api, wc.JaltetroDocId);

                        if (gv == null)
                        {
                            SaveAs();
                        }
                        else
                        {
                            string comment = null;
                            // Cancelling the comment prompt, or confirming it with an empty
                            // comment, ends the command without saving or uploading.
                            if (JCSaveCancelInputDialog.AskInput(ref comment, gv.Name, UIStrings.TxtComment))
                            {
                                if (!string.IsNullOrEmpty(comment))
                                {
                                    wc.Saving = true;
                                    UploadResultViewModel uresult = null;

                                    try
                                    {
                                        UpdateDocLocation(workbook, wc.Api.EntityKey, gv.ObjectId.ToString());
                                        ExcelPropertiesHelper.SetCustomProperties("JCSaveFormat", workbook, wc.SaveFormat.ToString());

                                        // SaveFormat works as in Save: 0 workbook only, 1 PDF then
                                        // workbook, 2 or more PDF only. The PDF upload uses
                                        // CreateNewDocumentOrVersion without the comment.
                                        if (wc.SaveFormat > 0)
                                        {
                                            string path = System.IO.Path.Combine(GetTempPath(), gv.Name);
                                            path = System.IO.Path.ChangeExtension(path, ".pdf");
                                            workbook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF, path);

                                            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                            {
                                                uresult = ATJaltetro.UploadJaltetroDoc(wc.Api, System.IO.Path.GetFileName(path), gv.ObjectClassId, gv.ObjectId,
                                                                             fs, gv.FolderName, JaltetroDocSavingMethod.CreateNewDocumentOrVersion);
                                            }
                                        }

                                        if (wc.SaveFormat < 2)
                                        {
                                            workbook.Save();

                                            workbook.Saved = false;

                                            string checkpath = workbook.FullName;
                                            string temppath = "";
                                            // Same URL handling as in Save: a local temp copy is
                                            // uploaded while the workbook keeps its URL.
                                            if (checkpath.StartsWith(@"http://") || checkpath.StartsWith(@"https://"))
                                            {
                                                string docextension = System.IO.Path.GetExtension(checkpath);
                                                docextension = !string.IsNullOrEmpty(docextension) ? docextension : c_DefaultExcelExtension;
                                                string docnamewoext = System.IO.Path.GetFileNameWithoutExtension(checkpath) + docextension;
                                                temppath = System.IO.Path.Combine(GetTempPath(), docnamewoext);
                                                workbook.SaveAs(temppath);
                                                workbook.SaveAs(checkpath);
                                                checkpath = temppath;
                                            }

                                            using (FileStream fs = new FileStream(checkpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                            {
                                                // Only the workbook upload asks for a new version
                                                // and carries the comment.
                                                uresult = ATJaltetro.UploadJaltetroDoc(wc.Api, gv.Name, gv.ObjectClassId, gv.ObjectId,
                                                                                         fs, gv.FolderName, JaltetroDocSavingMethod.CreateNewVersion, comments: comment);
                                            }
                                            workbook.Saved = true;
                                        }
                                    }
                                    finally
                                    {
                                        wc.Saving = false;
                                    }

                                    // On success the session is marked saved and a timed message
                                    // is shown.
                                    if (uresult != null && uresult.Success)
                                    {
                                        wc.DocSaved = true;
                                        JCMsgBox.ShowTimedInfo(Resources.TxtFileSaved, "");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                    if (e.InnerException != null)
                        logger.Error(e.InnerException.Message);
                    logger.Error(e.StackTrace);
                }
            }

            AddinInfo.AddinRibbon.Refresh();
        }

        /// <summary>
        /// Writes the entity key and the given id as the JCEntity and JCDocMatterID custom
        /// properties. Callers pass a document's ObjectId as matterId.
        /// </summary>
        private void UpdateDocLocation(msoficeExcel.Workbook workbook, string entity, string matterId)
        {
            try
            {
                ExcelPropertiesHelper.SetCustomProperties("JCEntity", workbook, entity);
                ExcelPropertiesHelper.SetCustomProperties("JCDocMatterID", workbook, matterId);
            }
            catch (Exception e)
            {
                Log.Warn("Exception on UpdateDocLocation()");
                Log.Exception(e);
            }
        }

        /// <summary>
        /// Resolves the session with connection and matter, which may prompt the user; nothing is
        /// done with it afterwards.
        /// </summary>
        public override void Print()
        {
            Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
            AddinWebSession wc = GetExcelWorkbookModel(workbook, true, true);

            if (wc != null && wc.IsConnected)
            {
            }
        }

        /// <summary>
        /// Always reports that nothing was loaded.
        /// </summary>
        public override bool Load(string fileName)
        {
            return false;
        }

        #region Models

        public void SaveModel()
        {
            Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;

            SaveModel(workbook);
        }

        /// <summary>
        /// Uploads the workbook as the content of the Excel template in the session. It does
        /// nothing unless the session is connected, in template editing mode and has a non-zero
        /// TemplateId.
        /// </summary>
        public void SaveModel(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "SaveModel"))
            {
                AddinWebSession wc = GetExcelWorkbookModel(workbook, true);
                if (wc == null || !wc.IsConnected || !wc.IsEditingModel  || wc.TemplateId == 0)
                    return;

                wc.Saving = true;
                try
                {
                    // Alerts are off so saving over the workbook's own path does not stop on an
                    // overwrite prompt.
                    Globals.ThisAddIn.Application.DisplayAlerts = false;

                    string docname = workbook.FullName;

                    // Always writes the .xlsx Open XML format to the current path, whatever format
                    // the file had.
                    workbook.SaveAs(docname, Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook);

                    // FullName is read again after SaveAs so the upload opens the file as it now
                    // stands.
                    docname = workbook.FullName;

                    Globals.ThisAddIn.Application.DisplayAlerts = true;

                    // Marked unsaved until the template upload returns true; on a false result
                    // Excel still treats the workbook as changed.
                    workbook.Saved = false;

                    if (ATExcelTemplate.SaveExcelTemplateFile(wc.Api, wc.TemplateId, new FileStream(docname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        JCMsgBox.ShowTimedInfo(AddInResources.TxtFileSaved, AddInResources.SaveAsButtonLabel);

                        workbook.Saved = true;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                    if (e.InnerException != null)
                        logger.Error(e.InnerException.Message);
                    logger.Error(e.StackTrace);
                }
                finally
                {
                    // Alerts and the Saving flag are restored even if saving or uploading throws.
                    Globals.ThisAddIn.Application.DisplayAlerts = true;
                    wc.Saving = false;
                }
            }
        }

        /// <summary>
        /// Shows the template list for the connected session; no matter is needed.
        /// </summary>
        public void ManageModels()
        {
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ManageModels"))
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                AddinWebSession wc = GetExcelWorkbookModel(workbook, true);
                if (wc == null || !wc.IsConnected)
                    return;

                try
                {
                    WebIndexedExcelTemplateCollectionView docView = new WebIndexedExcelTemplateCollectionView(wc.Api, new ExcelTemplateListForm());

                    // The handler captures this session and workbook, and is removed after the
                    // modal dialog closes so it does not outlive this call.
                    EventHandler editHandler = (sender, e) => excelTemplates_OnEditExcelTemplate(wc, workbook);
                    docView.OnEditExcelTemplate += editHandler;

                    docView.InitializeAsync();
                    docView.ShowDialog();

                    docView.OnEditExcelTemplate -= editHandler;
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                    if (e.InnerException != null)
                        logger.Error(e.InnerException.Message);
                    logger.Error(e.StackTrace);
                }
            }
        }

        /// <summary>
        /// When a template is chosen for editing and this workbook's session holds no template, the
        /// workbook is closed without saving.
        /// </summary>
        private void excelTemplates_OnEditExcelTemplate(AddinWebSession wc, Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            if (wc.TemplateId == 0)
                workbook.Close(false);
        }

        /// <summary>
        /// Maps a file extension, in any letter case, to the value SaveAs needs. Workbook types
        /// give an XlFileFormat and ".pdf" or ".xps" give an XlFixedFormatType. For example
        /// "Q1.XLSM" gives xlOpenXMLWorkbookMacroEnabled, while "notes.txt" or a name with no
        /// extension falls back to xlOpenXMLWorkbook.
        /// </summary>
        private object GetFormatFromFilename(string fileName)
        {
            object format = Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook;
            // GetExtension returns an empty string for a name without an extension, which skips
            // the switch.
            string extension = System.IO.Path.GetExtension(fileName).ToLower();
            if (!string.IsNullOrWhiteSpace(extension))
            {
                switch (extension)
                {
                    case c_DefaultExcelExtension:
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook;
                        break;
                    case ".xlsm":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled;
                        break;
                    case ".xls":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal;
                        break;
                    case ".xlsb":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlExcel12;
                        break;
                    case ".xltx":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLTemplate;
                        break;
                    case ".xltm":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLTemplateMacroEnabled;
                        break;
                    case ".xlt":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlTemplate;
                        break;
                    case ".csv":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlCSV;
                        break;
                    case ".ods":
                        format = Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenDocumentSpreadsheet;
                        break;
                    case ".pdf":
                        format = Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF;
                        break;
                    case ".xps":
                        format = Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypeXPS;
                        break;
                    default:
                        break;
                }

            }
            return format;
        }

        /// <summary>
        /// Returns a folder named after the calling assembly under the user's temp path, creating
        /// it on first use. The same folder is reused, so files there with the same name are
        /// overwritten by later saves.
        /// </summary>
        private string GetTempPath()
        {
            string tempPath = Path.Combine(Path.GetTempPath(), Assembly.GetCallingAssembly().GetName().Name);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            return tempPath;
        }

        #endregion Models

        #region Utils

        /// <summary>
        /// Returns the workbook's session, or a fresh one if the workbook has none. With neither
        /// flag set, an unconnected session is returned as is. Otherwise connection is attempted
        /// with true and the method returns null if that fails. With needMatter and a matter id of
        /// 0, the matter prompt runs and null is returned if no matter was set. Any exception is
        /// logged and also gives null.
        /// </summary>
        public AddinWebSession GetExcelWorkbookModel(Microsoft.Office.Interop.Excel.Workbook workbook, bool needconnected = false, bool needMatter = false)
        {
            AddinWebSession wc = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetWordContext"))
            {
                try
                {
                    wc = WebExcelAddinHelper.GetExcelWorkbookSession(workbook);
                    if (wc == null)
                        wc = new AddinWebSession();

                    if (!wc.IsConnected)
                    {
                        // Callers that need neither connection nor matter, such as SelectEntity,
                        // get the unconnected session here and handle connecting themselves.
                        if (!needconnected && !needMatter)
                            return wc;
                        WebExcelAddinHelper.ConnectSession(wc, true);

                        if (!wc.IsConnected)
                            return null;
                    }

                    // Runs even for an already connected session, so a connected session without a
                    // matter still prompts.
                    if (needMatter && wc.MatterId == 0)
                    {
                        SetMatter(wc, null);
                        if (wc.MatterId == 0)
                            return null;
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                    Log.Error(e.StackTrace);
                    return null;
                }
            }
            return wc;
        }

        #endregion Utils

        #region Logger
        /// <summary>
        /// Returns logger for this class
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Excel.Web.WebExcelDocumentManagement");
                return m_logger;
            }
        }
        #endregion Logger
    }
}
