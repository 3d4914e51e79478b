/*
 * Opens a client asset list in the shared container when its tile command runs, limited to the
 * given matters when matter ids are supplied. Each run loads the assets, attaches their matters
 * and transactions, wraps them in models and shows a new view, detaching any earlier view first. A
 * weak subscription to the container's close event detaches the current view when the container
 * closes, then removes itself.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class ClientAssetManagementMenuModel : JCTileItemMenuModel
    {
        private const int c_ClientAssetRight = -1331;
        private const int c_AccessAttribute = 1;

        /// <summary>
        /// Null means no matter filter, so the command loads assets without criteria.
        /// </summary>
        private readonly int[] m_MatterIds;

        private ClientAssetCollectionView m_assetsView;
        public ClientAssetManagementMenuModel(int[] matterIds, Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.ClientAssetsTitle, context, containerManager)
        {
            m_MatterIds = matterIds;
            Icon = new JCIcon("ClientAssetsManagementIcon");
            DoCommand = new NamedRelayCommand(BUIStrings.ClientAssetsTitle, x =>
            {
                // Each run replaces m_assetsView, so the view from an earlier run is detached
                // before it is dropped.
                if (m_assetsView != null)
                {
                    m_assetsView.DetachCollection();
                }
                ClientAssetCollection assets = new ClientAssetCollection(Context);
                if (m_MatterIds == null)
                    assets.Load();
                else
                {
                    // Keeps assets whose MatterId equals any id in the array.
                    assets.Load(new Criterion(LedgerEntity.ClientAsset, ClientAssetAttributes.MatterId, m_MatterIds, Criterion.Operators.ANY_EQUAL));
                }

                // Matters and transactions are attached to the loaded assets before the models are
                // built from them below.
                MatterCollection matters = assets.LoadMatters();
                assets.AssignMatters(matters);

                ClientAssetTransactionCollection transactions = assets.LoadTransactions();
                assets.AssignTransactions(transactions);

                m_assetsView = new ClientAssetCollectionView(m_MatterIds, new ObservableCollection<ClientAssetModel>(assets.Select(item => new ClientAssetModel(item))), Context, ContainerManager);
                m_assetsView.Title = Name;
                // Removing before adding keeps repeated runs from stacking registrations, and the
                // weak manager keeps the container model from holding this menu model alive.
                WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosed), ContainerModel_OnContainerClosed);
                WeakEventManager<ContainerModel, EventArgs>.AddHandler(ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosed), ContainerModel_OnContainerClosed);

                ContainerManager.SetContent(m_assetsView.ControlView);
            }, requiredRight: c_ClientAssetRight, accessAttribute: c_AccessAttribute);
        }

        /// <summary>
        /// The handler removes itself after detaching, and the next command run registers it again.
        /// </summary>
        private void ContainerModel_OnContainerClosed(object sender, EventArgs e)
        {
            if (m_assetsView != null)
            {
                m_assetsView.DetachCollection();
            }
            WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosed), ContainerModel_OnContainerClosed);
        }
    }
}
