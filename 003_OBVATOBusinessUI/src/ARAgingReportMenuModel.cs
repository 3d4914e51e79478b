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
        /// Detaches the aging view's collections and unregisters itself, so a closed container does
        /// not keep this handler alive.
        /// </summary>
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
