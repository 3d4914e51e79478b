/*
 * Runs an Ontario incorporation wizard whose steps are NUANS reports, creation, submission and
 * status, numbered 3 to 6 after the base steps. The constructors copy the request's status into
 * State, and InitializeWizard opens the step that matches it and then picks the Next command for
 * the current step. Each Show method puts a new control bound to this model into DisplayedStep and
 * selects its step. Each Execute method saves progress through BTESCIncorporation and, for NUANS
 * and creation, moves to the next step. IncorporationModel holds the loaded incorporation that all
 * steps share: it is reloaded on a background task, and on close it is offered for saving when
 * dirty and then dropped.
 */
using OBVATO.Utilities;
using OBVATO.Core.UI;
using System.Windows.Input;
using OBVATO.Core.ThirdParty.DataObjects;
using System.Windows;
using OBVATO.ESCCRAC.UI;
using System;
using System.ComponentModel;
using OBVATO.RENBEDOR.BusinessTool;
using Microsoft.Win32;
using OBVATO.Core.Filter;
using System.Collections.ObjectModel;
using OBVATO.Core.DataObjects;
using OBVATO.RENBEDOR;

namespace OBVATO.Business.UI
{
    public class JCESCOntarioIncoWizardModel : JCIncoWizardModel
    {
        /// <summary>
        /// These numbers are matched in AssignNextStepCommand and in every Can check, and they must
        /// match the numbers given to the steps in SetSteps.
        /// </summary>
        private const int c_NUANSReport = 3;
        private const int c_CreateIncoStepNumber = 4;
        private const int c_SentIncorporationStepNumber = 5;
        private const int c_GetStatusStepNumber = 6;

        /// <summary>
        /// Set only by the constructor that takes a name search; with the other constructor it
        /// stays null.
        /// </summary>
        private NameSearchData m_DefaultNameSearch;

        private JCESCOntarioIncorporationModel m_IncorporationModel;


        private RENBEDOR.RENBEDOR m_RENBEDORService;

        private ICommand m_NUANSReportCommand;
        private ICommand m_CreateIncorporation;
        private ICommand m_SentIncorporationCommand;
        private ICommand m_GetStatusCommand;

        public JCESCOntarioIncoWizardModel(IncorporationData CorpoRequest, RENBEDOR.RENBEDOR RENBEDORService, NameSearchData NameSearch,
            Context context = null, JCContainerManager containerManager = null)
            : base(CorpoRequest, context, containerManager)
        {
            m_RENBEDORService = RENBEDORService;
            m_DefaultNameSearch = NameSearch;
            State = CorpoRequest.IncoStatus;
            InitializeWizard();
        }

        public JCESCOntarioIncoWizardModel(IncorporationData CorpoRequest, RENBEDOR.RENBEDOR RENBEDORService,
            Context context = null, JCContainerManager containerManager = null)
            : base(CorpoRequest, context, containerManager)
        {
            m_RENBEDORService = RENBEDORService;
            State = CorpoRequest.IncoStatus;
            InitializeWizard();
        }

        public void InitializeWizard()
        {
            // The header control is bound to this model and set in DisplayedGeneralInfos before
            // any step is shown.
            FrameworkElement frameworkElement = (FrameworkElement)new JCESCIncorporationHeaderControl();
            frameworkElement.DataContext = this;
            DisplayedGeneralInfos = frameworkElement;
            // Maps the stored state to the step that opens; any state not listed here, such as one
            // after SentIncorporation, falls through to the status step.
            if (State == JCIncorporationState.NotStarted)
            {
                ShowActor();
            }
            else if (State == JCIncorporationState.GeneralInfo)
            {
                ShowMatter();
            }
            else if (State == JCIncorporationState.Names)
            {
                ShowNUANSReport();
            }
            else if (State == JCIncorporationState.CreateIncorporation)
            {
                ShowCreateInco();
            }
            else if (State == JCIncorporationState.SentIncorporation)
            {
                ShowSentIncorporation();
            }
            else
            {
                ShowGetStatus();
            }
            // Runs after a step has been selected, so the switch sees the step just opened.
            AssignNextStepCommand();
        }


        public new bool Show()
        {
            return true;
        }

        public override void SetSteps()
        {
            base.SetSteps();
            // Appended after the base steps; each item's command shows its step, and each Can
            // check decides whether the step can be clicked.
            Steps.Add(new JCStandardWizardItemModel(ESCCRACUIStrings.OntarioWizardStepNUANS, c_NUANSReport,
               new RelayCommand(
                   x =>
                   {
                       ShowNUANSReport();
                   },
                   x =>
                   {
                       return CanShowNUANSReport();
                   }), false));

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

            Steps.Add(new JCStandardWizardItemModel(ESCCRACUIStrings.OntarioWizardStepSubmit, c_SentIncorporationStepNumber,
                new RelayCommand(
                    x =>
                    {
                        ShowSentIncorporation();
                    },
                    x =>
                    {
                        return CanShowSentIncorporation();
                    }), false));

            Steps.Add(new JCStandardWizardItemModel(ESCCRACUIStrings.GetIncorporationStatusWizardItem, c_GetStatusStepNumber,
                new RelayCommand(
                    x =>
                    {
                        ShowGetStatus();
                    },
                    x =>
                    {
                        return CanShowGetStatus();
                    }), false));
        }

        public override void StartIncorporation()
        {
            // After the request is marked as started, the wizard opens on the NUANS step.
            BTESCIncorporation.StartWizardIncorporation(CorpoRequest);
            ShowNUANSReport();
        }

        #region Propriétés
        /// <summary>
        /// Read-only; holds the name search passed to the constructor, or null.
        /// </summary>
        public NameSearchData DefaultNameSearch
        {
            get { return m_DefaultNameSearch; }
        }
        public JCESCOntarioIncorporationModel IncorporationModel
        {
            get
            {
                return m_IncorporationModel;
            }
            set
            {
                // Raises IncorporationModel only on a real change, so bound controls rebind once
                // per reload.
                if (m_IncorporationModel != value)
                {
                    m_IncorporationModel = value;
                    NotifyPropertyChanged("IncorporationModel");
                }
            }
        }
        #endregion

        #region Business

        private void RefreshIncorporation()
        {
            // Before the request is past GeneralInfo nothing is loaded, so IncorporationModel
            // stays null.
            if (State != JCIncorporationState.NotStarted &&
                State != JCIncorporationState.GeneralInfo)
            {
                JCProgressModel véritablePr = new JCProgressModel(new OBVATO.Core.Types.JCProgress());
                véritablePr.Title = ESCCRACUIStrings.TxtRefreshInco;
                véritablePr.Progress.Description = ESCCRACUIStrings.TxtRefresh;
                // SetIncorporation runs on a thread-pool task; a ContinueWith with no options runs
                // whether the task succeeds or faults, so the progress dialog is always ended.
                véritablePr.OnStartAction = () =>
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        SetIncorporation();
                    }).ContinueWith(x =>
                    {
                        véritablePr.End();
                    });
                };
                véritablePr.Start();
                NotifyPropertyChanged("ServiceReferenceNumber");
                // Once State is past CreateIncorporation, the actor and matter editors are
                // switched to read-only.
                if (State != JCIncorporationState.NotStarted && State != JCIncorporationState.GeneralInfo
                    && State != JCIncorporationState.Names && State != JCIncorporationState.CreateIncorporation)
                {
                    ActorModel.IsReadOnly = true;
                    (MatterEditView.ControlView as JCCoreControl).IsReadOnly = true;
                }
            }
        }

        private void SetIncorporation()
        {
            // Replaces the shared model with one built from the refreshed incorporation; the
            // assignment goes through the property, so bound views are notified.
            IncorporationModel = new JCESCOntarioIncorporationModel(
                BTESCIncorporation.RefreshIncorporation(CorpoRequest.Incorporation as JCESCOntarioIncorporation, m_MoralActor, Context),
                CorpoRequest, m_RENBEDORService, Context);
        }

        public override bool IncoIsCreated
        {
            get
            {
                // With no model loaded, the incorporation counts as not created.
                if (IncorporationModel == null)
                {
                    return false;
                }
                return IncorporationModel.IsCreated;
            }
        }

        #region Override
        public override void AssignNextStepCommand()
        {
            // Without a current step nothing is assigned. Otherwise the base value is set first
            // and the switch overrides it for steps 3 to 6; any other step keeps the base command.
            if (ActualStep != null)
            {
                base.AssignNextStepCommand();
                switch (ActualStep.Number)
                {
                    case c_NUANSReport:
                        NextStepCommand = NUANSReportCommand;
                        break;
                    case c_CreateIncoStepNumber:
                        NextStepCommand = CreateIncorporation;
                        break;
                    case c_SentIncorporationStepNumber:
                        NextStepCommand = SentIncorporationCommand;
                        break;
                    case c_GetStatusStepNumber:
                        NextStepCommand = GetStatusCommand;
                        break;
                }
            }
        }

        public RENBEDOR.RENBEDOR RENBEDORService
        {
            get
            {
                return m_RENBEDORService;
            }
        }

        public bool IsJCClientInDev
        {
            get
            {
                if (RENBEDORService == null)
                {
                    return false;
                }
                return RENBEDORService.IsJCClientInDev(Context);
            }
        }



        #endregion

        #endregion

        #region Events

        public override void window_Closing(object sender, CancelEventArgs e)
        {
           
            // The user is asked only when a model is loaded and dirty. Yes saves the request and
            // does not call the base handler. Cancel keeps the window open. No calls the base
            // handler without saving.
            if (IncorporationModel != null && IncorporationModel.IsDirty)
            {
                var resu = JCMsgBox.ShowYesNoCancel(OBVATO.Core.UI.UIStrings.TxtConfirmChanges, MessageBoxYesNoAction.No);
                if (resu == MessageBoxResult.Yes)
                {
                    if (IncorporationModel != null)
                    {
                        BTESCIncorporation.SaveCorpoRequest(IncorporationModel.Data, CorpoRequest, State);
                    }
                }
                else if (resu == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
                else
                {
                    base.window_Closing(sender, e);
                }
            }
            else
            {
                // With nothing to save, the base handler runs only if an earlier handler has not
                // already cancelled the close.
                if (!e.Cancel)
                {
                    base.window_Closing(sender, e);
                }
            }
        }

        public override void window_Closed(object sender, EventArgs e)
        {
            if (IncorporationModel != null)
            {
                // The model's data is cleared before the model is released.
                IncorporationModel.Data = null;
                IncorporationModel = null;
            }

            base.window_Closed(sender, e);
        }
        #endregion

        #region Commands
        public ICommand NUANSReportCommand
        {
            get
            {
                if (m_NUANSReportCommand == null)
                {
                    m_NUANSReportCommand = new RelayCommand(ExecuteNUANSReportCommand, CanExecuteNUANSReportCommand);
                }
                return m_NUANSReportCommand;
            }
        }

        private void ExecuteNUANSReportCommand(object parameter)
        {
            // The NUANS rows are read from the collection view's backing collection, cast to
            // ObservableCollection<NameSearchData>. With no model the save is skipped, but the
            // wizard still moves on.
            if (IncorporationModel != null)
            {
                BTESCIncorporation.SaveNUANSReportWizardStep(IncorporationModel.Data, CorpoRequest
                    , ((JCCollectionView)IncorporationModel.NUANSReportCollectionModel).Collection as ObservableCollection<NameSearchData>, Context);
            }
            SelectStep(c_CreateIncoStepNumber, true);
            ShowCreateInco();
        }

        protected virtual bool CanExecuteNUANSReportCommand(object parameter)
        {
            // Enabled only while the current step is exactly the NUANS step (3).
            return ActualStep.Number == c_NUANSReport;
        }

        private void ShowNUANSReport()
        {
            // The model is loaded only if it is missing; the load happens only when State is past
            // GeneralInfo.
            if (IncorporationModel == null)
            {
                RefreshIncorporation();
            }

            // State is lowered to Names only before creation, so revisiting this step after
            // creation does not move the status back.
            if (!IncoIsCreated)
            {
                State = JCIncorporationState.Names;
            }
            FrameworkElement frameworkElement = (FrameworkElement)new JCNUANSReportsControl()
            {
                DataContext = this
            };
            DisplayedStep = frameworkElement;
            SelectStep(c_NUANSReport, false);
        }

        private bool CanShowNUANSReport()
        {
            // && binds tighter than ||, so the step opens on step 3 or later, or once State has
            // left NotStarted and GeneralInfo.
            if (ActualStep.Number >= c_NUANSReport || State != JCIncorporationState.NotStarted && State != JCIncorporationState.GeneralInfo)
            {
                return true;
            }
            return false;
        }

        public ICommand CreateIncorporation
        {
            get
            {
                if (m_CreateIncorporation == null)
                {
                    m_CreateIncorporation = new RelayCommand(ExecuteCreateIncorporation, CanExecuteCreateIncorporation);
                }
                return m_CreateIncorporation;
            }
        }

        private void ExecuteCreateIncorporation(object parameter)
        {
            // If there is no model or validation fails, the user stays on the create step and
            // nothing is saved.
            if (IncorporationModel != null && IncorporationModel.ValidateIncorporation())
            {
                BTESCIncorporation.CreateIncorporationWizardStep(IncorporationModel.Data, CorpoRequest);
                SelectStep(c_SentIncorporationStepNumber, true);
                ShowSentIncorporation();
            }
        }

        private bool CanExecuteCreateIncorporation(object parameter)
        {
            return ActualStep.Number == c_CreateIncoStepNumber;
        }

        private void ShowCreateInco()
        {
            // SetIncorporation runs as a task, and the delegate that builds the control is handed
            // to ContinueWithUI to run after it. Unlike the other Show methods, this step reloads
            // the model on every visit.
            OBVATO.Utilities.JCUIDispatcher.ContinueWithUI(OBVATO.Utilities.JCUIDispatcher.ExecuteTask(() =>
            {
                SetIncorporation();
            }), () =>
            {
                FrameworkElement frameworkElement = (FrameworkElement)new JCESCOntarioIncorporationControl()
                {
                    DataContext = this
                };
                DisplayedStep = frameworkElement;
                if (!IncoIsCreated)
                {
                    // State moves to CreateIncorporation only while the incorporation has not been
                    // created yet.
                    State = JCIncorporationState.CreateIncorporation;
                }
                SelectStep(c_CreateIncoStepNumber, false);
            }, true);
        }

        private bool CanShowCreateInco()
        {
            // The step opens when the incorporation exists, when the current step is 4 or later,
            // or when State is CreateIncorporation or SentIncorporation.
            if (IncoIsCreated)
            {
                return true;
            }
            else if (ActualStep.Number >= c_CreateIncoStepNumber)
            {
                return true;
            }
            else if (State == JCIncorporationState.CreateIncorporation || State == JCIncorporationState.SentIncorporation)
            {
                return true;
            }
            return false;
        }

        public ICommand SentIncorporationCommand
        {
            get
            {
                if (m_SentIncorporationCommand == null)
                {
                    m_SentIncorporationCommand = new RelayCommand(ExecuteSentIncorporationCommand, CanExecuteSentIncorporationCommand);
                }
                return m_SentIncorporationCommand;
            }
        }

        protected virtual void ExecuteSentIncorporationCommand(object parameter)
        {
            // SubmitIncorporation returns an order string; if it is null or empty, nothing is
            // saved. With no model, the order is null.
            string order = IncorporationModel != null ? IncorporationModel.SubmitIncorporation() : null;
      
            if (!string.IsNullOrEmpty(order))
            {
                BTESCIncorporation.SaveSentIncoWizardStep(IncorporationModel.Data, CorpoRequest, order);
            }
        }

        protected virtual bool CanExecuteSentIncorporationCommand(object parameter)
        {
            return ActualStep.Number == c_SentIncorporationStepNumber;
        }

        private void ShowSentIncorporation()
        {
            if (IncorporationModel == null)
            {
                RefreshIncorporation();
            }
            FrameworkElement frameworkElement = (FrameworkElement)new JCESCSendIncoControl()
            {
                DataContext = this
            };
            DisplayedStep = frameworkElement;
            SelectStep(c_SentIncorporationStepNumber, false);
        }

        private bool CanShowSentIncorporation()
        {
            // The step opens when the incorporation exists, when the current step is 5 or later,
            // or when State is SentIncorporation.
            if (IncoIsCreated)
            {
                return true;
            }
            else if (ActualStep.Number >= c_SentIncorporationStepNumber)
            {
                return true;
            }
            else if (State == JCIncorporationState.SentIncorporation)
            {
                return true;
            }
            return false;
        }

        public ICommand GetStatusCommand
        {
            get
            {
                if (m_GetStatusCommand == null)
                {
                    m_GetStatusCommand = new RelayCommand(ExecuteGetStatusCommand, CanExecuteGetStatusCommand);
                }
                return m_GetStatusCommand;
            }
        }

        protected virtual void ExecuteGetStatusCommand(object parameter)
        {
            // The status is fetched from the service even when no model is loaded; the model is
            // updated only when one is present.
            JCESCIncoResult iCIRslt = BTESCIncorporation.GetIncoStatus(CorpoRequest, m_RENBEDORService, Context);
            if (IncorporationModel != null)
            {
                IncorporationModel.GetIncorporationStatus(iCIRslt);
            }
         
            // Files are fetched only when the status call has no error and the request has reached
            // the Invoice status.
            if (!iCIRslt.HasError && CorpoRequest.RequestStatus == JCRequestStatus.Invoice && IncorporationModel != null)
            {
                this.IncorporationModel.GetFilesFromInvoicedInco(CorpoRequest);
            }

            if (IncorporationModel != null)
            {
                BTESCIncorporation.SaveIncoStatusWizardStep(IncorporationModel.Data, CorpoRequest);
            }
        }

        protected virtual bool CanExecuteGetStatusCommand(object parameter)
        {
            // Enabled only while the current step is exactly the status step (6).
            return ActualStep.Number == c_GetStatusStepNumber;
        }

        private void ShowGetStatus()
        {
            if (IncorporationModel == null)
            {
                RefreshIncorporation();
            }
            FrameworkElement frameworkElement = (FrameworkElement)new JCESCIncoStatusControl()
            {
                DataContext = this
            };
            DisplayedStep = frameworkElement;
            SelectStep(c_GetStatusStepNumber, false);
        }

        private bool CanShowGetStatus()
        {
            // A non-null Sended value opens the status step even from an earlier step.
            if (ActualStep.Number >= c_GetStatusStepNumber || CorpoRequest.Sended != null)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
