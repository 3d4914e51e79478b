/*
 * Builds the main window from three lazily created parts that share one ContainerModel: the top
 * menu list (dashboard, matters, finance), the bottom list (administration) and the titled
 * container beside them. Every menu model is given the same MenuContainerModel, so selecting any
 * menu fills the one container that GetDefaultControl binds into the window. Show runs the first
 * top item's command before the window opens, so the dashboard's content is already in place when
 * the window appears.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Business.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Start
{
    /// <summary>
    /// The main window: the program's menus of OBVATO.Business.UI (dashboard, matters, finance, administration)
    /// in the side tree, each showing its screens in the container beside it, as the menu windows of
    /// OBVATO.Business.UI (OpeningMainView, ManageMatterView) are built.
    /// </summary>
    public class MainView : JCCoreView, IJCTreeViewMenu
    {
        /// <summary>
        /// Created on first read by the properties below; code should read the properties, not
        /// these fields.
        /// </summary>
        private ObservableCollection<IJCExecutableItem> m_TopTreeViewItems;
        private ObservableCollection<IJCExecutableItem> m_BottomTreeViewItems;
        private ContainerModel m_MenuContainerModel;

        public MainView(Context context) : base(context, new JCContainerManager())
        {
            Title = Singleton<ProductID>.Instance.Name();
        }

        /// <summary>
        /// Opens the main window with the dashboard selected; returns at once.
        /// </summary>
        public void Show()
        {
            // Needs at least one top item; index 0 is the dashboard menu, so reordering the list
            // changes which screen opens first.
            TopTreeViewItems[0].DoCommand.Execute(null);
            JCEmptyWindow window = new JCEmptyWindow { Width = 1200, Height = 800, ShowInTaskbar = true };
            // Non-modal, so Show returns while the window stays open.
            ContainerManager.ShowNonModal(window, Title, ControlView, this);
        }

        public ObservableCollection<IJCExecutableItem> TopTreeViewItems
        {
            get
            {
                if (m_TopTreeViewItems == null)
                {
                    m_TopTreeViewItems = new ObservableCollection<IJCExecutableItem>
                    {
                        new JCDashboardMenuModel(Context, MenuContainerModel),
                        new JCDossierMenuModel(Context, MenuContainerModel),
                        new JCFinanceMenuModel(Context, MenuContainerModel)
                    };
                }
                return m_TopTreeViewItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> BottomTreeViewItems
        {
            get
            {
                if (m_BottomTreeViewItems == null)
                {
                    m_BottomTreeViewItems = new ObservableCollection<IJCExecutableItem> { new JCAdminMenuModel(Context, MenuContainerModel) };
                }
                return m_BottomTreeViewItems;
            }
        }

        public ContainerModel MenuContainerModel
        {
            get
            {
                if (m_MenuContainerModel == null)
                {
                    m_MenuContainerModel = new ContainerModel();
                }
                return m_MenuContainerModel;
            }
            // Set it before the menu lists or the default control are first read, because each of
            // them keeps the instance that was current when it was created.
            set { m_MenuContainerModel = value; }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // LastChildFill makes the container take all the remaining space of the panel.
            DockPanel dockPanel = new DockPanel { LastChildFill = true };
            dockPanel.Children.Add(new JCTitledContainerControl { DataContext = MenuContainerModel });
            // The menu window's DataContext is this view, which provides the top and bottom menu
            // lists through IJCTreeViewMenu.
            return new JCMenuWindowControl { MenuContent = dockPanel, DataContext = this };
        }
    }
}
