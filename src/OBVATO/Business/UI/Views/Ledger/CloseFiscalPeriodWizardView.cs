/*
 * Runs a two-step modal wizard that closes a fiscal period or year, or reopens a period, using a
 * lazily created CloseFiscalPeriodWizardModel. ShowDialog checks a permission and the model's
 * CanExecuteWizard before it shows step 0 and opens the window. Step 0 shows a parameters control
 * and step 1 a validation control, both bound to this view. On step 1 the Next command asks for
 * confirmation, and ExecuteNext does the work. When the index passes 1, the view reports the
 * resulting dates and closes the container with true, which ShowDialog returns.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.IO;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.MVVM;
using OBVATO.DataContracts;
using OBVATO.Reporting;
using OBVATO.Utilities;
using OBVATO.Utilities.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI.Views.Ledger
{
    public class CloseFiscalPeriodWizardView : JCCoreView, IJCWizardMenu
    {
        #region Fields
        private CloseFiscalPeriodWizardModel m_WizardModel;
        private ObservableCollection<JCStandardWizardItemModel> m_Steps;
        private FrameworkElement m_DisplayedStep;
        private ICommand m_NextStepCommand;
        #endregion

        #region Constructors
        public CloseFiscalPeriodWizardView(Context context, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            Title = ModelStrings.TxtClosePeriodYear;
        }
        #endregion

        #region Methods
        public bool ShowDialog()
        {
            // When access is denied, the user sees an error and nothing is opened or created
            // beyond the check.
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1348, 1, Context))
            {
                JCMsgBox.ShowError(Licensing.LicensingStrings.Txt_UnauthorisedModule);
                return false;
            }

            // This is the first read of WizardModel, so the model is created here. Its first error
            // message explains why the wizard cannot run.
            if (!this.WizardModel.CanExecuteWizard)
            {
                JCMsgBox.ShowError(this.WizardModel.GetErrorMsg(0));
                return false;
            }

            ShowStep(0);

            JCCoreWindow window = GetWindow();

            // Returns true only when the wizard ends through CloseContainer(true) after a
            // successful last step.
            return base.ContainerManager.ShowModal(window, null, ControlView, this);
        }

        public JCCoreWindow GetWindow()
        {
            JCEmptyWindow window = new JCEmptyWindow
            {
                Width = 1100,
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style
            };
            window.Closing += new System.ComponentModel.CancelEventHandler(window_Closing);

            System.Windows.Data.Binding coreViewTitleBinding = new System.Windows.Data.Binding();
            coreViewTitleBinding.Source = this;
            coreViewTitleBinding.Path = new System.Windows.PropertyPath("Title");
            coreViewTitleBinding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(window, System.Windows.Window.TitleProperty, coreViewTitleBinding);

            return window;
        }

        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created on first read from the context. The steps, the controls and the Next command all
        /// share this instance.
        /// </summary>
        public CloseFiscalPeriodWizardModel WizardModel
        {
            get
            {
                if (m_WizardModel == null)
                {
                    m_WizardModel = new CloseFiscalPeriodWizardModel(Context);
                }
                return m_WizardModel;
            }
        }
        #endregion

        #region UI - Core View
        protected override FrameworkElement GetDefaultControl()
        {
            return new JCWizardControl { DataContext = this };
        }

        /// <summary>
        /// Adds one menu item per model step, numbered from 1, with only the first item selected at
        /// the start.
        /// </summary>
        private void InitializeSteps(ObservableCollection<JCStandardWizardItemModel> steps)
        {
            int iStepNumber = 0;
            foreach (WizardStepModel step in WizardModel.Steps)
            {
                // Each iteration copies the counter into its own local, so each step command keeps
                // its own index instead of the counter's final value.
                int iIndex = iStepNumber;
                steps.Add(
                    new JCStandardWizardItemModel(step.StepTitle, iIndex + 1,
                        new RelayCommand(param =>
                        {
                            WizardModel.NavigateTo(iIndex);
                            ShowStep(iIndex);
                        }, param => WizardModel.CanNavigateTo(iIndex)),
                        iIndex == 0));
                iStepNumber++;
            }
        }

        /// <summary>
        /// Builds a new control bound to this view for step 0 or 1. Any other index only changes
        /// which menu item is selected.
        /// </summary>
        private void ShowStep(int index)
        {
            SelectStep(index);

            switch (index)
            {
                case 0:
                    DisplayedStep = new CloseFiscalPeriodParamsWizardControl { DataContext = this };
                    break;

                case 1:
                    DisplayedStep = new CloseFiscalPeriodValidWizardControl { DataContext = this };
                    break;
            }
        }

        /// <summary>
        /// Leaves exactly one item selected when the index is in range, and none otherwise.
        /// </summary>
        private void SelectStep(int index)
        {
            for (int i = 0; i < Steps.Count; i++)
            {
                if (i == index)
                    Steps[i].IsSelected = true;
                else
                    Steps[i].IsSelected = false;
            }
        }

        /// <summary>
        /// Built on first read, which happens in SelectStep when ShowDialog shows step 0.
        /// </summary>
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
                    m_NextStepCommand = new RelayCommand(x => ExecuteNextStepCommand(), x => CanExecuteNextStepCommand());
                }

                return m_NextStepCommand;
            }
        }

        private bool CanExecuteNextStepCommand() => this.WizardModel.CanExecuteNext();

        private void ExecuteNextStepCommand()
        {
            // Confirmation is asked only when leaving step 1. Reopening uses the reopen message
            // with the default button. Closing picks the year or period message from ClosingYear
            // and makes Yes the default. Any answer other than Yes stops there.
            if (WizardModel.CurrentStepIndex == 1)
            {
                if (WizardModel.IsReopeningPeriod)
                {
                    if (JCMsgBox.ShowYesNo(BUIStrings.PeriodWizardReopemConfirmYear) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                else if (JCMsgBox.ShowYesNo(WizardModel.ClosingYear ? BUIStrings.PeriodWizardCloseConfirmYear : BUIStrings.PeriodWizardCloseConfirmPeriod, MessageBoxYesNoAction.DefaultYes) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // ExecuteNext does the closing or reopening. An index above 1 afterwards means the
            // work is done.
            if (this.WizardModel.ExecuteNext())
            {
                if (this.WizardModel.CurrentStepIndex > 1)
                {
                    if (WizardModel.ClosingYear)
                    {
                        // For a year close, the message shows the fiscal year's start and end in
                        // the application date format. Both dates must have values here.
                        var range = WizardModel.GetCurrentFiscalYear();
                        string sDateRangeStart = range.Start.Value.ToString(Context.ApplicationSettings.DateFormat);
                        string sDateRangeEnd = range.End.Value.ToString(Context.ApplicationSettings.DateFormat);
                        JCMsgBox.ShowInfo(string.Format(BUIStrings.CloseFiscalYearConfirmation, sDateRangeStart, sDateRangeEnd));
                    }
                    else if (WizardModel.IsReopeningPeriod)
                    {
                        // NewClosedPeriod must have a value after a successful reopen or period
                        // close, because .Value is read directly.
                        string sNewDate = WizardModel.NewClosedPeriod.Value.ToString(Context.ApplicationSettings.DateFormat);
                        JCMsgBox.ShowInfo(string.Format(BUIStrings.SuccessFiscalYearReopenPeriodConfirmation, sNewDate));
                    }
                    else
                    {
                        string sNewDate = WizardModel.NewClosedPeriod.Value.ToString(Context.ApplicationSettings.DateFormat);
                        JCMsgBox.ShowInfo(string.Format(BUIStrings.CloseFiscalYearClosePeriodConfirmation, sNewDate));
                    }
                    // Closing with true makes ShowDialog return true.
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    // The last step has not completed yet, so the control for the new current step
                    // is shown.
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
    }
}
