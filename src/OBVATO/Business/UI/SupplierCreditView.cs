/*
 * Edit view for a supplier credit, titled as a credit or as a refund depending on its transaction
 * mode. For a new credit, system and tax account configuration is checked before it opens in a
 * modal window. Child views for GL postings and invoiced activities, and the CSR handler, are
 * built lazily. DetachModel drops them and AttachModel raises their change notifications, so
 * bindings rebuild them for the new model. Activity changes mark the model dirty. Saving runs
 * inside a storage transaction, and changing MatterId replaces the model with a fresh credit for
 * the new matter. Toolbars expose template, calculator and save commands.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects.Attributes;
using OBVATO.Core.Storage;
using OBVATO.Business.Model.CommandHandlers;
using System.Windows.Automation;

namespace OBVATO.Business.UI
{
    public class SupplierCreditView : BusinessObjectEditView, IJCToolbarMenu
    {
        OBVATO.Core.UI.Behaviors.ICSRHandler m_CSRHandler;
        GLPostingCollectionView m_PostingCollectionView;
        SupplierCreditActivityCollectionView m_ActivityCollectionView;

        public SupplierCreditView(OBVATO.Business.Model.SupplierCreditModel purchase, Context context = null, OBVATO.Core.UI.JCContainerManager containerManager = null)
            : base(purchase, context, containerManager)
        {
            ModelUniqueTag = "SupplierCreditView";
        }

        /// <summary>
        /// Returns false without opening a window when the configuration checks fail for a new
        /// credit; otherwise it returns the result of ShowModal.
        /// </summary>
        public bool ShowDialog()
        {
            if (Model.IsNew)
            {
                if (!BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.SupplierCredit))
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount, "", (string[])null);
                    return false;
                }

                if (Purchase != null && Purchase.SupplierTaxGroup != null && !Purchase.SupplierTaxGroup.ConfigIsValid())
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemTaxAccount, "", (string[])null);
                    return false;
                }
            }

            // Mode Later gives the credit title; every other mode gives the refund title.
            Title = Purchase.TransMode == SubLedgerTransactionMode.Later ? BUIStrings.SupplierCredit : BUIStrings.SupplierCreditRefund;
            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<OBVATO.Core.UI.JCCoreResource>.Instance.Dictionary["FournisseurIcon"] as Style
            };

            // Allows the container to close the window, which ExecuteSaveCommand relies on when
            // asked to close after saving.
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new SupplierCreditControl();
            control.DataContext = this;
            return control;
        }

        public OBVATO.Business.Model.SupplierCreditModel Purchase { get { return Model as OBVATO.Business.Model.SupplierCreditModel; } }

        public GLPostingCollectionView PostingCollectionView
        {
            get
            {
                // The transaction's tracker is paused while the posting view and its default
                // bureau are set up, and resumed afterwards, so building the view is not recorded
                // as a change to the transaction.
                if (m_PostingCollectionView == null)
                {
                    OBVATO.Core.DataObjects.GLTransaction trans = Purchase.GetTransaction();
                    trans.Tracker.Pause();
                    m_PostingCollectionView = new GLPostingCollectionView(Purchase.Postings, new TransactionModel(trans), false, Context);
                    m_PostingCollectionView.DefaultBurreauId = Purchase.MatterRef.InfoBureauId;
                    trans.Tracker.Resume();
                }

                return m_PostingCollectionView;
            }
        }

        public SupplierCreditActivityCollectionView ActivityCollectionView
        {
            get
            {
                // The handlers subscribed here set the model's dirty flag whenever invoiced
                // activities change, so activity edits enable saving like any other edit.
                if (m_ActivityCollectionView == null)
                {
                    m_ActivityCollectionView = new SupplierCreditActivityCollectionView(Purchase.InvoicedActivities, Purchase.MatterId, Context);
                    m_ActivityCollectionView.PurchaseModel = Purchase;
                    Purchase.InvoicedActivities.CollectionItemModified += InvoicedActivities_CollectionItemModified;
                    Purchase.InvoicedActivities.CollectionChanged += InvoicedActivities_CollectionChanged;
                }

                return m_ActivityCollectionView;
            }
        }

        public OBVATO.Core.UI.Behaviors.ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Built on first read for the credit's current matter; DetachModel clears it
                    // so the next read uses the new model's matter.
                    m_CSRHandler = new CSRHandler(Context, Purchase.MatterRef);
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
        /// Only Add and Remove mark the model dirty; Replace, Move and Reset do not.
        /// </summary>
        void InvoicedActivities_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                Model.Data.Tracker.IsDirty = true;
            }
        }

        void InvoicedActivities_CollectionItemModified(object sender, OBVATO.Utilities.CollectionItemModifiedEventArgs e)
        {
            Model.Data.Tracker.IsDirty = true;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            // Changing the matter discards the current entries and starts a new credit for the new
            // matter. The calculator's division is updated only if the calculator has been opened.
            if (propertyName == "MatterId")
            {
                CreateNewData();
                FocusFirstInputField();

                if (m_calculatorView != null)
                {
                    m_calculatorView.Calculator.SetInitialDivisionFromMatter(Purchase.MatterRef);
                }
            }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // Child views are rebuilt lazily, so raising these names makes bindings read the
            // getters and create views for the attached model.
            NotifyPropertyChanged("PostingCollectionView");
            NotifyPropertyChanged("ActivityCollectionView");
        }

        protected override void DetachModel()
        {
            // Child views are detached from their collections and nulled, and the CSR handler is
            // cleared, so the next access builds them against the next model.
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
        /// A bool parameter requests closing after a successful save. In ValidateOnly mode the
        /// model is only validated, and the window always closes on success. Otherwise Save runs
        /// inside a storage transaction. Any non-OK status shows an error and returns false,
        /// leaving the window open.
        /// </summary>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            if (!ConfirmSaveWarning())
            {
                return false;
            }

            bool closeWindow = false;

            if (parameter != null && parameter is bool)
            {
                closeWindow = (bool)parameter;
            }

            Status status = Status.OK;

            if (ValidateOnly)
            {
                closeWindow = true;

                if (!Model.IsValid())
                {
                    status = Status.Error;
                }
            }
            else
            {
                status = Context.Storage.Transaction(
                    () =>
                    {
                        if (status == Status.OK)
                            status = Model.Save();

                        return status;
                    }, true);
            }

            if (status != Status.OK)
            {
                ShowSaveErrorMsg(status);
                return false;
            }

            if (closeWindow && ContainerManager.CanCloseContainer())
            {
                // Set before closing the container so that closing after a successful save does
                // not raise the dirty-state notification.
                m_SupressDirtyNotification = true;
                ContainerManager.CloseContainer(true);
            }

            return true;
        }


        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    // Built once; holds the apply-template and generate-template buttons.
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["TransactionTemplateButton"] as Style, InitializeTransactionFromTemplateCommand, BUIStrings.InitializeTransactionFromTemplate, null));
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["TransactionImportIntoTemplateButton"] as Style, GenerateTemplateFromTransactionCommand, BUIStrings.GenerateTemplateFromTransaction, null));
                }

                return m_LeftToolbarItems;
            }
        }

        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    // Built once; holds the calculator button and the standard save item.
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator, null));
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                }

                return m_RightToolbarItems;
            }
        }

        #region InitializeTransactionFromTemplate

        OBVATO.Business.Model.SupplierCreditTemplateModel m_TemplateModel;
        ICommand m_InitializeTransactionFromTemplateCommand;

        public ICommand InitializeTransactionFromTemplateCommand
        {
            get
            {
                if (m_InitializeTransactionFromTemplateCommand == null)
                {
                    m_InitializeTransactionFromTemplateCommand = new RelayCommand(x => this.InitializeTransactionFromTemplate());
                }

                return m_InitializeTransactionFromTemplateCommand;
            }
        }

        /// <summary>
        /// Loads financial templates whose Type equals 3 and shows them in a picker that closes on
        /// selection. When a template is chosen, it is wrapped in a template model that is kept in
        /// m_TemplateModel and applied to the current credit; cancelling leaves the credit
        /// unchanged.
        /// </summary>
        private void InitializeTransactionFromTemplate()
        {
            OBVATO.Core.DataObjects.FinancialTemplateCollection templates = new OBVATO.Core.DataObjects.FinancialTemplateCollection(Context);
            templates.Load(new OBVATO.Core.Filter.Criterion(
                OBVATO.Core.DataObjects.LedgerEntity.FinancialTemplate,
                OBVATO.Core.DataObjects.FinancialTemplateAttributes.Type,
                3), 0, 0);

            FinancialTemplateCollectionView view = new FinancialTemplateCollectionView(templates, Context, null, false);
            view.CloseOnSelect = true;
            view.ContainerManager.CanCloseParentWindow = true;

            if (view.ShowDialog())
            {
                FinancialTemplate financialTemplate = view.SelectedItem as OBVATO.Core.DataObjects.FinancialTemplate;
                m_TemplateModel = new OBVATO.Business.Model.SupplierCreditTemplateModel(financialTemplate);
                Purchase.InitializeFromTemplate(m_TemplateModel);
            }
        }

        #endregion

        #region GenerateTemplateFromTransaction

        ICommand m_GenerateTemplateFromTransactionCommand;

        public ICommand GenerateTemplateFromTransactionCommand
        {
            get
            {
                if (m_GenerateTemplateFromTransactionCommand == null)
                {
                    m_GenerateTemplateFromTransactionCommand =
                        new RelayCommand(x => this.DoGenerateTemplateFromTransactionCommand(),
                                       x => this.CanGenerateTemplateFromTransactionCommand());
                }

                return m_GenerateTemplateFromTransactionCommand;
            }
        }

        /// <summary>
        /// The suggested name joins the matter number and description; for example, matter 1024
        /// with description Paper gives "1024 - Paper". Cancelling the input dialog does nothing,
        /// and a failed template save shows the template's error message.
        /// </summary>
        private void DoGenerateTemplateFromTransactionCommand()
        {
            string templateName = string.Format("{0} - {1}", Purchase.MatterRef.Number, Purchase.Description);

            if (JCInputDialog.AskInput(ref templateName, UIStrings.TemplateName, null, null, null, null, CSRHandler))
            {
                SupplierCreditTemplateModel templateModel = SupplierCreditTemplateModel.GenerateTemplate(Purchase, templateName, Context);

                if (templateModel.Save() == Status.OK)
                {
                    JCMsgBox.ShowInfo(OBVATO.Business.Model.ModelStrings.TemplateGeneratedSuccess, "");
                }
                else
                {
                    JCMsgBox.ShowError(templateModel.GetErrorMsg(), "", (string[])null);
                }
            }
        }

        /// <summary>
        /// Only a saved credit can become a template; a null Purchase also disables the command.
        /// </summary>
        private bool CanGenerateTemplateFromTransactionCommand()
        {
            return Purchase != null ? !Purchase.IsNew : false;
        }

        #endregion

        protected override bool ExecuteSaveAndCreateCommand(object parameter)
        {
            // Saves with a null parameter so the window stays open. On success, a fresh credit for
            // the same matter is loaded and focus returns to the first field.
            bool saveResult = ExecuteSaveCommand(null);

            if (saveResult)
            {
                CreateNewData();
                FocusFirstInputField();
            }

            return saveResult;
        }

        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return CanExecuteSaveCommand(parameter);
        }

        protected void CreateNewData()
        {
            // Clearing both trackers keeps the freshly created transaction, and its GL transaction
            // when present, from counting as unsaved changes. The new model keeps the
            // credit-and-payment flag of the one it replaces.
            OBVATO.Core.DataObjects.SupplierTransaction transaction = BTLedgerSupplier.CreateCreditTransaction(Purchase.MatterRef, Purchase.IsCreditAndPayment);
            transaction.Tracker.Clear();

            if (transaction.GLTransactionRef != null)
            {
                transaction.GLTransactionRef.Tracker.Clear();
            }

            Model = new OBVATO.Business.Model.SupplierCreditModel(transaction, Purchase.IsCreditAndPayment);
        }

        private void FocusFirstInputField()
        {
            // Focuses the element named PART_Firstfocus in the control; if no such element exists,
            // nothing happens.
            var firstFocusUIElement = ControlView.GetVisualChildWithName("PART_Firstfocus") as UIElement;
            
            if (firstFocusUIElement != null)
            {
                firstFocusUIElement.Focus();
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

        /// <summary>
        /// Kept between runs so Show can reuse the open calculator and so a matter change can
        /// update its division.
        /// </summary>
        LedgerCalculatorView m_calculatorView;
        void ExecuteCalculatorCommand(object parameter)
        {
            m_calculatorView = LedgerCalculatorView.Show(Purchase.MatterRef, Context, m_calculatorView);
        }

        bool CanExecuteCalculatorCommand(object parameter)
        {
            return true;
        }
        #endregion
    }
}
