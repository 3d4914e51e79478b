/*
 * Edits a payment on a sub-ledger. It wraps a PaymentModel, shows its applied details as a nested
 * collection view, and offers clear, auto-apply, calculator, save and save-and-create commands.
 * When the payment's matter changes, the view detaches and reattaches the model. That drops the
 * cached applied-details view and CSR handler, so their getters rebuild them for the new matter,
 * and it resets an open calculator's initial division. The matter stays editable only while the
 * payment is new and the constructor did not lock it. Subclasses prepare the next entry after
 * save-and-create by overriding CreateNewData.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.ValriRio;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class SubledgerTransactionEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        /// <summary>
        /// Built on first access from the payment's applied details and discarded in DetachModel,
        /// so it follows the currently attached model.
        /// </summary>
        private ClientAppliedDetailCollectionView m_AppliedDetails;
        private bool m_MatterIsReadOnly;
        private ICSRHandler m_CSRHandler;

        /// <summary>
        /// Candidate matters for the payment; the constructor never leaves this null.
        /// </summary>
        protected OBVATO.Core.DataObjects.Matter[] m_Matters;

        public SubledgerTransactionEditView(PaymentModel payment, OBVATO.Core.DataObjects.Matter[] matters, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null) :
          base(payment, context, containerManager)
        {
            if (matters != null)
            {
                m_Matters = matters;
            }
            else
            {
                // Without an explicit list, the payment's current matter is the only candidate.
                m_Matters = new OBVATO.Core.DataObjects.Matter[] { payment.MatterRef };
            }

            // Matter is read only should be a display state attribute, always correct.
            MatterIsReadOnly = matterIsReadOnly;
        }

        protected override void AttachModel()
        {
            base.AttachModel();

            // Update display elements when new data properties are loaded
            NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();

            // The nested view is detached from its collection before it is dropped, and the CSR
            // handler is cleared. Both getters then rebuild against the next model.
            if (m_AppliedDetails != null)
            {
                m_AppliedDetails.DetachCollection();
                m_AppliedDetails = null;
            }

            m_CSRHandler = null;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            // If matter has changed then refresh model
            if (string.IsNullOrEmpty(propertyName) || propertyName == "MatterId")
            {
                // Detach current matter item
                DetachModel();

                // Attach new matter associated item
                AttachModel();

                // The calculator exists only after the calculator command has run once. An open
                // calculator is switched to the new matter's initial division.
                if (m_calculatorView != null)
                {
                    m_calculatorView.Calculator.SetInitialDivisionFromMatter(PaymentModel.MatterRef);
                }
            }

            // MatterIsReadOnly is re-raised whenever IsDirty changes, so bindings re-read a getter
            // that also depends on the model's IsNew state.
            if (propertyName == "IsDirty")
            {
                NotifyPropertyChanged("MatterIsReadOnly");
            }
        }

        public PaymentModel PaymentModel { get { return Model as PaymentModel; } }

        public ClientAppliedDetailCollectionView AppliedDetails
        {
            get
            {
                if (m_AppliedDetails == null)
                {
                    // Shares this view's context and container manager with the nested view.
                    m_AppliedDetails = new ClientAppliedDetailCollectionView(PaymentModel.AppliedDetails, Context, ContainerManager);
                }

                return m_AppliedDetails;
            }
            protected set
            {
                if (m_AppliedDetails != value)
                {
                    m_AppliedDetails = value;
                    NotifyPropertyChanged("AppliedDetails");
                }
            }
        }

        public bool MatterIsReadOnly
        {
            // Read-only if the constructor asked for it or once the payment is no longer new. For
            // example, an existing payment with the flag false still reports true, so setting
            // false cannot unlock it.
            get { return m_MatterIsReadOnly || !PaymentModel.IsNew; }
            set
            {
                if (m_MatterIsReadOnly != value)
                {
                    m_MatterIsReadOnly = value;
                    NotifyPropertyChanged("MatterIsReadOnly");
                }
            }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Created for the payment's matter on first access. DetachModel clears it, so
                    // the first access after a matter change builds one for the new matter.
                    m_CSRHandler = new CSRHandler(Context, PaymentModel.MatterRef);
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

        #region Clear Applied Amount From All Details Command
        private ICommand m_ClearCommand;
        public ICommand ClearCommand
        {
            get
            {
                if (m_ClearCommand == null)
                {
                    m_ClearCommand = new NamedRelayCommand("", ExecuteClearCommand, CanExecuteClearCommand);
                }
                return m_ClearCommand;
            }
        }

        private void ExecuteClearCommand(object parameter)
        {
            // Zeroes every applied amount. Reading AppliedDetails builds the nested view if it
            // does not exist yet.
            foreach (var applied in AppliedDetails.Details)
            {
                applied.AppliedAmount = 0;
            }
        }

        private bool CanExecuteClearCommand(object parameter)
        {
            // Clear and auto-apply are both allowed only when the model reports that applied
            // amounts are editable.
            return PaymentModel.CanEditApplied;
        }
        #endregion

        #region Auto apply as much as possible, essentially using FIFO
        private ICommand m_AutoApplyCommand;
        public ICommand AutoApplyCommand
        {
            get
            {
                if (m_AutoApplyCommand == null)
                {
                    m_AutoApplyCommand = new NamedRelayCommand("", ExecuteAutoApplyCommand, CanExecuteAutoApplyCommand);
                }
                return m_AutoApplyCommand;
            }
        }

        private void ExecuteAutoApplyCommand(object parameter)
        {
            // The allocation itself is done entirely by the model.
            PaymentModel.AutoApply();
        }

        private bool CanExecuteAutoApplyCommand(object parameter)
        {
            return PaymentModel.CanEditApplied;
        }
        #endregion

        #region Calculator
        private ICommand m_CalculatorCommand;
        public ICommand CalculatorCommand
        {
            get
            {
                if (m_CalculatorCommand == null)
                {
                    m_CalculatorCommand = new NamedRelayCommand("", ExecuteCalculatorCommand, CanExecuteCalculatorCommand);
                }
                return m_CalculatorCommand;
            }
        }

        LedgerCalculatorView m_calculatorView;
        private void ExecuteCalculatorCommand(object parameter)
        {
            // Show receives the previous calculator view and returns the one to keep, so repeated
            // clicks reuse it. OnDataPropertyChanged later updates this stored reference.
            m_calculatorView = LedgerCalculatorView.Show(PaymentModel.MatterRef, Context, m_calculatorView);
        }

        private bool CanExecuteCalculatorCommand(object parameter)
        {
            return true;
        }
        #endregion
        #region Save
        protected override bool ExecuteSaveCommand(object parameter)
        {
            // A declined save warning returns false before the base save runs.
            if (!ConfirmSaveWarning())
                return false;

            return base.ExecuteSaveCommand(parameter);
        }
        #endregion

        #region Save and create another

        protected override bool ExecuteSaveAndCreateCommand(object parameter)
        {
            // Goes through ExecuteSaveCommand so the save warning still applies. New data is
            // created and focus moved only after a successful save.
            var success = ExecuteSaveCommand(null);
            if (success == true)
            {
                CreateNewData();
                FocusFirstInputField();
            }
            return success;
        }

        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return CanExecuteSaveCommand(parameter);
        }

        /// <summary>
        /// Empty here; subclasses override it to prepare the next entry.
        /// </summary>
        protected virtual void CreateNewData() { }
        #endregion

        #region IJCToolbarMenu Members
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    // The calculator button style comes from the shared resource dictionary. The
                    // toolbar shows the calculator first and the save item second.
                    var bContainer = Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style;
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(bContainer, CalculatorCommand, BUIStrings.Calculator));

                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }
        #endregion

        private void FocusFirstInputField()
        {
            // Focus goes to the first field when the matter is locked, otherwise to the matter
            // selector. Both are found by name among the control's visual children, and nothing
            // happens when no element matches.
            var controlReference = this.ControlView.GetVisualChildWithName(MatterIsReadOnly ? "PART_Firstfocus" : "PART_MatterSelection");
            if (controlReference != null)
            {
                controlReference.Focus();
            }
        }
    }
}
