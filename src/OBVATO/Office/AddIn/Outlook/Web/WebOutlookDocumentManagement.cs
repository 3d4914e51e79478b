/*
 * Runs Outlook-side document actions for a web-connected add-in: choosing an entity or matter,
 * saving open or selected emails into a matter through a save-as dialog, saving a mail before
 * sending it, attaching stored documents to a draft, and uploading the attachments of a sent mail.
 * Each action first resolves an AddinWebSession through GetOutlookEmailModel, which uses the
 * active inspector's mail or report, or through GetOutlookExplorerModel. Both of these pass
 * through GetOutlookModel, which connects the session and picks a matter when the caller asks for
 * it. A null result from these lookups makes the action return without a message. Emails are
 * exported by Outlook to temporary .msg files, handed over as read streams, and the temporary
 * files are then deleted, with delete failures ignored.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Constants;
using OBVATO.Core.Converters;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Interfaces;
using OBVATO.ValriRio.Outlook;
using OBVATO.Office.AddIn.Outlook;
using OBVATO.Office.AddIn.Outlook.Web;
using OBVATO.Office.AddIn.Outlook.Web.Properties;
using OBVATO.Office.Addin;
using OBVATO.Office.Addin.PropertyAdapters;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.Business.UI;
using AlvoBex.Client;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;
using File = System.IO.File;
using AddinResources = OBVATO.Office.Addin.Properties.Resources;
using OBVATO.Office.AddIn.Outlook.Web.Ribbon;
using OBVATO.Business.UI.Converters;

namespace OBVATO.Office.AddIn.Outlook.Web
{
    /// <summary>
    /// Outlook implementation of WebDocumentManagement. The overridden actions take no arguments,
    /// so each one reads the current item from the active inspector or the explorer itself.
    /// </summary>
    public class WebOutlookDocumentManagement : WebDocumentManagement
    {
        /// <summary>
        /// Appended to every saved message name and used as the only filter in the save dialogs. It
        /// matches the olMSG format passed to SaveAs.
        /// </summary>
        private const string c_DefaultOutlookMessageExtension = ".msg";

        /// <summary>
        /// Set lazily by GetOutlookExplorerSession and then returned on every later call, whether
        /// or not it is connected.
        /// </summary>
        private AddinWebSession m_ExplorerSession = null;
        /// <summary>
        /// Backing field for the lazily created Log property.
        /// </summary>
        private Logger m_logger = null;

        /// <summary>
        /// Passes the add-in context to WebDocumentManagement. No Outlook state is read until an
        /// action runs.
        /// </summary>
        public WebOutlookDocumentManagement(AddinWebInformations context) : base(context)
        {
        }


        /// <summary>
        /// Creates the explorer session once through WebOutlookAddinHelper.CreateExplorerSource and
        /// caches it. If the helper returns null, the field stays null and the next call tries
        /// again.
        /// </summary>
        public AddinWebSession GetOutlookExplorerSession()
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetOutlookExplorerSession"))
            {
                if (m_ExplorerSession == null)
                    m_ExplorerSession = WebOutlookAddinHelper.CreateExplorerSource();
            }
            return m_ExplorerSession;
        }

        /// <summary>
        /// Attempts a connection on the stored explorer session, passing false as the helper's
        /// second flag where the interactive actions pass true. The ribbon refreshes through the
        /// callback.
        /// </summary>
        public bool TryAutoLogin()
        {
            using (LoggerHelper.CreateMethodLogger(Log, "TryAutoLogin"))
            {
                var session = WebOutlookAddinHelper.GetOutlookExplorerSession();
                // With no stored explorer session, a new empty session is built so that the
                // connect attempt has a target.
                if (session == null)
                    session = new AddinWebSession();

                if (!session.IsConnected)
                {
                    var isconnected = WebOutlookAddinHelper.ConnectSession(session, false, () => { AddinInfo.AddinRibbon.Refresh(); });
                    return isconnected;
                }
            }
            // An already connected session also ends here, so true is returned only when this call
            // connected the session and the helper reported success.
            return false;
        }


   

        /// <summary>
        /// Lets the user set the entity for the current context. It uses the session of the open
        /// inspector's mail or report when an inspector is active, otherwise the explorer session.
        /// Both lookups pass needconnected, so GetOutlookModel tries to connect first and returns
        /// null when that fails.
        /// </summary>
        public override void SelectEntity()
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "SelectEntity"))
            {
                AddinWebSession session = null;
                MailItem mail = null;
                // ActiveInspector returns null when no item window is active, and that case falls
                // back to the explorer session.
                var itemactive = Globals.ThisAddIn.Application.ActiveInspector();
                if (itemactive != null)
                {
                    mail = itemactive.CurrentItem as MailItem;
                    // Either cast may yield null. GetOutlookEmailModel uses the mail's session
                    // when there is a mail, otherwise the report's.
                    var report = itemactive.CurrentItem as ReportItem;
                    session = GetOutlookEmailModel(mail, report, true);
                }
                else
                {
                    session = GetOutlookExplorerModel(true);
                }

                if (session == null)
                    return;

                try
                {
                    // A missing or disconnected API leads to a connect through the helper instead
                    // of SetEntity. Only a live connection reaches WebAddinHelper.SetEntity.
                    if (session.Api == null || !session.Api.IsConnected())
                        WebOutlookAddinHelper.ConnectSession(session, true, () => { AddinInfo.AddinRibbon.Refresh(); });
                    else
                        WebAddinHelper.SetEntity(session, null, true, true, () => { AddinInfo.AddinRibbon.Refresh(); }, true);
                    // Refreshes the ribbon after either branch, in addition to any refresh the
                    // callback performs.
                    AddinInfo.AddinRibbon.Refresh();
                }
                catch (Exception exc)
                {
                    // Failures are only logged, as message, inner message and stack trace. The
                    // user sees no dialog.
                    log.Error(exc.Message);
                    if(exc.InnerException != null)
                        log.Error(exc.InnerException.Message);
                    log.Error(exc.StackTrace);

                }              
            }
        }

        /// <summary>
        /// Resolves the session the same way as SelectEntity, but returns unless it is connected.
        /// It then calls SetMatter with the mail's SMTP recipients plus its sender as hints. A
        /// report or the explorer has no mail, so null is passed.
        /// </summary>
        public override void SelectMatter()
        {
            using (LoggerHelper.CreateMethodLogger(Log, "SelectMatter"))
            {
                AddinWebSession session = null;
                MailItem mail = null;
                var itemactive = Globals.ThisAddIn.Application.ActiveInspector();
                if (itemactive != null)
                {
                    mail = itemactive.CurrentItem as MailItem;
                    var report = itemactive.CurrentItem as ReportItem;
                    session = GetOutlookEmailModel(mail, report, true);
                }
                else
                {
                    session = GetOutlookExplorerModel(true);
                }

                if (session == null || !session.IsConnected)
                    return;

                try
                {
                    List<string> recipientsemail = null;
                    if (mail != null)
                    {
                        // The sender is appended to the recipient list, so a mail with two
                        // recipients gives SetMatter three addresses.
                        recipientsemail = mail.GetRecipientsSMTP();
                        recipientsemail.Add(mail.GetSenderSMTP());
                        if (!recipientsemail.Any())
                            recipientsemail = null;
                    }
                    SetMatter(session, recipientsemail != null ? recipientsemail.ToArray() : null);

                }
                catch
                {
                    // Any failure, including one thrown inside SetMatter, is swallowed without
                    // logging.
                    return;
                }
            }
        }

        /// <summary>
        /// Resolves a connected session for the inspector's mail, ignoring report items, and shows
        /// a message box when one exists. Any exception ends the method without logging, including
        /// the one raised when no inspector is open.
        /// </summary>
        public override void Open()
        {
            string message = string.Empty;
            try
            {

                var mail = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;
                var session = GetOutlookEmailModel(mail, null, true);
                if (session == null || !session.IsConnected)
                    return;


                JCMsgBox.Show("OPEN", "", MessageBoxButton.OK, MessageBoxImage.Question);
            }
            catch
            {
                return;
            }
        }

      



        public override void Save()
        {
 

        }

        /// <summary>
        /// Takes whichever of mail or report the open inspector shows and delegates to the
        /// two-argument SaveAs.
        /// </summary>
        public override void SaveAs()
        {
            var mail = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;
            var report = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as ReportItem;
            SaveAs(mail, report);
        }

        /// <summary>
        /// Saves one mail or report into the document store through WebJaltetroDocSaveAsView. The
        /// session must be connected and have a matter, otherwise the method returns without a
        /// message. A session that already holds a JaltetroDocId opens the dialog on that document;
        /// otherwise a new document under the session's matter is proposed. The item is exported to
        /// a temporary .msg only when the dialog asks for the content, and finally removes that
        /// file.
        /// </summary>
        public void SaveAs(MailItem mail, ReportItem report)
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "SaveAs"))
            {

                // needMatter is true, so GetOutlookModel asks for a matter when the session has
                // none and returns null if none is chosen.
                AddinWebSession session = GetOutlookEmailModel(mail, report, true, true);

                if (session == null || !session.IsConnected)
                    return;



  

                string filename;
                // Name order of precedence is mail subject, then report subject, then the
                // OutlookMessage resource text. For example, the subject "Q3 plan" gives "Q3
                // plan.msg".
                if (mail != null && !string.IsNullOrWhiteSpace(mail.Subject))
                    filename = mail.Subject + c_DefaultOutlookMessageExtension;
                else if (report != null && !string.IsNullOrWhiteSpace(report.Subject))
                    filename = report.Subject + c_DefaultOutlookMessageExtension;
                else
                    filename = $"{Resources.OutlookMessage}{c_DefaultOutlookMessageExtension}";
                // Subjects may hold characters such as ':' or '?' that file names do not allow, so
                // they are replaced before the Path calls below.
                filename = FileHelper.ReplaceInvalidFileNameCharacters(filename);
                int matterid = session.MatterId;


                // Shared by the save delegate and the finally block. It stays null if the dialog
                // never requests the content, and then nothing is deleted.
                string tempFile = null;



                try
                {
                    // Splits the built name again. Because ".msg" was appended, a subject such as
                    // "report.v2" becomes "report.v2.msg", which gives extension ".msg" and base
                    // "report.v2", so the name is unchanged.
                    var extension = Path.GetExtension(filename);
                    extension = !string.IsNullOrEmpty(extension) ? extension : c_DefaultOutlookMessageExtension;
                    filename = Path.GetFileNameWithoutExtension(filename) + extension;
  

                    // A non-zero TemplateId replaces the subject-based name with the template name
                    // plus the same extension. For example, template "Correspondence" gives
                    // "Correspondence.msg". A null template keeps the subject name.
                    if (session.TemplateId != 0)
                    {
                        var template = session.Api.GetTemplate(session.TemplateId);
                        if (template != null)
                            filename = template.Name + extension;
                    }

                    WebJaltetroDocSaveAsView view = null;

                    // The dialog calls this when it needs the content. It exports the item with
                    // Outlook's SaveAs in olMSG format to a new temp file and returns a read
                    // stream on that file. The stream is not disposed here, and the file is
                    // removed in finally.
                    WebJaltetroDocSaveAsView.SaveFileDelegate SaveAsFile = (fileName) =>
                    {
                        // GetTempFileName creates an empty uniquely named file. SaveAs then writes
                        // the message to that path.
                        tempFile = Path.GetTempFileName();
                        // Exports the mail when there is one, otherwise the report.
                        if (mail != null)
                            mail.SaveAs(tempFile, OlSaveAsType.olMSG);
                        else
                            report.SaveAs(tempFile, OlSaveAsType.olMSG);


                        var stream = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        return stream;

                    };


                    // JaltetroDocId 0 means no stored document is known for this session. The
                    // dialog then gets the proposed name, the Matter class id and the session's
                    // matter id. A non-zero id opens the dialog on that existing document instead.
                    if (session.JaltetroDocId == 0)
                        view = new WebJaltetroDocSaveAsView(session.Api, filename, ClassIds.Get(typeof(Matter)), matterid, SaveAsFile);
                    else
                        view = new WebJaltetroDocSaveAsView(session.Api, session.JaltetroDocId,  SaveAsFile);
                    // Limits the dialog to the .msg filter. SelectDefaultExtension then makes it
                    // the selection.
                    view.Extensions.Add(new FileExtensionFilter(Resources.OutlookFilterName, c_DefaultOutlookMessageExtension));




                    view.SelectDefaultExtension();



                    // The document date comes from the item: SentOn for a sent mail, ReceivedTime
                    // for an unsent one, and CreationTime for a report.
                    DateTime? outlookDate = null;
                    if (mail != null)
                    {
                        if (mail.Sent)
                            outlookDate = mail.SentOn;
                        else
                            outlookDate = mail.ReceivedTime;
                    }
                    else if (report != null)
                    {
                        outlookDate = report.CreationTime;
                    }


                    // A null date is coalesced to OutlookApplicationHelper.EmptyOutlookDate. Both
                    // null and that value therefore leave UserDefinedDate unchanged.
                    if ((outlookDate ?? OutlookApplicationHelper.EmptyOutlookDate) != OutlookApplicationHelper.EmptyOutlookDate)
                        view.SelectedDoc.UserDefinedDate = outlookDate;




                    // Only when allSaved is true does the session record the returned document id
                    // and set DocSaved. A later SaveAs that resolves to the same session then
                    // opens that document. A confirmation is shown for 1000 ms.
                    view.OnFileSaved = (jaltetroDocId, allSaved) =>
                    {
                        if (allSaved)
                        {
                            if (session != null)
                            {
                                session.JaltetroDocId = jaltetroDocId;
                                session.DocSaved = true;
                                JCMsgBox.ShowTimedInfo(AddinResources.TxtFileSaved, AddinResources.SaveAsButtonLabel, 1000);
                            }

                        }
                    };





                    // finally below runs after this call returns, so the temp file lasts at least
                    // as long as the dialog.
                    view.ShowDialog();

                }
                catch (Exception exc)
                {
                    log.Error(exc.Message);
                    if (exc.InnerException != null)
                        log.Error(exc.InnerException.Message);
                    log.Error(exc.StackTrace);
                }
                finally
                {
                    // Delete failures are ignored, so a locked or already removed temp file does
                    // not raise an error from this method.
                    if (!string.IsNullOrEmpty(tempFile) && File.Exists(tempFile))
                    {
                        try
                        {
                            File.Delete(tempFile);
                        }
                        catch
                        {
                            //nothing to do
                        }
                    }
                }


            }
        }



        /// <summary>
        /// Saves several explorer-selected mails through one dialog. Exactly one mail goes to the
        /// single-item SaveAs, which handles naming, template and date. Otherwise a single dialog
        /// under the explorer session's matter uploads each mail as its own file. The sequence is
        /// enumerated by Count, by First and again in the loop, so it must support repeated
        /// enumeration. An empty sequence takes the multi-item path and uploads nothing.
        /// </summary>
        public void SaveAs(IEnumerable<MailItem> selectedEmails)
        {
            if (selectedEmails.Count() == 1)
            {
                SaveAs(selectedEmails.First(), null);
                return;
            }


            using (var log = LoggerHelper.CreateMethodLogger(Log, "SaveAs"))
            {
                // The explorer session is used, not each mail's own session, so every selected
                // mail lands in that session's matter.
                AddinWebSession session = GetOutlookExplorerModel(true, true);

                if (session == null || !session.IsConnected)
                    return;


       
                try
                {

                    int matterid = session.MatterId;



                    // This constructor takes an upload callback instead of a file factory. The
                    // lambda receives onUpload and pushes each mail's name and stream to it in
                    // turn.
                    var view = new WebJaltetroDocSaveAsView(session.Api, ClassIds.Get(typeof(Matter)), matterid,
                        (onUpload) =>
                        {

                            foreach (var mail in selectedEmails)
                            {

                                string filename;
                                // Naming follows the single-item path but has no report or
                                // template handling. Mails without a subject all get the
                                // OutlookMessage name.
                                if (mail != null && !string.IsNullOrWhiteSpace(mail.Subject))
                                    filename = mail.Subject + c_DefaultOutlookMessageExtension;
                                else
                                    filename = $"{Resources.OutlookMessage}{c_DefaultOutlookMessageExtension}";
                                filename = FileHelper.ReplaceInvalidFileNameCharacters(filename);



                                // Each mail gets its own temp file, which is exported, passed to
                                // onUpload and deleted before the next mail is handled.
                                var tempFile = Path.GetTempFileName();
                                if (mail != null)
                                    mail.SaveAs(tempFile, OlSaveAsType.olMSG);

                                // The stream is passed to onUpload and is not disposed in this
                                // loop.
                                onUpload(filename, new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));


                                // Deleting per mail keeps temp files from accumulating over a
                                // large selection. Failures are ignored.
                                if (!string.IsNullOrEmpty(tempFile) && File.Exists(tempFile))
                                {
                                    try
                                    {
                                        File.Delete(tempFile);
                                    }
                                    catch
                                    {
                                        //nothing to do
                                    }
                                }
                            }
                        }
            )
                    {
                        // Only full success is reported, with the multiple-files text. Unlike the
                        // single-item path, no session state is updated.
                        OnFileSaved = (jaltetroDocId, allSaved) =>
                        {

                            if (allSaved)
                            {
                                JCMsgBox.ShowTimedInfo(AddinResources.TxtMultipleFileSaved, AddinResources.SaveAsButtonLabel, 1000);
                                return;
                            }
                         
                        },
                    };

                    view.ShowDialog();

                }
                catch (Exception exc)
                {
                    log.Error(exc.Message);
                    if (exc.InnerException != null)
                        log.Error(exc.InnerException.Message);
                    log.Error(exc.StackTrace);
                }

            }
        }



        public override void CreateVersion()
        {
        }

        /// <summary>
        /// Saves the inspector's mail into the matter, then sends it. The dialog's file callback
        /// first marks the mail: it sets the JCSaveOnSent property to the chosen name, adds a
        /// save-needed category, sets DeleteAfterSubmit to false and registers the mail's send
        /// folder. It then saves and exports the mail. After a successful dialog, the stored id and
        /// physical key go into JCSaveOnSentWeb. When notify is true a JCNotif property is added,
        /// and the mail is saved and sent.
        /// </summary>
        public void SendAndSave(bool notify = false)
        {

            using (var log = LoggerHelper.CreateMethodLogger(Log, "SaveAs"))
            {
                var mail = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;
                var report = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as ReportItem;
                // Report items are not passed to the session lookup. The report is used below only
                // as a fallback for the file name.
                AddinWebSession session = GetOutlookEmailModel(mail, null, true, true);

                if (session == null || !session.IsConnected)
                    return;

                string filename;
                if (mail != null && !string.IsNullOrWhiteSpace(mail.Subject))
                    filename = mail.Subject + c_DefaultOutlookMessageExtension;
                else if (report != null && !string.IsNullOrWhiteSpace(report.Subject))
                    filename = report.Subject + c_DefaultOutlookMessageExtension;
                else
                    filename = $"{Resources.OutlookMessage}{c_DefaultOutlookMessageExtension}";

                filename = FileHelper.ReplaceInvalidFileNameCharacters(filename);       
                int matterid = session.MatterId;




                string tempFile = null;

                try
                {
                    var extension = Path.GetExtension(filename);
                    extension = !string.IsNullOrEmpty(extension) ? extension : c_DefaultOutlookMessageExtension;
                    filename = Path.GetFileNameWithoutExtension(filename) + extension;

                    if (session.TemplateId != 0)
                    {
                        var template = session.Api.GetTemplate(session.TemplateId);
                        if (template != null)
                            filename = template.Name + extension;
                    }

                    // The mail is marked before export, and mail.Save() commits those changes
                    // before SaveAs writes the copy, so the stored .msg carries the same property
                    // and category as the outgoing item.
                    var view = new WebJaltetroDocSaveAsView(session.Api, filename, OBVATO.Classes.ClassIds.Get(typeof(Matter)), matterid,
                                                                            (fileName) =>
                                                                            {

                                                                                OutlookPropertiesHelper.SetCustomProperties("JCSaveOnSent", mail, fileName);
                                                                                mail.Categories = OutlookApplicationHelper.AddCategorie(mail.Categories, string.Concat(Singleton<ProductID>.Instance.Name(), " - ", AddinResources.TxtPropSaveNeeded));
                                                                                // With DeleteAfterSubmit true, Outlook keeps no copy
                                                                                // after sending, so it is set to false here.
                                                                                mail.DeleteAfterSubmit = false;


                                                                                // Passes the folder that the sent copy will be saved
                                                                                // to into ThisAddIn.RegisteredSendFolder.
                                                                                Globals.ThisAddIn.RegisteredSendFolder(mail.SaveSentMessageFolder);


                                                                                tempFile = Path.GetTempFileName();               
                                                                                mail.Save();
                                                                                mail.SaveAs(tempFile, OlSaveAsType.olMSG);

                                                                                var stream = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                                                                return stream;
                                                                            }
                                                                        );
                    view.Extensions.Add(new FileExtensionFilter(Resources.OutlookFilterName, c_DefaultOutlookMessageExtension));

                    view.SelectDefaultExtension();


                    // A false result or an exception leaves the mail unsent. It still carries the
                    // property and category if the callback already ran.
                    var ok = view.ShowDialog();
                    if (ok)
                    {
                        // The notification requires a positive ObjectId, and that id is passed on
                        // as the matterId argument.
                        if (notify && view.ObjectId > 0)
                        {
                            SetNotifyCustomProperties(mail, view.SelectedDoc.Name, view.ObjectId, session.Api);
                        }


                        // Stored as "id:physicalKey". For example, id 42 with key "A7" gives
                        // "42:A7".
                        string prop = String.Concat(view.SelectedDoc.Id.ToString(), ":", view.SelectedDoc.PhysicalKey);
                        OutlookPropertiesHelper.SetCustomProperties("JCSaveOnSentWeb", mail, prop);


                        // Saved again so that the new properties persist. Send comes last, so all
                        // properties are on the item before it is submitted.
                        mail.Save();
                        mail.Send();


                        JCMsgBox.ShowTimedInfo(AddinResources.TxtFileSaved, AddinResources.SaveAsButtonLabel, 1000);

                    }

                }
                catch (Exception exc)
                {
                    log.Error(exc.Message);
                    if (exc.InnerException != null)
                        log.Error(exc.InnerException.Message);
                    log.Error(exc.StackTrace);

                }
                finally
                {
                    if (!string.IsNullOrEmpty(tempFile) && File.Exists(tempFile))
                    {
                        try
                        {
                            File.Delete(tempFile);
                        }
                        catch
                        {
                            //nothing to do
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Chooses between two modes based on the mail's Sent flag. For an unsent mail, the user
        /// picks stored documents of the session's matter; each is downloaded, attached by value
        /// and its local copy deleted. For a sent mail, the user picks attachments by name; each is
        /// uploaded to the matter with its date set to SentOn, and failures are gathered and
        /// reported together. Any other item type does nothing after the session lookup.
        /// </summary>
        public void AttachFiles()
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "AttachFiles"))
            {
                var mail = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;
                var anItem = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem;
                AddinWebSession session = GetOutlookEmailModel(mail, null, true, true);

                if (session == null || !session.IsConnected)
                    return;



                if (mail != null && mail.Sent == false)
                {
                    int matterid = session.MatterId;
                    IEnumerable<IndexedJaltetroDocViewModel> selectedDocs = null;
                    // The list form restricts documents to the Matter class and to the session's
                    // single matter id.
                    var gdedoclist = new JaltetroDocListForm() { ClassId = OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)), ObjectIds = new int[] { matterid } };
                    var selectordocument = new WebIndexedJaltetroDocCollectionView(session.Api, gdedoclist) { AllowSelectionMultiple = true};
                    
                    // Started without waiting for completion, so ShowDialog opens immediately
                    // afterwards.
                    selectordocument.InitializeAsync();
                    if (selectordocument.ShowDialog())
                    {
                        // selectedDocs stays null when the dialog is cancelled, which skips the
                        // download loop.
                        selectedDocs = selectordocument.GetSelectedVirtualObjects();
                    }



                    try
                    {
                        if (selectedDocs != null)
                        {
                            var temppath = Path.GetTempPath();
                            foreach (var selectedDoc in selectedDocs)
                            {
                                // Files go to the shared temp folder under their sanitized names.
                                // Two selected documents with the same name reuse one path one
                                // after the other, because each is attached and deleted before the
                                // next download.
                                string filename = Path.Combine(temppath, FileHelper.ReplaceInvalidFileNameCharacters(selectedDoc.Name));
                                var result = session.Api.DownloadJaltetroDoc(selectedDoc.Id, filename);
                                if (result)
                                {
                                    // olByValue copies the file's content into the mail, so the
                                    // temp file can be deleted straight away. The display name is
                                    // the unsanitized stored name.
                                    mail.Attachments.Add(filename, OlAttachmentType.olByValue, Type.Missing, selectedDoc.Name);
                                    try
                                    {
                                        File.Delete(filename);
                                    }
                                    catch {
                                        //nothing to do
                                    }

                                }
                            }
                        }



                    }
                    catch (Exception exc)
                    {
                        log.Error(exc.Message);
                        if (exc.InnerException != null)
                            log.Error(exc.InnerException.Message);
                        log.Error(exc.StackTrace);
                    }
                    finally
                    {
                        // Detaches the selector's collection whether attaching succeeded or
                        // failed.
                        selectordocument.DetachCollection();
                        selectordocument = null;
                    }
                  

                }
                else if (mail != null)
                {
                    // These names are offered for selection and later matched against
                    // Attachment.FileName.
                    var attachementsnames = mail.GetAttachementsName();
                    if(attachementsnames == null || attachementsnames.Count() == 0)
                    {
                        JCMsgBox.ShowInfo(Resources.TxtNoFilesToSave, Resources.TxtAttachSaveCaption);
                        return;
                    }

                    var selectnames = new JCSelectNamesView(attachementsnames);
                    if (!selectnames.ShowDialog(Resources.TxtAttachSaveCaption))
                        return;

                    var errors = new List<string>();
                    foreach (var selectedname in selectnames.SelectedNames.ToList())
                    {
                        try
                        {
                            Attachment attachment = null;
                            // The first attachment whose FileName equals the selected name is
                            // used, so attachments with duplicate names all resolve to that first
                            // one. A name with no match is neither uploaded nor counted as an
                            // error.
                            foreach (Attachment item in mail.Attachments)
                            {
                                if (item.FileName == selectedname)
                                {
                                    attachment = item;
                                    break;
                                }
                            }

                            
                            if (attachment != null)
                            {
                                // The attachment is copied to a temp file. The using block closes
                                // the stream before the delete below.
                                var tempfile = Path.GetTempFileName();
                                attachment.SaveAsFile(tempfile);
                                using (var fs = new FileStream(tempfile, FileMode.Open))
                                {
                                    // Uploads into the session's matter with an empty string
                                    // argument and the JaltetroContent saving method. A returned
                                    // JaltetroDocId of 0 counts as a failure.
                                    var uploadresult = session.Api.UploadJaltetroDoc(attachment.FileName, OBVATO.Classes.ClassIds.Get(typeof(Matter)), session.MatterId, 
                                                                                        fs, "", JaltetroDocSavingMethod.JaltetroContent);
                                    if(uploadresult.JaltetroDocId != 0)
                                    {
                                        // The uploaded document is read back and updated with its
                                        // id, name and folder kept, and UserDefinedDate set to the
                                        // mail's SentOn.
                                        var doc = session.Api.GetJaltetroDoc(uploadresult.JaltetroDocId);

                                        var form = new JaltetroDocForm();
                                        form.Id = doc.Id;
                                        form.Name = doc.Name;
                                        form.FolderId = doc.FolderId;
                                        form.UserDefinedDate = mail.SentOn;

                                        session.Api.UpdateJaltetroDoc(form);

                                        

                                    }
                                    else
                                    {
                                        errors.Add(selectedname);
                                    }


                                }
                                // Removed through FileHelper.DeleteOrRetry with arguments 1000 and
                                // 20 instead of File.Delete. This runs only when a matching
                                // attachment was found.
                                FileHelper.DeleteOrRetry(tempfile, 1000, 20);
                            }



                        }
                        catch (Exception exc)
                        {
                            // An exception marks only this name as failed, and the loop continues
                            // with the next selection.
                            errors.Add(selectedname);
                            log.Error(exc.Message);
                            if (exc.InnerException != null)
                                log.Error(exc.InnerException.Message);
                            log.Error(exc.StackTrace);
                        }
                    }

                    // Any failure shows one error that lists the failed names one per line, and
                    // the success message is skipped. For example, two failures out of three show
                    // those two names.
                    if(errors.Count > 0)
                    {
                        JCMsgBox.ShowError(string.Format(Resources.TxtFilesErrors, string.Join(Environment.NewLine, errors.ToArray())), Resources.TxtAttachSaveCaption);
                        return;
                    }

                    // Reached only when no error was recorded. The count shown is the number of
                    // selected names.
                    JCMsgBox.ShowTimedInfo(string.Format(Resources.TxtXFilesSaved, selectnames.SelectedNames.Count()), Resources.TxtAttachSaveCaption, 1000);





                }
            }
        }


        /// <summary>
        /// Returns false for any file name.
        /// </summary>
        public override bool Load(string filename)
        {
            return false;
        }

        /// <summary>
        /// Builds the JCNotif property value as "id^message". The message is TxtNotificationInterv
        /// filled with the recipients, the attachments with their sizes, the document name, the
        /// sender and the current time. SendAndSave passes view.ObjectId as matterId.
        /// </summary>
        private void SetNotifyCustomProperties(MailItem mail, string fileName, int matterId, AlvoBexClient api)
        {
            // Current local time in the current culture's default format.
            string sendondate = DateTime.Now.ToString();

            // Recipients are joined one per line.
            string recipientEmails = string.Join(Environment.NewLine, mail.GetRecipientsSMTP());

            string senderEmail = mail.GetSenderSMTP();

    
            // The sender address is wrapped in parentheses only when present, so the name reads as
            // the API user name followed by the address, or the user name alone. Trim removes the
            // leading space when the user name is empty.
            if (!string.IsNullOrEmpty(senderEmail))
                senderEmail = " (" + senderEmail + ")";

            string senderName = api.UserName + senderEmail;
            senderName = senderName.Trim();

            var filenames = new List<string>();
            var converter = new JCFileSizeConverter();
            foreach (Attachment attachment in mail.Attachments)
            {
                string filesize = "";
                // A size of 0 or less omits the suffix. Otherwise JCFileSizeConverter formats the
                // size, which is shown in parentheses after the file name.
                if (attachment.Size > 0)
                {
                    filesize = string.Format(" ({0})", converter.Convert(attachment.Size, typeof(string), null, null));
                   
                }
                filenames.Add(attachment.FileName + filesize);


                
            }
            string attachesFiles = string.Join(Environment.NewLine, filenames);



            string notifMsg = string.Format(Resources.TxtNotificationInterv, recipientEmails, attachesFiles, fileName, senderName, sendondate);

            // Joined with '^', so matter id 12 and message M give "12^M".
            string propvalue = string.Join("^", matterId, notifMsg);


            OutlookPropertiesHelper.SetCustomProperties("JCNotif",  mail, propvalue);

        }


        /// <summary>
        /// Resolves the explorer session through GetOutlookModel with no mail, so a required matter
        /// is chosen without address hints. Any exception is logged and returns null.
        /// </summary>
        public AddinWebSession GetOutlookExplorerModel(bool needconnected = false, bool needMatter = false)
        {
            AddinWebSession model = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetOutlookEmailModel"))
            {
                try
                {
                    model = GetOutlookModel(WebOutlookAddinHelper.GetOutlookExplorerSession(), null, needconnected, needMatter);

                }
                catch (Exception exc)
                {
                    LoggerHelper.Exception(Log, exc, Logger.Level.Error);
                    Log.Error(exc.StackTrace);
                    return null;
                }
            }
            return model;
        }


        /// <summary>
        /// Looks up the session bound to the mail, otherwise to the report. With both null, no
        /// lookup runs and GetOutlookModel starts from a new session. The mail is passed on so that
        /// matter selection can use its addresses, while a report supplies none.
        /// </summary>
        public AddinWebSession GetOutlookEmailModel(MailItem mail, ReportItem report, bool needconnected = false, bool needMatter = false)
        {

            AddinWebSession model = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetOutlookEmailModel"))
            {
                try
                {

                    if (mail != null)
                    {
                        model = WebOutlookAddinHelper.GetOutlookEmailSession(mail);
                    }
                    else if (report != null)
                    {
                        model = WebOutlookAddinHelper.GetOutlookEmailSession(report);

                    }

                    model = GetOutlookModel(model, mail, needconnected, needMatter);
                }
                catch (Exception exc) { 
                    LoggerHelper.Exception(Log, exc, Logger.Level.Error);
                    Log.Error(exc.StackTrace);
                    return null;
                }
            }
            return model;
        }


        /// <summary>
        /// Shared gate for the actions. A missing session becomes a new one. A disconnected session
        /// is returned unchanged only when neither a connection nor a matter is required; otherwise
        /// the helper connects it, and null comes back if that fails. With needMatter and MatterId
        /// 0, SetMatter runs, using the mail's recipients and sender when there is a mail, and null
        /// is returned if no matter was set.
        /// </summary>
        private AddinWebSession GetOutlookModel(AddinWebSession model, MailItem mail = null, bool needconnected = false, bool needMatter = false)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetOutlookModel"))
            {
                try
                {
                    if (model == null)
                    {
                        model = new AddinWebSession();
                    }
            
                    if (!model.IsConnected)
                    {
                        // needMatter on its own also forces the connect attempt.
                        if (!needconnected && !needMatter)
                            return model;

                   


                        WebOutlookAddinHelper.ConnectSession(model, true, () => { AddinInfo.AddinRibbon.Refresh(); });
                        // Refreshes the ribbon after the connect attempt, whatever its outcome.
                        AddinInfo.AddinRibbon.Refresh();
                        if (!model.IsConnected)
                            return null;
                    }
                    if (needMatter && model.MatterId == 0)
                    {
                        if (mail != null)
                        {

                            // Recipients plus the sender serve as hints for choosing a matter.
                            List<string> recipientsemail = mail.GetRecipientsSMTP();
                            if (mail != null)
                            {
                                recipientsemail.Add(mail.GetSenderSMTP());
                                if (!recipientsemail.Any())
                                    recipientsemail = null;
                            }
                            SetMatter(model, recipientsemail != null ? recipientsemail.ToArray() : null);
                        }
                        else
                        {
                            SetMatter(model, null);
                        }

                        // The matter choice may be dismissed. If MatterId is still 0, the whole
                        // lookup returns null.
                        if (model.MatterId == 0)
                            return null;
                    }


                }
                catch (Exception exc)
                {
                    LoggerHelper.Exception(Log, exc, Logger.Level.Error);
                    Log.Error(exc.StackTrace);
                    return null;
                }

            }
            return model;
        }






        #region CompleteDoc


        /// <summary>
        /// Closes the inspector's mail with olSave once a connected session exists for it. Without
        /// such a session the window stays open.
        /// </summary>
        public void CompleteDoc()
        {

            using (LoggerHelper.CreateMethodLogger(Log, "CompleteDoc"))
            {
                var mail = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;
                var session = GetOutlookEmailModel(mail, null, true);
                if (session != null && session.IsConnected)
                {
                    try
                    {
                        // olSave writes pending changes to the item before its window closes.
                        mail.Close(OlInspectorClose.olSave);
                    }
                    catch (Exception exc)
                    {
                        LoggerHelper.Exception(Log, exc, Logger.Level.Error);
                        return;
                    }
                }

            }
        }

        #endregion



        #region cancel

        /// <summary>
        /// Discards the open mail. A mail whose Saved flag is true closes at once; otherwise the
        /// user must confirm with Yes, and No leaves it open. Short-circuit evaluation skips the
        /// prompt when Saved is true.
        /// </summary>
        public void CancelDoc()
        {

            using (LoggerHelper.CreateMethodLogger(Log, "CancelDoc"))
            {
                var mail = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;
                try
                {
                    if (mail.Saved || MessageBox.Show(Resources.TxtConfirmCancel, Resources.TxtConfirmation, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                        mail.Close(OlInspectorClose.olDiscard);

                }
                catch (Exception exc)
                {
                    LoggerHelper.Exception(Log, exc, Logger.Level.Error);
                    return;
                }
            }
        }



        #endregion cancel




        #region /properties

        /// <summary>
        /// The logger is created on first access and reused afterwards, under a fixed category
        /// name.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Outlook.WebOutlookDocumentManagement");
                return m_logger;
            }
        }
        #endregion
    }
}
