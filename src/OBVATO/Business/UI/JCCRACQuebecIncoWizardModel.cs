/*
 * Drives a Quebec incorporation wizard on top of the shared wizard base. The constructor keeps the
 * service, copies the request's stored status into State and runs initialisation. SetSteps appends
 * the create, preview and send steps after the base steps. Each step's command is enabled by a
 * check that compares the current step number against the step constants or tests State, so steps
 * already reached stay open. Showing the preview puts a preview control bound to this model into
 * DisplayedStep and marks that step current. The bindable commands are built on first access and
 * cached.
 */
using System;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using System.Windows.Input;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.SYRANOR;
using System.Windows;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Reporting.UI;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Reporting.DataObjects;
using OBVATO.ESCCRAC.UI;

namespace OBVATO.Business.UI
{
    public class JCCRACQuebecIncoWizardModel : JCIncoWizardModel
    {
        /// <summary>
        /// The Can checks compare ActualStep.Number against these step numbers; SetSteps registers
        /// steps 3 to 5 with these same numbers.
        /// </summary>
        private const int c_CreateIncoStepNumber = 3;
        private const int c_PreviewIncoStepNumber = 4;
        private const int c_SendIncoStepNumber = 5;
        private const int c_GetStatusStepNumber = 6;

        private JCCRAC m_SYRANORService;

        private ICommand m_CreateIncorporation;
        private ICommand m_PeviewCommand;
        private ICommand m_SendCommand;

        private JCReportingView m_StepReportView;

        public JCCRACQuebecIncoWizardModel(IncorporationData CorpoRequest, JCCRAC SYRANORService
            , Context context = null, JCContainerManager containerManager = null)
            : base(CorpoRequest, context, containerManager)
        {
            m_SYRANORService = SYRANORService;
            // State starts from the request's persisted status, so the Can checks open the steps
            // the request had already reached when it is reopened.
            State = CorpoRequest.IncoStatus;
            InitializeWizard();
        }

        public void InitializeWizard()
        {

        }

        public new bool Show()
        {
            return true;
        }

        public override void SetSteps()
        {
            // The base steps are added first, so the steps below come after them in Steps.
            base.SetSteps();
            Steps.Add(new JCStandardWizardItemModel(ESCCRACUIStrings.CreateIncorporationWizardItem, c_CreateIncoStepNumber,
                new RelayCommand(
                    x =>
                    {
                        ShowCreateInco();
                    },
                    x =>
                    {
                        return CanShowCreateInco();
                    }), false));

            Steps.Add(new JCStandardWizardItemModel("Visualisation", c_PreviewIncoStepNumber,
                new RelayCommand(
                    x =>
                    {
                        ShowPreviewInco();                        
                    },
                    x =>
                    {
                        return CanShowPreviewInco();
                    }), false));

            Steps.Add(new JCStandardWizardItemModel(ESCCRACUIStrings.SendIncorporationWizardItem, c_SendIncoStepNumber,
                new RelayCommand(
                    x =>
                    {
                        ShowSendInco();
                    },
                    x =>
                    {
                        return CanShowSendInco();
                    }), false));


        }

        public override void StartIncorporation()
        {
            // The request is marked as started through BTCRACIncoProv before the create step is
            // shown.
            BTCRACIncoProv.StartWizardIncorporation(CorpoRequest);
            ShowCreateInco();
        }

        private void RefreshIncorporation()
        {
        }

        #region Business
        public override void AssignNextStepCommand()
        {
            

        }

        public JCCRAC SYRANORService
        {
            get { return m_SYRANORService; }
            set
            {
                // The field is assigned only when the reference changes, and no change
                // notification is raised.
                if (m_SYRANORService != value)
                {
                    m_SYRANORService = value;
                }
            }
        }

        public bool IsJCClientInDev
        {
            get
            {
                // With no service, the answer is false instead of a null dereference.
                if (SYRANORService == null)
                {
                    return false;
                }
                return SYRANORService.IsJCClientInDev(Context);
            }
        }

        #endregion

        #region Events

        public override void window_Closed(object sender, EventArgs e)
        {
           
            base.window_Closed(sender, e);
        }
        #endregion

        #region Commands

        public ICommand CreateIncorporation
        {
            get
            {
                if (m_CreateIncorporation == null)
                {
                    // Built once and cached, so every binding gets the same command instance.
                    m_CreateIncorporation = new RelayCommand(ExecuteCreateIncorporation, CanExecuteCreateIncorporation);
                }
                return m_CreateIncorporation;
            }
        }

        private void ExecuteCreateIncorporation(object parameter)
        {
        }

        private bool CanExecuteCreateIncorporation(object parameter)
        {
            // Enabled only while the current step is exactly the create step (3).
            return ActualStep.Number == c_CreateIncoStepNumber;
        }

        private void ShowCreateInco()
        {
        }

        private bool CanShowCreateInco()
        {
            // Because && binds tighter than ||, this is true when the current step is 3 or later,
            // or when State is neither NotStarted nor GeneralInfo; for example, step 1 with State
            // Names gives true.
            if (ActualStep.Number >= c_CreateIncoStepNumber || State != JCIncorporationState.NotStarted && State != JCIncorporationState.GeneralInfo)
                return true;
            return false;
        }

        public ICommand PreviewCommand
        {
            get
            {
                if (m_PeviewCommand == null)
                {
                    m_PeviewCommand = new RelayCommand(ExecutePeviewCommand, CanExecutePeviewCommand);
                }
                return m_PeviewCommand;
            }
        }

        private void ExecutePeviewCommand(object parameter)
        {
            // Preview jumps straight to the send step: it selects step 5 with true before showing
            // it.
            SelectStep(c_SendIncoStepNumber, true);
            ShowSendInco();
        }

        protected virtual bool CanExecutePeviewCommand(object parameter)
        {
            // Always enabled, whatever the step.
            return true;
        }

        public ICommand SendCommand
        {
            get
            {
                if (m_SendCommand == null)
                {
                    m_SendCommand = new RelayCommand(ExecuteSendCommand, CanExecuteSendCommand);
                }
                return m_SendCommand;
            }
        }

        private void ExecuteSendCommand(object parameter)
        {
        }

        protected virtual bool CanExecuteSendCommand(object parameter)
        {
            // Sending needs both a created incorporation and the current step being exactly the
            // send step (5).
            return IncoIsCreated && ActualStep.Number == c_SendIncoStepNumber;
        }

        private void ShowSendInco()
        {
        }

        private bool CanShowSendInco()
        {
            // True on step 5 or later, or once State is past NotStarted, GeneralInfo and
            // CreateIncorporation; for example, State SentIncorporation opens it from any step.
            if (ActualStep.Number >= c_SendIncoStepNumber || State != JCIncorporationState.NotStarted && State != JCIncorporationState.GeneralInfo && State != JCIncorporationState.CreateIncorporation)
                return true;
            return false;
        }

        private void ShowPreviewInco()
        {
            // A new control is built on every visit, with this model as DataContext so its
            // bindings read the properties here.
            FrameworkElement frameworkElement = (FrameworkElement)new JCCRACPreviewControl();
            frameworkElement.DataContext = this;
            DisplayedStep = frameworkElement;
            // Passes false here, whereas the command handler that moves forward passes true.
            SelectStep(c_PreviewIncoStepNumber, false);
        }

        private bool CanShowPreviewInco()
        {
            // Preview opens on step 4 or later, or as soon as IncoIsCreated reports true, whatever
            // the current step.
            if (ActualStep.Number >= c_PreviewIncoStepNumber || IncoIsCreated)
                return true;
            return false;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger is created on first use under a fixed name and reused afterwards.
                    m_logger = Logger.GetLogger("JCCRACQuebecIncoWizardModel");
                }
                return m_logger;
            }
        }


        #endregion

        #region Propriétés

        private System.Windows.FrameworkElement m_ReportView;
        public System.Windows.FrameworkElement ReportView
        {
            get { return m_ReportView; }
            set
            {

                // Notifies only on a real change of reference, so bound views refresh once per new
                // view.
                if (m_ReportView != value)
                {
                    m_ReportView = value;
                    NotifyPropertyChanged("ReportView");
                }
            }
        }

        private ICommand m_PreviewPDFCommand;

        public ICommand PreviewPDFCommand
        {
            get
            {
                if (m_PreviewPDFCommand == null)
                {
                    m_PreviewPDFCommand = new RelayCommand(ExecutePreviewCommand, CanExecutePreviewCommand);
                }
                return m_PreviewPDFCommand;
            }
        }

        private void ExecutePreviewCommand(object parameter)
        {
        }

        protected virtual bool CanExecutePreviewCommand(object parameter)
        {
            // Same as requiring the current step to be 4 or later, together with a created
            // incorporation; for example, on step 3 this is false even when created.
            return IncoIsCreated && !(ActualStep.Number < c_PreviewIncoStepNumber);
        }

        private Logger m_logger;

        #endregion
    }
}
