/*
 * Lists one corporation's share transactions in a paged grid. Setting CorpoRef turns the
 * corporation into a preset criterion on its id; the base view pages through the virtualized
 * collection with that criterion and with the filters supplied here. Opening a row either closes a
 * picker container or loads the transaction by id and shows its edit dialog. Adding hands the
 * corporation to the creation menu and runs its command. The CSRHandler set here reaches both the
 * edit model and the menu, and adding needs a corporation and the write right on ShareTransaction.
 */
using System;
using System.Collections;
using System.Windows;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The share transactions of one corporation, read from the indexed data page by page; a
    /// transaction opens in its edit dialog (JCShareTransactionModel), a new one is made through
    /// the share transaction creation menu.
    /// </summary>
    public class JCIndexedShareTransactionCollectionModel : JCIndexedObjectCollectionView<IndexedObject<ShareTransaction>>
    {
        /// <summary>
        /// Backing field for CorpoRef; a null value means no corporation.
        /// </summary>
        private CorporationInfo m_CorpoRef;

        public JCIndexedShareTransactionCollectionModel(CorporationInfo corpo, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(null, context, containerManager, closeOnSelect)
        {
            ModelUniqueTag = "JCIndexedShareTransactionCollectionModel";
            // Going through the property builds PresetCriteria. A null corpo gives a criterion on
            // CorporationId 0, not an unrestricted list.
            CorpoRef = corpo;
        }

        public ICSRHandler CSRHandler { get; set; }

        /// <summary>
        /// The corporation whose transactions are listed; setting it restricts the list to them.
        /// </summary>
        public CorporationInfo CorpoRef
        {
            get { return m_CorpoRef; }
            set
            {
                m_CorpoRef = value;
                // For example, a corporation with Id 12 lists only transactions whose
                // CorporationId is 12, and null lists those with 0.
                PresetCriteria = new Criterion(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.CorporationId, value != null ? value.Id : 0);
            }
        }

        public bool IsModeConsultationOnly
        {
            // Evaluated on each read, against the write action on ShareTransaction.
            get { return !PermissionManager.Instance.CouldHaveAccess(typeof(ShareTransaction), BTFeaturePermission.Actions.Write, Context); }
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedIndexedShareTransactionCollection(context, presetCriteria);
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedShareTransactionFilters(context);
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            int id = GetSelectedId();
            // Rows with an id of 0 or below are ignored.
            if (id <= 0)
                return;
            if (CloseOnSelect)
            {
                // As a picker, the container closes with true and nothing is edited.
                ContainerManager.CloseContainer(true);
                return;
            }
            // Reloads the full transaction by id; when the creator returns null, no dialog is
            // shown.
            ShareTransaction transaction = Singleton<ShareTransactionCreator>.Instance.Create(id, Context);
            if (transaction != null)
                new JCShareTransactionModel(transaction, null) { CSRHandler = CSRHandler }.ShowDialog();
        }

        /// <summary>
        /// The creation menu runs its own dialog; the saved transaction reaches the list through
        /// the change notification.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            // The menu gets CorpoRef, which CanExecuteAddItem keeps non-null whenever the command
            // goes through its CanExecute check.
            JCCreateShareTransactionMenu menu = new JCCreateShareTransactionMenu(CorpoRef, Context) { CSRHandler = CSRHandler };
            menu.DoCommand.Execute(null);
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Adding requires a corporation and write access; either one missing disables the
            // command.
            return CorpoRef != null && !IsModeConsultationOnly;
        }

        protected override void BuildColumnDefinitions()
        {
            // Date is the only column marked AlwaysVisible and is formatted by the optional-time
            // date converter.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionDate, "Data.Date", false, false, new JCDateOptionalTimeConverter()) { Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareTransactionCollectionModel.Date", AlwaysVisible = true });
            // Operation goes through the enum converter and, unlike the other columns, is not
            // sortable.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionOperation, "Data.Operation", true, false, new JCEnumConverter()) { Width = 120, IsReadOnly = true, UniqueTag = "JCIndexedShareTransactionCollectionModel.Operation" });
            // Both actor name columns share the width constant defined on JCCollectionView.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionTransferor, "Data.TransferorName") { Width = JCCollectionView.s_ActorNameWidth, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareTransactionCollectionModel.TransferorName" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionAssignee, "Data.AssigneeName") { Width = JCCollectionView.s_ActorNameWidth, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareTransactionCollectionModel.AssigneeName" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionCategory, "Data.ShareCategoryName") { IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareTransactionCollectionModel.ShareCategoryName" });
            // The share count column binds to CreditedQuantity.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionNumberOfShares, "Data.CreditedQuantity") { IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareTransactionCollectionModel.CreditedQuantity" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtAmount, "Data.TotalAmount") { IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareTransactionCollectionModel.TotalAmount" });
        }
    }
}
