/*
 * Runs a three-step modal wizard that builds a provisional client invoice for a set of matters,
 * with all state, validation and navigation held by a lazily created
 * ClientProvisionalInvoiceWizardModel. ShowDialog shows step 0 and opens a modal window. The step
 * menu and the Next command both move the model and then call ShowStep, which swaps DisplayedStep
 * between a header form, an adjustment view and a report preview. Once ExecuteNext moves past step
 * 2, the view rebuilds the invoice report, stores a PDF copy, generates any Word and email
 * contents linked to the template, closes the window and shows the report.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Pdf;
using OBVATO.ValriRio.Word;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Collections;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI.Views.Ledger
{

    /// <summary>
    /// The wizard control, the summary header and the header step control all take this view as
    /// their DataContext, so their bindings resolve against the properties below.
    /// </summary>
    public class ClientProvisionalInvoiceWizardView : JCCoreView, IJCWizardMenu
    {
        #region Fields

        /// <summary>
        /// Read only when WizardModel is first created, so assigning new ids after that does not
        /// change the existing model.
        /// </summary>
        private int[] m_MatterIds;
        private ClientProvisionalInvoiceWizardModel m_WizardModel;

        private IntervenorLedgerCollectionView m_Payers;

        private FrameworkElement m_DisplayedStaticInfos;
        private ICSRHandler m_CSRHandler;

        /// <summary>
        /// Holds the preview built for step 2. After the commit it is replaced by a view built for
        /// the created invoice, and SavePDFCopy works on whichever view is current.
        /// </summary>
        private JCReportingView m_StepReportView;

        private ObservableCollection<JCStandardWizardItemModel> m_Steps;
        private FrameworkElement m_DisplayedStep;
        private ICommand m_NextStepCommand;

        private ICommand m_SearchTemplateCommand;
        private ICommand m_ListTemplateCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// MatterIds is assigned here before anything reads WizardModel, because the model is
        /// created lazily from these ids.
        /// </summary>
        public ClientProvisionalInvoiceWizardView
            (Context context, int[] matterIds, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            MatterIds = matterIds;
            Title = FinanceStrings.ProvisionalInvoiceModalTitle;
            ModelUniqueTag = "ClientProvisionalInvoiceWizardView";
        }

        #endregion

        #region Methods

        public SubLedgerTransaction ShowDialog()
        {
            // Showing step 0 before the window opens means DisplayedStep already holds the header
            // control when the window first renders. Reading Steps inside SelectStep also builds
            // the menu and the model.
            ShowStep(0);

            JCCoreWindow window = GetWindow();

            // The close prompt is attached here, not in GetWindow, so a window obtained from
            // GetWindow alone has no cancel confirmation.
            window.Closing += new System.ComponentModel.CancelEventHandler(window_Closing);

            // ShowModal blocks until the window closes. It returns true only through
            // CloseContainer(true), which the Next command calls after the invoice is committed,
            // so null means no invoice was returned.
            if (base.ContainerManager.ShowModal(window, null, ControlView, this))
            {
                return WizardModel.CreatedInvoice;
            }

            return null;
        }

        public JCCoreWindow GetWindow()
        {
            JCEmptyWindow window = new JCEmptyWindow
            {
                Width = 1100,
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as Style
            };

            // Binds the window title to this view's Title with PropertyChanged updates, so later
            // Title changes show in the window.
            System.Windows.Data.Binding coreViewTitleBinding = new System.Windows.Data.Binding();
            coreViewTitleBinding.Source = this;
            coreViewTitleBinding.Path = new PropertyPath("Title");
            coreViewTitleBinding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(window, Window.TitleProperty, coreViewTitleBinding);

            return window;
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            // Past index 2 the invoice has already been committed, and the window is being closed
            // by the Next command, so no confirmation is asked.
            if (WizardModel.CurrentStepIndex > 2)
            {
                return;
            }

            // Any answer other than Yes keeps the window open, and No is the default button.
            if (JCMsgBox.ShowYesNo(BUIStrings.ClientInvoiceWizardCancel, MessageBoxYesNoAction.DefaultNo) != MessageBoxResult.Yes)
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region Properties

        public int[] MatterIds
        {
            get { return m_MatterIds; }
            set
            {
                if (m_MatterIds != value)
                {
                    m_MatterIds = value;
                    NotifyPropertyChanged("MatterIds");
                }
            }
        }

        /// <summary>
        /// Created on first read with the current MatterIds. Every other member, including Model
        /// and Payers, works on this single instance.
        /// </summary>
        public ClientProvisionalInvoiceWizardModel WizardModel
        {
            get
            {
                if (m_WizardModel == null)
                {
                    m_WizardModel = new ClientProvisionalInvoiceWizardModel(Context, MatterIds, 0);
                }
                return m_WizardModel;
            }
        }

        /// <summary>
        /// Alias that returns the same instance as WizardModel, so bindings and code can use either
        /// name.
        /// </summary>
        public ClientProvisionalInvoiceWizardModel Model
        {
            get
            {
                return this.WizardModel;
            }
        }

        /// <summary>
        /// Wraps the model's Payers once, on first read. Later reads return the same wrapper.
        /// </summary>
        public IntervenorLedgerCollectionView Payers
        {
            get
            {
                if (m_Payers == null)
                {
                    m_Payers = new IntervenorLedgerCollectionView(WizardModel.Payers, Context);
                }
                return m_Payers;
            }
        }

        /// <summary>
        /// The header control is created once, on first read, with this view as its data context.
        /// </summary>
        public FrameworkElement DisplayedStaticInfos
        {
            get
            {
                if (m_DisplayedStaticInfos == null)
                {
                    m_DisplayedStaticInfos = new FinancialSummaryHeaderControl
                    {
                        DataContext = this
                    };
                }
                return m_DisplayedStaticInfos;
            }
            set
            {
            }
        }

        public bool MatterIsReadOnly
        {
            get
            {
                return true;
            }
        }

        public bool ShowHeaderTemplateSection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Built on first read. When the model's MatterId is positive, the handler is given the
        /// matter created from that id. Otherwise, for example with id 0, it gets only the context.
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    int nMatterId = this.WizardModel.MatterId;
                    if (nMatterId > 0)
                    {
                        m_CSRHandler = new CSRHandler(Context, Singleton<MatterCreator>.Instance.Create(nMatterId, Context));
                    }
                    else
                    {
                        m_CSRHandler = new CSRHandler(Context);
                    }
                }
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        #endregion

        #region UI - Core View

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCWizardControl { DataContext = this };
        }

        /// <summary>
        /// Adds one menu item per model step, numbered from 1, and marks only the first item as
        /// selected at the start.
        /// </summary>
        private void InitializeSteps(ObservableCollection<JCStandardWizardItemModel> steps)
        {
            int iStepNumber = 0;
            foreach (WizardStepModel step in this.WizardModel.Steps)
            {
                // Each iteration copies the counter into its own local. If the lambdas captured
                // iStepNumber directly, every step command would use its final value, the step
                // count.
                int iIndex = iStepNumber;
                steps.Add(
                    new JCStandardWizardItemModel(step.StepTitle, iIndex + 1,
                        new RelayCommand(param =>
                        {
                            // Clicking a step moves the model first and then shows the matching
                            // control. CanNavigateTo decides whether the item is enabled.
                            this.WizardModel.NavigateTo(iIndex);
                            ShowStep(iIndex);
                        }, param => WizardModel.CanNavigateTo(iIndex)),
                        iIndex == 0));
                iStepNumber++;
            }
        }

        /// <summary>
        /// Selects the menu item and replaces DisplayedStep with a freshly built control. An index
        /// other than 0, 1 or 2 only changes the selection and leaves the current control in place.
        /// </summary>
        private void ShowStep(int index)
        {
            SelectStep(index);

            switch (index)
            {
                case 0:
                    {
                        DisplayedStep =
                            new InvoiceHeaderStepControl
                            {
                                DataContext = this
                            };

                        // Runs each time step 0 is shown, including when the user returns to it
                        // through the menu.
                        VerifyClientTaxGroup();
                    }
                    break;

                case 1:
                    {
                        // The adjustment view is built again each time from the model's
                        // AdjustementData and MatterId, and only its ControlView is displayed.
                        InvoiceAdjustementView invoiceAdjustementView =
                            new InvoiceAdjustementView(this.WizardModel.AdjustementData, this.WizardModel.MatterId);

                        DisplayedStep = invoiceAdjustementView.ControlView;
                    }
                    break;

                case 2:
                    {
                        // The preview is rebuilt on every visit, so it reads the invoice, the
                        // activities and the extra info as they stand at that moment.
                        FrameworkElement stepReportControl = CreateStepReportControl();
                        DisplayedStep = stepReportControl;
                    }
                    break;
            }
        }

        /// <summary>
        /// Leaves exactly one item selected when the index is in range, and none when it is not.
        /// </summary>
        private void SelectStep(int index)
        {
            for (int i = 0; i < this.Steps.Count; i++)
            {
                if (i == index)
                    this.Steps[i].IsSelected = true;
                else
                    this.Steps[i].IsSelected = false;
            }
        }

        /// <summary>
        /// Keeps the reporting view in m_StepReportView so that the commit can later copy its
        /// TemplateFileName into the final report.
        /// </summary>
        private FrameworkElement CreateStepReportControl()
        {
            var builder = new OBVATO.Reporting.Builder.ClientInvoiceReport(Context,
                this.WizardModel.CreatedInvoice
                , this.WizardModel.InvoicedActivities
                , this.WizardModel.GetInvoiceExtraInfo());

            // Overwrites any preview kept from an earlier visit to step 2.
            m_StepReportView = JCReportingHelper.CreateReportingView(builder);

            this.m_StepReportView.ForceHideSubReport = false;

            return this.m_StepReportView.ControlView;
        }

        /// <summary>
        /// First tries to write the PDF into the matter's document folder and classify it. If there
        /// is no such folder, the file already exists or the write produced no file, it falls back
        /// to ExecuteSaveAsPdfCommand with the default name. It then records the path, the report
        /// data as JSON and the template name on the transaction.
        /// </summary>
        private void SavePDFCopy()
        {
            string sPhysicalDesthFileName = Model.GetDefaultInvoiceFileName();
            string sJaltetroDesthFileName = string.Empty;

            var pathHelper = new JCJaltetroPathBuilder();
            // Casting CreatedInvoice requires it to be a SubLedgerTransaction.
            var documentTransactionPath = pathHelper.GetBusinessObjectPath(((SubLedgerTransaction)Model.CreatedInvoice).MatterRef);

            if (!string.IsNullOrEmpty(documentTransactionPath) && Directory.Exists(documentTransactionPath))
            {
                string path = Path.Combine(documentTransactionPath, sPhysicalDesthFileName);
                // Adds the extension unless it is already present, ignoring case. For example,
                // "Invoice 12" becomes "Invoice 12.pdf", while "Invoice 12.PDF" is left unchanged.
                if (!path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    path += ".pdf";
                }
                // An existing file is never overwritten. The destination name then stays empty,
                // and the fallback save below runs instead.
                if (!File.Exists(path))
                {
                    m_StepReportView.DoExecuteSaveAsPdfCommand(path);
                    // Checks the disk after saving, so the path is recorded and classified only
                    // when the file was actually written.
                    if (File.Exists(path))
                    {
                        sJaltetroDesthFileName = path;
                        //Apply the classification
                        if (m_StepReportView != null
                            && m_StepReportView.ReportBuilder.TemplateRef != null
                            && m_StepReportView.ReportBuilder.TemplateRef.Classifications.Any())
                        {
                            // Copies each template classification onto the document record, marks
                            // the record as physical with its own file name as key, and saves it.
                            JaltetroSaveAsDocumentView jaltetroDocumentView = JCJaltetroFileHelper.GetExistingOrNewFileModel(sJaltetroDesthFileName, Context);
                            foreach (ClassificationItemLink item in m_StepReportView.ReportBuilder.TemplateRef.Classifications)
                            {
                                jaltetroDocumentView.Data.Classifications.Add(new ClassificationItemLink(m_StepReportView.ReportBuilder.Context) { ClassificationItem = item.ClassificationItem });
                            }
                            jaltetroDocumentView.Data.PhysicalKey = jaltetroDocumentView.FileName;
                            jaltetroDocumentView.Data.IsVirtual = false;
                            jaltetroDocumentView.Data.VirtualType = "PHYSICAL";
                            (jaltetroDocumentView.Data as BusinessObject).Save();

                        }
                    }
                }
            }

            // Fallback: the path returned by ExecuteSaveAsPdfCommand for the default name becomes
            // the recorded path.
            if (string.IsNullOrEmpty(sJaltetroDesthFileName))
            {
                sJaltetroDesthFileName = m_StepReportView.ExecuteSaveAsPdfCommand(sPhysicalDesthFileName);
            }

            string json = string.Empty;
            string sReportFileName = string.Empty;
            // The JSON and the template name are filled only when the builder is a
            // ClientInvoiceReport. Otherwise both are passed on as empty strings.
            if (this.m_StepReportView.ReportBuilder is OBVATO.Reporting.Builder.ClientInvoiceReport builder)
            {
                sReportFileName = builder.TemplateFileName;
                var ReportData = builder.FetchData() as OBVATO.Reporting.RpClientInvoice;
                json = JsonConvert.SerializeObject(ReportData);
            }

            // Calls the model unless both the path and the JSON are empty.
            if (!(string.IsNullOrEmpty(sJaltetroDesthFileName) && string.IsNullOrEmpty(json)))
            {
                WizardModel.SavePDFInTransaction(sJaltetroDesthFileName, json, sReportFileName);
            }
        }

        /// <summary>
        /// Verifie si le client a la taxgroup si il y a un vendeur de taxe actif (erc)
        /// </summary>
        private void VerifyClientTaxGroup()
        {
            // Reads WizardModel.Client.ActorRef, so the model must have a client by the time step
            // 0 is shown.
            LedgerHelper.VerifyClientTaxGroupAndActiveERC(WizardModel.Client.ActorRef);
        }

        #endregion
        #region IJCWizardMenu
        /// <summary>
        /// Built on first read. SelectStep reads it, so the first ShowStep call creates the menu.
        /// </summary>
        public ObservableCollection<JCStandardWizardItemModel> Steps
        {
            get
            {
                if (m_Steps == null)
                {
                    m_Steps = new ObservableCollection<JCStandardWizardItemModel>();
                    InitializeSteps(this.m_Steps);
                }
                return m_Steps;
            }
        }

        /// <summary>
        /// Raises the change only for a different element. ShowStep always assigns a new instance,
        /// so each step change notifies the wizard control.
        /// </summary>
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
                    // Whether the button is enabled is decided by the model's CanExecuteNext.
                    m_NextStepCommand = new RelayCommand(x => ExecuteNextStepCommand(), x => CanExecuteNextStepCommand());
                }

                return m_NextStepCommand;
            }
        }

        private bool CanExecuteNextStepCommand() => WizardModel.CanExecuteNext();

        private void ExecuteNextStepCommand()
        {
            // The date is checked only on step 0 and only after the step parameters validate. A
            // date problem is a warning, and Yes lets the user continue.
            if (WizardModel.CurrentStepIndex == 0 &&
                WizardModel.ValidateStepParams() == Status.Success
                && !WizardModel.ValidateDate(true))
            {
                if (JCMsgBox.ShowYesNo(WizardModel.GetErrorMsg(0) + Environment.NewLine + Environment.NewLine + ModelStrings.TxtAskContinue) != MessageBoxResult.Yes)
                    return;

            }
            // Leaving step 2, the preview, commits the invoice, and only Yes proceeds. Both No and
            // Cancel abort.
            if (WizardModel.CurrentStepIndex == 2 && JCMsgBox.ShowYesNoCancel(BUIStrings.ClientinvoiceWizardConfirm) != MessageBoxResult.Yes)
            {
                return;
            }

            // ExecuteNext advances the model. An index above 2 afterwards means the invoice has
            // been committed.
            if (WizardModel.ExecuteNext())
            {
                if (this.WizardModel.CurrentStepIndex > 2)
                {
                    // Builds a report for the committed invoice. It reuses the template file
                    // chosen in the preview, so the saved PDF uses the same template the user saw.
                    var builder = new OBVATO.Reporting.Builder.ClientInvoiceReport(Context
                        , this.WizardModel.CreatedInvoice
                        , this.WizardModel.InvoicedActivities
                        , this.WizardModel.GetInvoiceExtraInfo());

                    if (m_StepReportView != null && m_StepReportView.ReportBuilder != null)
                    {
                        builder.TemplateFileName = m_StepReportView.ReportBuilder.TemplateFileName;
                    }

                    this.m_StepReportView = JCReportingHelper.CreateReportingView(builder);

                    // Runs before the template contents are processed. SendInvoiceEmail attaches
                    // the invoice's FilePath and sends nothing when that file does not exist.
                    SavePDFCopy();

                    // Word and email contents are generated only when the chosen template lists
                    // content ids.
                    if (this.WizardModel.HeaderData.Template.ContentBaseIds.Any())
                    {
                        // Uses the first source matter id, so SrcMatterIds must not be empty here.
                        Matter matter = Singleton<MatterCreator>.Instance
                       .Create(this.Model.SrcMatterIds.First(), this.Context);
                        ContentBaseCollection list = new ContentBaseCollection(Context);
                        // Loads every listed content with a single InList query on the ids.
                        list.Load(new Criterion(DocGeneratorEntity.ContentBase, StandardAttributes.Id
                             , this.WizardModel.HeaderData.Template.ContentBaseIds.ToArray(), Criterion.Operators.InList),
                            0, 0);

                        foreach (var content in list.OfType<ContentTemplate>())
                        {
                            // Each Word template is generated for the matter, with the invoice
                            // report's field values applied to its field loader.
                            ValriRioWordHelper.Generate(content, x =>
                            {
                                builder.ApplyFieldValue(x.FieldLoader as OBVATO.ValriRio.Fields.FieldLoader90);
                            }, matter);
                        }

                        // Creates one email per email content found.
                        foreach (ContentEmail content in list.OfType<ContentEmail>())
                        {
                            SendInvoiceEmail(WizardModel.CreatedInvoice, builder, content);
                        }
                    }

                    // Closing with true makes ShowDialog return CreatedInvoice. The report is
                    // shown only after the wizard has closed.
                    ContainerManager.CloseContainer(true);

                    OBVATO.Reporting.UI.JCReportingHelper.Show(builder);
                }
                else
                {
                    // The commit has not happened yet, so the control for the new current step is
                    // shown.
                    ShowStep(this.WizardModel.CurrentStepIndex);
                }
            }
            else
            {
                // Shows the model's first error message, or a generic invalid-data message when it
                // is empty.
                string sError = WizardModel.GetErrorMsg(0);
                JCMsgBox.ShowError(!string.IsNullOrEmpty(sError) ? sError : UIStrings.ErrInvalidData);
            }
        }

        public string NextStepCommandToolTip { get { return string.Empty; } }
        #endregion

        #region Email   

        /// <summary>
        /// Send invoice per email
        /// </summary>
        private void SendInvoiceEmail(ClientTransaction invoice, OBVATO.Reporting.Builder.ClientInvoiceReport builder, ContentEmail content)
        {
            // Requires the invoice to be a SubLedgerTransaction. Without an existing file there is
            // nothing to attach, so no email is created.
            string file = ((SubLedgerTransaction)invoice).Invoice.FilePath;

            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }

            List<string> files = new List<string> { file };

            List<string> destinations = new List<string>();

            // Collects every email address of the matter's client. A missing client or client
            // record leaves the list empty.
            Intervenor client = BTIntervenor.GetClient(((SubLedgerTransaction)invoice).MatterRef);
            if (client != null)
            {
                ClientBO clientBO = BTActor.GetClientBO(client.Actor, false);

                if (clientBO != null)
                {
                    ClientModel model = new ClientModel(clientBO, client.Actor);
                    if (model != null && model.Emails.Any())
                    {
                        destinations.AddRange(model.Emails.Select(x => x.Address));
                    }
                }
            }

            // With no address, the user is informed and no email is created.
            if (!destinations.Any())
            {
                JCMsgBox.ShowInfo(FinanceStrings.InvoiceNoEmailErr);
                return;
            }

            List<string> copies = new List<string>();
            string body = string.Empty;
            string subject = string.Empty;

            // The field loader is bound to the current context, forced to the invoice's matter and
            // filled with the report's values before the HTML body is generated.
            FieldLoader90 fieldLoader = new FieldLoader90(Singleton<Contexts>.Instance.CurrentContext);

            fieldLoader.ForceValues((invoice as SubLedgerTransaction).MatterRef);
            builder.ApplyFieldValue(fieldLoader);

            body = ValriRioPdfHelper.GenerateHtmlFromContentEmail(content, fieldLoader);

            subject = ModelStrings.TxtEmailInvoiceSubject;
            // Formats the subject only when it contains a "{0}" placeholder, filling it with the
            // OFF_Name field value.
            if (subject.Contains("{0}"))
            {
                subject = string.Format(subject, fieldLoader.GetValue("OFF_Name"));
            }

            // Creates the email with an empty copy list. The matter id becomes 0 when MatterRef is
            // null.
            OBVATO.ValriRio.Outlook.OutlookApplicationHelper.CreateHtmlEmail(destinations, copies,
                subject, body, files, Context, (invoice as SubLedgerTransaction).MatterRef?.Id ?? 0);
        }
        #endregion
        /// <summary>
        /// Search clears the template when the text is empty, because removeRefOnEmpty defaults to
        /// true.
        /// </summary>
        public ICommand SearchTemplateCommand
        {
            get
            {
                if (m_SearchTemplateCommand == null)
                {
                    m_SearchTemplateCommand = new RelayCommand(x => SetTemplate(x as JCObjectDependancySelectionControl.CommandParameter));
                }
                return m_SearchTemplateCommand;
            }
        }

        public ICommand ListTemplateCommand
        {
            get
            {
                if (m_ListTemplateCommand == null)
                {
                    // List passes false, so even an empty search string triggers a lookup.
                    m_ListTemplateCommand = new RelayCommand(x => SetTemplate(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }
                return m_ListTemplateCommand;
            }
        }

        /// <summary>
        /// With an empty search and removeRefOnEmpty true, TemplateId becomes 0. Otherwise the
        /// closest invoice template is looked up, and TemplateId changes only when one is found
        /// with a different id. For example, an empty string from Search clears the template, while
        /// the same string from List runs the lookup.
        /// </summary>
        private void SetTemplate(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            // The parameter must be a JCObjectDependancySelectionControl.CommandParameter, since
            // any other value becomes null through the as cast.
            string sSearch = param.SearchString;
            if (!string.IsNullOrEmpty(sSearch) || !removeRefOnEmpty)
            {
                FinancialTemplate template = LedgerHelper.LookForSimilarTemplateName(Context, FinancialTemplateType.Invoice, sSearch, true);
                if (template != null && this.WizardModel.HeaderData.TemplateId != template.Id)
                {
                    this.WizardModel.HeaderData.TemplateId = template.Id;
                }
            }
            else
            {
                this.WizardModel.HeaderData.TemplateId = 0;
            }
        }
    }
}
