/*
 * Edits one supplier purchase transaction in a modal window. New records are checked for system
 * account and tax setup before the window opens. The posting and invoiced-activity collection
 * views, and the CSR handler, are built on first access and cached. DetachModel drops them and
 * AttachModel notifies bindings so they are rebuilt for the current model. Changing the matter
 * replaces the data with a fresh transaction. Saving runs inside a storage transaction and may
 * then print a supplier payment check. The toolbar commands apply or generate financial templates
 * and open a ledger calculator that persists across calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class SupplierPurchaseView : BusinessObjectEditView, IJCToolbarMenu
    {
        #region Fields

        /// <summary>
        /// Combined with !Model.IsNew in the getter, so this flag only matters while the purchase
        /// is new.
        /// </summary>
        private bool m_MatterIsReadOnly;

        private ICSRHandler m_CSRHandler;
        private GLPostingCollectionView m_PostingCollectionView;
        private SupplierPurchaseActivityCollectionView m_ActivityCollectionView;
        private ICommand m_CheckCommand;
        private ICommand m_CalculatorCommand;
        /// <summary>
        /// Kept so repeated calculator opens pass the previous view back to
        /// LedgerCalculatorView.Show, and so a matter change can reset its division.
        /// </summary>
        private LedgerCalculatorView m_calculatorView;
        private ICommand m_InitializeTransactionFromTemplateCommand;
        private ICommand m_GenerateTemplateFromTransactionCommand;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        /// <summary>
        /// Set only when a template is picked in InitializeTransactionFromTemplate; holds the last
        /// chosen template.
        /// </summary>
        private SupplierPurchaseTemplateModel m_TemplateModel;
        /// <summary>
        /// Starts true; when false it disables the save, cancel, delete and save-and-create
        /// commands, and leaves the save button off the right toolbar if the toolbar is built while
        /// it is false.
        /// </summary>
        private bool m_CanSave = true;

        #endregion

        #region Construction

        public SupplierPurchaseView(SupplierPurchaseModel purchase, Context context = null, JCContainerManager containerManager = null)
            : base(purchase, context, containerManager)
        {
            ModelUniqueTag = "SupplierPurchaseView";
        }

        /// <summary>
        /// Returns false without opening any window when a new purchase fails a configuration
        /// check; otherwise returns the result of ContainerManager.ShowModal.
        /// </summary>
        public bool ShowDialog()
        {
            if (Model.IsNew)
            {
                if (!BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.SupplierPurchase))
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount);
                    return false;
                }

                // The tax group check runs only when there is a purchase with a supplier tax
                // group, and only for new records, like the account check above.
                if (Purchase != null && Purchase.SupplierTaxGroup != null && !Purchase.SupplierTaxGroup.ConfigIsValid())
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemTaxAccount);
                    return false;
                }
            }

            // Later mode gets the purchase-only title; any other mode gets the
            // purchase-and-payment title.
            Title = Purchase.TransMode == SubLedgerTransactionMode.Later ? BUIStrings.SupplierPurchase : BUIStrings.SupplierPurchasePayment;

            JCEmptyWindow wnd = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["FournisseurIcon"] as Style };
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(wnd, Title, ControlView, this);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement ctrl = new SupplierPurchaseControl();
            ctrl.DataContext = this;
            return ctrl;
        }

        #endregion // Construction

        #region Properties

        /// <summary>
        /// Raises CanSave change notification only when the value actually changes, so bound
        /// command states refresh only then.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return m_CanSave;
            }

            set
            {
                if (m_CanSave != value)
                {
                    m_CanSave = value;
                    NotifyPropertyChanged("CanSave");
                }
            }
        }

        public SupplierPurchaseModel Purchase
        {
            get
            {
                return Model as SupplierPurchaseModel;
            }
        }

        /// <summary>
        /// Built on first access and cached until DetachModel clears it. Construction and the
        /// default bureau assignment run between Pause and Resume on the tracker of the GL
        /// transaction that the view wraps.
        /// </summary>
        public GLPostingCollectionView PostingCollectionView
        {
            get
            {
                if (m_PostingCollectionView == null)
                {
                    GLTransaction tx = Purchase.GetTransaction();
                    tx.Tracker.Pause();
                    m_PostingCollectionView = new GLPostingCollectionView(Purchase.Postings, new TransactionModel(tx), false, Context);
                    m_PostingCollectionView.DefaultBurreauId = Purchase.MatterRef.InfoBureauId;
                    tx.Tracker.Resume();
                }

                return m_PostingCollectionView;
            }
        }

        /// <summary>
        /// Built on first access. It also subscribes to the invoiced activity collection, so
        /// adding, removing or editing an activity marks the purchase data dirty.
        /// </summary>
        public SupplierPurchaseActivityCollectionView ActivityCollectionView
        {
            get
            {
                if (m_ActivityCollectionView == null)
                {
                    m_ActivityCollectionView = new SupplierPurchaseActivityCollectionView(Purchase.InvoicedActivities, Purchase.MatterId, Context);
                    m_ActivityCollectionView.PurchaseModel = Purchase;
                    Purchase.InvoicedActivities.CollectionItemModified += InvoicedActivities_CollectionItemModified;
                    Purchase.InvoicedActivities.CollectionChanged += InvoicedActivities_CollectionChanged;

                }

                return m_ActivityCollectionView;
            }
        }

        /// <summary>
        /// Only Add and Remove mark the data dirty; Replace, Move and Reset actions leave the dirty
        /// flag as it is.
        /// </summary>
        private void InvoicedActivities_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
            {
                Model.Data.Tracker.IsDirty = true;
            }
        }

        private void InvoicedActivities_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            Model.Data.Tracker.IsDirty = true;
        }


        /// <summary>
        /// True for any saved record regardless of the flag. Notification fires only when the flag
        /// changes, not when IsNew changes.
        /// </summary>
        public bool MatterIsReadOnly
        {
            get { return m_MatterIsReadOnly || !Model.IsNew; }
            set
            {
                if (m_MatterIsReadOnly != value)
                {
                    m_MatterIsReadOnly = value;
                    NotifyPropertyChanged("MatterIsReadOnly");
                }
            }
        }
        
        /// <summary>
        /// Created lazily for the current purchase's matter; DetachModel clears it, so the next
        /// access after a model swap builds one for the new matter.
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new ValriRio.CSRHandler(Context, Purchase.MatterRef);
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

        /// <summary>
        /// When set, it is called instead of CreateNewData after the matter changes.
        /// </summary>
        public Action OverrideCreateNewData { get; set; }
        #endregion

        #region Event methods

        /// <summary>
        /// The base handling runs first. On a MatterId change the data is rebuilt, focus returns to
        /// the first field, and an open calculator takes its initial division from the purchase's
        /// matter. That purchase is the rebuilt one when CreateNewData ran.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName); //on veut laisser BusinessObjectOneView se comporter pourles autres cas
            if (propertyName == "MatterId")
            {
                if (OverrideCreateNewData != null)
                {
                    OverrideCreateNewData();
                }
                else
                {
                    CreateNewData();
                }
                FocusFirstInputField();

                if (m_calculatorView != null)
                {
                    m_calculatorView.Calculator.SetInitialDivisionFromMatter(Purchase.MatterRef);
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Notifying these two properties makes bindings read them again, which lazily rebuilds the
        /// views against the newly attached model.
        /// </summary>
        protected override void AttachModel()
        {
            base.AttachModel();
            NotifyPropertyChanged("PostingCollectionView");
            NotifyPropertyChanged("ActivityCollectionView");
        }

        /// <summary>
        /// Detaches and drops both cached collection views and the CSR handler, so nothing built
        /// for the old model is reused.
        /// </summary>
        protected override void DetachModel()
        {
            base.DetachModel();
            if (m_PostingCollectionView != null)
            {
                m_PostingCollectionView.DetachCollection();
                m_PostingCollectionView = null;
            }

            if (m_ActivityCollectionView != null)
            {
                m_ActivityCollectionView.DetachCollection();
                m_ActivityCollectionView = null;
            }

            m_CSRHandler = null;
        }

        /// <summary>
        /// Returns false when the warning is declined or the save fails; no close and no check
        /// printing happen then. A bool parameter asks to close the container afterwards.
        /// ValidateOnly validates without writing and always requests a close. Example: parameter
        /// true with CanProduceCheckOnSave and ProduceCheckOnSave both true saves, closes the
        /// container if allowed, then prints the check.
        /// </summary>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            if (!ConfirmSaveWarning())
            {
                return false;
            }

            // Captured before saving, so the decision reflects the flags as they stood when the
            // user saved.
            bool produceCheck = Purchase.CanProduceCheckOnSave && Purchase.ProduceCheckOnSave;
            bool closeContainer = false;

            if (parameter != null && parameter is bool)
            {
                closeContainer = (bool)parameter;
            }

            Status status = Status.Ok;

            if (ValidateOnly)
            {
                closeContainer = true;
                if (!Model.IsValid())
                {
                    status = Status.ErrDatabaseValidation;
                }
            }
            else
            {
                // Model.Save runs inside a storage transaction, and its status becomes the result
                // of the whole operation.
                status = Context.Storage.Transaction(() =>
                {
                    if (status == Status.Ok)
                    {
                        status = Model.Save();
                    }

                    return status;
                }, true);
            }

            if (status != Status.Ok)
            {
                ShowSaveErrorMsg(status);
                return false;
            }

            // The suppress flag is raised before CloseContainer is called, and the close happens
            // only if the container manager allows it.
            if (closeContainer && ContainerManager.CanCloseContainer())
            {
                m_SupressDirtyNotification = true;
                ContainerManager.CloseContainer(true);
            }

            // Printing comes after the container is closed, and only after a successful save.
            if (produceCheck)
            {
                ExecuteCheckCommand(null);
            }

            return true;
        }

        /// <summary>
        /// The save, cancel and delete commands are all blocked while CanSave is false, whatever
        /// the base class allows.
        /// </summary>
        protected override bool CanExecuteSaveCommand(object parameter)
        {
            return CanSave && base.CanExecuteSaveCommand(parameter);
        }

        protected override bool CanExecuteCancelCommand(object parameter)
        {
            return CanSave && base.CanExecuteCancelCommand(parameter);
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            return CanSave && base.CanExecuteDeleteCommand(parameter);
        }

        #endregion

        #region IJCToolbarMenu Implementation

        /// <summary>
        /// Built once with the two template buttons: apply a template, and generate a template from
        /// this transaction.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["TransactionTemplateButton"] as Style, InitializeTransactionFromTemplateCommand, BUIStrings.InitializeTransactionFromTemplate));
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["TransactionImportIntoTemplateButton"] as Style, GenerateTemplateFromTransactionCommand, BUIStrings.GenerateTemplateFromTransaction));
                }
                return m_LeftToolbarItems;
            }
        }

        /// <summary>
        /// Built once; CanSave is read only on first access, so later changes to it do not add or
        /// remove the save button.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator));

                    if (CanSave)
                    {
                        m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                    }
                }
                return m_RightToolbarItems;
            }
        }

        #region Initialize from Template Command

        public ICommand InitializeTransactionFromTemplateCommand
        {
            get
            {
                if (m_InitializeTransactionFromTemplateCommand == null)
                {
                    m_InitializeTransactionFromTemplateCommand = new RelayCommand(x =>
                    {
                        InitializeTransactionFromTemplate();
                    });
                }

                return m_InitializeTransactionFromTemplateCommand;
            }
        }

        /// <summary>
        /// Lists only templates of the supplier purchase type; the dialog closes as soon as one is
        /// selected. Nothing changes if the dialog is cancelled.
        /// </summary>
        private void InitializeTransactionFromTemplate()
        {
            FinancialTemplateCollection templates = new FinancialTemplateCollection(Context);
            templates.Load(new Criterion(LedgerEntity.FinancialTemplate, (Enum)FinancialTemplateAttributes.Type, (int)FinancialTemplateType.SupplierPurchase));

            FinancialTemplateCollectionView view = new FinancialTemplateCollectionView(templates, Context, null, true);
            view.CloseOnSelect = true;
            view.ContainerManager.CanCloseParentWindow = true;
            if (view.ShowDialog())
            {
                FinancialTemplate template = view.SelectedItem as FinancialTemplate;
                m_TemplateModel = new SupplierPurchaseTemplateModel(template);

                // The matter is assigned before InitializeFromTemplate, so any rebuild triggered
                // through OnDataPropertyChanged happens first and the template is applied to the
                // resulting purchase. A matter id of zero keeps the current matter.
                if (m_TemplateModel.MatterId != 0)
                {
                    Purchase.MatterId = m_TemplateModel.MatterId;
                }

                Purchase.InitializeFromTemplate(m_TemplateModel);
            }
        }
        #endregion   // Initialize from Template Command

        #region Generate Template from Transaction Command

        public ICommand GenerateTemplateFromTransactionCommand
        {
            get
            {
                if (m_GenerateTemplateFromTransactionCommand == null)
                {
                    m_GenerateTemplateFromTransactionCommand = new RelayCommand(x =>
                    {
                        DoGenerateTemplateFromTransactionCommand();
                    }
                    , x =>
                    {
                      return CanGenerateTemplateFromTransactionCommand();
                    });
                }

                return m_GenerateTemplateFromTransactionCommand;
            }
        }

        /// <summary>
        /// Proposes "matter number - description" as the name, which the user may edit. Cancelling
        /// the input dialog creates nothing. The save result is reported as info or as the
        /// template's error message.
        /// </summary>
        private void DoGenerateTemplateFromTransactionCommand()
        {
            string name = string.Format("{0} - {1}", Purchase.MatterRef.Number, Purchase.Description);
            if (JCInputDialog.AskInput(ref name, UIStrings.TemplateName, null, null, null, null, CSRHandler))
            {
                SupplierPurchaseTemplateModel templateModel = SupplierPurchaseTemplateModel.GenerateTemplate(Purchase, name, Context);
                if (templateModel.Save() == Status.Ok)
                {
                    JCMsgBox.ShowInfo(ModelStrings.TemplateGeneratedSuccess);
                }
                else
                {
                    JCMsgBox.ShowError(templateModel.GetErrorMsg());
                }
            }
        }

        /// <summary>
        /// Enabled only for purchases already saved.
        /// </summary>
        private bool CanGenerateTemplateFromTransactionCommand()
        {
            return Purchase != null && !Purchase.IsNew;
        }
        #endregion   // Generate Template from Transaction Command

        #endregion // IJCToolbarMenu Implementation

        #region Check Command

        public ICommand CheckCommand
        {
            get
            {
                if (m_CheckCommand == null)
                {
                    m_CheckCommand = new NamedRelayCommand("", ExecuteCheckCommand, CanExecuteCheckCommand);
                }
                return m_CheckCommand;
            }
        }

        /// <summary>
        /// Returns silently when the purchase has no check or when the save fails. Otherwise it
        /// prints using the underlying sub-ledger transaction and the selected bank, then reloads
        /// the model so the view shows the stored state.
        /// </summary>
        private void ExecuteCheckCommand(object parameter)
        {
            var check = Purchase.GetCheck();

            if (check != null)
            {
                // Sauvegarde pour recalculer le compte à payer avérée 
                if (Purchase.Save() != Status.OK)
                {
                    return;
                }

                LedgerHelper.PrintSupplierPaymentCheck(check, Purchase.GetData() as SubLedgerTransaction, Purchase.SelectedBank, Context);
                Model.Load();
            }
        }

        /// <summary>
        /// Allowed for new purchases or saved ones without pending edits.
        /// </summary>
        private bool CanExecuteCheckCommand(object parameter)
        {
            return Model.IsNew || !Model.IsDirty;
        }

        #endregion // Check Command

        #region Save and Create New Command Implementation

        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return CanSave && CanExecuteSaveCommand(parameter);
        }

        /// <summary>
        /// Passes null, so the container stays open unless ValidateOnly is set. A successful save
        /// is followed by a blank purchase for the same matter, with focus on the first field.
        /// </summary>
        protected override bool ExecuteSaveAndCreateCommand(object parameter)
        {
            bool executed = ExecuteSaveCommand(null);

            if (executed)
            {
                CreateNewData();
                FocusFirstInputField();
            }
            return executed;
        }

        /// <summary>
        /// Does nothing when there is no matter. The new transaction keeps the purchase-and-payment
        /// setting of the current one. Its trackers, and those of its GL transaction when present,
        /// are cleared so it starts with no recorded changes. Assigning Model replaces the purchase
        /// being edited.
        /// </summary>
        protected void CreateNewData()
        {
            if (Purchase.MatterRef != null)
            {
                SupplierTransaction tx = BTLedgerSupplier.CreatePurchaseTransaction(Purchase.MatterRef, Purchase.IsPurchaseAndPayment);

                tx.Tracker.Clear();
                if (tx.GLTransactionRef != null)
                {
                    tx.GLTransactionRef.Tracker.Clear();
                }

                Model = new SupplierPurchaseModel(tx, Purchase.IsPurchaseAndPayment);
            }
        }

        /// <summary>
        /// Focuses the element named PART_Firstfocus in the control view; if the control has no
        /// such element, nothing happens.
        /// </summary>
        private void FocusFirstInputField()
        {
            UIElement elem = ControlExtension.GetVisualChildWithName(ControlView, "PART_Firstfocus");
            if (elem != null)
            {
                elem.Focus();
            }
        }
        #endregion // Save and Create New Command Implementation
        
        #region Calculator Command

    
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

        /// <summary>
        /// The previous calculator view is passed in and the returned one is stored, so later calls
        /// and matter changes work with the same instance.
        /// </summary>
        private void ExecuteCalculatorCommand(object parameter)
        {
            m_calculatorView = LedgerCalculatorView.Show(Purchase.MatterRef, Context, m_calculatorView);
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool CanExecuteCalculatorCommand(object parameter)
        {
            return true;
        }
        #endregion
    }
}
