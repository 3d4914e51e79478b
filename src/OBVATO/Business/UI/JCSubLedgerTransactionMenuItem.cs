/*
 * Tile that opens the financial summary sub-ledger view for clients and suppliers in the
 * container. Each command run detaches the previous view's collections, builds a fresh view,
 * subscribes weakly to the container close event and shows the view. Closing the container
 * detaches the collections and removes that subscription.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCSubLedgerTransactionMenuItem : JCTileItemMenuModel
    {
        private JCMainSubLedgerTransactionView m_View;

        public JCSubLedgerTransactionMenuItem(Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.FinancialSummaryMenu, context, containerManager)
        {
            Icon = new JCIcon("DollarIcon");
            DoCommand = new NamedRelayCommand(BUIStrings.FinancialSummaryMenu, x =>
            {
                if (m_View != null)
                    m_View.DetachCollections();

                m_View = new JCMainSubLedgerTransactionView(new SubLedgerTransactionViewType[] { SubLedgerTransactionViewType.Clients, SubLedgerTransactionViewType.Suppliers }, Context, ContainerManager, false, true);
                m_View.Title = BUIStrings.FinancialSummaryMenu;

                // Removing first keeps at most one subscription, however many times the tile is
                // used.
                WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                WeakEventManager<ContainerModel, EventArgs>.AddHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                ContainerManager.SetContent(m_View.ControlView);
            }, null, -1342, 1);
        }
        
        private void ContainerModel_OnContainerClosed(object sender, EventArgs e)
        {
            // The handler removes itself, so only a later command run subscribes again.
            if (m_View != null)
                m_View.DetachCollections();

            WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
        }
    }
}
