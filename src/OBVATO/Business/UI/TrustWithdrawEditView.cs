/*
 * Edits a trust withdrawal in a modal 800 by 600 window. Detail lines, one per matter, are added
 * through a matter search and kept in a collection view whose change events keep the withdrawal's
 * comment and editable state in step. Saving first asks for confirmation and can then print a
 * receipt and a cheque. Each is printed only when both its availability flag and the user's choice
 * were set before the save. The details view and the CSR handler are built lazily from the current
 * model and dropped in DetachModel, so the next model gets fresh ones.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class TrustWithdrawEditView : BusinessObjectEditView
    {
        #region MEMBERS

        /// <summary>
        /// Compared with the MatterTypeSystemId of a selected matter's parent in
        /// ExecuteAddItemCommand. When they match, the parent replaces the selected matter.
        /// </summary>
        private const int GeneralInvoiceMatterTypeSystemId = 20;

        TrustWithdrawDetailsCollectionView m_DetailsCollectionView;
        ICSRHandler m_CSRHandler;

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        ICommand m_AddItemCommand;
        ICommand m_ReceiptCommand;   
        ICommand m_CheckCommand;
        ICommand m_SearchToCommand;

        /// <summary>
        /// Nullable flag read by IsModeConsultationOnly, which treats null as false.
        /// </summary>
        bool? m_IsModeConsultationOnly = false;

        #endregion

        #region CTORS

        public TrustWithdrawEditView(TrustWithdrawModel withdraw, Context context = null, JCContainerManager containerManager = null)
            : base(withdraw, context, containerManager)
        {

        }

        #endregion

        #region PUBLIC

        public TrustWithdrawDetailsCollectionView DetailsCollectionView
        {
            get
            {
                if (m_DetailsCollectionView == null)
                {
                    // CanRemove copies CanEditHeader once, when the view is created. It changes
                    // again only when the view is rebuilt after a model change.
                    m_DetailsCollectionView = new TrustWithdrawDetailsCollectionView(Withdraw.Details, Context, null);
                    m_DetailsCollectionView.CanRemove = Withdraw.CanEditHeader;
                    m_DetailsCollectionView.CollectionPropertyChanged += m_DetailsCollectionView_CollectionPropertyChanged;
                    m_DetailsCollectionView.CollectionChanged += m_DetailsCollectionView_CollectionChanged;
                    m_DetailsCollectionView.CollectionItemModified += m_DetailsCollectionView_CollectionItemModified;
                }
                return m_DetailsCollectionView;
            }            
        }

        /// <summary>
        /// A matter change syncs the withdrawal comment and resets that line's comment to its
        /// default. A fee or settlement amount change only syncs the withdrawal comment, and any
        /// other property is ignored.
        /// </summary>
        private void m_DetailsCollectionView_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            if (e.PropertyName == "MatterId")
            {
                UpdateComments(e.ModifiedItem as TrustWithdrawDetailItemModel);
                return;
            }

            if (Withdraw != null)
            {
                if (e.PropertyName == "FeeAmount" || e.PropertyName == "SettlementAmount")
                {
                    Withdraw.SyncComment();
                }
            }
        }

        /// <summary>
        /// Adding or removing lines syncs the withdrawal comment.
        /// </summary>
        void m_DetailsCollectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Withdraw != null)
            {
                Withdraw.SyncComment();
            }
        }

        void m_DetailsCollectionView_CollectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every collection-level property change is forwarded to the withdrawal's
            // UpdateCanEditSelectedToWhenRemoveDetails.
            Withdraw.UpdateCanEditSelectedToWhenRemoveDetails();
        }

        private void UpdateComments(TrustWithdrawDetailItemModel updatedDetail)
        {
            if (Withdraw != null)
            {
                Withdraw.SyncComment();
            }   

            // The withdrawal comment is synced before the line's own comment is reset. A null line
            // gets only the sync.
            if (updatedDetail != null)
                updatedDetail.Comments = updatedDetail.GetDefaultComment();         
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Created from the withdrawal's Matter on first read. DetachModel clears it,
                    // so a later model gets a handler built for its own matter.
                    m_CSRHandler = new OBVATO.Business.UI.ValriRio.CSRHandler(Context, Withdraw.Matter);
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

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.Width = 800;
            window.Height = 600;
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(window, FinanceStrings.TrustWithdrawModalTitle, ControlView, this);
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            // If the user declines the warning, this returns false without saving or printing.
            if (!ConfirmSaveWarning()) return false;

            // Both print choices are captured before the base save, so the decision uses the model
            // as the user saved it rather than its state afterwards. The receipt prints before the
            // cheque, and neither prints if the save fails.
            bool printReceipt = Withdraw.CanProduceReceiptOnSave && Withdraw.Receipt.ProduceReceiptOnSave;
            bool printCheck = Withdraw.CanProduceCheckOnSave && Withdraw.ProduceCheckOnSave;

            bool isSaved = base.ExecuteSaveCommand(parameter);

            if (isSaved && printReceipt)
            {
                ExecuteReceiptCommand(null);
            }

            if (isSaved && printCheck)
            {
                ExecuteCheckCommand(null);
            }

            return isSaved;
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                return m_IsModeConsultationOnly ?? false; 
            }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // The details view is not rebuilt here. The notification makes bindings read
            // DetailsCollectionView again, which creates the view for the new model once
            // DetachModel has cleared it.
            NotifyPropertyChanged("DetailsCollectionView");  
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            m_DetailsCollectionView = null;            
            m_CSRHandler = null;
        }


        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement content = new TrustWithdrawEditControl();
            content.DataContext = this;
            return content;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
        }

        #endregion

        #region PROTECTED

        protected TrustWithdrawModel Withdraw
        {
            get { return Model as TrustWithdrawModel; }
        }

        #endregion

        #region IJCToolbarMenu Members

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
                    
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }

        #endregion

        #region COMMANDS

        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new NamedRelayCommand(UIStrings.AddItemCommand, ExecuteAddItemCommand, CanExecuteAddItemCommand);
                }
                return m_AddItemCommand;
            }
        }

        private void ExecuteAddItemCommand(object parameter)
        {
            Criteria criteria = new Criteria();
            // Matters already on the withdrawal are excluded from the search by a not-equal
            // criterion over their ids. With no lines yet, there is nothing to exclude.
            if (Withdraw.Details.Count > 0)
            {
                criteria.Add(new OBVATO.Core.Filter.Criterion(IndexedDataEntity.Matter, StandardAttributes.NONE,
                                          Withdraw.Details.Select(x=>x.MatterId).ToArray(),
                                          Criterion.Operators.OP_EQUAL_NOT), Criteria.LogicalOperartors.And);
            }
            BTClassification.GetClassificationDef(null, ClassificationSystemIds.MatterTypes);
            int nSupplierId = BTMatter.GetSupplierTypeId(Context);
            // A supplier type id of 0 adds no type restriction to the search.
            if (nSupplierId != 0)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, nSupplierId, Criterion.Operators.OP_EQUAL));
            }


            Matter matter = MatterHelper.SelectMatter(Context, criteria, true);
            if (matter != null)
            {
                // A child of a general invoice matter is swapped for its parent after a warning,
                // so the line is recorded against the parent.
                if (matter.Parent != null && matter.Parent.MatterTypeSystemId == GeneralInvoiceMatterTypeSystemId)
                {
                    JCMsgBox.ShowWarning(ModelStrings.CantDoInvoiceInGeneralInvoiceChildrenMatter);
                    matter = matter.Parent;
                }

                // This check comes after the swap because the parent may already have a line, even
                // though the search excluded only the child's own id.
                if (!Withdraw.Details.Any(x => x.MatterId == matter.Id))
                {
                    TrustWithdrawDetailItemModel detail = Withdraw.AddDetail(matter);
                    // When AddDetail returns null, an information message is shown and neither the
                    // withdrawal comment nor any line comment changes.
                    if(detail == null)
                    {
                        JCMsgBox.ShowInfo("Aucun montant en fidéicommis n'est disponible pour ce dossier"); 
                        return;
                    }
                    Withdraw.SyncComment();
                    detail.Comments = detail.GetDefaultComment();
                }
            }
        }

        private bool CanExecuteAddItemCommand(object parameter)
        {
            // Lines can be added only while the header is editable and SelectedTo equals
            // ToOfficeId. Choosing an actor with another id through SearchToCommand therefore
            // disables this command.
            return Withdraw.CanEditHeader
                && Withdraw.SelectedTo == Withdraw.ToOfficeId;
        }

        public ICommand ReceiptCommand
        {
            get
            {
                if (m_ReceiptCommand == null)
                {
                    m_ReceiptCommand = new NamedRelayCommand("Imprimer le reçu", ExecuteReceiptCommand, CanExecuteReceiptCommand);
                }
                return m_ReceiptCommand;
            }
        }

        private void ExecuteReceiptCommand(object parameter)
        {
            var receiptModel = Withdraw.Receipt;

            var receiptModal = new ReceiptEditView(receiptModel, Context, null);
            // An editable receipt opens its edit dialog; otherwise the receipt report is shown
            // directly. In both cases the withdrawal is reloaded afterwards.
            if (receiptModel.CanEdit)
                receiptModal.ShowDialog();
            else
                receiptModal.ShowReport();

            this.Model.Load();
        }

        private bool CanExecuteReceiptCommand(object parameter)
        {
            // The receipt prints only for a saved withdrawal that has no unsaved edits.
            return !this.Model.IsNew && !this.Model.IsDirty;
        }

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

        private void ExecuteCheckCommand(object parameter)
        {
            CheckInfo checkInfo = Withdraw.Check;

            // Nothing happens when there is no Check information. Without a cheque number, the
            // cheque is first created through CheckEditView from the withdrawal's transaction.
            // Cancelling that dialog returns at once. After a confirmed dialog the model is
            // reloaded, and printing continues only if PrintChecked is set.
            if (checkInfo != null)
            {
                CheckTrustPrintReport checkReport;
                if (String.IsNullOrEmpty(checkInfo.Number))
                {
                    // if no cheque has been created, see if we can create the transaction
                    SubLedgerTransaction t = Withdraw.GetTransaction();
                    CheckModel check = new CheckModel(t, t.MetaDataCollection.GetMetaData<CheckInfo>(), Context);
                    CheckEditView ctrl = new CheckEditView(check);
                    if (!ctrl.ShowDialog())
                        return;
                    this.Model.Load();

                    if (!check.PrintChecked)
                        return;                  
                }

                checkReport = new CheckTrustPrintReport(Context, Withdraw.Id);
                GLAccount trustAccount = Singleton<GLAccountCreator>.Instance.Create(Withdraw.SelectedTrustAccount, Context);

                // The report uses the trust account's cheque print definition when one exists. It
                // also uses a custom template file when that definition names a trust report
                // template, with the path made of the server report model folder, a backslash and
                // the template file name.
                if (trustAccount != null && trustAccount.CheckPrintTemplate != null
                    && trustAccount.CheckPrintTemplate.Definition != null)
                {
                    CheckPrintModelDef checkPrintModelDef = trustAccount.CheckPrintTemplate.Definition as CheckPrintModelDef;
                    checkReport.CheckPrintModelDef = checkPrintModelDef;

                    if (checkPrintModelDef != null)
                    {
                        if (checkPrintModelDef.TrustReportTemplateId != null && checkPrintModelDef.TrustReportTemplateId.HasValue)
                        {
                            ReportTemplate reportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(checkPrintModelDef.TrustReportTemplateId.Value, Context);
                            if (reportTemplate != null)
                            {
                                checkReport.TemplateFileName = OBVATO.Core.Utils.JCPathHelper.GetJcSrvPathFromContext(Context, OBVATO.Core.Utils.JCPathHelper.c_ReportModele) + "\\" + reportTemplate.Filename;
                            }
                        }
                    }
                }

                JCReportingHelper.Show(checkReport);
            }
        }

        private bool CanExecuteCheckCommand(object parameter)
        {
            // Enabled for a new withdrawal, or for a saved one without pending edits.
            return this.Model.IsNew || !this.Model.IsDirty;
        }

        public ICommand SearchToCommand
        {
            get
            {
                if (m_SearchToCommand == null)
                {
                    m_SearchToCommand = new NamedRelayCommand("Autre", ExecuteSearchToCommand, CanExecuteSearchToCommand);
                }
                return m_SearchToCommand;
            }
        }

        private void ExecuteSearchToCommand(object parameter)
        {
            Actor actor = ActorHelper.SelectActor(Context, ActorMenuType.All, null, null);
            if (actor != null)
            {
                // Registers the chosen actor's name under the TxtOther label, then selects that
                // actor as recipient. Cancelling the selection changes nothing.
                Withdraw.AddToActorName(actor, CoreStrings.TxtOther);
                Withdraw.SelectedTo = actor.Id;
            }

        }

        private bool CanExecuteSearchToCommand(object parameter)
        {
            // Choosing another recipient is never disabled, even when the header cannot be edited.
            return true;
        }

        #endregion

    }
}
