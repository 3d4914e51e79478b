/*
 * Drives a two-step incorporation wizard: first the legal entity (a moral actor), then its matter.
 * Each step is a JCStandardWizardItemModel with a number. Selecting a step updates the IsSelected
 * flags, and through AssignNextStepCommand it sets the NextStepCommand that saves the current step
 * and moves on. The actor and matter edit views are built lazily from m_MoralActor and m_Matter
 * and thrown away when their step is shown again. The closing handlers ask whether to save dirty
 * data and release model references. IncoIsCreated and StartIncorporation are virtual hooks that
 * make the views read-only and start the process.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.Properties;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.UI;
using OBVATO.ESCCRAC.UI;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class JCIncoWizardModel : JCCoreView, IJCWizardMenu
    {

        #region Constructors

        /// <summary>
        /// The header control is bound to this model. The steps must be added here, before any read
        /// of ActualStep, which indexes the first step.
        /// </summary>
        public JCIncoWizardModel(IncorporationData CorpoRequest, Context context = null, JCContainerManager containerManager = null)
            : base(context: null)
        {
            var view = new JCIncorporationHeaderControl();
            view.DataContext = this;
            this.DisplayedGeneralInfos = view;

            m_CorpoRequest = CorpoRequest;
            SetSteps();
            SetActor();
            SetMatter();
        }

        #endregion

        #region Properties

        public IncorporationData CorpoRequest
        {
            get { return m_CorpoRequest; }
            set { m_CorpoRequest = value; NotifyPropertyChanged("CorpoRequest"); }
        }

        public JCIncorporationState State
        {
            get { return (JCIncorporationState)CorpoRequest.IncoStatus; }
            set { CorpoRequest.IncoStatus = value; NotifyPropertyChanged("State"); }
        }

        public JCEditActorModel ActorModel
        {
            get
            {
                if (m_ActorModel == null && m_MoralActor != null)
                {
                    // ActorModel stays null until m_MoralActor is set. Once built, the model is
                    // cached until ShowActor discards it.
                    m_ActorModel = new JCEditActorModel(m_MoralActor, false, null, true);
                    if (this.IncoIsCreated)
                    {
                        m_ActorModel.IsReadOnly = true;
                    }
                }
                return m_ActorModel;
            }
        }

        public MatterEditView MatterEditView
        {
            get
            {
                if (m_MatterEditView == null)
                {
                    m_MatterEditView = MatterEditView.Create(m_Matter, Context, ContainerManager);
                    // Both toolbars of the embedded matter view are emptied, so only the wizard's
                    // own next-step command moves forward; the view is read-only once the
                    // incorporation exists.
                    m_MatterEditView.RightToolbarItems.Clear();
                    m_MatterEditView.LeftToolbarItems.Clear();

                    if (this.IncoIsCreated)
                        ((JCCoreControl)m_MatterEditView.ControlView).IsReadOnly = true;

                    m_MatterEditView.FromIncorporationWizard = true;
                }
                return m_MatterEditView;
            }
        }

        public virtual bool IncoIsCreated
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Drops the data held by the actor, corporation-info and matter views after the window
        /// closes, so they no longer reference the edited objects.
        /// </summary>
        public virtual void window_Closed(object sender, EventArgs e)
        {
            if (m_ActorModel != null)
            {
                m_ActorModel.BusinessObjectData = null;
                if (m_ActorModel.CorporationInfoModel != null)
                {
                    m_ActorModel.CorporationInfoModel.BusinessObjectData = null;
                }
            }
            if (m_MatterEditView != null)
            {
                m_MatterEditView.Model = null;
            }
        }

        public virtual void window_Closing(object sender, CancelEventArgs e)
        {
            // Only one dirty model is handled per close: the actor is checked first, and the
            // matter only when the actor is clean. Yes saves, No cancels the edits, and Cancel
            // keeps the window open.
            if (ActorModel != null && ActorModel.BusinessObjectData.IsDirty)
            {
                var result = JCMsgBox.ShowYesNoCancel(UIStrings.TxtConfirmChanges, MessageBoxYesNoAction.Yes, string.Empty, System.Windows.MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    ActorModel.SaveCommand.Execute(null);
                }
                else if (result == System.Windows.MessageBoxResult.No)
                {
                    ActorModel.CancelCommand.Execute(null);
                }
                else e.Cancel = true;
            }else if (this.MatterEditView != null && this.MatterEditView.Model.IsDirty)
            {
                var result = JCMsgBox.ShowYesNoCancel(UIStrings.TxtConfirmChanges, MessageBoxYesNoAction.Yes, string.Empty, System.Windows.MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    this.MatterEditView.SaveCommand.Execute(null);
                }
                else if (result == System.Windows.MessageBoxResult.No)
                {
                    this.MatterEditView.CancelCommand.Execute(null);
                }
                else e.Cancel = true;
            }
        }

        #endregion

        # region Methods

        /// <summary>
        /// Step numbers used by SetSteps and SelectStep. AssignNextStepCommand matches the same
        /// values with the literals 1 and 2.
        /// </summary>
        readonly int c_ActorStepNumber = 1;
        readonly int c_MatterStepNumber = 2;

        IncorporationData m_CorpoRequest = null;
        JCEditActorModel m_ActorModel;
        protected MoralActor m_MoralActor;
        protected CorporateBookMatterModel m_Matter;
        MatterEditView m_MatterEditView;
        private ICommand m_EditActorCommand;
        private ICommand m_EditMatterCommand;

        private ICommand m_NextStepCommand;
        private string m_NextStepCommandToolTip;

        private ObservableCollection<JCStandardWizardItemModel> m_Steps;

        private FrameworkElement m_DisplayedGeneralInfos;
        private FrameworkElement m_DisplayedStep;

        void SetActor()
        {
        }


        void SetMatter()
        {
        }


        public virtual void SetSteps()
        {
            // The actor step starts selected, so ActualStep is step 1 until another step is
            // chosen.
            this.Steps.Add(new JCStandardWizardItemModel(ESCCRACUIStrings.TxtEntity, c_ActorStepNumber, new RelayCommand(x => ShowActor(), x => CanShowActor())) { IsSelected = true });
            this.Steps.Add(new JCStandardWizardItemModel(BUIStrings.TxtMatter, c_MatterStepNumber, new RelayCommand(x => ShowMatter(), x => CanShowMatter())));
        }

        /// <summary>
        /// Selects only the step whose Number matches. A number with no step, such as 3 with just
        /// the two steps added here, unselects them all. NextStepCommand is reassigned when asked,
        /// or always while the incorporation is not yet created.
        /// </summary>
        public void SelectStep(int Number, bool ChangeNextStep = false)
        {
            foreach (var item in (this.Steps as ObservableCollection<JCStandardWizardItemModel>))
            {
                if (item.Number != Number)
                {
                    item.IsSelected = false;
                }
                else
                {
                    item.IsSelected = true;
                }
            }
            if (ChangeNextStep || !IncoIsCreated)
            {
                AssignNextStepCommand();
            }
        }

        /// <summary>
        /// Step 1 maps to EditActorCommand and step 2 to EditMatterCommand. Any other number
        /// updates only the tooltip and keeps the previous command.
        /// </summary>
        public virtual void AssignNextStepCommand()
        {
            if (this.ActualStep != null)
            {
                this.NextStepCommandToolTip = ActualStep.Name;
                switch (this.ActualStep.Number)
                {
                    case 1:
                        this.NextStepCommand = EditActorCommand;
                        return;
                    case 2:
                        this.NextStepCommand = EditMatterCommand;
                        return;
                    default:
                        return;
                }
            }
        }

        public JCStandardWizardItemModel ActualStep
        {
            get
            {
                foreach (var item in (this.Steps as ObservableCollection<JCStandardWizardItemModel>))
                {
                    if (item.IsSelected)
                    {
                        return item;
                    }
                }
                // Never Null.
                return (this.Steps as ObservableCollection<JCStandardWizardItemModel>)[0];
            }
        }

   
        public virtual void StartIncorporation()
        {
           
        }

     

        public void ShowActor()
        {
            // The old actor model is dropped so that ActorModel is rebuilt from the current
            // m_MoralActor on the next read.
            if (m_ActorModel != null)
            {
                m_ActorModel.Data = null;
                m_ActorModel = null;
            }
            JCMoralActorIncorporationEditControl view = new JCMoralActorIncorporationEditControl();
            view.DataContext = this;
            this.DisplayedStep = view;
            SelectStep(c_ActorStepNumber);
            if (!this.IncoIsCreated)
            {
                State = JCIncorporationState.NotYetSent;
            }
        }

        bool CanShowActor()
        {
            // The actor step is blocked only once the request has left NotYetSent while still
            // having no actor (ActorId 0).
            if ((this.State != JCIncorporationState.NotYetSent) && this.CorpoRequest.ActorId == 0)
            {
                return false;
            }
            return true;
        }

        public void ShowMatter()
        {
            // Discards the previous matter view so that reading MatterEditView below builds a
            // fresh one from m_Matter.
            if (m_MatterEditView != null)
            {
                m_MatterEditView.Model = null;
                m_MatterEditView = null;
            }

            SetMatter();
            this.DisplayedStep = MatterEditView.ControlView;
            SelectStep(c_MatterStepNumber);
            if (m_Matter.IsNew)
            {
                // A new matter starts with no client card on its reference persons.
                MatterEditView.ReferencePersonCollectionView.SetClientCard(null);
            }
        }

        bool CanShowMatter()
        {
            // Moving to the matter is always allowed once the incorporation exists or a later step
            // is current. Otherwise it is blocked while the state is NotYetSent, which ShowActor
            // sets.
            if (this.IncoIsCreated)
            {
                return true;
            }
            if (this.ActualStep.Number > c_ActorStepNumber)
            {
                return true;
            }
            if (this.State == JCIncorporationState.NotYetSent)
            {
                // On ne peut pas aller au matter si l'acteur n'a pas été sauvegardé.
                return false;
            }
            return true;
        }

        public ICommand EditActorCommand
        {
            get
            {
                if (m_EditActorCommand == null)
                {
                    m_EditActorCommand = new RelayCommand(ExecuteEditActorCommand, CanExecuteEditActorCommand);
                }
                return m_EditActorCommand;
            }
        }

        void ExecuteEditActorCommand(object parameter)
        {
            // Saves the actor, then keeps the saved object as m_MoralActor. Only a save that
            // leaves the model clean moves the wizard to the matter step, so a rejected save keeps
            // the user on the actor step.
            ActorModel.SaveCommand.Execute(false);
            m_MoralActor = ActorModel.Data as MoralActor;
            if (!ActorModel.IsDirty)
            {
                SelectStep(c_MatterStepNumber, true);
                ShowMatter();
            }
        }

        bool CanExecuteEditActorCommand(object parameter)
        {
            return (ActualStep.Number == c_ActorStepNumber);
        }

        public ICommand EditMatterCommand
        {
            get
            {
                if (m_EditMatterCommand == null)
                {
                    m_EditMatterCommand = new RelayCommand(ExecuteEditMatterCommand, CanExecuteEditMatterCommand);
                }
                return m_EditMatterCommand;
            }
        }

        void ExecuteEditMatterCommand(object parameter)
        {
            // Saves only when there are changes. The second check then means a clean matter,
            // whether just saved or already clean, starts the incorporation and selects step 3.
            if (this.MatterEditView.Model.IsDirty)
            {
                this.MatterEditView.SaveCommand.Execute(null);
            }
            if (!this.MatterEditView.Model.IsDirty)
            {
                StartIncorporation();
                SelectStep(3, true);
            }
        }

        bool CanExecuteEditMatterCommand(object parameter)
        {
            return (ActualStep.Number == c_MatterStepNumber);
        }

        public ICommand NextStepCommand
        {
            get { return m_NextStepCommand; }
            set { if (m_NextStepCommand != value) { m_NextStepCommand = value; NotifyPropertyChanged("NextStepCommand"); } }
        }

        public string NextStepCommandToolTip
        {
            get { return m_NextStepCommandToolTip; }
            set { if (m_NextStepCommandToolTip != value) { m_NextStepCommandToolTip = value; NotifyPropertyChanged("NextStepCommandToolTip"); } }
        }

        public ObservableCollection<JCStandardWizardItemModel> Steps
        {
            get
            {
                if (m_Steps == null)
                {
                    m_Steps = new ObservableCollection<JCStandardWizardItemModel>();
                }
                return m_Steps;
            }
        }

        public FrameworkElement DisplayedGeneralInfos
        {
            get { return m_DisplayedGeneralInfos; }
            set { if (m_DisplayedGeneralInfos != value) { m_DisplayedGeneralInfos = value; NotifyPropertyChanged("DisplayedGeneralInfos"); } }
        }

        public FrameworkElement DisplayedStep
        {
            get { return m_DisplayedStep; }
            set { if (m_DisplayedStep != value) { m_DisplayedStep = value; NotifyPropertyChanged("DisplayedStep"); } }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The wizard control is the view's main control and binds to this model.
            return new JCWizardControl() { DataContext = this };
        }

        #endregion
    }
}
