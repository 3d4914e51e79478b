using System.Windows;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class TECMenuModel : JCTileItemMenuModel
    {

        JCMainTECView m_tecView;
        private int[] m_MatterIds;

        /// <summary>
        /// Detaches the TEC view, passing false to DetachCollections, then unregisters so the
        /// handler runs only once per subscription.
        /// </summary>
        void ContainerModel_OnContainerClosed(object sender, System.EventArgs e)
        {
            if (this.m_tecView != null)
            {
                this.m_tecView.DetachCollections(false);
            }
            WeakEventManager<ContainerModel, System.EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
        }
    }
}
