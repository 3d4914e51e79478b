/*
 * Runs one document job described by a JDWebParams record, given directly or read as JSON from a
 * file whose MultiTasks entries each become a child job. Execute checks the record's version,
 * pushes the work onto the UI thread through JCUIDispatcher, and blocks on an AutoResetEvent until
 * the chosen branch signals it. The Application value picks the path: empty or WORD either opens a
 * template for editing or runs a fusion, EXCEL in design mode opens a new workbook, and OUTLOOK
 * builds an email. Every branch must end with waiter.Set(), or Execute never returns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Business.UI;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.ValriRio.Excel;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Outlook;
using OBVATO.ValriRio.Word;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using AlvoBex.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ExcelApplicationHelper = OBVATO.ValriRio.Excel.ExcelApplicationHelper;


namespace JEWebClient.JobItem
{
    /// <summary>
    /// State changes are announced through NotifyPropertyChanged, so anything watching the
    /// processor's collection can follow each job's progress.
    /// </summary>
    public class ValriRioJob : JCBaseModel, IJobItem
    {
        /// <summary>
        /// Holds the parameters for the whole job; only the constructors assign it, and every other
        /// member reads it.
        /// </summary>
        private JDWebParams m_JobInfo;

        /// <summary>
        /// Starts at the enum default, Planned, so the processor's search for a Planned job finds
        /// it as soon as it is queued.
        /// </summary>
        private JobState m_CurrentState;

        /// <summary>
        /// Set only by the file constructor; it is null for jobs built from a JDWebParams, which
        /// the processor then queues as themselves.
        /// </summary>
        private IEnumerable<IJobItem> m_MultiJobs;


        /// <summary>
        /// Used for child jobs: it stores the record as given and does not look at MultiTasks, so a
        /// child never expands further.
        /// </summary>
        public ValriRioJob(JDWebParams jobInfo)
        {
            m_JobInfo = jobInfo;
        }


        /// <summary>
        /// Reads the whole file as JSON, so a missing file or malformed JSON throws here, before
        /// any job exists.
        /// </summary>
        public ValriRioJob(string jobfile)
        {
            m_JobInfo = JsonConvert.DeserializeObject<JDWebParams>(File.ReadAllText(jobfile));
            // Each MultiTasks entry becomes its own job, and ToList builds the list only once, so
            // AddJob and RemoveJob see the same child instances.
            if (m_JobInfo.MultiTasks != null && m_JobInfo.MultiTasks.Any())
                m_MultiJobs = m_JobInfo.MultiTasks.Select(x => new ValriRioJob(x)).ToList();
        }


        #region Propriétés

        public JobState State
        {
            get
            {
                return m_CurrentState;
            }

            // Stores and announces only a real change, so setting Running twice raises one
            // notification.
            set
            {
                if (m_CurrentState != value)
                {
                    m_CurrentState = value;
                    NotifyPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Serves as the display name and also as the window caption. Design mode with no template
        /// gives the manage-models text. Otherwise it is the template name plus the first data
        /// entry's name: TemplateName "Letter" with first name "X" gives "Letter (X )", with a
        /// space before the closing parenthesis.
        /// </summary>
        public string Name
        {
            get
            {
                if (m_JobInfo.DesignMode && m_JobInfo.TemplateId == 0)
                {
                    return JDUIStrings.TxtManageModels;
                }

                var sname = m_JobInfo.TemplateName;
                if (m_JobInfo.Data != null && m_JobInfo.Data.Any())
                {
                    var data = m_JobInfo.Data.First();
                    if (!string.IsNullOrEmpty(data.Name))
                        sname += $" ({data.Name} )";
                }

                return sname;
            }
        }

        /// <summary>
        /// This class never assigns it. After Execute the processor marks the job Completed when it
        /// is empty and WithError otherwise.
        /// </summary>
        public string ResultInfo { get; set; }

        #endregion



        /// <summary>
        /// Runs on the processor's worker thread. If the record is invalid it returns at once
        /// without setting ResultInfo, and the processor then marks the job Completed.
        /// </summary>
        public void Execute()
        {
            if (IsValidJob())
            {
                // Carries the end of the UI-thread work back to this thread; every branch below,
                // including the ones that do nothing, sets it once.
                AutoResetEvent waiter = new AutoResetEvent(false);
                JCUIDispatcher.ExecuteUI(() =>
                {
                    // A null client ends the job without any document work; the waiter is still
                    // released below.
                    var api = BTWebApiClient.GetLoggedAPIClient(m_JobInfo.Connection.AuthUrl,
                        m_JobInfo.Connection.Entity,
                        m_JobInfo.Connection.UserName,
                        "ENCRYPTED_PASSWORD_PLACEHOLDER",
                        m_JobInfo.Connection.ExistingSessionCode);

                    if (api != null)
                    { 
                        
                        // An empty Application counts as WORD, and all comparisons ignore case, so
                        // "word" or "Outlook" also match.
                        if(String.IsNullOrEmpty(m_JobInfo.Application)
                            || String.Equals(m_JobInfo.Application, "WORD", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (m_JobInfo.DesignMode)
                            {
                                EditWordModel(waiter, api);
                            }
                            else
                            {
                                DoWordFusion(waiter, api);
                            }
                        }
                        else if (String.Equals(m_JobInfo.Application, "EXCEL", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (m_JobInfo.DesignMode)
                            {
                                EditExcelModel(waiter, api);
                            }
                            else
                            {
                                waiter.Set();
                            }
                        }
                        else if (String.Equals(m_JobInfo.Application, "OUTLOOK", StringComparison.InvariantCultureIgnoreCase))
                        {
                            DoOutlookFusion(waiter, api);
                        }
                        else
                        {
                            // An unrecognised application name only releases the waiter.
                            waiter.Set();
                        }
                    }
                    else
                    {
                        waiter.Set();
                    }
                });

                // For the WORD paths, the signal comes after a background task or the wizard
                // finishes, not when the dispatched lambda returns.
                waiter.WaitOne();

            }
        }


        public IEnumerable<IJobItem> MultiJobs
        {
            get
            {
                return m_MultiJobs;
            }
        }

        /// <summary>
        /// Accepts only records whose Version string parses and is at least 1.0.2.
        /// </summary>
        private bool IsValidJob()
        {
            if (m_JobInfo == null)
                return false;

            // Informations de version
            if (string.IsNullOrEmpty(m_JobInfo.Version))
                return false;

            Version jobVers = null;
            if (!Version.TryParse(m_JobInfo.Version, out jobVers))
                return false;

            if (jobVers < new Version(1, 0, 2))
                return false;

            return true;
        }

        /// <summary>
        /// Creates a new workbook and writes custom properties on it holding the user, both server
        /// URLs, the entity, a session code and the template-editing flags. Any failure is
        /// swallowed, and the waiter is still set at the end.
        /// </summary>
        private void EditExcelModel(AutoResetEvent waiter, AlvoBexClient api)
        {
            string templatePath = null;

            //Excel non forcé => pas de téléchargement

            if (m_JobInfo.TemplateId == 0 || !string.IsNullOrEmpty(templatePath))
            {
                try
                {
                    var wb = ExcelApplicationHelper.NewWorkbook(false);
                    ExcelPropertiesHelper.SetCustomProperties("JCUserName", wb, api.UserName);
                    ExcelPropertiesHelper.SetCustomProperties("JCAuthURL", wb, api.AuthenticationAPI.ServerURL);
                    ExcelPropertiesHelper.SetCustomProperties("JCAPIURL", wb, api.ServerURL);
                    ExcelPropertiesHelper.SetCustomProperties("JCIsEditingTemplate", wb, true.ToString());
                    ExcelPropertiesHelper.SetCustomProperties("JCEntity", wb, api.EntityKey);
                    ExcelPropertiesHelper.SetCustomProperties("JCExistingSessionCode", wb, ATHubUser.RequestExistingSessionCode(api.AuthenticationAPI));

                    // force le download du model à la première mise à jour des templates.
                    ExcelPropertiesHelper.SetCustomProperties("JCMustUpdateWorkbookSource", wb, true.ToString());


                    // An activation failure shows a message but is not fatal, so the caption below
                    // is still set.
                    try
                    {
                        wb.Application.Visible = true;
                        wb.Application.ActiveWindow.Visible = true;
                        wb.Application.ActiveWindow.Activate();
                        wb.Activate();
                    }
                    catch (Exception ex)
                    {
                        JCMsgBox.ShowError(ex.Message);
                    }

                    wb.Application.ActiveWindow.Caption = string.Format(JDUIStrings.TxtWordCaption, JDUIStrings.TxtContentTemplate, Name);
                }
                catch
                {
                }

            }
            
            waiter.Set();
        }


        /// <summary>
        /// Looks up and downloads the template on a background task, then opens it in Word on the
        /// UI thread. The second delegate reads the template and fullpath locals that the first one
        /// wrote.
        /// </summary>
        private void EditWordModel(AutoResetEvent waiter, AlvoBexClient api)
        {
            string fullpath = null;

            // obtenir le template à utiliser
            ContentBaseViewModel template = null;

            JCUIDispatcher.ContinueWithUI(
                Task.Factory.StartNew(() =>
                {
                    if (m_JobInfo.TemplateId != 0 )
                    {
                        template = ATDocGenerator.GetTemplate(api, m_JobInfo.TemplateId);

                        string path = null;
                        // Only these three content types carry a Path; any other type leaves
                        // fullpath null, so no document is opened.
                        if (template is ContentTemplateViewModel)
                        {
                            path = ((ContentTemplateViewModel)template).Path;
                        }
                        else if (template is ContentDocViewModel)
                        {
                            path = ((ContentDocViewModel)template).Path;
                        }
                        else if (template is ContentPaperViewModel)
                        {
                            path = ((ContentPaperViewModel)template).Path;
                        }

                        if (!string.IsNullOrEmpty(path))
                            fullpath = ATDocGenerator.DownloadBloc(api, ValriRioWordHelper.GetTempModelDir(), path, false);
                    }
                }),
                () =>
                {
                    // TemplateId 0 means a new blank document; an existing template is opened only
                    // if its download returned a path.
                    if (m_JobInfo.TemplateId == 0 || !string.IsNullOrEmpty(fullpath))
                    {
                        // Warns, without stopping, when the template belongs to a library but is
                        // not being edited as a library.
                        if (template != null && !string.IsNullOrEmpty(template.Library) && !template.IsEditingLibrary)
                        {
                            JCMsgBox.ShowWarning(JDUIStrings.WarnEditLibrary);
                        }

                        try
                        {
                            var doc = (m_JobInfo.TemplateId == 0) ? WordApplicationHelper.NewDocument(false) : WordApplicationHelper.OpenDocument(fullpath, false);
                            WordPropertiesHelper.SetCustomProperties("JCUserName", doc, api.UserName);
                            WordPropertiesHelper.SetCustomProperties("JCDocAuthURL", doc, api.AuthenticationAPI.ServerURL);
                            WordPropertiesHelper.SetCustomProperties("JCDocAPIURL", doc, api.ServerURL);
                            WordPropertiesHelper.SetCustomProperties("JCDocExistingSessionCode", doc, ATHubUser.RequestExistingSessionCode(api.AuthenticationAPI));

                            // JCTemplateId is written only for existing templates, so a new
                            // document has no such property.
                            if (m_JobInfo.TemplateId != 0)
                                WordPropertiesHelper.SetCustomProperties("JCTemplateId", doc, m_JobInfo.TemplateId.ToString());

                            WordPropertiesHelper.SetCustomProperties("JCIsEditingTemplate", doc, true.ToString());
                            WordPropertiesHelper.SetCustomProperties("JCEntity", doc, api.EntityKey);
                            if (m_JobInfo.TemplateLastModifiedFileDate.HasValue)
                                WordPropertiesHelper.SetCustomProperties("JCDocLastModifiedDate", doc, m_JobInfo.TemplateLastModifiedFileDate.ToString());


                            try
                            {
                                doc.ActiveWindow.Visible = true;
                                doc.ActiveWindow.Activate();
                                doc.Application.Activate();
                            }
                            catch (Exception ex)
                            {
                                JCMsgBox.ShowError(ex.Message);
                            }
                                
                            doc.ActiveWindow.Caption = string.Format(JDUIStrings.TxtWordCaption, JDUIStrings.TxtContentTemplate, Name);
                        }
                        catch
                        {
                        }

                    }

                    // Set whatever happened above, including a failed download or a swallowed Word
                    // error, so Execute can return.
                    waiter.Set();

                }, false);
        }

        /// <summary>
        /// Runs generation inside a wizard. Each data entry is passed as a (ClassId, ObjectId,
        /// Name) tuple, and this class's own GetTempModelDir is the working folder.
        /// </summary>
        private void DoWordFusion(AutoResetEvent waiter, AlvoBexClient api)
        {
            var wizardUI = new JCUndetermintateWizardModel(JDUIStrings.SelectProdContentTitle,
            JCCoreResource.Instance.Dictionary["ValriRioumentIcon"] as Style);

            wizardUI.Start(() =>
            {
                try
                {
                    ValriRioWordHelper.GenerateWeb(api, GetTempModelDir(), m_JobInfo.TemplateId,
                        (x) =>
                        {
                            WebDocGenerateCommand.DoInitWorGeneratorUI(x, wizardUI);
                        },
                        m_JobInfo.MultipleFusion,
                        m_JobInfo.Data.Select(x => new Tuple<int, int, string>(x.ClassId, x.ObjectId, x.Name)).ToArray());
                }
                catch (Exception ex)
                {
                    JCMsgBox.ShowError(ex.Message);
                }

                // Set inside the started delegate, after generation or its error message, so
                // Execute stays blocked until that delegate ends.
                waiter.Set();
            });
        }


        /// <summary>
        /// Merges an email template with the job's data into an HTML body, collects To, Cc and
        /// attachment files from EmailData, then passes everything to CreateWebHtmlEmail. A failure
        /// anywhere shows its message and no email is created.
        /// </summary>
        private void DoOutlookFusion(AutoResetEvent waiter, AlvoBexClient api)
        {
            try
            {
                string htmlBody = "";
                int matterId = 0;
                // Récupérer le template
                ContentBaseViewModel content = null;

                // With TemplateId 0, or a template that is not an email, htmlBody stays empty and
                // the email is created with no body.
                if (m_JobInfo.TemplateId > 0)
                {
                    content = ATDocGenerator.GetTemplate(api, m_JobInfo.TemplateId) as ContentEmailViewModel;

                    if (content != null)
                    {
                        var flow = ((ContentEmailViewModel)content).Text.ToFlowDocument();
                        // Plain text of the stored content, used below to tell whether it is
                        // really HTML.
                        string body = new TextRange(flow.ContentStart, flow.ContentEnd).Text;

                        // Afin de garder le module RTF, mais aussi les modules HTML (non stockable sans perte en RTF),
                        // on préfère mettre a jour directement le source HTML existant si le contenu est en HTML pour l'instant.

                        // Traiter les données de champs



                        var matterClassIds = ClassIds.GetDerivedClassIds(typeof(Matter), true /* incl type root */ );
                        // On transforme les données d'entrée  au format attendu par le générateur ValriRio
                        var loader = new FieldLoaderWeb90(api);
                        // Registers each data reference with the loader. matterId keeps the
                        // ObjectId of the last entry whose class is Matter or derives from it, and
                        // stays 0 when none does.
                        foreach(var item in m_JobInfo.Data.Select(x => new Tuple<int, int, string>(x.ClassId, x.ObjectId, x.Name)).ToArray())
                        {
                            loader.SetRef(null, item.Item1, item.Item2);

                            if ( matterClassIds.Contains(item.Item1))
                            {
                                matterId = item.Item2;
                            }
                        }

                        // Générer le document final
                        var generator = new WebValriRioWordGenerator(loader, api);

                        // Content that does not start with "<html" is treated as rich text, and
                        // its XAML is merged into HTML.
                        if (!body.StartsWith("<html"))
                        {
                            try
                            {
                                htmlBody = XamlToHtmlConverter.ConvertXamlToHtml(loader.FusionFlowDocument(((ContentEmailViewModel)content).Text));
                            }
                            catch
                            {
                                // Cas d'un document forcé en Html viavec XTM ou des editeurs externes : pas de RTF
                                // Il faut considerer que l'on à du text brut
                                body = XamlToHtmlConverter.ConvertXamlToHtml(flow.GetXaml());
                            }
                        }

                        // Reached when no merged HTML was produced and the text contains an html
                        // tag anywhere, in any case.
                        if (string.IsNullOrEmpty(htmlBody) && body.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // Cas d'un HTML brut non RTF (HTML LNP)

                            int pos = body.IndexOf("<Body", StringComparison.OrdinalIgnoreCase);
                            string header = "";
                            // Splits off everything before the body tag so that only the body is
                            // merged. For example, "<html><head/><body>Hi</body>" gives pos 13 and
                            // header "<html><head/>". With no body tag, or one at position 0, the
                            // whole text is merged and header stays empty.
                            if (pos > 0)
                            {
                                header = body.Substring(0, pos);
                                body = body.Substring(pos);
                            }


                            htmlBody = header + loader.FusionText(body.RemoveNewLine());
                        }



                    }
                }

                string subject = "";
                var recipients = new List<string>();
                var cc = new List<string>();
                var attachments = new List<string>();

                if (m_JobInfo.EmailData != null)
                {
                    subject = m_JobInfo.EmailData.Subject;
                    // Null recipient lists become empty ones, so the email call always receives
                    // lists.
                    recipients = m_JobInfo.EmailData.To ?? new List<string>();
                    cc = m_JobInfo.EmailData.Cc ?? new List<string>();

                    // Les documents
                    if (m_JobInfo.EmailData.JaltetroDocIds != null)
                    {
                        foreach (var docId in m_JobInfo.EmailData.JaltetroDocIds)
                        {
                            var doc = ATJaltetro.GetJaltetroDoc(api, docId);
                            if (doc != null)
                            {
                                // Each attachment gets a new GUID subfolder, so two documents with
                                // the same cleaned name do not overwrite each other; invalid file
                                // name characters become underscores.
                                string path = Path.Combine(GetTempAttachmentDir(true), FileHelper.ReplaceInvalidFileNameCharacters(doc.Name, "_"));
                                // Only documents that download successfully are attached; missing
                                // or failed ones are skipped without a message.
                                if (ATJaltetro.DownloadJaltetroDoc(api, doc.Id, path))
                                {
                                    attachments.Add(path);
                                }
                            }
                        }
                    }
                }


                // Envoyer le mail

                OutlookApplicationHelper.CreateWebHtmlEmail(api, recipients, cc, subject, htmlBody, attachments, matterId);

            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message);
            }


            // Placed outside the try, so Execute is released even when building the email failed.
            waiter.Set();
        }


        /// <summary>
        /// Returns the JCMODEL folder under the user's temp path and creates it on first use; every
        /// call returns the same folder.
        /// </summary>
        public static string GetTempModelDir()
        {
            string temp = Path.GetTempPath();
            temp = Path.Combine(temp, "JCMODEL");
            if (!Directory.Exists(temp))
                Directory.CreateDirectory(temp);

            return temp;
        }


        /// <summary>
        /// Returns the JCATTACHMENT temp folder, or a new GUID-named subfolder of it when the
        /// argument is true. CreateDirectory also creates a missing parent, so the first call works
        /// either way.
        /// </summary>
        public static string GetTempAttachmentDir(bool createSubFolrder = false)
        {
            string temp = Path.GetTempPath();
            temp = Path.Combine(temp, "JCATTACHMENT");
            if (createSubFolrder)
                temp = Path.Combine(temp, Guid.NewGuid().ToString());

            if (!Directory.Exists(temp))
                Directory.CreateDirectory(temp);

            return temp;
        }
    }
}
