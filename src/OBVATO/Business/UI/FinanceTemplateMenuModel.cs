/*
 * Adds a tile that opens the financial template management view inside the container. Each run of
 * the tile's command detaches the previous view's collection, loads a fresh template collection,
 * wraps it in a new view titled with the tile name, and shows that view. A weak subscription to
 * the container's close event detaches the collection when the container closes and then removes
 * itself, so the next command run subscribes again.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.Types;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class FinanceTemplateMenuModel : JCTileItemMenuModel
    {
        /// <summary>
        /// Kept so that the next command run or the close handler can detach its collection; a new
        /// view replaces it on every run.
        /// </summary>
        private FinancialTemplateCollectionView m_templatesView;

        public FinanceTemplateMenuModel(Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.FinancialTemplateManagement, context, containerManager)
        {
            Icon = new JCIcon("TransactionTemplateIcon");
            DoCommand = new NamedRelayCommand(BUIStrings.FinancialTemplateManagement, x =>
            {
                if (m_templatesView != null)
                    m_templatesView.DetachCollection();

                FinancialTemplateCollection templates = new FinancialTemplateCollection(Context);
                templates.Load();

                m_templatesView = new FinancialTemplateCollectionView(templates, Context, ContainerManager, false);
                m_templatesView.Title = Name;

                // Removing before adding keeps a single subscription when the command runs
                // repeatedly, and the weak manager keeps the container from holding this menu
                // model alive.
                WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                WeakEventManager<ContainerModel, EventArgs>.AddHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
                ContainerManager.SetContent(m_templatesView.ControlView);
            }, null, -1340, 1);
        }
              
        private void ContainerModel_OnContainerClosed(object sender, EventArgs e)
        {
            if (m_templatesView != null)
                m_templatesView.DetachCollection();

            WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(ContainerManager.ContainerModel, "OnContainerClosed", ContainerModel_OnContainerClosed);
        }
        
    }
}
