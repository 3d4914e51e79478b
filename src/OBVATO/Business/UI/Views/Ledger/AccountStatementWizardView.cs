/*
 * Runs a modal wizard that collects account statement parameters, lets the user pick matters,
 * shows a merged PDF preview, and on confirmation produces each matter's statement. ShowDialog
 * shows the first step and opens the window, and NextStepCommand or the step items move
 * AccountStatementWizardModel forward. ShowStep then swaps the control in DisplayedStep to match
 * the step. The matters view is cached in m_StepMattersView and dropped whenever the model reports
 * a change to AvailablesMatters. Final generation saves each matter's PDF, runs content-base Word
 * documents and opens emails. The Closing handler asks for confirmation unless the wizard is past
 * its steps or a close was already decided.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Reporting;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Outlook;
using OBVATO.ValriRio.Pdf;
using OBVATO.ValriRio.Word;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.Templates;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System.Threading.Tasks;

namespace OBVATO.Business.UI.Views.Ledger
{
	public class AccountStatementWizardView : JCCoreView, IJCWizardMenu
    {
        #region Fields

        /// <summary>
        /// Matter ids the wizard was opened with; they seed the lazily created WizardModel, so they
        /// must be set before that model is first read.
        /// </summary>
        private int[] m_MatterIds;
        /// <summary>
        /// Created on first access of WizardModel and shared by every step, the preview and the
        /// final generation.
        /// </summary>
        private AccountStatementWizardModel m_WizardModel;

		/// <summary>
		/// Cached matters step, so the user's selection survives moving back and forth; null means
		/// the next visit to step 1 builds a fresh view.
		/// </summary>
		private AccountStatementMattersView m_StepMattersView;
        private System.Collections.ObjectModel.ObservableCollection<JCStandardWizardItemModel> m_Steps;
        /// <summary>
        /// Control currently bound into the wizard frame; replaced by ShowStep.
        /// </summary>
        private FrameworkElement m_DisplayedStep;
        private ICommand m_NextStepCommand;
        private ICommand m_SearchTemplateCommand;
        private ICommand m_ListTemplateCommand;
        /// <summary>
        /// One facade reused for every PDF export in the preview.
        /// </summary>
        private ReportingFacade m_ReportingFacade;
        /// <summary>
        /// Set just before the code closes the window itself, so window_Closing skips the cancel
        /// prompt.
        /// </summary>
        private bool m_IgnoreClosingWarning = false;
        #endregion

        #region Constructors

        public AccountStatementWizardView(Context context, int[] matterIds, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            // Assigned before anything touches WizardModel, because the model captures MatterIds
            // when it is created.
            this.MatterIds = matterIds;
            this.Title = FinanceStrings.AccountStatementProcedureModalTitle;
            m_ReportingFacade = new ReportingFacade(false);
        }
        #endregion

        #region Methods

        /// ------------------------------------------------------------------------
        public bool ShowDialog()
        {
            // Step 0 is selected and displayed before the window exists, so the dialog opens on
            // the parameters page.
            this.ShowStep(0);
            JCCoreWindow window = this.GetWindow();
            // Subscribed on this window only, so the cancel warning applies to this modal session.
            window.Closing += window_Closing;
            // Returns the result of the modal container: CloseContainer(true) after generation,
            // false when the user abandons.
            return this.ContainerManager.ShowModal(window, null, this.ControlView, this);
        }

        /// ------------------------------------------------------------------------
        public JCCoreWindow GetWindow()
        {
            // Builds a fixed-width empty window whose icon style comes from the shared resource
            // dictionary.
            JCCoreWindow window = new JCEmptyWindow()
            {
                Width = 1100,
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EtatDeCompteIcon"] as Style,
            };

            // Binds the window title to this view's Title with PropertyChanged updates, so later
            // title changes show without touching the window.
            System.Windows.Data.Binding bd = new System.Windows.Data.Binding();
            bd.Source = this;
            bd.Path = new PropertyPath("Title");
            bd.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(window, Window.TitleProperty, bd);

            return window;
        }

        /// ------------------------------------------------------------------------
        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // After the generation step, or when the code closed the window on purpose, closing
            // goes through without asking.
            if (this.WizardModel.CurrentStepIndex > 3 || m_IgnoreClosingWarning)
            {
                return;
            }
            // Any answer other than Yes keeps the wizard open.
            if (JCMsgBox.ShowYesNo(BUIStrings.AccountStatementWizardCancel) != System.Windows.MessageBoxResult.Yes)
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region Properties

        public int[] MatterIds
        {
            get
            {
                return this.m_MatterIds;
            }
            set
            {
                // Compares references only, so assigning a new array with the same ids still
                // raises the notification.
                if (this.m_MatterIds != value)
                {
                    this.m_MatterIds = value;
                    this.NotifyPropertyChanged("MatterIds");
                }
            }
        }

        public bool IsMultiMatter
        {
            get
            {
                // True only for two or more ids; null or a single id counts as single-matter.
                return (MatterIds != null && MatterIds.Length > 1);
            }
        }

        /// ------------------------------------------------------------------------
        public AccountStatementWizardModel WizardModel
        {
            get
            {
                if (m_WizardModel == null)
                {
                    // The last argument is passed as given; the model is built once and then
                    // reused.
                    m_WizardModel = new AccountStatementWizardModel(this.Context, this.MatterIds, 0);
                    // Hooked once here, so the matters view cache reacts to every change of the
                    // available matters list.
                    m_WizardModel.PropertyChanged += m_WizardModel_PropertyChanged;
                }
                return m_WizardModel;
            }
        }
        private void m_WizardModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			// A new matter list makes the cached matters view stale, so it is dropped and rebuilt
			// on the next visit to step 1.
			if (e.PropertyName == "AvailablesMatters")
			{
				m_StepMattersView = null;
			}
		}
		#endregion

		#region Methods

		/// ------------------------------------------------------------------------
		protected override FrameworkElement GetDefaultControl()
        {
            // The wizard control binds to this view for Steps, DisplayedStep and the commands.
            JCWizardControl control = new JCWizardControl();
            control.DataContext = this;

            return control;
        }

        /// ------------------------------------------------------------------------
        private void InitializeSteps(System.Collections.ObjectModel.ObservableCollection<JCStandardWizardItemModel> steps)
        {
            // Builds one item per model step, numbered from 1, and marks only the first as
            // selected at start.
            int count = 0;
            foreach (WizardStepModel stepModel in this.WizardModel.Steps)
            {
				// Copies the loop counter so each command lambda keeps its own step index instead
				// of the final count.
				int index = count;
				steps.Add(new JCStandardWizardItemModel(stepModel.StepTitle, index + 1, new RelayCommand(param =>
				{
					// Clicking a step moves the model first and then shows the matching control;
					// the click is enabled only when CanNavigateTo allows it.
					this.WizardModel.NavigateTo(index);
					this.ShowStep(index);
				},
				param => this.WizardModel.CanNavigateTo(index)), (index == 0)));

                count++;
            }
        }

        /// ------------------------------------------------------------------------
        private void ShowStep(int index)
        {
            // Highlight follows the index even for steps without a control here; for those,
            // DisplayedStep keeps its previous value.
            SelectStep(index);

            switch (index)
            {
                case 0:
                    // A new parameters control each time, bound to this view so it reads and
                    // writes WizardModel.ParametersData.
                    DisplayedStep = new GLStatementParametersWizardControl() { DataContext = this };
                    break;

                case 1:
					// Reuses the cached view when present so the selection is kept; otherwise a
					// fresh one is built from the current available matters.
					DisplayedStep = (m_StepMattersView == null ? CreateStepMattersControl() : m_StepMattersView.ControlView);
					break;

                case 2:
                    // The preview is regenerated on every visit, so it reflects the latest
                    // parameters and selection.
                    DisplayedStep = CreateStepReportControl();
                    break;
            }
        }

        /// ------------------------------------------------------------------------
        private void SelectStep(int index)
        {
            // Exactly one item ends up selected, or none if the index is outside the list.
            for (int count = 0; count < Steps.Count; count++)
            {
                if (count == index)
                {
                    Steps[count].IsSelected = true;
                }
                else
                {
                    Steps[count].IsSelected = false;
                }
            }
        }

        /// ------------------------------------------------------------------------
        private FrameworkElement CreateStepMattersControl()
        {
            // Built from the model's current available matters with multiple selection on, no
            // right toolbar items and the filter window closed.
            m_StepMattersView = new AccountStatementMattersView(WizardModel.AvailablesMatters, Context);
            m_StepMattersView.AllowSelectionMultiple = true;
			m_StepMattersView.RightToolbarItems.Clear();
            m_StepMattersView.FilterWindowIsOpen = false;
            // Select-all is deferred to Loaded because the grid does not exist until the control
            // is in the visual tree.
            m_StepMattersView.ControlView.Loaded += m_StepMattersView_Loaded;

            return m_StepMattersView.ControlView;
        }
        /// ------------------------------------------------------------------------
        private void m_StepMattersView_Loaded(object sender, EventArgs e)
        {
            // Unsubscribes first so select-all runs only on the first load, not each time the
            // cached view is shown again.
            if (sender is FrameworkElement)
            {
                (sender as FrameworkElement).Loaded -= m_StepMattersView_Loaded;
            }
            SelectAllActivities();
        }

        /// ------------------------------------------------------------------------
        private void SelectAllActivities(int count = 0)
        {
            // Retries through the UI dispatcher until the grid appears. The first call (count 0)
            // always defers 50 ms, then calls repeat while the grid is null. Trace: count 0
            // schedules 1, 1 with no grid schedules 2, and so on until count 20, which stops
            // without scheduling, so there are at most 20 attempts about 50 ms apart.
            JCPivotDataGrid dataGrid = GetDataGrid();

            if (count == 0 || dataGrid == null)
            {
                if (count < 20)
                {
                    JCUIDispatcher.ContinueWithUI(Task.Factory.Delay(50), () => {
                        SelectAllActivities((count + 1));
                    });
                }
                return;
            }

            try
            {
                // Processes pending UI work so the grid has finished building its rows before
                // selecting.
                JCUIDispatcher.DoEvents();

                // Checks every row, so by default all matters are included in the statement.
                dataGrid.ToggleSelectAllCheck.Execute(true);

                // Moves focus to the grid's filter box so the user can type a filter straight
                // away.
                JCWatermarkTextBox filterText = dataGrid.FindName("PART_FilterTxt") as JCWatermarkTextBox;
                if (filterText != null)
                {
                    filterText.Focus();
                }

            }
            catch { }
        }

        /// <summary>
        /// Searches the matters view's visual tree; null while that view does not exist yet.
        /// </summary>
        private JCPivotDataGrid GetDataGrid()
        {
            if (m_StepMattersView != null && m_StepMattersView.ControlView != null)
            {
                return m_StepMattersView.ControlView.GetVisualChild<JCPivotDataGrid>();
            }
            return null;
        }

        /// ------------------------------------------------------------------------
        private FrameworkElement CreateStepReportControl()
        {
            // The viewer shows the merged temporary PDF built from the current selection.
            return new PdfViewer() { PdfPath = CreatePreviewPDF(Context, WizardModel) };
        }

        /// <summary>
        /// Groups the available matters by client after ordering them by matter number. Each group
        /// is split into one batch per client or one per matter, depending on the StatementByClient
        /// flag of that group's template. Example: A1 and A2 for client 5 and B1 for client 7 give
        /// batches [A1,A2] and [B1] with the flag set, or [A1],[A2],[B1] without it. Each batch is
        /// exported to a temp file, and all files are merged into one PDF.
        /// </summary>
        private string CreatePreviewPDF(Context context, AccountStatementWizardModel mainWizard)
        {
            var listModelToPrint = mainWizard.AvailablesMatters.OrderBy(x => x.MatterNumber).GroupBy(x => x.ClientActor.Id);
            System.Collections.Generic.List<string> tempFiles = new System.Collections.Generic.List<string>();

            foreach (var toGenerateList in listModelToPrint)
            {
                System.Collections.Generic.List<int[]> dataToGenerateList = new System.Collections.Generic.List<int[]>();

                // This model exists only to read the template flag for the whole group; batches
                // get their own models below.
                var dataToGenerate = new AccountStatementWizardModel(context, (toGenerateList.Select(x => x.MatterId).ToArray()), 0);
                if (dataToGenerate.ParametersData.TemplateModelRef.StatementByClient)
                {
                    dataToGenerateList.Add(toGenerateList.Select(x => x.MatterId).ToArray());
                }
                else
                {
                    foreach (AccountStatementMatterModel matterInfo in toGenerateList)
                    {
                        dataToGenerateList.Add(new int[] { matterInfo.MatterId });
                    }
                }

                foreach (int[] matters in dataToGenerateList)
                {
                    // A fresh model per batch, which then takes the date parameters the user
                    // entered in the main wizard.
                    dataToGenerate = new AccountStatementWizardModel(context, matters, 0);
                    dataToGenerate.ParametersData.StatementDate = mainWizard.ParametersData.StatementDate;
                    dataToGenerate.ParametersData.ShowTransAfter = mainWizard.ParametersData.ShowTransAfter;
                    dataToGenerate.ParametersData.DaysToConsiderBefore = mainWizard.ParametersData.DaysToConsiderBefore;

                    // The chosen template is carried over only when just one matter is available;
                    // otherwise each batch uses its own model's template.
                    if (mainWizard.AvailablesMatters.Count() == 1)
                    {
                        dataToGenerate.ParametersData.TemplateId = mainWizard.ParametersData.TemplateId;
                    }

                    AccountStatementReport builder = new AccountStatementReport(context, dataToGenerate);
                    builder.TemplateRef = dataToGenerate.ReportTemplates.FirstOrDefault();
                    // The report is rendered under a culture built from the builder's language
                    // code, so dates and numbers follow the statement language.
                    using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(context, builder.LanguageCode)))
                    {
                        // GetTempFileName creates the file; OpenWrite then writes the PDF into it.
                        string tempFile = System.IO.Path.GetTempFileName();
                        using (Stream stream = System.IO.File.OpenWrite(tempFile))
                        {
                            m_ReportingFacade.DoExportPDFDocument(context, builder, stream, StimulsoftRenderMethod.CompiledReport);
                        }
                        tempFiles.Add(tempFile);
                    }
                }
            }

            // Appending the extension gives a new path next to the file that GetTempFileName just
            // created.
            string pdfFile = System.IO.Path.GetTempFileName() + ".pdf";
            PdfHelper.MergePdfs(pdfFile, true, tempFiles.ToArray());

            return pdfFile;
        }

        /// <summary>
        /// Produces the final statement for one matter. The PDF is saved only when the template's
        /// SavePDFCopyInMatter is set. When that flag is off, file stays empty, so
        /// SendStatementEmail returns without sending. Content-base documents are taken from the
        /// main wizard's template, not the per-matter one.
        /// </summary>
        private void CreateMatterPdf(Context context, AccountStatementWizardModel mainWizard, int matterId)
        {
            // Same parameter copy as the preview, applied here to a single matter.
            AccountStatementWizardModel dataToGenerate = new AccountStatementWizardModel(context, new int[] { matterId }, 0);
            dataToGenerate.ParametersData.StatementDate = mainWizard.ParametersData.StatementDate;
            dataToGenerate.ParametersData.ShowTransAfter = mainWizard.ParametersData.ShowTransAfter;
            dataToGenerate.ParametersData.DaysToConsiderBefore = mainWizard.ParametersData.DaysToConsiderBefore;
            if (mainWizard.AvailablesMatters.Count == 1)
            {
                dataToGenerate.ParametersData.TemplateId = mainWizard.ParametersData.TemplateId;
            }
            // Unlike the preview, this builder has InterestGenerated set and its matter ids given
            // explicitly.
            AccountStatementReport builder = new AccountStatementReport(this.Context, dataToGenerate) { InterestGenerated = true };
            builder.MatterIds = new int[] { matterId };
            builder.TemplateRef = dataToGenerate.ReportTemplates.FirstOrDefault();
            JCReportingView view = JCReportingHelper.CreateReportingView(builder);
            string file = "";

            if (dataToGenerate.ParametersData.TemplateModelRef.SavePDFCopyInMatter)
            {
                // File name is the localized prefix plus the statement date, or today when no date
                // is set, in short date format.
                string name = ModelStrings.AccStatementAtDate + WizardModel.ParametersData.StatementDate.GetValueOrDefault(DateTime.Today).ToShortDateString();
                Matter m = Singleton<MatterCreator>.Instance.Create(matterId, context);
                if (m != null)
                {
                    // The target folder is the matter's business-object path; when it is empty,
                    // file stays empty and the else branch below runs.
                    string path = new JCJaltetroPathBuilder(context).GetBusinessObjectPath(m);
                    if (!string.IsNullOrEmpty(path))
                    {
                        // Invalid file name characters are replaced so the path can be created
                        // from a localized name and date.
                        file = System.IO.Path.Combine(path, FileHelper.ReplaceInvalidFileNameCharacters(name) + ".pdf");
                    }
                }

                if (!string.IsNullOrEmpty(file))
                {
                    view.DoExecuteSaveAsPdfCommand(file);

                    // Classifications are copied only when the template has some and the file
                    // record is new, so an existing record keeps its own.
                    if (builder.TemplateRef != null && builder.TemplateRef.Classifications.Any())
                    {
                        JaltetroSaveAsDocumentView newFile = JCJaltetroFileHelper.GetExistingOrNewFileModel(file, builder.Context);
                        if (newFile.Data.IsNew)
                        {
                            foreach (ClassificationItemLink classif in builder.TemplateRef.Classifications)
                            {
                            	newFile.Data.Classifications.Add(new ClassificationItemLink(builder.Context) { ClassificationItem = classif.ClassificationItem });
                            }

                            // The record points to the saved file by its file name and is marked
                            // physical, not virtual.
                            newFile.Data.PhysicalKey = System.IO.Path.GetFileName(file);
                            newFile.Data.VirtualType = "PHYSICAL";
                            newFile.Data.IsVirtual = false;
                            newFile.Data.Save();
                        }
                    }
                }
                else
                {
                    // With no matter folder, the save goes through the view's save-as command with
                    // the name; its returned path is then used for the email.
                    file = view.ExecuteSaveAsPdfCommand(name);
                }
            }

            // Only template documents flagged as content base are processed.
            var contentBaseDoc = WizardModel.ParametersData.TemplateModelRef.DocumentsCollection.Where(x => x.IsContentBase);
            if (contentBaseDoc.Any())
            {
                Matter matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
                if (matter != null)
                {
                    ContentBaseCollection contentBaseList = new ContentBaseCollection(this.Context);
                    // Loads every referenced content base with an ID "In" criterion in one query.
                    contentBaseList.Load(new Criterion(DocGeneratorEntity.ContentBase, StandardAttributes.ID, contentBaseDoc.Select(x => x.DocumentId).ToArray(), Criterion.Operators.In));
                    foreach (ContentTemplate contentBaseDoc1 in contentBaseList.OfType<ContentTemplate>())
                    {
                        // Each Word template is filled from the builder's field values for this
                        // matter.
                        ValriRioWordHelper.Generate(contentBaseDoc1, (x => builder.ApplyFieldValue(x.FieldLoader as FieldLoader90)), matter);
                    }

                    foreach (ContentEmail contentBaseDoc1 in contentBaseList.OfType<ContentEmail>())
                    {
                        // Attaches the PDF saved above, so no email is sent when no PDF was saved.
                        SendStatementEmail(file, builder, contentBaseDoc1, matter);
                    }
                }
            }
        }
        /// ------------------------------------------------------------------------
        public System.Collections.ObjectModel.ObservableCollection<JCStandardWizardItemModel> Steps
        {
            // Built on first access from the model's steps, so WizardModel.Steps must be ready by
            // then.
            get
            {
                if (m_Steps == null)
                {
                    m_Steps = new System.Collections.ObjectModel.ObservableCollection<JCStandardWizardItemModel>();
                    InitializeSteps(m_Steps);
                }

                return this.m_Steps;
            }
        }

        /// ------------------------------------------------------------------------
        public FrameworkElement DisplayedStep
        {
            get
            {
                return this.m_DisplayedStep;
            }
            set
            {
                // Notifies only on a real change, so the wizard frame re-renders only when the
                // control is replaced.
                if (this.m_DisplayedStep != value)
                {
                    this.m_DisplayedStep = value;
                    this.NotifyPropertyChanged("DisplayedStep");
                }
            }
        }

        /// ------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the displayed general infos.
        /// </summary>
        /// <value>The displayed general infos.</value>
        public FrameworkElement DisplayedGeneralInfos
        {
            set;
            get;
        }

        /// ------------------------------------------------------------------------
        public ICommand NextStepCommand
        {
            get
            {
                if (m_NextStepCommand == null)
                {
                    // Created once; CanExecute follows the model's own CanExecuteNext.
                    m_NextStepCommand = new RelayCommand((x) => this.ExecuteNextStepCommand(), (x) => this.CanExecuteNextStepCommand());
                }
                return m_NextStepCommand;
            }
        }
        private bool CanExecuteNextStepCommand()
        {
            return this.WizardModel.CanExecuteNext();
        }
        /// <summary>
        /// On the preview step, the user confirms before anything is generated. After a successful
        /// move, reaching past step 2 generates every matter and closes with true. Reaching step 2
        /// first narrows the available matters to the grid selection.
        /// </summary>
        private void ExecuteNextStepCommand()
        {
            if (this.WizardModel.CurrentStepIndex == 2)
            {
                var result = JCMsgBox.ShowYesNoCancel(BUIStrings.AccountStatementWizardConfirm);
                // No abandons the wizard without generating and closes with false; Cancel or
                // closing the box keeps the wizard on the preview.
                if (result == MessageBoxResult.No)
                {
                    m_IgnoreClosingWarning = true;
                    ContainerManager.CloseContainer(false);
                    return;
                }
                else if (result != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            if (this.WizardModel.ExecuteNext())
            {
                if (this.WizardModel.CurrentStepIndex > 2)
                {
                    // Iterates over a snapshot, so the list can change during generation without
                    // breaking the loop.
                    foreach (AccountStatementMatterModel matterInfo in WizardModel.AvailablesMatters.ToArray())
                    {
                        CreateMatterPdf(Context, WizardModel, matterInfo.MatterId);
                    }

                    m_IgnoreClosingWarning = true;
                    this.ContainerManager.CloseContainer(true);
                }
                else
                {
                    if (this.WizardModel.CurrentStepIndex == 2)
                    {
                        // An empty selection leaves every available matter in place, so nothing is
                        // filtered out.
                        if (m_StepMattersView.SelectedItems != null && m_StepMattersView.SelectedItems.Any())
                        {
                            // The files view is kept so going back still offers every file.
                            AccountStatementMattersView mattersView = m_StepMattersView;
							// If this assignment raises the AvailablesMatters change, the handler
							// clears m_StepMattersView; the saved reference is put back next.
							this.WizardModel.AvailablesMatters = m_StepMattersView.SelectedItems.Cast<AccountStatementMatterModel>().ToList();
                            m_StepMattersView = mattersView;
                        }
                    }
                    this.ShowStep(this.WizardModel.CurrentStepIndex);
                }
            }
            else
            {
                // Falls back to a generic invalid-data message when the model gives no message for
                // index 0.
                var msg = this.WizardModel.GetErrorMsg(0);
                if (String.IsNullOrEmpty(msg))
                    msg = UIStrings.ErrInvalidData;
                JCMsgBox.ShowError(msg, "");
            }
        }

        /// ------------------------------------------------------------------------
        public string NextStepCommandToolTip
        {
            get
            {
                // No tooltip text is provided for the next button.
                return string.Empty;
            }
        }

        /// <summary>
        /// Opens an HTML email with the statement PDF attached, addressed to every email of the
        /// matter's client, with no copy recipients. It stops quietly when the PDF is missing, and
        /// shows a notice when the client has no address.
        /// </summary>
        private void SendStatementEmail(string pdf, AccountStatementReport builder, OBVATO.Core.DocGenerator.DataObjects.ContentEmail content, Matter m)
        {
            if (string.IsNullOrEmpty(pdf) || !File.Exists(pdf))
            {
                return;
            }

            System.Collections.Generic.List<string> att = new System.Collections.Generic.List<string>();
            att.Add(pdf);

            System.Collections.Generic.List<string> to = new System.Collections.Generic.List<string>();
            Intervenor i = BTIntervenor.GetClient(m);
            if (i != null)
            {
                ClientBO client = BTActor.GetClientBO(i.Actor);
                if (client != null)
                {
                    ClientModel cm = new ClientModel(client, i.Actor);
                    if (cm != null && cm.Emails.Any())
                    {
                        to.AddRange(cm.Emails.Select(x => x.Address));
                    }
                }
            }

            if (!to.Any())
            {
                JCMsgBox.ShowInfo(FinanceStrings.InvoiceNoEmailErr, "");
                return;
            }

            System.Collections.Generic.List<string> cc = new System.Collections.Generic.List<string>();
            string bodyHtml = "";
            string subject = "";

            //On charge les info pour l'emetteur
            FieldLoader90 loader = new FieldLoader90(Singleton<Contexts>.Instance.CurrentContext);
            // Field values are forced to this matter and then overlaid with the statement
            // builder's values before the body is rendered.
            loader.ForceValues(m);
            builder.ApplyFieldValue(loader);
            bodyHtml = ValriRioPdfHelper.GenerateHtmlFromContentEmail(content, loader);
            subject = ModelStrings.TxtEmailStatementSubject;
            // The subject is formatted only when it has a {0} placeholder, which takes the
            // OFF_Name field value.
            if (subject.Contains("{0}"))
            {
                subject = String.Format(subject, loader.GetValue("OFF_Name"));
            }

            OutlookApplicationHelper.CreateHtmlEmail(to, cc, subject, bodyHtml, att, Context, m.Id);
        }

        /// ------------------------------------------------------------------------
        public ICommand SearchTemplateCommand
        {
            get
            {
                if (m_SearchTemplateCommand == null)
                {
                    // Search mode: an empty search text clears the template.
                    m_SearchTemplateCommand = new RelayCommand((x) => this.SetTemplate(x as JCObjectDependancySelectionControl.CommandParameter, true));
                }
                return m_SearchTemplateCommand;
            }
        }

        /// ------------------------------------------------------------------------
        public ICommand ListTemplateCommand
        {
            get
            {
                if (m_ListTemplateCommand == null)
                {
                    // List mode: the lookup runs even with empty text, so the template is never
                    // cleared here.
                    m_ListTemplateCommand = new RelayCommand((x) => this.SetTemplate(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }
                return m_ListTemplateCommand;
            }
        }

        /// ------------------------------------------------------------------------
        private void SetTemplate(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            // Looks up a statement template by a similar name; a match replaces TemplateId only
            // when it differs, and no match leaves it unchanged.
            string searchString = param.SearchString;
            if (!string.IsNullOrEmpty(searchString) || !removeRefOnEmpty)
            {
                FinancialTemplate template = LedgerHelper.LookForSimilarTemplateName(this.Context, FinancialTemplateType.Statement, searchString, true);
                if (template != null && WizardModel.ParametersData.TemplateId != template.Id)
                {
                    WizardModel.ParametersData.TemplateId = template.Id;
                }
            }
            else
            {
                // Zero is written as the template id when the search box is cleared in search
                // mode.
                WizardModel.ParametersData.TemplateId = 0;
            }
        }

        #endregion
    }
}
