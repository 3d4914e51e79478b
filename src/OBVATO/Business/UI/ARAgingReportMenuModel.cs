/*
 * Builds a menu tile whose command opens an account aging view for the stored matter ids. The
 * supplier flag chooses between the payable and the receivable set of view types. Each run of the
 * command creates a new view and titles it with the tile's name. It then subscribes a weak handler
 * to the container's close event and places the view's control in the container. On close, that
 * handler detaches the view's collections and unsubscribes itself.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class ARAgingReportMenuModel : JCTileItemMenuModel 
    {
        JCMainAccountAgingView m_mainView;
        int[] m_MatterIds;
        bool m_SupplierOnly;

        /// <summary>
        /// Menu tile that opens the aging of the receivables (or of the payables, supplierOnly) at
        /// today's date, for the given matters or for all of them.
        /// </summary>
        public ARAgingReportMenuModel(bool supplierOnly, int[] matterIds, Context context, JCContainerManager containerManager = null)
            : base(supplierOnly ? OBVATO.Reporting.Resources.JCReportingStrings.APAgingReportModalTitle : OBVATO.Reporting.Resources.JCReportingStrings.ARAgingReportModalTitle, context, containerManager)
        {
            m_SupplierOnly = supplierOnly;
            m_MatterIds = matterIds;
            Icon = new JCIcon("DollarIcon");
            DoCommand = new RelayCommand((x) =>
            {
                // With the supplier flag there are three payable view types (Matters, Suppliers,
                // ERS); without it there are four receivable ones (Matters, Clients, ERD, ERC).
                AccountAgingViewType[] viewTypes = m_SupplierOnly
                    ? new[] { AccountAgingViewType.Matters, AccountAgingViewType.Suppliers, AccountAgingViewType.ERS }
                    : new[] { AccountAgingViewType.Matters, AccountAgingViewType.Clients, AccountAgingViewType.ERD, AccountAgingViewType.ERC };
                m_mainView = new JCMainAccountAgingView(m_MatterIds, m_SupplierOnly, viewTypes, Context, ContainerManager);
                m_mainView.Title = Name;
                // The weak subscription does not let the container's event keep this tile alive,
                // and the close handler removes it again.
                WeakEventManager<ContainerModel, EventArgs>.AddHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                ContainerManager.SetContent(m_mainView.ControlView);
            });
        }

        void ContainerModel_OnContainerClosed(object sender, System.EventArgs e)
        {
            if (this.m_mainView != null)
            {
                this.m_mainView.DetachCollections();
            }
            WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
        }
        
   }
}
