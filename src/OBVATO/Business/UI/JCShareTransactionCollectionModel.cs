/*
 * Shows a corporation's share transactions as a sortable, filterable grid and keeps that grid in
 * step with changes reported through DataObjectNotifier. The constructor sets up read-only
 * columns, filters and toolbar buttons, and any edit attempt on a cell opens a transaction dialog
 * instead. AttachCollection records the owning corporation's id and subscribes to the notifier.
 * Each matching change is posted to the UI dispatcher and applied by RefreshCollectionItem, which
 * removes, reloads or adds a row. Adding goes through a creation menu that may be followed by a
 * stock balance dialog, and adding and deleting are blocked in consultation-only mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.GoogleCalendar;
using OBVATO.Core.Incorporation;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Storage;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.DocGenerator;

namespace OBVATO.Business.UI
{
    public class JCShareTransactionCollectionModel : JCBusinessObjectCollectionView<ShareTransaction>
    {
        #region Members.

        /// <summary>
        /// Null means the mode has not yet been computed; the IsModeConsultationOnly getter fills
        /// it on first read.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        /// <summary>
        /// Stays 0 when the parent was not a CorporationInfo at attach time, and then changes from
        /// every corporation are accepted.
        /// </summary>
        private int m_CorporationId;
        private ICommand m_GenerateDocCertificatItemCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// showSaveCancel is only passed on to the base view.
        /// </summary>
        public JCShareTransactionCollectionModel(ShareTransactionCollection collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            ModelUniqueTag = "JCShareTransactionCollectionModel";

            // Every column is read-only, so an edit attempt runs StartEditTransaction, which opens
            // the full transaction dialog rather than editing in place.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionDate, "Date", false, false, new JCDateOptionalTimeConverter()) { IsReadOnly = true, StartEdit = StartEditTransaction, Width = 100, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionOperation, "Operation", true, false, new JCEnumConverter()) { Width = 120, IsReadOnly = true, StartEdit = StartEditTransaction, IsSortable = true, SortConverter = new JCEnumConverter()});
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionTransferor, "DebitAccount.CorpoActorRef.Actor.DisplayName", true, false) { Width = JCCollectionView.s_ActorNameWidth, IsReadOnly = true, StartEdit = StartEditTransaction , IsSortable = true});
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionAssignee, "CreditAccount.CorpoActorRef.Actor.DisplayName", true, false) { Width = JCCollectionView.s_ActorNameWidth, IsReadOnly = true, StartEdit = StartEditTransaction, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryCertificate, "CertificateIssued.Number", false, false) { IsReadOnly = true, StartEdit = StartEditTransaction, IsSortable = true });
            // The "." path binds the whole transaction, so the converter can build the category
            // text from several of its members.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionCategory, ".", false, false, null) { IsReadOnly = true, StartEdit = StartEditTransaction, Converter = new JCShareTransactionToCategoriesConverter(), IsSortable = true, SortConverter = new JCShareTransactionToCategoriesConverter() }) ;
            // IsSortable is false here, so this column is not offered for sorting even though a
            // sort converter is assigned.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionNumberOfShares, ".", false, false, null) { IsReadOnly = true, StartEdit = StartEditTransaction, Converter = new JCShareTransactionToQuantityConverter(), IsSortable = false, SortConverter = new JCShareTransactionToQuantityConverter() });

            // Sets the custom filters.

            InitializeCustomFilters(typeof(ShareTransaction));
            // Always applied; hides transactions whose operation value is negative, as
            // FilterVisibleTransactions shows.
            CustomFilters.Add(new JCPermanentFilter(FilterVisibleTransactions));
            // Property is null, so the converter receives the whole transaction and maps it to the
            // categories it can be filtered by.
            CustomFilters.Add(new JCPropertyFilter { Name = UIStrings.ShareTransactionCategory, Property = null, Converter = new JCShareTransactionToCategoriesArrayConverter() });
            CustomFilters.Add(new JCRangeFilterDate("Date", delegate(object x) { return x.CastTo<ShareTransaction>().Date; }));

            // Sets the specialized toolbar items.
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.EditItemCommand, null));
            // Both buttons are inserted at index 0, so Add, inserted second, ends up before Edit.
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.AddItemCommand, null));

            AddExportToExcelToolbarButton();

            // Permission is checked once, during construction, so the document button reflects the
            // rights held at that moment.
            if(Singleton<PermissionManager>.Instance.HasAccess(-105, 1, Context))
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(JDocGenerateCommand.JDocCommandIcon, GenerateDocCertificatItemCommand, JDUIStrings.SelectProdContentTitle, null));
        }
    
        #endregion


        #region Properties.

        /// <summary>
        /// Passed to every dialog and creation menu that this view opens.
        /// </summary>
        public ICSRHandler CSRHandler { get; set; }

        public override string Name
        {
            get
            {
                return UIStrings.ShareTransactions;
            }
        }

        /// <summary>
        /// Computed once per instance and then cached, so rights that change afterwards are not
        /// seen. It is true when modification is refused or the licence check is not successful.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    m_IsModeConsultationOnly = !LicensingRights.CanModify(-307, Context) || !LicensingRights.IsAllowed("MINBKMAT", false, Context).Successful;
                }

                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }
        #endregion


        #region Event handlers.
        
        /// <summary>
        /// For example, with m_CorporationId 12, a change to a transaction whose CorporationId is 7
        /// is ignored. Changes to other object types are ignored too. The work is posted through
        /// the control's dispatcher so that the collection is changed on the UI thread.
        /// </summary>
        private void DataObjectNotifier_ShareTransactionChanged(object sender, DataObjectChangedEventArgs e)
        {
            bool bCorpoMattch = false;
            if (e.Data is ShareTransaction)
            {
                if (m_CorporationId != 0)
                {
                    bCorpoMattch = (e.Data as ShareTransaction).CorporationId == m_CorporationId;
                }
                else
                {
                    bCorpoMattch = true;
                }
                if (bCorpoMattch)
                {
                    // Id and IsDeleted are read from e.Data when the delegate runs, not when the
                    // event is raised.
                    ControlView.Dispatcher.BeginInvoke(new Action(delegate() { RefreshCollectionItem((e.Data as BusinessObject).Id, (e.Data as BusinessObject).IsDeleted); }));
                }
            }
        }

        /// <summary>
        /// There are three outcomes. A known id is removed when delete is true and otherwise
        /// reloaded. An unknown id is loaded and added. An unknown id with delete set is ignored.
        /// </summary>
        private void RefreshCollectionItem(int id, bool delete)
        {
            if (Collection != null)
            {
                // Linear search over the collection by id.
                ShareTransaction transaction = Collection.OfType<ShareTransaction>().FirstOrDefault(x => x.Id == id);

                if (transaction != null)
                {
                    // Removes or refreshes the item.

                    if (delete)
                    {
                        Collection.Remove(transaction);
                    }
                    else
                    {
                        // The transaction is reloaded from storage first so that RefreshItem
                        // redraws the current values.
                        transaction.Refresh();
                        RefreshItem(transaction);
                    }
                }
                else if (!delete)
                {
                    // Adds the item if it doesn't exist.

                    transaction = new ShareTransaction(id, Context);

                    // If the load does not return Ok, the item is dropped and nothing is added.
                    if (transaction.Load() == OBVATO.Core.DataObjects.Status.Ok)
                    {
                        AddItem(transaction);
                    }
                }
            }            
        }
        #endregion        

        
        #region JCCollectionView Overrides

        public override void AttachCollection()
        {
            base.AttachCollection();

            // Only a CorporationInfo parent narrows notifications. Otherwise m_CorporationId keeps
            // its previous value.
            if (ShareTransactions != null && ShareTransactions.Parent != null && ShareTransactions.Parent is CorporationInfo)
            {
                m_CorporationId = ShareTransactions.Parent.Id;
            }

            // Paired with RemoveHandler in DetachCollection, so a detached view stops receiving
            // updates.
            DataObjectNotifier.AddHandler(DataObjectNotifier_ShareTransactionChanged);
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_ShareTransactionChanged);
        }

        /// <summary>
        /// Always returns null. The menu's DoCommand does the creation, and this method only
        /// follows up with an optional stock balance for the created transaction.
        /// </summary>
        protected override object CreateNewItem(object parameter)
        {

            JCCreateShareTransactionMenu ctx = new JCCreateShareTransactionMenu(ShareTransactions.Parent as CorporationInfo, Context) { CSRHandler = CSRHandler };
            ctx.DoCommand.Execute(null);

            if (ctx.CreatedObject != null)
            {
                AddStockBalanceIfNecessary(ctx.CreatedObject as ShareTransaction);
            }

            return null;        
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Consultation-only mode blocks adding even when the base view would allow it.
            return base.CanExecuteAddItem(parameter) && !IsModeConsultationOnly;
        }
        
        protected override void ExecuteOpenItem(object parameter)
        {
            // A null parameter falls back to the current selection, so toolbar and row invocations
            // share one path.
            parameter = parameter ?? SelectedItem;

            ShareTransaction transaction = parameter as ShareTransaction;

            if (transaction != null)
            {
                new JCShareTransactionModel(transaction, null) { CSRHandler = CSRHandler }.ShowDialog();
            }
        }

        /// <summary>
        /// Deletion needs write mode, a ShareTransaction, and approval from BTShareTransaction for
        /// that id in this context.
        /// </summary>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            if(IsModeConsultationOnly)
            {
                return false;
            }

            parameter = parameter ?? SelectedItem;

            ShareTransaction transaction = parameter as ShareTransaction;

            return transaction != null && BTShareTransaction.CanDeleteTransaction(transaction.Id, Context);
        }

        protected override void ExecuteDeleteItem(object parameter)
        {
            base.ExecuteDeleteItem(parameter);
        }

        protected override void ExecuteDeleteTransaction(MethodInTransaction method, ShareTransaction parameter)
        {
            base.ExecuteDeleteTransaction(method, parameter);
        }

        protected override void ExecuteRemoveItem(object parameter)
        {
            base.ExecuteRemoveItem(parameter);
        }

        /// <summary>
        /// Ignores data that is not a ShareTransaction.
        /// </summary>
        private void StartEditTransaction(object data, JCColumnDefinition columnDefinition)
        {
            ShareTransaction transaction = data as ShareTransaction;

            if (transaction != null)
            {
                new JCShareTransactionModel(transaction, null) { CSRHandler = CSRHandler }.ShowDialog();
            }
        }

        #endregion



        #region Misc

        /// <summary>
        /// Non-transaction data passes the filter. Only a ShareTransaction with a negative
        /// Operation value is hidden.
        /// </summary>
        private bool FilterVisibleTransactions(object data)
        {
            ShareTransaction transaction = data as ShareTransaction;

            if (transaction != null && (int)transaction.Operation < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Emissions, balancings and cancellations are skipped. For any other transaction, if at
        /// least one certificate it touches still has a balance above 0 (for example 40 shares left
        /// on a partly transferred certificate), a prepared balancing transaction is shown. It is
        /// added to the grid only if the dialog returns true.
        /// </summary>
        private void AddStockBalanceIfNecessary(ShareTransaction transaction)
        {
            // Transaction could not be an emission nor a balancing

            if (transaction.IsEmission() || transaction.IsBalancing() || transaction.Operation == ShareOperations.Cancellation)
            {
                return;
            }

            if (transaction.CertificateOperations.FirstOrDefault(x => x.Certificate.Balance > 0) != null)
            {
                JCShareTransactionModel model = new JCShareTransactionModel(CreateStockBalance(transaction), null) { CSRHandler = CSRHandler };
                // Lets the balance dialog close its parent window when it finishes.
                model.ContainerManager.CanCloseParentWindow = true;

                if (model.ShowDialog())
                {
                    AddItem(model.Data);
                }
            }
        }

        private ShareTransaction CreateStockBalance(ShareTransaction transaction)
        {
            // The business layer builds the balancing transaction from the source transaction and
            // the owning corporation.
            return BTShareTransaction.CreateStockBalance(transaction, ShareTransactions.Parent as CorporationInfo, Context);

        }

        /// <summary>
        /// Null when Collection is not a ShareTransactionCollection, and callers above dereference
        /// it without a check.
        /// </summary>
        private ShareTransactionCollection ShareTransactions
        {
            get
            {
                return Collection as ShareTransactionCollection;
            }
        }
        #endregion

        #region Generate doc certificat

        /// <summary>
        /// Created lazily on first access and then reused, so the toolbar button and any binding
        /// share one command instance.
        /// </summary>
        public ICommand GenerateDocCertificatItemCommand
        {
            get
            {
                if (m_GenerateDocCertificatItemCommand == null)
                {
                    m_GenerateDocCertificatItemCommand = new NamedRelayCommand(UIStrings.ToolTipGenerateDocActors, ExecuteGenerateDocCertificatItemCommand, CanExecuteGenerateDocCertificatItemCommand);
                }

                return m_GenerateDocCertificatItemCommand;
            }
        }

        /// <summary>
        /// Only the first selected item is used, and the document is generated with that
        /// transaction's own Context.
        /// </summary>
        private void ExecuteGenerateDocCertificatItemCommand(object parameter)
        {
            try
            {
                var generatedCertificats = SelectedItems.FirstOrDefault() as ShareTransaction;
                if(generatedCertificats != null)
                {
                    JDocGenerateCommand.ExecuteGenerateDoc(generatedCertificats.Context, generatedCertificats);
                }            
            }
            catch { }

        }
        /// <summary>
        /// Enabled for any non-empty selection, even when the first item is not a ShareTransaction,
        /// in which case Execute does nothing.
        /// </summary>
        private bool CanExecuteGenerateDocCertificatItemCommand(object parameter)
        {
            return SelectedItems != null && SelectedItems.Any();
        }
        #endregion

    }


}
