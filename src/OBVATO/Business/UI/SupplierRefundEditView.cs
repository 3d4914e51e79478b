/*
 * Runs the modal editor for a supplier refund. ShowDialog checks the system accounts for new
 * refunds, then shows a SupplierRefundEditControl whose DataContext is this view. The
 * applied-details view, the CSR handler, the commands and the toolbars are each built on first
 * read and kept in a field. DetachModel drops the details view and the handler so they are rebuilt
 * for the next model, while commands and toolbars stay for the view's lifetime. Save-and-create
 * saves with the window kept open, then puts in a new refund on the same matter and focuses the
 * first field.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects.Attributes;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Edit view for a supplier refund applied against outstanding items; saving goes through the
	/// base save after a confirmation.
	/// </summary>
	public class SupplierRefundEditView:BusinessObjectEditView, IJCToolbarMenu
	{
        /// <summary>
        /// Built on first read of AppliedDetails from the current model's details; DetachModel
        /// detaches and clears it so it is not reused with a later model.
        /// </summary>
        ClientAppliedDetailCollectionView m_AppliedDetails;
        OBVATO.Core.UI.Behaviors.ICSRHandler m_CSRHandler;
        ICommand m_ClearCommand;
        ICommand m_AutoApplyCommand;
        public SupplierRefundEditView(OBVATO.Business.Model.SupplierRefundModel payment, OBVATO.Core.DataObjects.Context context = null, OBVATO.Core.UI.JCContainerManager containerManager = null)
            : base(payment, context, containerManager)
        {
            ModelUniqueTag = "SupplierRefundEditView";
        }

        /// <summary>
        /// Only new refunds are checked for configured system accounts; on failure no window is
        /// shown.
        /// </summary>
        public bool ShowDialog()
        {
            if (Model.IsNew)
            {
                // The check uses the refund account set; returning here comes before Title is set,
                // so a failed check leaves the title unchanged.
                if (!BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.SupplierRefund))
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount, "", (string[])null);
                    return false;
                }
            }

            Title = BUIStrings.SupplierRefund;
            // SizeToContent.WidthAndHeight lets the window size itself to the hosted control
            // rather than using a fixed size.
            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["FournisseurIcon"] as Style,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            // Lets the hosted control close the modal window that ShowModal opens.
            ContainerManager.CanCloseParentWindow = true;
            // The result of ShowModal is returned unchanged as the dialog result.
            if (ContainerManager.ShowModal(window, Title, ControlView, this))
            {
                return true;
            }
            return false;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // With this view as DataContext, the control's bindings resolve against its members
            // such as AppliedDetails and the commands.
            FrameworkElement control = new SupplierRefundEditControl();
            control.DataContext = this;
            return control;
        }
        /// <summary>
        /// A matter change here only moves an open calculator's division; the entry is not reset as
        /// it is in the credit view.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            if (propertyName == "MatterId")
            {
                // Updates the calculator only if one was opened through CalculatorCommand; with
                // none open the matter change does nothing here.
                if (m_calculatorView != null)
                    m_calculatorView.Calculator.SetInitialDivisionFromMatter(Payment.MatterRef);
            }
        }

        protected override void AttachModel()
        {
            // Only the base attach runs; AppliedDetails and CSRHandler are recreated when next
            // read after DetachModel cleared them.
            base.AttachModel();
        }
        /// <summary>
        /// Null when Model is not a SupplierRefundModel; members that read Payment.MatterRef or
        /// Payment.CanEditApplied need it to be one.
        /// </summary>
        public OBVATO.Business.Model.SupplierRefundModel Payment { get { return Model as OBVATO.Business.Model.SupplierRefundModel; } }
        public ClientAppliedDetailCollectionView AppliedDetails
        {
            get
            {
                if (m_AppliedDetails == null)
                {
                    // Passes this view's ContainerManager, so the details view uses the same
                    // container as this view.
                    m_AppliedDetails = new ClientAppliedDetailCollectionView(Payment.AppliedDetails, Context, ContainerManager);
                }

                return m_AppliedDetails;
            }
        }

        public OBVATO.Core.UI.Behaviors.ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Built from the matter of whichever model is current at first read; because
                    // DetachModel clears it, a new model gets a handler for its own matter.
                    m_CSRHandler = new CSRHandler(Context, Payment.MatterRef);
                }

                return m_CSRHandler;
            }
            set
            {
                // A reference comparison, so assigning the same handler raises no notification;
                // assigning null makes the next read build a new handler.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        /// <summary>
        /// The warning confirmation must come first; declining it aborts the save without touching
        /// the model.
        /// </summary>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            if (!ConfirmSaveWarning())
            {
                return false;
            }

            // The parameter is forwarded unchanged, so the base save decides what it means.
            return base.ExecuteSaveCommand(parameter);
        }

        /// <summary>
        /// Drops the applied-details view and the handler so both are rebuilt against the next
        /// model.
        /// </summary>
        protected override void DetachModel()
        {
            base.DetachModel();
            if (m_AppliedDetails != null)
            {
                m_AppliedDetails.DetachCollection();
                m_AppliedDetails = null;
            }
            m_CSRHandler = null;
        }

        public ICommand ClearCommand
        {
            get
            {
                if (m_ClearCommand == null)
                {
                    m_ClearCommand = new NamedRelayCommand(string.Empty, ExecuteClearCommand, CanExecuteClearCommand, NamedRelayCommand.NamedRelayCommandVisibility.Default, NamedRelayCommand.NamedRelayCommandEnableMode.Default);
                }

                return m_ClearCommand;
            }
        }

        /// <summary>
        /// Zeroes each applied amount, leaving the whole refund unapplied.
        /// </summary>
        void ExecuteClearCommand(object parameter)
        {
            // Reading AppliedDetails here builds the details view first if nothing has read it
            // yet.
            foreach (var detail in AppliedDetails.Details)
            {
                detail.AppliedAmount = 0;
            }
        }

        /// <summary>
        /// Clear and auto-apply share the same rule: both are available only while the model allows
        /// applied amounts to be edited.
        /// </summary>
        bool CanExecuteClearCommand(object parameter)
        {
            return Payment.CanEditApplied;
        }

        public ICommand AutoApplyCommand
        {
            get
            {
                if (m_AutoApplyCommand == null)
                {
                    m_AutoApplyCommand = new NamedRelayCommand(string.Empty, ExecuteAutoApplyCommand, CanExecuteAutoApplyCommand, NamedRelayCommand.NamedRelayCommandVisibility.Default, NamedRelayCommand.NamedRelayCommandEnableMode.Default);
                }

                return m_AutoApplyCommand;
            }
        }

        void ExecuteAutoApplyCommand(object parameter)
        {
            // How the refund is spread across items is decided by the model; this view only
            // forwards the call, gated by CanEditApplied.
            Payment.AutoApply();
        }

        bool CanExecuteAutoApplyCommand(object parameter)
        {
            return Payment.CanEditApplied;
        }

        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        /// <summary>
        /// This view has no left toolbar items, but it returns an empty list rather than null.
        /// </summary>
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

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // The calculator button comes before the save item, and the list is built once
                    // and reused.
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator, null));
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                }

                return m_RightToolbarItems;
            }
        }

        #region CalculatorCommand

        ICommand m_CalculatorCommand;
        public ICommand CalculatorCommand
        {
            get
            {
                if (m_CalculatorCommand == null)
                {
                    m_CalculatorCommand = new NamedRelayCommand(string.Empty, ExecuteCalculatorCommand, CanExecuteCalculatorCommand, NamedRelayCommand.NamedRelayCommandVisibility.Default, NamedRelayCommand.NamedRelayCommandEnableMode.Default);
                }

                return m_CalculatorCommand;
            }
        }

        LedgerCalculatorView m_calculatorView;
        void ExecuteCalculatorCommand(object parameter)
        {
            // The earlier calculator view is passed back in, and the returned one is kept so a
            // matter change can update its division.
            m_calculatorView = LedgerCalculatorView.Show(Payment.MatterRef, Context, m_calculatorView);
        }

        bool CanExecuteCalculatorCommand(object parameter)
        {
            // The calculator is always available, whatever the state of the refund.
            return true;
        }
        #endregion

        /// <summary>
        /// Passes null, which keeps the window open; after a successful save a new refund for the
        /// same matter replaces the model.
        /// </summary>
        protected override bool ExecuteSaveAndCreateCommand(object parameter)
        {
            bool saveResult = ExecuteSaveCommand(null);

            if (saveResult)
            {
                // Runs only after a successful save, so a failed save leaves the current entry in
                // place for correction.
                CreateNewData();
                FocusFirstInputField();
            }

            return saveResult;
        }

        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return CanExecuteSaveCommand(parameter);
        }

        /// <summary>
        /// Unlike the credit view, the new transaction's tracker is not cleared here.
        /// </summary>
        protected void CreateNewData()
        {
            // MatterRef is read from the outgoing model before Model is replaced, which keeps the
            // new refund on the same matter.
            OBVATO.Core.DataObjects.SupplierTransaction transaction = BTLedgerSupplier.CreateRefundTransaction(Payment.MatterRef);
            Model = new OBVATO.Business.Model.SupplierRefundModel(transaction);
        }

        private void FocusFirstInputField()
        {
            // Needs the control to name an element "PART_Firstfocus"; if none has that name, focus
            // stays where it is.
            var firstFocusUIElement = ControlView.GetVisualChildWithName("PART_Firstfocus") as UIElement;

            if (firstFocusUIElement != null)
            {
                firstFocusUIElement.Focus();
            }
        }
    }
}
