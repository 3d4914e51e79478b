using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Client Invoice view
    /// </summary>
    public class ClientInvoiceAccountingView : BusinessObjectEditView, IJCToolbarMenu
    {
        #region Attributes

        private bool m_MatterIsReadOnly;

        /// <summary>
        /// Created lazily from the invoice's matter on first access.
        /// </summary>
        private ICSRHandler m_CSRHandler;

        private GLPostingCollectionView m_PostingCollectionView;

        private ICommand m_CalculatorCommand;
        /// <summary>
        /// Keeps the most recently opened calculator so a matter change can update its division.
        /// </summary>
        private LedgerCalculatorView m_calculatorView;

        private ICommand m_InitializeTransactionFromTemplateCommand;

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="purchase"></param>
        /// <param name="context"></param>
        /// <param name="containerManager"></param>
        public ClientInvoiceAccountingView(ClientInvoiceAccountingModel purchase, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null)
            : base(purchase, context, containerManager)
        {
            ModelUniqueTag = "ClientInvoiceAccountingView";

            MatterIsReadOnly = matterIsReadOnly;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Shows the window
        /// </summary>
        /// <returns></returns>
        public bool ShowDialog()
        {
            // The system-account and tax-group checks run only for new invoices; existing ones
            // open without them.
            if (this.Model.IsNew)
            {
                // if we are in the 'other criteria' as location - i.e. and not from anybody else, we should control we have the, client and sales tax setting.
                if (!BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.InvoiceAccounting))
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount);
                    return false;
                }

                // A client tax group is optional; only a group that is present but misconfigured
                // blocks the window.
                if (Invoice != null && Invoice.ClientTaxGroup != null && !Invoice.ClientTaxGroup.ConfigIsValid())
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemTaxAccount);
                    return false;
                }
            }

            Title = BUIStrings.InvoiceAccounting;

            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ClientIcon"] as Style };

            // Lets the modal container close its parent window, needed when save-and-close is
            // triggered from within.
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        /// <summary>
        /// Gets or sets the container control
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ClientInvoiceAccountingControl();
            control.DataContext = this;
            return control;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Get the card model
        /// </summary>
        public ClientInvoiceAccountingModel Invoice
        {
            get { return Model as ClientInvoiceAccountingModel; }
        }

        /// <summary>
        /// Gets the posting collection view.
        /// </summary>
        /// <value>
        /// The posting collection view.
        /// </value>
        public GLPostingCollectionView PostingCollectionView
        {
            get
            {
                // The transaction tracker is paused while the posting view is built, so reading
                // the postings does not mark the invoice dirty and prompt a save on close.
                if (m_PostingCollectionView == null)
                {
                    // pause the trasaction tracking to avoid triggering warning save message when getting the posting collection.
                    // the transaction tracking will be restored when closing the window.
                    GLTransaction transaction = Invoice.GetTransaction();
                    transaction.Tracker.Pause();
                    m_PostingCollectionView = new GLPostingCollectionView(Invoice.Postings, new TransactionModel(transaction), false, Context);
                    // Resume must follow the pause even here; if the constructor throws, tracking
                    // stays paused because there is no finally.
                    transaction.Tracker.Resume();
                }
                return m_PostingCollectionView;
            }
        }

        /// <summary>
        /// If the matter is readOnly we have to inform the binding Control
        /// </summary>
        public bool MatterIsReadOnly
        {
            get
            {
                //we use the property because, view model can force property
                return m_MatterIsReadOnly || !Model.IsNew;
            }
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
        /// Manage the csr behavior
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new OBVATO.Business.UI.ValriRio.CSRHandler(Context, Invoice.MatterRef);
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
        #endregion Properties
        
        #region Event handlers
        /// <summary>
        /// Data property changed
        /// </summary>
        /// <param name="propertyName"></param>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            // Picking a matter builds a fresh invoice for that matter, dropping anything typed for
            // the previous one.
            if (propertyName == "MatterId")
            {
                CreateNewData();
                FocusFirstInputField(); // after first save, we need to make sure that focus goes to first input field, not matter selection
                if (m_calculatorView!= null)
                {
                    // An open calculator is kept in step with the newly chosen matter's division.
                    m_calculatorView.Calculator.SetInitialDivisionFromMatter(Invoice.MatterRef);
                }
            }
        }

        #endregion Event handlers

        #region UserControl methods

        /// <summary>
        /// AttachModel
        /// </summary>
        protected override void AttachModel()
        {
            base.AttachModel();
            // The posting view is bound lazily, so the UI is told to re-read it after each model
            // attach.
            NotifyPropertyChanged("PostingCollectionView");
        }
        /// <summary>
        /// DetachModel
        /// </summary>
        protected override void DetachModel()
        {
            base.DetachModel();
            if (m_PostingCollectionView != null)
            {
                m_PostingCollectionView.DetachCollection();
                // Clearing the field makes the next access build a posting view for the new
                // model's transaction.
                m_PostingCollectionView = null;
            }
        }

        /// <summary>
        /// must return true for OK.
        /// </summary>
        /// <returns></returns>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            if (!ConfirmSaveWarning())
            {
                return false;
            }

            // for now just implement if it comes from a save action, but then, in anycase, we have the close command
            // using the save button, will always save and close. (and not edit the Purchase for example).
            bool closeAfterSave = false;
            // A bool parameter true means save and close; null, as passed by save-and-new, keeps
            // the window open.
            if (parameter != null && parameter is bool)
            {
                closeAfterSave = (bool)parameter;
            }

            Status status = Status.NoError;
            // In validate-only mode nothing is stored; a valid model closes the window as a
            // success.
            if (ValidateOnly)
            {
                closeAfterSave = true;
                if (!Model.IsValid())
                {
                    status = Status.WarningInvalidAttribute;
                }
            }
            else
            {
                // Model.Save runs inside a storage transaction so a failure does not leave partial
                // postings.
                status = Context.Storage.Transaction(
                    delegate
                    {
                        status = Model.Save();
                        return status;
                    });
            }

            if (status != Status.NoError)
            {
                ShowSaveErrorMsg(status);
                return false;
            }

            if (closeAfterSave && ContainerManager.CanCloseContainer())
            {
                // Suppresses the dirty prompt that closing would otherwise raise after a
                // successful save.
                m_SupressDirtyNotification = true; // as we manually reset the isdirty
                ContainerManager.CloseContainer(true);
            }

            return true;
        }

        /// <summary>
        /// Left Toolbar Items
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

        /// <summary>
        /// Right Toolbar Items
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator));

                    // The calculator button comes before the shared save item in the right
                    // toolbar.
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }
        /// <summary>
        /// override to add the SaveAndCreate action
        /// </summary>
        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return CanExecuteSaveCommand(parameter);
        }

        /// <summary>
        /// Save and creates new
        /// </summary>
        /// <param name="parameter"></param>
        protected override bool ExecuteSaveAndCreateCommand(object parameter)
        {
            // Passing null prevents the save step from closing the window before the new invoice
            // is created.
            bool result = ExecuteSaveCommand(null);
            if (result)
            {
                // now create current Data is better to conform to standard Save behavior, then CreateNewData
                CreateNewData();
                FocusFirstInputField(); // after first save, we need to make sure that focus goes to first input field, not matter selection
            }

            return result;
        }

        /// <summary>
        /// Force Create new Data (account for matter selected (inherits sublegertransaction matter tax group if no payment entered))
        /// </summary>
        protected void CreateNewData()
        {
            // Without a matter no new data is created and the current model stays in place.
            if (Invoice.MatterRef != null)
            {
                ClientTransaction transaction = new ClientTransaction(Context);
                transaction.MatterRef = Invoice.MatterRef;
                transaction.TransType = SubLedgerTransactionType.InvoiceAccounting;
                transaction.TransMode = SubLedgerTransactionMode.Later;
                // the tracking of the transaction is replaced by the CreateInvoice ModelData so we can detect dirtyness appropriately 
                transaction.Tracker.Clear();

                this.Model = new ClientInvoiceAccountingModel(transaction);
            }
        }

        /// <summary>
        /// Sets the focus to the first writable input field
        /// </summary>
        private void FocusFirstInputField()
        {
            // With the matter locked, focus goes to the first editable field; otherwise to matter
            // selection.
            UIElement firstElement = ControlView.GetVisualChildWithName(MatterIsReadOnly ? "PART_Firstfocus" : "PART_MatterSelection");
            if (firstElement != null)
            {
                firstElement.Focus();
            }
        }
        #endregion UserControl methods

        #region Commands binding

        /// <summary>
        /// Calculator Command
        /// </summary>
        public ICommand CalculatorCommand
        {
            get
            {
                if (m_CalculatorCommand == null)
                {
                    m_CalculatorCommand = new NamedRelayCommand(string.Empty, ExecuteCalculatorCommand, CanExecuteCalculatorCommand);
                }
                return m_CalculatorCommand;
            }
        }
        /// <summary>
        /// Executes the calculator commmand
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteCalculatorCommand(object parameter)
        {
            m_calculatorView = LedgerCalculatorView.Show(Invoice.MatterRef, Context, m_calculatorView);
        }
        /// <summary>
        /// Determines if calculator command can be executed
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteCalculatorCommand(object parameter)
        {
            return true;
        }
        #endregion Commands binding
    }
}
