/*
 * Each run of the tile's command opens a TEC view covering every TECViewType value and titles it
 * with the tile's name. It also subscribes a weak close handler, which detaches the view's
 * collections and then unsubscribes itself.
 */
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
        /// Menu tile that opens the work in progress (time and expense entries not yet invoiced) of
        /// the given matters, or of all of them, in every view type.
        /// </summary>
        public TECMenuModel(int[] matterIds, Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.TECTitle, context, containerManager)
        {
            m_MatterIds = matterIds;
            Icon = new JCIcon("TimeSheetIcon");
            DoCommand = new RelayCommand((x) =>
            {
                // Enum.GetValues lists every member, so a TECViewType member added later is shown
                // without changing this code.
                TECViewType[] viewTypes = (TECViewType[])System.Enum.GetValues(typeof(TECViewType));
                m_tecView = new JCMainTECView(m_MatterIds, viewTypes, Context, ContainerManager);
                m_tecView.Title = Name;
                WeakEventManager<ContainerModel, System.EventArgs>.AddHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                ContainerManager.SetContent(m_tecView.ControlView);
            });
        }

        /// <summary>
        /// Only the most recently created view is detached, since m_tecView holds just the last
        /// one.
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
