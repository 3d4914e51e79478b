/*
 * Builds the financial summary tile for sub-ledger transactions. Each run of its command first
 * detaches the collections of any view opened earlier. With no ids or several ids it then opens a
 * combined clients-and-suppliers view. With one id or an empty array it opens a single client or
 * supplier view, chosen by the constructor's supplier flag. The close handler detaches whichever
 * views exist and unsubscribes itself.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCMatterSubLedgerTransactionMenuItem : JCTileItemMenuModel
    {
        JCMainSubLedgerTransactionView m_MainView;
        IndexedSubLedgerTransactionCollectionView m_SpecificView;
        int[] m_MatterIds;
        
        public JCMatterSubLedgerTransactionMenuItem(int[] matterIds, bool isForSupplier, Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.FinancialSummaryMenu, context, containerManager)
        {
            m_MatterIds = matterIds;
            Icon = new JCIcon("DollarIcon");
            DoCommand = new RelayCommand(x =>
            {
                // Running the tile again replaces the previous views, so their collections are
                // detached before new ones are made.
                if (this.m_MainView != null)
                    this.m_MainView.DetachCollections();
                if (this.m_SpecificView != null)
                    this.m_SpecificView.DetachCollection();

                // Example: null or { 3, 8 } open the combined view; { 3 } or an empty array open a
                // single client or supplier view.
                if (m_MatterIds == null || m_MatterIds.Length > 1)
                {
                    this.m_MainView = new JCMainSubLedgerTransactionView(this.m_MatterIds
                                                                        , new SubLedgerTransactionViewType[] { SubLedgerTransactionViewType.Clients, SubLedgerTransactionViewType.Suppliers }
                                                                        , this.Context, this.ContainerManager, false, true);
                    this.m_MainView.Title = BUIStrings.FinancialSummaryMenu;
                    // Removing before adding keeps repeated runs from stacking close handlers on
                    // the container.
                    WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(this.ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                    WeakEventManager<ContainerModel, EventArgs>.AddHandler(this.ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                    this.ContainerManager.SetContent(m_MainView.ControlView);
                }
                else
                {
                    if (isForSupplier)
                    {
                        this.m_SpecificView = new IndexedSubLedgerTransactionSupplierView(null, m_MatterIds, this.Context, this.ContainerManager, false);
                    }
                    else
                    {
                        this.m_SpecificView = new IndexedSubLedgerTransactionClientView(null, m_MatterIds, this.Context, this.ContainerManager, false);
                    }
                    this.m_SpecificView.Title = BUIStrings.FinancialSummaryMenu;
                    WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(this.ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                    WeakEventManager<ContainerModel, EventArgs>.AddHandler(this.ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                    this.ContainerManager.SetContent(m_SpecificView.ControlView);
                    // This view loads its data asynchronously after its control is already in the
                    // container; the combined view gets no such call here.
                    this.m_SpecificView.InitializeAsync();
                }
            });
        }
        /// <summary>
        /// Views of both kinds may have been created across runs, so each one that exists is
        /// detached.
        /// </summary>
        private void ContainerModel_OnContainerClosed(object sender, System.EventArgs e)
        {
            if (this.m_MainView != null)
                this.m_MainView.DetachCollections();
            if (this.m_SpecificView != null)
                this.m_SpecificView.DetachCollection();

            WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
        }
    }


}
