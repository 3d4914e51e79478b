/*
 * Runs a three-step modal tax rebate wizard. TaxRebateWizardModel holds the current step index,
 * the parameters, validation and the data for each step; this view turns the model's steps into
 * navigation items and swaps the displayed control for each step. Step 0 shows the parameters,
 * step 1 shows the report and step 2 shows the adjusting transaction. ShowDialog checks that a
 * report template exists, shows step 0 and then opens the window. The next command asks for
 * confirmations, calls ExecuteNext, and once the index passes 2 saves the report PDF under the
 * supplier matter and closes. The search and list commands fill the refund GL account and the
 * supplier matter in the parameters.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using OBVATO;
using OBVATO.Business.Model;
using OBVATO.Core.Business;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Reporting;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI.Views.Ledger
{
    /// <summary>
    /// Acts as the data context of the wizard control, so the bindings read Steps, DisplayedStep,
    /// NextStepCommand and the account and supplier commands from this class.
    /// </summary>
    public class TaxRebateWizardView : OBVATO.Core.UI.JCCoreView, IJCWizardMenu
    {
        #region Fields

        /// <summary>
        /// True lorsque la fenêtre actuelle doit être fermée peu importe l'étape actuelle.
        /// </summary>
        private bool m_IgnoreClosingWarning;

        /// <summary>
        /// Created on first use by WizardModel and shared by every step, so values entered at step
        /// 0 feed the report and transaction steps.
        /// </summary>
        private TaxRebateWizardModel m_WizardModel;

        /// <summary>
        /// Liste des étapes.
        /// </summary>
        private ObservableCollection<JCStandardWizardItemModel> m_Steps;

        /// <summary>
        /// Control affiché pour l'étape courante.
        /// </summary>
        private FrameworkElement m_DisplayedStep;

        /// <summary>
        /// Replaced each time step 1 is shown; the final step reads it to save the PDF, so
        /// finishing expects step 1 to have been displayed.
        /// </summary>
        private JCReportingView m_StepReportView;
        /// <summary>
        /// Created once and then reused, so edits made at step 2 survive moving back and forth
        /// between steps; only one of this and the purchase view is built, depending on
        /// ContainGLTransaction.
        /// </summary>
        private GLTransactionEditView m_GLTransactionEditView;
        private SupplierPurchaseView m_SupplierPurchaseEditView;

        // Commandes
        private ICommand m_NextStepCommand;
        /// <summary>
        /// The search and list command pairs differ only in the removeRefOnEmpty flag passed to
        /// SetGLAccount or SetSupplier.
        /// </summary>
        private ICommand m_SearchGLAccountCommand;
        private ICommand m_ListGLAccountCommand;
        private ICommand m_SearchSupplierCommand;
        private ICommand m_ListSupplierCommand;

        #endregion // Fields

        /// <summary>
        /// Dialogue permettant de recalculer les TPS et TVQ.
        /// </summary>
        /// <param name="context">Contexte.</param>
        /// <param name="containerManager">Gestionnaire de conteneur.</param>
        public TaxRebateWizardView(Context context, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            // Title is bound to the window title in GetWindow, so changing it later also updates
            // the open window.
            Title = BUIStrings.TaxWizardTitle;
        }

        /// <summary>
        /// Ouvre l'écran de sélection d'options.
        /// </summary>
        /// <returns>true si l'utilisateur a terminé normalement, sinon false.</returns>
        public bool ShowDialog()
        {
            // Teste si le rapport est disponible.
            if (!ValidateReportAvailable())
            {
                // Shown before any window exists; returning false means the dialog is never
                // opened.
                JCMsgBox.ShowError(OBVATO.Reporting.Resources.JCReportingStrings.TxtNoMRTFound + Environment.NewLine + String.Format(OBVATO.Reporting.Resources.JCReportingStrings.TxtMRTId, 217), "");
                return false;
            }

            // Affiche mes étapes
            ShowStep(0);

            // Step 0 is already selected and displayed at this point, so the window opens with
            // content.
            JCCoreWindow win = GetWindow();
            // The result of ShowModal is returned as the dialog result.
            return ContainerManager.ShowModal(win, null, ControlView, this);
        }

        public JCCoreWindow GetWindow()
        {
            // A new window is built on each call, with a fixed width and an icon style taken from
            // the shared resource dictionary.
            JCCoreWindow win = new JCEmptyWindow() { Width = 1100, JCIconPath = Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style };
            // Hooked so closing mid-way can be confirmed or refused in window_Closing.
            win.Closing += new CancelEventHandler(window_Closing);
            // Binding to Title with the PropertyChanged trigger keeps the window caption in step
            // with this view's Title.
            Binding b = new Binding();
            b.Source = this;
            b.Path = new PropertyPath("Title");
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(win, Window.TitleProperty, b);
            return win;
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            // Asks only at steps 1 and 2; at step 0 nothing has been computed yet, and above 2 the
            // wizard is done. m_IgnoreClosingWarning skips the question when the wizard closes
            // itself after finishing.
            if (WizardModel.CurrentStepIndex > 0 && WizardModel.CurrentStepIndex <= 2 && !m_IgnoreClosingWarning)
            {
                // Any answer other than Yes cancels the close and keeps the wizard open.
                if (JCMsgBox.ShowYesNo(BUIStrings.TaxWizardCancel, MessageBoxYesNoAction.AbortWork, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
                    e.Cancel = true;
            }
        }

        #region Properties

        public TaxRebateWizardModel WizardModel
        {
            get
            {
                // The model is built lazily from Context, so any access, including the one made by
                // window_Closing, gets the same instance.
                if (m_WizardModel == null)
                    m_WizardModel = new TaxRebateWizardModel(Context);

                return m_WizardModel;
            }
        }

        #endregion // Properties

        #region Methods

        protected override FrameworkElement GetDefaultControl()
        {
            // Binding the wizard control to this view rather than to the model lets the shared
            // control use the view's commands and step list.
            return new JCWizardControl() { DataContext = this };
        }

        /// <summary>
        /// Initialise les étapes
        /// </summary>
        private void InitializeSteps(ObservableCollection<JCStandardWizardItemModel> steps)
        {
            // counter is copied into stepIndex inside the loop so each lambda captures its own
            // index; capturing counter itself would give every item the value it had after the
            // loop.
            int counter = 0;
            foreach (WizardStepModel step in WizardModel.Steps)
            {
                int stepIndex = counter;
                // The number shown is one-based, while the command uses the zero-based index; only
                // the first item starts selected.
                steps.Add(new JCStandardWizardItemModel(step.StepTitle, stepIndex + 1, new RelayCommand((param) =>
                {
                    // The model moves first and the control is then rebuilt for that index;
                    // CanNavigateTo decides whether the item is enabled.
                    WizardModel.NavigateTo(stepIndex);
                    ShowStep(stepIndex);
                }, (param) =>
                {
                    return WizardModel.CanNavigateTo(stepIndex);
                }), stepIndex == 0));

                counter++;
            }
        }

        /// <summary>
        /// Affiche l'étape en paramètre.
        /// </summary>
        /// <param name="index">Index de l'étape à afficher.</param>
        private void ShowStep(int index)
        {
            // Selecting first keeps the navigation highlight right even for an index that has no
            // control below.
            SelectStep(index);

            // An index outside 0–2 leaves DisplayedStep unchanged.
            switch (index)
            {
                case 0:
                    {
                        // A new parameters control is built on every visit to step 0, bound to
                        // this view.
                        DisplayedStep = new TaxRebateParamsWizardControl() { DataContext = this };

                        // The warning appears each time step 0 is shown while IsFirstRebate is
                        // true, with the covering period dates formatted by FormatDate.
                        if (WizardModel.ParametersData.IsFirstRebate)
                            JCMsgBox.ShowWarning(String.Format(BUIStrings.TaxRebateWarning, FormatDate(WizardModel.ParametersData.StartDateCoveringPeriod), FormatDate(WizardModel.ParametersData.EndDateCoveringPeriod)), "");
                    }
                    break;

                case 1:
                    // The report is rebuilt on every visit, so its balances reflect the parameters
                    // as they stand now.
                    DisplayedStep = CreateStepReportControl();
                    break;

                case 2:
                    // May be null when the transaction or purchase is missing, which clears the
                    // displayed step after the error message.
                    DisplayedStep = CreateGLTransactionControl();
                    break;
            }
        }

        private string FormatDate(DateTime date)
        {
            // Uses the shared date converter with the context culture, so the dates in the warning
            // match the application's date format.
            return new JCDateConverter().Convert(date, typeof(DateTime), null, Context.Culture).ToString();
        }

        /// <summary>
        /// Sélectionne l'étape spécifiée.
        /// </summary>
        /// <param name="index">Index de l'étape à sélectionner.</param>
        private void SelectStep(int index)
        {
            // With an index in range exactly one item ends up selected; an index out of range
            // deselects every item.
            for (int i = 0; i < Steps.Count; i++)
            {
                // On sélectionne l'étape actuelle
                if (i == index)
                    Steps[i].IsSelected = true;
                // On déselectionne les autres
                else
                    Steps[i].IsSelected = false;
            }
        }

        /// <summary>
        /// Valide si le rapport est disponible.
        /// </summary>
        /// <returns>True si le rapport est disponible; sinon false.</returns>
        private bool ValidateReportAvailable()
        {
            // A temporary builder is used only to check that templates exist.
            var builder = new OBVATO.Reporting.Builder.TpsTvqReport(Context);
            // With no template listed, the report cannot be shown at all.
            if (builder.AvailableTemplates == null ||
                !builder.AvailableTemplates.Any())
                return false;

            // If the configured file is missing, the first existing file in AvailableTemplateFiles
            // is used instead; for example, with an empty TemplateFileName and only the second
            // listed file on disk, that file is assigned and the method returns true.
            if (String.IsNullOrEmpty(builder.TemplateFileName) ||
                !File.Exists(builder.TemplateFileName))
            {
                string fallback = builder.AvailableTemplateFiles.FirstOrDefault(x => File.Exists(x));
                if (fallback != null)
                    builder.TemplateFileName = fallback;
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Crée le control du rapport.
        /// </summary>
        /// <returns>Control du rapport.</returns>
        private FrameworkElement CreateStepReportControl()
        {
            // The report covers the start to end dates of the covering period in the parameters.
            OBVATO.Reporting.Builder.TpsTvqReport report = new OBVATO.Reporting.Builder.TpsTvqReport(Context, new OBVATO.Utilities.Helpers.DateRange(WizardModel.ParametersData.StartDateCoveringPeriod, WizardModel.ParametersData.EndDateCoveringPeriod));
            // This name is later used to save the PDF when the wizard finishes.
            report.DefaultFileName = WizardModel.GetDefaultReportFileName() + ".pdf";
            // The report is limited to one matter only when a supplier has been chosen.
            if (WizardModel.ParametersData.SupplierMatterId != null)
                report.MatterIds = new int[] { WizardModel.ParametersData.SupplierMatterId.GetValueOrDefault() };
            
            m_StepReportView = JCReportingHelper.CreateReportingView(report);
            // The four balances are read from the report after its view is created and copied into
            // the model for the following steps.
            WizardModel.TPSPaidBalance = report.TPSPaidBalance;
            WizardModel.TPSReceivableBalance = report.TPSReceivedBalance;
            WizardModel.TVQPaidBalance = report.TVQPaidBalance;
            WizardModel.TVQReceivableBalance = report.TVQReceivedBalance;
            // Subreports are set to show in this report view.
            m_StepReportView.ForceHideSubReport = false;

            return m_StepReportView.ControlView;
        }

        /// <summary>
        /// Crée le control du compte de régularisation.
        /// </summary>
        private FrameworkElement CreateGLTransactionControl()
        {
            // ContainGLTransaction decides whether step 2 edits a GL transaction or a supplier
            // purchase.
            if (WizardModel.ContainGLTransaction)
            {
                // With no transaction generated, an error is shown and null is returned, so no
                // step control is displayed.
                if (WizardModel.GLTransaction == null)
                {
                    JCMsgBox.ShowError(BUIStrings.TaxWizardErrTransGL);
                    return null;
                }

                // Built once with its own saving disabled; later visits return the same scroll
                // viewer and keep any edits.
                if (m_GLTransactionEditView == null)
                {
                    m_GLTransactionEditView = new GLTransactionEditView(WizardModel.GLTransaction, Context) { CanSave = false };
                    var viewer = new JCScrollViewer() { Content = new GLTransactionControl() { DataContext = m_GLTransactionEditView, Margin = new Thickness(10, 10, 10, 0) } };
                    m_GLTransactionEditView.ControlView = viewer;
                }
                return m_GLTransactionEditView.ControlView;
            }
            else
            {
                // Same rule as the GL branch: no purchase model means an error and a null control.
                if (WizardModel.SupplierPurchaseModel == null)
                {
                    JCMsgBox.ShowError(BUIStrings.TaxWizardErrTransPurchase);
                    return null;
                }

                if (m_SupplierPurchaseEditView == null)
                {
                    m_SupplierPurchaseEditView = new SupplierPurchaseView(WizardModel.SupplierPurchaseModel, Context) { CanSave = false };
                    // Creating new data in the editor is routed to the model, which regenerates
                    // the purchase for the current matter reference; the view is then rebound to
                    // the new model object.
                    m_SupplierPurchaseEditView.OverrideCreateNewData = new Action(() =>
                    {
                        WizardModel.GenerateSupplierPurchase(m_SupplierPurchaseEditView.Purchase.MatterRef);
                        m_SupplierPurchaseEditView.Model = WizardModel.SupplierPurchaseModel;
                    });

                    // The purchase control sits in a scroll viewer with the same margin as the GL
                    // branch.
                    var viewer = new JCScrollViewer() { Content = new SupplierPurchaseControl() { DataContext = m_SupplierPurchaseEditView, Margin = new Thickness(10, 10, 10, 0) } };
                    m_SupplierPurchaseEditView.ControlView = viewer;
                }
                return m_SupplierPurchaseEditView.ControlView;
            }
        }

        #endregion // Methods

        #region Accessors

        /// <summary>
        /// Étapes.
        /// </summary>
        public ObservableCollection<JCStandardWizardItemModel> Steps
        {
            get
            {
                // Built on first access from the model's step list, after which the same
                // collection is reused.
                if (m_Steps == null)
                {
                    m_Steps = new ObservableCollection<JCStandardWizardItemModel>();
                    InitializeSteps(m_Steps);
                }
                return m_Steps;
            }
        }

        /// <summary>
        /// Control affiché pour l'étape courante.
        /// </summary>
        public FrameworkElement DisplayedStep
        {
            get
            {
                return m_DisplayedStep;
            }

            set
            {
                // Notifies only on a real change, so setting the same control again causes no
                // rebinding.
                if (m_DisplayedStep != value)
                {
                    m_DisplayedStep = value;
                    NotifyPropertyChanged("DisplayedStep");
                }
            }
        }

        /// <summary>
        /// Has no change notification, so a value set after binding is not picked up by the UI.
        /// </summary>
        public FrameworkElement DisplayedGeneralInfos { get; set; }

        #region Commands

        /// <summary>
        /// Commande associée à la commande suivante.
        /// </summary>
        public ICommand NextStepCommand
        {
            get
            {
                if (m_NextStepCommand == null)
                {
                    // Whether Next is enabled is left to the model's CanExecuteNext.
                    m_NextStepCommand = new RelayCommand(x => ExecuteNextStepCommand(), x => CanExecuteNextStepCommand());
                }
                return m_NextStepCommand;
            }
        }

        /// <summary>
        /// Retourne true lorsque la commande NextStep peut être exécutée; sinon false.
        /// </summary>
        /// <returns>true si la commande est valide; sinon false.</returns>
        private bool CanExecuteNextStepCommand()
        {
            return WizardModel.CanExecuteNext();
        }

        /// <summary>
        /// Exécute la commande NextStep.
        /// </summary>
        private void ExecuteNextStepCommand()
        {
            // When this is not the first rebate, the start date is compared with the value a new
            // parameters model holds; a changed date must be confirmed.
            if (WizardModel.CurrentStepIndex == 0 && !WizardModel.ParametersData.IsFirstRebate)
            {
                var model = new TaxRebateParamsModel(Context);
                if (model.StartDateCoveringPeriod != WizardModel.ParametersData.StartDateCoveringPeriod)
                {
                    if (JCMsgBox.ShowYesNo(ModelStrings.TaxWizardConfirmDateChange, MessageBoxYesNoAction.Question, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        // Declining puts the focus back on the start date field and stays on step
                        // 0.
                        UIElement ctrl = ControlExtension.GetVisualChildWithName(ControlView, "PART_StartDate");
                        ctrl?.Focus();

                        return;
                    }
                }
            }
            else if (WizardModel.CurrentStepIndex == 2)
            {
                // Step 2 asks for acceptance; declining leaves the wizard on that step without
                // calling ExecuteNext.
                if (JCMsgBox.ShowYesNo(BUIStrings.TaxWizardAccept, MessageBoxYesNoAction.Action, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
            }

            // ExecuteNext returns false on failure, and the error is then read from GetErrorMsg.
            if (WizardModel.ExecuteNext())
            {
                // An index above 2 means the last step has been accepted.
                if (WizardModel.CurrentStepIndex > 2)
                {
                    // On save le PDF
                    if (!m_StepReportView.PdfWasSaved &&
                        !string.IsNullOrEmpty(m_StepReportView.ReportBuilder.DefaultFileName))
                    {
                        // The PDF is saved only when the user has not already saved it and a
                        // default name exists. The folder comes from a Matter built from
                        // SupplierMatterId, which is 0 when no supplier is set.
                        var pathBuilder = new JCJaltetroPathBuilder(Context);
                        Matter fakeMatter = Utilities.Singleton<MatterCreator>.Instance.Create(WizardModel.ParametersData.SupplierMatterId.GetValueOrDefault(), Context);
                        string url = pathBuilder.GetBusinessObjectPath(fakeMatter);
                        // With no folder path the save is skipped and the wizard still closes.
                        if (!string.IsNullOrEmpty(url))
                        {
                            // Invalid file name characters are replaced before the name is joined
                            // to the matter folder.
                            url = System.IO.Path.Combine(url, FileHelper.ReplaceInvalidFileNameCharacters(m_StepReportView.ReportBuilder.DefaultFileName));
                            m_StepReportView.DoExecuteSaveAsPdfCommand(url);
                        }
                    }

                    // Set before closing so window_Closing does not ask for confirmation.
                    m_IgnoreClosingWarning = true;
                    ContainerManager.CloseContainer(true);
                }
                else
                    ShowStep(WizardModel.CurrentStepIndex);
            }
            else
            {
                // When the model gives no message, a generic invalid data message is shown.
                var errorMsg = WizardModel.GetErrorMsg();

                // Each branch shows the same message, the model's error or the generic fallback.
                if (WizardModel.CurrentStepIndex == 2)
                {
                    // Le bouton est désactivé à l'étape pour le compte de régularisation,
                    // à moins d'avoir une erreur de GLTransaction ou de Purchase
                    if (WizardModel.ContainGLTransaction)
                    {
                        JCMsgBox.ShowError(!string.IsNullOrEmpty(errorMsg) ? errorMsg : OBVATO.Core.UI.UIStrings.ErrInvalidData);
                    }
                    else
                    {
                        JCMsgBox.ShowError(!string.IsNullOrEmpty(errorMsg) ? errorMsg : OBVATO.Core.UI.UIStrings.ErrInvalidData);
                    }
                }
                else
                {
                    JCMsgBox.ShowError(!string.IsNullOrEmpty(errorMsg) ? errorMsg : OBVATO.Core.UI.UIStrings.ErrInvalidData);
                }
            }
        }

        /// <summary>
        /// Tooltip associée à la NextStepCommand.
        /// </summary>
        public string NextStepCommandToolTip { get { return string.Empty; } }

        /// <summary>
        /// Commande associée à la recherche d'un compte de GL.
        /// </summary>
        public ICommand SearchGLAccountCommand
        {
            get
            {
                if (m_SearchGLAccountCommand == null)
                {
                    // The search command passes true, so an empty search string clears the
                    // account.
                    m_SearchGLAccountCommand = new RelayCommand(x => SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter, true));
                }
                return m_SearchGLAccountCommand;
            }
        }

        /// <summary>
        /// Commande associée à la liste de sélection d'un compte de GL.
        /// </summary>
        public ICommand ListGLAccountCommand
        {
            get
            {
                if (m_ListGLAccountCommand == null)
                {
                    // The list command passes false, so a lookup is made even for an empty string.
                    m_ListGLAccountCommand = new RelayCommand(x => SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }
                return m_ListGLAccountCommand;
            }
        }

        /// <summary>
        /// Applique le compte de GL à partir de la recherche du code.
        /// </summary>
        /// <param name="param">Paramètres.</param>
        private void SetGLAccount(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            // For example, with account id 5 set: a search that finds id 7 replaces it, a search
            // that finds nothing keeps 5, and an empty search from the search command clears it.
            string glnumber = param.SearchString;

            if ((!string.IsNullOrEmpty(glnumber)) || !removeRefOnEmpty)
            {
                GLAccount acc = LedgerHelper.LookForSimilarGLAccountNumber(Context, glnumber, null, null, true, true);
                // With no account set, the lookup result is assigned even when it is null.
                if (WizardModel.ParametersData.GLAccountTaxRefund == null || (acc != null && WizardModel.ParametersData.GLAccountTaxRefund.Id != acc.Id))
                {
                    WizardModel.ParametersData.GLAccountTaxRefund = acc;
                }
            }
            else
            {
                WizardModel.ParametersData.GLAccountTaxRefund = null;
            }
        }

        public ICommand SearchSupplierCommand
        {
            get
            {
                if (m_SearchSupplierCommand == null)
                {
                    // As with the GL account, the search command clears the supplier on an empty
                    // string.
                    m_SearchSupplierCommand = new RelayCommand(x => SetSupplier(x as JCObjectDependancySelectionControl.CommandParameter, true));
                }
                return m_SearchSupplierCommand;
            }
        }

        public ICommand ListSupplierCommand
        {
            get
            {
                if (m_ListSupplierCommand == null)
                {
                    // The list command looks up even an empty string.
                    m_ListSupplierCommand = new RelayCommand(x => SetSupplier(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }
                return m_ListSupplierCommand;
            }
        }

        /// <summary>
        /// Applique le fournisseur à partir de la recherche du numéro de dossier.
        /// </summary>
        /// <param name="param">Paramètres.</param>
        private void SetSupplier(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            // A non-empty string, or any call from the list command, triggers a lookup; an empty
            // string from the search command clears the supplier.
            string matternumber = param.SearchString;

            if ((!string.IsNullOrEmpty(matternumber)) || !removeRefOnEmpty)
            {
                var supplierTypeId = BTMatter.GetSupplierTypeId(Context);
                // The lookup is limited to matters of the supplier type by the types: filter.
                Matter matter = MatterHelper.LookForSimilarMatterNumber(Context, matternumber, true, "types:" + supplierTypeId, false, true);
                // When no matter matches, the current supplier is kept.
                if (matter != null)
                {
                    if (WizardModel.ParametersData.SupplierMatterId != matter.Id)
                    {
                        WizardModel.ParametersData.SupplierMatterId = matter.Id;
                    }
                }
            }
            else
            {
                WizardModel.ParametersData.SupplierMatterId = null;
            }
        }

        #endregion // Commands

        #endregion // Accessors
    }
}
