/*
 * Edits a supplier payment in a modal window, where the user applies the payment to detail lines,
 * auto-applies or clears those amounts, prints a check and opens a ledger calculator. ShowDialog
 * checks the system accounts for a new payment and then shows the control from GetDefaultControl,
 * which uses this view as its data context. The applied-detail view and the CSR handler are built
 * lazily from the current Payment, and DetachModel drops both so they are rebuilt from whatever
 * payment is attached next. A save can go on to print a check, which saves again and reloads the
 * model.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.MetaData;
using System.Collections.ObjectModel;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class SupplierPaymentEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        #region Properties

        /// <summary>
        /// Typed view of the base Model; null when Model is not a SupplierPaymentModel.
        /// </summary>
        public SupplierPaymentModel Payment
        {
            get {return Model as SupplierPaymentModel; } 
        }

        /// <summary>
        /// Built on first read from the current Payment's applied details and cached until
        /// DetachModel clears it, so it stays tied to the payment that existed at that first read.
        /// </summary>
        public ClientAppliedDetailCollectionView AppliedDetails
        {
            get
            {
                if(m_AppliedDetails == null)
                {
                    m_AppliedDetails = new ClientAppliedDetailCollectionView(Payment.AppliedDetails, Context, ContainerManager);
                }
                return m_AppliedDetails;
            }
        }

        /// <summary>
        /// Built on first read for the current Payment.MatterRef; the setter replaces it and raises
        /// a notification only when a different reference is assigned.
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new UI.ValriRio.CSRHandler(Context, new object[] { Payment.MatterRef });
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


        #region Constructor/Initialization

        public SupplierPaymentEditView(SupplierPaymentModel payment, Context context = null, JCContainerManager containerManager = null) : 
            base(payment, context, containerManager)
        {
            ModelUniqueTag = "SupplierPaymentEditView";
        }

        /// <summary>
        /// Returns true only when ShowModal reports true; returns false after showing an error when
        /// a new payment has invalid system accounts, or when the modal returns false.
        /// </summary>
        public bool ShowDialog()
        {
            // Make sure the system accounts are configured properly
            if (Model.IsNew && !BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.SupplierPayment))
            {                
                JCMsgBox.ShowError(Business.Model.ModelStrings.ErrNeedConfigSystemAccount, "");
                return false;
            }

            Title = BUIStrings.SupplierPayment;

            JCEmptyWindow window = new JCEmptyWindow
            {
                JCIconPath = Utilities.Singleton<JCCoreResource>.Instance.Dictionary["FournisseurIcon"] as Style,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            // Set before ShowModal so that it is in effect for the window opened below.
            ContainerManager.CanCloseParentWindow = true;

            if (ContainerManager.ShowModal(window, Title, ControlView, this))
            {
                return true;
            }

            return false;
        }

        #endregion


        #region Overrides BusinessObjectEditView

        /// <summary>
        /// The control binds to this view, not to the payment model directly.
        /// </summary>
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new SupplierPaymentEditControl();
            control.DataContext = this;
            return control;
        }

        /// <summary>
        /// After the base detach, the applied-detail view stops tracking its collection and both
        /// cached fields are cleared, so the next read of AppliedDetails or CSRHandler builds them
        /// for the new Payment and its MatterRef.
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

        protected override void AttachModel()
        {
            base.AttachModel();
        }


        #endregion


        #region BusinessObjects 

        private ClientAppliedDetailCollectionView m_AppliedDetails;

        private ICSRHandler m_CSRHandler;

        #endregion

        /// <summary>
        /// A matter change discards the current payment and starts a fresh one for
        /// Payment.MatterRef, then moves focus to the first field; a calculator that was already
        /// opened is moved to the new matter's division, while one never opened stays null.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            if (propertyName == "MatterId")
            {
                CreateNewData();
                FocusFirstInputField();
                if (m_calculatorView != null)
                {m_calculatorView.Calculator.SetInitialDivisionFromMatter(Payment.MatterRef);}
            }
        }

        #region Commands

        /// <summary>
        /// The warning confirmation runs first, and declining it returns false without saving; a
        /// check is printed only when the base save succeeds.
        /// </summary>
        protected override bool ExecuteSaveCommand(object parameter)
        {   
            if (!ConfirmSaveWarning())
            {
                return false;
            }
                       
            // Read before the base save, so the decision uses the flags as the user left them
            // rather than the state after saving.
            bool bProducingCheck = Payment.CanProduceCheckOnSave && Payment.ProduceCheckOnSave;
            bool bResult = base.ExecuteSaveCommand(parameter);
            if (bResult && bProducingCheck)
            {
                ExecuteCheckCommand(null);
            }

                
            return bResult;          
        }

        #region ClearCommand

        private ICommand m_ClearCommand;

        public ICommand ClearCommand
        {
            get
            {
                if (this.m_ClearCommand == null)
                        this.m_ClearCommand = new NamedRelayCommand("", new Action<object>(this.ExecuteClearCommand), new Predicate<object>(this.CanExecuteClearCommand));
                return this.m_ClearCommand;
            }
        }

        /// <summary>
        /// Sets every applied amount to zero; the payment itself is not otherwise changed.
        /// </summary>
        private void ExecuteClearCommand(object parameter)
        {
            foreach(ClientAppliedDetailCollectionItemModel item in AppliedDetails.Details)
            {
                item.AppliedAmount = 0;
            }
        }

        /// <summary>
        /// Clearing is allowed only while the payment's applied amounts are editable.
        /// </summary>
        private bool CanExecuteClearCommand(object parameter)
        {
            return Payment.CanEditApplied;
        }

        #endregion

        #region AutoApplyCommand

        private ICommand m_AutoApplyCommand;

        public ICommand AutoApplyCommand
        {
            get
            {
                if (this.m_AutoApplyCommand == null)
                        this.m_AutoApplyCommand = new NamedRelayCommand("", new Action<object>(this.ExecuteAutoApplyCommand), new Predicate<object>(this.CanExecuteAutoApplyCommand));
                return this.m_AutoApplyCommand;
            }
        }

        private void ExecuteAutoApplyCommand(object parameter)
        {
            Payment.AutoApply();
        }

        /// <summary>
        /// Uses the same rule as clearing, so both buttons are enabled together.
        /// </summary>
        private bool CanExecuteAutoApplyCommand(object parameter)
        {
            return Payment.CanEditApplied;
        }

        #endregion

        #region CheckCommand

        private ICommand m_CheckCommand;

        public ICommand CheckCommand
        {
            get
            {
                if (this.m_CheckCommand == null)
                        this.m_CheckCommand = new NamedRelayCommand("", new Action<object>(this.ExecuteCheckCommand), new Predicate<object>(this.CanExecuteCheckCommand));
                return this.m_CheckCommand;
            }
        }

        /// <summary>
        /// A null CheckInfo means there is nothing to print. Otherwise the payment is saved again
        /// and printing stops if that save does not return OK; after printing, the model is
        /// reloaded from storage.
        /// </summary>
        private void ExecuteCheckCommand(object parameter)
        {
            CheckInfo info = Payment.GetCheck();
            if (info != null)
            {
                if (Payment.Save() != Status.OK)
                {
                    return;
                }

                LedgerHelper.PrintSupplierPaymentCheck(info, Payment.GetData() as SubLedgerTransaction, Payment.SelectedBank, Context);

                Model.Load();
            }
        }

        /// <summary>
        /// Enabled for a new payment or for a saved payment with no pending edits; an existing
        /// payment with unsaved changes has to be saved first.
        /// </summary>
        private bool CanExecuteCheckCommand(object parameter)
        {
            return Model.IsNew || !Model.IsDirty;
        }

        #endregion

        #endregion

        #region IJCToolbarMenu implementation

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        /// <summary>
        /// No items are ever added here, so the left toolbar stays empty.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (null == m_LeftToolbarItems)
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                return m_LeftToolbarItems;
            }
        }

        /// <summary>
        /// Filled once, on first read, with the calculator button followed by the standard save
        /// item.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (null == m_RightToolbarItems)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Utilities.Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator));
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }

        /// <summary>
        /// On a successful save, a blank payment for the same matter replaces the current one; if
        /// the save fails, the current payment stays open for correction.
        /// </summary>
        protected override bool ExecuteSaveAndCreateCommand(object parameter)
        {
            bool result = ExecuteSaveCommand(null);

            if (result)
            {
                CreateNewData();
                FocusFirstInputField();
            }

            return result;
        }

        /// <summary>
        /// Enabled under the same conditions as a plain save.
        /// </summary>
        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return CanExecuteSaveCommand(parameter);
        }

        /// <summary>
        /// Assigning Model swaps the payment behind the view; the new transaction reuses the
        /// current payment's matter.
        /// </summary>
        protected void CreateNewData()
        {
            SupplierTransaction newPayment = BTLedgerSupplier.CreatePaymentTransaction(Payment.MatterRef);
            Model = new SupplierPaymentModel(newPayment); //Cool way to reset the model
        }

        /// <summary>
        /// Does nothing when the control has no child named PART_Firstfocus.
        /// </summary>
        private void FocusFirstInputField()
        {
            UIElement elementToFocus = ControlView.GetVisualChildWithName("PART_Firstfocus");
            if(elementToFocus != null)
            {
                elementToFocus.Focus();
            }
        }

        #endregion

        #region Calculator BUTTON ANd COMMAND

        private ICommand m_CalculatorCommand;

        public ICommand CalculatorCommand
        {
            get
            {
                if (this.m_CalculatorCommand == null)
                        this.m_CalculatorCommand = new NamedRelayCommand("", new Action<object>(this.ExecuteCalculatorCommand), new Predicate<object>(this.CanExecuteCalculatorCommand));
                return this.m_CalculatorCommand;
            }
        }

        /// <summary>
        /// Kept so that a repeated click passes the existing calculator back to Show, and so that a
        /// matter change can update its division.
        /// </summary>
        LedgerCalculatorView m_calculatorView = null;

        private void ExecuteCalculatorCommand(object parameter)
        {
            m_calculatorView = LedgerCalculatorView.Show(Payment.MatterRef, Context, m_calculatorView);
        }

        /// <summary>
        /// The calculator can always be opened.
        /// </summary>
        private bool CanExecuteCalculatorCommand(object parameter)
        {
            return true;
        }

        #endregion




    }
}
