/*
 * Opens the user session management view in the shared container from a tile command gated by a
 * required right and an access attribute. Each run detaches the previous view, builds a new one,
 * puts it in the container and starts its asynchronous initialization. A weak close-event handler
 * detaches the current view when the container closes, then unsubscribes itself.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCUserSessionAdminMenuModel : JCTileItemMenuModel
    {
        private const int c_UserSessionRight = -224;
        private const int c_AccessAttribute = 1;

        /// <summary>
        /// Holds the view from the latest command run, which is replaced on each run.
        /// </summary>
        private IndexedUserSessionCollectionView m_View;
        public JCUserSessionAdminMenuModel(Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.UserSessionManagementTitle, context, containerManager)
        {
            Icon = new JCIcon("SessionManagementIcon");
            DoCommand = new NamedRelayCommand(BUIStrings.UserSessionManagementTitle, x =>
            {
                if (m_View != null)
                {
                    m_View.DetachCollection();
                }
                m_View = new IndexedUserSessionCollectionView(Context, ContainerManager);
                m_View.Title = BUIStrings.UserSessionManagementTitle;
                // Removing before adding keeps repeated runs from stacking registrations, and the
                // weak manager keeps the container model from holding this menu model alive.
                WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosed), ContainerModel_OnContainerClosed);
                WeakEventManager<ContainerModel, EventArgs>.AddHandler(ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosed), ContainerModel_OnContainerClosed);
                ContainerManager.SetContent(m_View.ControlView);

                // Data loading starts only after the view is already the container's content.
                m_View.InitializeAsync();
            }, requiredRight: c_UserSessionRight, accessAttribute: c_AccessAttribute);
        }

        /// <summary>
        /// Removing itself here means the next command run must register the handler again, which
        /// it does.
        /// </summary>
        private void ContainerModel_OnContainerClosed(object sender, EventArgs e)
        {
            if (m_View != null)
            {
                m_View.DetachCollection();
            }
            WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosed), ContainerModel_OnContainerClosed);
        }

    }
}
