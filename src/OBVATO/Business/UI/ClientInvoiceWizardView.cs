using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Business.UI.Views;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Pdf;
using OBVATO.ValriRio.Word;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The client invoice wizard of one or more matters, on ClientInvoiceWizardModel: the invoice
    /// parameters (date, object, template), the activities billed (chosen among the invoicable
    /// activities of the matters), the adjustments, the preview, then the saved invoice: its PDF
    /// copy is kept with it, the documents and email of its template are made and its report is
    /// shown. With cancelWIP the same wizard cancels the work in progress instead of invoicing it.
    /// The matter's provisional invoice has its own wizard (ClientProvisionalInvoiceWizardView).
    /// </summary>
    public class ClientInvoiceWizardView : JCCoreView, IJCWizardMenu
    {
        private const int c_ActivitiesStep = 1;
        private const int c_AdjustmentsStep = 2;
        private const int c_PreviewStep = 3;

        private readonly int[] m_MatterIds;
        private readonly bool m_CancelWIP;
        private readonly bool m_RestartOnDone;
        private ClientInvoiceWizardModel m_WizardModel;
        private InvoicableActivityReportView m_Activities;
        private JCReportingView m_StepReportView;
        private FrameworkElement m_DisplayedStaticInfos;
        private ObservableCollection<JCStandardWizardItemModel> m_Steps;
        private FrameworkElement m_DisplayedStep;
        private ICommand m_NextStepCommand;
        private ICommand m_SearchTemplateCommand;
        private ICommand m_ListTemplateCommand;

        /// <summary>
        /// restartOnDone: the caller opens the wizard again once an invoice is made, so the
        /// closing callback of ShowDialog is run only when an invoice was made.
        /// </summary>
        public ClientInvoiceWizardView(Context context, int[] matterIds, JCContainerManager containerManager = null, bool cancelWIP = false, bool restartOnDone = false)
            : base(context, containerManager)
        {
            m_MatterIds = matterIds;
            m_CancelWIP = cancelWIP;
            m_RestartOnDone = restartOnDone;
            Title = cancelWIP ? CoreStrings.TransactionTypeCancelWIP : CoreStrings.TransactionTypeInvoice;
            ModelUniqueTag = "ClientInvoiceWizardView";
        }

        #region Methods

        /// <summary>
        /// Shows the wizard (modal) and returns the invoice saved, null when none; onClosed runs
        /// once the window has closed (with restartOnDone, only when an invoice was saved).
        /// </summary>
        public ClientTransaction ShowDialog(EventHandler onClosed = null)
        {
            ShowStep(0);

            JCEmptyWindow window = new JCEmptyWindow
            {
                Width = 1100,
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as Style
            };
            window.Closing += new CancelEventHandler(window_Closing);

            ClientTransaction created = ContainerManager.ShowModal(window, Title, ControlView, this) ? WizardModel.CreatedInvoice : null;

            if (m_Activities != null)
                m_Activities.DetachCollection();

            if (onClosed != null && (!m_RestartOnDone || created != null))
                onClosed(this, EventArgs.Empty);

            return created;
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            // Once the invoice is saved closing asks nothing.
            if (WizardModel.CurrentStepIndex > c_PreviewStep)
                return;

            if (JCMsgBox.ShowYesNo(BUIStrings.ClientInvoiceWizardCancel, MessageBoxYesNoAction.DefaultNo) != MessageBoxResult.Yes)
                e.Cancel = true;
        }

        #endregion

        #region Properties

        public int[] MatterIds
        {
            get { return m_MatterIds; }
        }

        public ClientInvoiceWizardModel WizardModel
        {
            get
            {
                if (m_WizardModel == null)
                {
                    m_WizardModel = new ClientInvoiceWizardModel(Context, m_MatterIds, 0);
                    m_WizardModel.CancelWIP = m_CancelWIP;
                }
                return m_WizardModel;
            }
        }

        public ClientInvoiceWizardModel Model
        {
            get { return WizardModel; }
        }

        public FrameworkElement DisplayedStaticInfos
        {
            get
            {
                if (m_DisplayedStaticInfos == null)
                {
                    m_DisplayedStaticInfos = new FinancialSummaryHeaderControl { DataContext = this };
                }
                return m_DisplayedStaticInfos;
            }
        }

        public bool ShowHeaderTemplateSection
        {
            get { return true; }
        }

        #endregion

        #region Steps

        private void InitializeSteps(ObservableCollection<JCStandardWizardItemModel> steps)
        {
            for (int i = 0; i < WizardModel.Steps.Count; i++)
            {
                // Each navigation lambda keeps its own step index.
                int index = i;
                steps.Add(new JCStandardWizardItemModel(WizardModel.Steps[i].StepTitle, index + 1,
                    new RelayCommand(param =>
                    {
                        WizardModel.NavigateTo(index);
                        ShowStep(index);
                    }, param => WizardModel.CanNavigateTo(index)),
                    index == 0));
            }
        }

        private void ShowStep(int index)
        {
            for (int i = 0; i < Steps.Count; i++)
                Steps[i].IsSelected = i == index;

            switch (index)
            {
                case 0:
                    DisplayedStep = new InvoiceHeaderStepControl { DataContext = this };
                    break;
                case c_ActivitiesStep:
                    // The activities are those not yet billed of the matters, up to the TEC limit
                    // date of the parameters.
                    if (m_Activities == null)
                    {
                        m_Activities = new InvoicableActivityReportView(m_MatterIds, Context, ContainerManager, false, WizardModel.HeaderData.MaxTECDate);
                        m_Activities.InitializeAsync();
                    }
                    DisplayedStep = m_Activities.ControlView;
                    break;
                case c_AdjustmentsStep:
                    DisplayedStep = new InvoiceAdjustementView(WizardModel.AdjustementData, WizardModel.MatterId).ControlView;
                    break;
                case c_PreviewStep:
                    DisplayedStep = CreateStepReportControl();
                    break;
            }
        }

        private OBVATO.Reporting.Builder.ClientInvoiceReport CreateReportBuilder()
        {
            return new OBVATO.Reporting.Builder.ClientInvoiceReport(Context, WizardModel.CreatedInvoice, WizardModel.InvoicedActivities, WizardModel.GetInvoiceExtraInfo());
        }

        private FrameworkElement CreateStepReportControl()
        {
            m_StepReportView = JCReportingHelper.CreateReportingView(CreateReportBuilder());
            m_StepReportView.ForceHideSubReport = false;
            return m_StepReportView.ControlView;
        }

        #endregion

        #region IJCWizardMenu

        public ObservableCollection<JCStandardWizardItemModel> Steps
        {
            get
            {
                if (m_Steps == null)
                {
                    m_Steps = new ObservableCollection<JCStandardWizardItemModel>();
                    InitializeSteps(m_Steps);
                }
                return m_Steps;
            }
        }

        public FrameworkElement DisplayedStep
        {
            get { return m_DisplayedStep; }
            set
            {
                if (m_DisplayedStep != value)
                {
                    m_DisplayedStep = value;
                    NotifyPropertyChanged("DisplayedStep");
                }
            }
        }

        public FrameworkElement DisplayedGeneralInfos { get; set; }

        public ICommand NextStepCommand
        {
            get
            {
                if (m_NextStepCommand == null)
                {
                    m_NextStepCommand = new RelayCommand(x => ExecuteNextStepCommand(), x => WizardModel.CanExecuteNext());
                }
                return m_NextStepCommand;
            }
        }

        public string NextStepCommandToolTip { get { return string.Empty; } }

        private void ExecuteNextStepCommand()
        {
            int current = WizardModel.CurrentStepIndex;

            // A date in a closed period is a warning the user may override.
            if (current == 0 && WizardModel.ValidateStepParams() == Status.Success && !WizardModel.ValidateDate(true))
            {
                if (JCMsgBox.ShowYesNo(WizardModel.GetErrorMsg(0) + Environment.NewLine + Environment.NewLine + ModelStrings.TxtAskContinue) != MessageBoxResult.Yes)
                    return;
            }

            if (current == c_ActivitiesStep && m_Activities != null)
            {
                WizardModel.InvoicedActivities = m_Activities.GetSelectedActivities().ToList();
            }

            // Leaving the preview saves the invoice: only Yes goes on.
            if (current == c_PreviewStep && JCMsgBox.ShowYesNoCancel(BUIStrings.ClientinvoiceWizardConfirm) != MessageBoxResult.Yes)
                return;

            if (!WizardModel.ExecuteNext())
            {
                string error = WizardModel.GetErrorMsg(0);
                JCMsgBox.ShowError(!string.IsNullOrEmpty(error) ? error : UIStrings.ErrInvalidData);
                return;
            }

            if (WizardModel.CurrentStepIndex > c_PreviewStep)
            {
                // The invoice is saved: its report is made again on the template of the preview,
                // its PDF copy kept with it, the documents of its template generated.
                OBVATO.Reporting.Builder.ClientInvoiceReport builder = CreateReportBuilder();
                if (m_StepReportView != null && m_StepReportView.ReportBuilder != null)
                    builder.TemplateFileName = m_StepReportView.ReportBuilder.TemplateFileName;
                m_StepReportView = JCReportingHelper.CreateReportingView(builder);

                SavePDFCopy();
                GenerateTemplateDocuments(builder);

                ContainerManager.CloseContainer(true);
                JCReportingHelper.Show(builder);
            }
            else
            {
                ShowStep(WizardModel.CurrentStepIndex);
            }
        }

        #endregion

        #region Invoice documents

        /// <summary>
        /// The PDF of the invoice goes into the matter's document folder (never over an existing
        /// file), else where the report view saves it; its path and the report data are kept with
        /// the invoice.
        /// </summary>
        private void SavePDFCopy()
        {
            string fileName = WizardModel.GetDefaultInvoiceFileName();
            string savedFile = string.Empty;

            string folder = new JCJaltetroPathBuilder().GetBusinessObjectPath(((SubLedgerTransaction)WizardModel.CreatedInvoice).MatterRef);
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                string path = Path.Combine(folder, fileName);
                if (!path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                    path += ".pdf";
                if (!File.Exists(path))
                {
                    m_StepReportView.DoExecuteSaveAsPdfCommand(path);
                    if (File.Exists(path))
                        savedFile = path;
                }
            }

            if (string.IsNullOrEmpty(savedFile))
                savedFile = m_StepReportView.ExecuteSaveAsPdfCommand(fileName);

            string json = string.Empty;
            string reportName = string.Empty;
            if (m_StepReportView.ReportBuilder is OBVATO.Reporting.Builder.ClientInvoiceReport builder)
            {
                reportName = builder.TemplateFileName;
                json = JsonConvert.SerializeObject(builder.FetchData() as OBVATO.Reporting.RpClientInvoice);
            }

            if (!(string.IsNullOrEmpty(savedFile) && string.IsNullOrEmpty(json)))
                WizardModel.SavePDFInTransaction(savedFile, json, reportName);
        }

        /// <summary>
        /// The Word documents of the invoice template are generated on the first matter, with the
        /// invoice's field values.
        /// </summary>
        private void GenerateTemplateDocuments(OBVATO.Reporting.Builder.ClientInvoiceReport builder)
        {
            var template = WizardModel.HeaderData.Template;
            if (template == null || !template.ContentBaseIds.Any())
                return;

            Matter matter = Singleton<MatterCreator>.Instance.Create(WizardModel.SrcMatterIds.First(), Context);
            ContentBaseCollection contents = new ContentBaseCollection(Context);
            contents.Load(new Criterion(DocGeneratorEntity.ContentBase, StandardAttributes.Id, template.ContentBaseIds.ToArray(), Criterion.Operators.InList), 0, 0);

            foreach (ContentTemplate content in contents.OfType<ContentTemplate>())
            {
                ValriRioWordHelper.Generate(content, x =>
                {
                    builder.ApplyFieldValue(x.FieldLoader as OBVATO.ValriRio.Fields.FieldLoader90);
                }, matter);
            }

            foreach (ContentEmail content in contents.OfType<ContentEmail>())
            {
                SendInvoiceEmail(builder, content);
            }
        }

        /// <summary>
        /// The email of the invoice template, with the invoice's PDF attached, prepared in Outlook
        /// for the client's addresses; nothing without the PDF, a notice without an address.
        /// </summary>
        private void SendInvoiceEmail(OBVATO.Reporting.Builder.ClientInvoiceReport builder, ContentEmail content)
        {
            SubLedgerTransaction invoice = WizardModel.CreatedInvoice;
            string file = invoice.Invoice != null ? invoice.Invoice.FilePath : null;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return;

            List<string> destinations = new List<string>();
            Intervenor client = BTIntervenor.GetClient(invoice.MatterRef);
            if (client != null)
            {
                ClientBO clientBO = BTActor.GetClientBO(client.Actor, false);
                if (clientBO != null)
                    destinations.AddRange(new ClientModel(clientBO, client.Actor).Emails.Select(x => x.Address));
            }

            if (!destinations.Any())
            {
                JCMsgBox.ShowInfo(FinanceStrings.InvoiceNoEmailErr);
                return;
            }

            FieldLoader90 fieldLoader = new FieldLoader90(Singleton<Contexts>.Instance.CurrentContext);
            fieldLoader.ForceValues(invoice.MatterRef);
            builder.ApplyFieldValue(fieldLoader);

            string body = ValriRioPdfHelper.GenerateHtmlFromContentEmail(content, fieldLoader);
            string subject = ModelStrings.TxtEmailInvoiceSubject;
            if (subject.Contains("{0}"))
                subject = string.Format(subject, fieldLoader.GetValue("OFF_Name"));

            OBVATO.ValriRio.Outlook.OutlookApplicationHelper.CreateHtmlEmail(destinations, new List<string>(),
                subject, body, new List<string> { file }, Context, invoice.MatterRef?.Id ?? 0);
        }

        #endregion

        #region Template

        public ICommand SearchTemplateCommand
        {
            get
            {
                if (m_SearchTemplateCommand == null)
                    m_SearchTemplateCommand = new RelayCommand(x => SetTemplate(x as JCObjectDependancySelectionControl.CommandParameter));
                return m_SearchTemplateCommand;
            }
        }

        public ICommand ListTemplateCommand
        {
            get
            {
                if (m_ListTemplateCommand == null)
                    m_ListTemplateCommand = new RelayCommand(x => SetTemplate(x as JCObjectDependancySelectionControl.CommandParameter, false));
                return m_ListTemplateCommand;
            }
        }

        /// <summary>
        /// An empty search clears the template (search command only); otherwise the invoice
        /// template found is taken.
        /// </summary>
        private void SetTemplate(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string search = param != null ? param.SearchString : null;
            if (!string.IsNullOrEmpty(search) || !removeRefOnEmpty)
            {
                FinancialTemplate template = LedgerHelper.LookForSimilarTemplateName(Context, FinancialTemplateType.Invoice, search, true);
                if (template != null && WizardModel.HeaderData.TemplateId != template.Id)
                    WizardModel.HeaderData.TemplateId = template.Id;
            }
            else
            {
                WizardModel.HeaderData.TemplateId = 0;
            }
        }

        #endregion
    }
}
