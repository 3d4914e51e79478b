/*
 * Shows a modal opening-balances window whose tree menu has four sections: receivables, payables,
 * general ledger and in-transit amounts. Each section's page view is built the first time it is
 * asked for and then reused. ShowDialog first checks that the ledger module has a conversion date,
 * then runs the first menu item and opens the window. All menu items share MenuContainerModel, and
 * GetDefaultControl binds the titled container to that same model, with this view as the data
 * context of the menu control.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    public class OpeningMainView : JCCoreView, IJCTreeViewMenu
    {
	    #region membres
        private GLOpeningView m_GLOpeningView;
        private SupplierOpeningView m_SupplierOpeningView;
        private ClientOpeningView m_ClientOpeningView;
        private InTransitOpeningView m_InTransitOpeningView;
        private ObservableCollection<IJCExecutableItem> m_TopTreeViewItems;
        private ObservableCollection<IJCExecutableItem> m_BottomTreeViewItems;
        private ContainerModel m_MenuContainerModel;
	    #endregion

	    #region constructeurs
        /// <summary>
        /// Both arguments default to null and are handed unchanged to the base view.
        /// </summary>
        public OpeningMainView(Context context = null, JCContainerManager containerManager = null)
            :base(context, containerManager)
	    {
	    }
	    #endregion

	    #region methodes
        public bool ShowDialog()
        {
            // If there is no ledger module or no conversion date, the user is told and false is
            // returned before any window or menu item is created.
            LedgerModule oModule = LedgerModule.GetLedgerModule(Context);
            if (oModule == null || !oModule.GetConversionDate().HasValue)
            {
                JCMsgBox.ShowInfo(BUIStrings.UnspecifiedLedgerStartupDate, "");
                return false;
            }
            // The icon lookup uses "as Style", so an entry of another type leaves JCIconPath null
            // instead of throwing.
            JCEmptyWindow oWindow = new JCEmptyWindow
                {
                    JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["DollarIcon"] as Style,
                    Width = 900,
                    Height = 800
                };
            // Reading TopTreeViewItems here builds the four items if needed, so index 0 is the
            // receivables item. Its command runs before the modal is shown.
            if (TopTreeViewItems.Count > 0)
            {
                TopTreeViewItems[0].DoCommand.Execute(null);
            }
            // The result of ShowModal is returned as is, with this view's ControlView as the
            // window content.
            return ContainerManager.ShowModal(oWindow, BUIStrings.OpeningBalances, ControlView, this);
        }
	    #endregion

	    #region GetDefaultView
	 
        /// <summary>
        /// This and the three getters below create their view only once per OpeningMainView. The
        /// ContainerManager is taken from the menuView of the first call, and later calls return
        /// the cached ControlView.
        /// </summary>
        private FrameworkElement GetGLOpeningView(JCStandardMenuView menuView)
        {
            if (m_GLOpeningView == null)
            {
                // The general ledger model wraps the opening balance transaction obtained for the
                // current Context.
                GLOpeningModel oModel = new GLOpeningModel(BTGL.GetOpeningBalanceTransaction(Context));
                m_GLOpeningView = new GLOpeningView(oModel, Context, menuView.ContainerManager);
            }
            return m_GLOpeningView.ControlView;
        }
	    
        private FrameworkElement GetSupplierOpeningView(JCStandardMenuView menuView)
        {
            if (m_SupplierOpeningView == null)
            {
                m_SupplierOpeningView = new SupplierOpeningView(Context, menuView.ContainerManager);
            }
            return m_SupplierOpeningView.ControlView;
        }

        private FrameworkElement GetClientOpeningView(JCStandardMenuView menuView)
        {
            if (m_ClientOpeningView == null)
            {
                m_ClientOpeningView = new ClientOpeningView(Context, menuView.ContainerManager);
            }
            return m_ClientOpeningView.ControlView;
        }

        private FrameworkElement GetInTransitOpeningView(JCStandardMenuView menuView)
        {
            if (m_InTransitOpeningView == null)
            {
                m_InTransitOpeningView = new InTransitOpeningView(Context, menuView.ContainerManager);
            }
            return m_InTransitOpeningView.ControlView;
        }
	    #endregion

	    #region properties
	    #region IJCTreeViewMenu Members

	    /// <summary>
	    /// The order of the Add calls sets the menu order, and ShowDialog relies on index 0. The
	    /// items get the MenuContainerModel instance that exists when this getter is first read.
	    /// </summary>
	    public ObservableCollection<IJCExecutableItem> TopTreeViewItems
	    {
		    get 
		    {
                if (m_TopTreeViewItems == null)
                {
                    m_TopTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                    //items d'encaissement
                    m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.AccountsToReceive, new JCIcon("EncaissementIcon"), Context, MenuContainerModel) { DefaultControlView = GetClientOpeningView });
                    //items de décaissement
                    m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.AccountsToPay, new JCIcon("FournisseurIcon"), Context, MenuContainerModel) { DefaultControlView = GetSupplierOpeningView });
                    //Comptabilite
                    m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.Compatibility, new JCIcon("ComptabiliteIcon"), Context, MenuContainerModel) { DefaultControlView = GetGLOpeningView });
                    //items de revenus
                    m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.TxtOutstandingAmounts, new JCIcon("RecuIcon"), Context, MenuContainerModel) { DefaultControlView = GetInTransitOpeningView });
                }
                return m_TopTreeViewItems;
		    }
	    }

	    /// <summary>
	    /// Nothing is ever added, so this collection is always empty. It is created on first read
	    /// so callers never get null.
	    /// </summary>
	    public ObservableCollection<IJCExecutableItem> BottomTreeViewItems
	    {
		    get 
		    {
                if (m_BottomTreeViewItems == null)
                {
                    m_BottomTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_BottomTreeViewItems;
		    }
	    }
        

        /// <summary>
        /// Created on first read if unset. The setter raises the change notification only when a
        /// different reference is assigned.
        /// </summary>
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
            set
            {
                if (m_MenuContainerModel != value)
                {
                    m_MenuContainerModel = value;
                    this.NotifyPropertyChanged("MenuContainerModel");
                }
            }
        }
        
        /// <summary>
        /// Constant false, so the tree is never reported as retracted.
        /// </summary>
        public bool TreeviewRetracted
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Constant false, so retraction is not offered.
        /// </summary>
        public bool RetractableTreeview
        {
            get
            {
                return false;
            }
        }
	    #endregion
	    #endregion

	    #region GetDefaultControl
	 
	    /// <summary>
	    /// The container is the only and therefore last child, so with LastChildFill it takes all
	    /// the remaining space.
	    /// </summary>
	    protected override FrameworkElement GetDefaultControl()
	    {
            DockPanel dockPanel = new DockPanel() { LastChildFill = true };
            
            JCTitledContainerControl oContainer = new JCTitledContainerControl() { DataContext = MenuContainerModel };
            dockPanel.Children.Add(oContainer);
            DockPanel.SetDock(oContainer, Dock.Bottom);
			// Using this as DataContext lets the menu control bind to the tree item collections
			// and flags above.
			return new JCMenuWindowControl { MenuContent = dockPanel, DataContext = this};
	    }
	 
	    #endregion
    }
}
