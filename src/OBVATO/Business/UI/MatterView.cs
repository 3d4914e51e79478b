/*
 * Builds and shows one window per matter, with a tree-view menu split into a top list and a bottom
 * list. ShowDialog looks up an existing window in the current context under a key built from the
 * matter id, then either brings that window to the front or creates a new one. For a new window it
 * binds the icon and title to this view, selects the first top menu item and listens for matter
 * property changes. Menu entries are added lazily and only where PermissionManager grants access;
 * their content views are built on first use and cached. When the window closes, the cached views
 * are detached, the menus are cleared and the registry entry is removed, so the next ShowDialog
 * starts fresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using OBVATO.Business.Model;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
    public class MatterView : JCCoreView, IJCTreeViewMenu
    {
        /// <summary>
        /// Created lazily by the CSRHandler getter from the current Context and the underlying
        /// matter.
        /// </summary>
        protected ICSRHandler m_CSRHandler;

        /// <summary>
        /// Created on first read of TopTreeViewItems, which also runs SetTreeViewItems to fill both
        /// this list and the bottom one.
        /// </summary>
        private ObservableCollection<IJCExecutableItem> m_TopTreeViewItems;
        private ObservableCollection<IJCExecutableItem> m_BottomTreeViewItems;

        private ContainerModel m_MenuContainerModel;
        /// <summary>
        /// Backs TreeviewRetracted, which ToggleTreeview flips.
        /// </summary>
        private bool m_TreeviewRetracted;

        /// <summary>
        /// These four sub-views are built the first time their menu entry asks for content, then
        /// reused. The first three are detached and set to null in OnWindowClosed.
        /// </summary>
        private JaltetroDocumentCollectionView m_matterDocumentsCollectionModel;
        private ActivityReportView m_matterActivityReportView;
        private JCMatterActorCollectionModel m_matterActorCollectionModel;
        private JCMatterFinanceMenuModel m_matterFinanceModel;

        protected MatterModel m_Matter;
        
        /// <summary>
        /// matter must not be null, because matter.Context is read while calling the base
        /// constructor.
        /// </summary>
        public MatterView(MatterModel matter, JCContainerManager ContainerManager = null) : base(matter.Context, ContainerManager)
        {
            this.ModelUniqueTag = "MatterView";
            m_Matter = matter;
        }

        /// <summary>
        /// Returns true when a new window was created and shown through ShowNonModal. Returns false
        /// when an open window for the same matter was restored and activated instead.
        /// </summary>
        public bool ShowDialog()
        {
            // The key is empty for a null matter or an unsaved one (Id 0). Such windows are never
            // stored in the context, so each call opens a new one.
            string stringId = GetExistingMatterWindowStringId();
            JCCoreWindow win = null;

            if (!string.IsNullOrEmpty(stringId))
            {
                win = Singleton<Contexts>.Instance.CurrentContext[stringId] as JCCoreWindow;
            }

            if (win == null)
            {
                win = new JCMatterWindow();

                // Both bindings use this view as their source. OnDataPropertyChanged raises
                // MatterWindowIcon and MatterWindowTitle, so the window updates when the matter
                // changes.
                Binding iconBinding = new Binding();
                iconBinding.Source = this;
                iconBinding.Path = new PropertyPath("MatterWindowIcon");
                iconBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                
                BindingOperations.SetBinding(win, JCCoreWindow.JCIconPathProperty, iconBinding);

                Binding titleBinding = new Binding();
                titleBinding.Source = this;
                titleBinding.Path = new PropertyPath("MatterWindowTitle");
                titleBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                BindingOperations.SetBinding(win, JCCoreWindow.TitleProperty, titleBinding);

                if (!string.IsNullOrEmpty(stringId))
                {
                    Singleton<Contexts>.Instance.CurrentContext[stringId] = win;
                }

                // Reading TopTreeViewItems here builds the whole menu. Running the first item's
                // command selects its content before the window is shown.
                if (TopTreeViewItems.Count > 0)
                {
                    TopTreeViewItems[0].DoCommand.Execute(null);
                }

                if (m_Matter != null)
                {
                    // Removed again in OnWindowClosed. Without that removal, the matter would keep
                    // calling this view after its window is gone.
                    m_Matter.PropertyChanged += new PropertyChangedEventHandler(DataPropertyChanged);
                }

                ContainerManager.ShowNonModal(win, null, ControlView, this);

                // The menu container takes the Container that the manager set up, and it is read
                // only after ShowNonModal.
                MenuContainerModel.Container = ContainerManager.ContainerModel.Container;

                // Clears the registry entry so that a later ShowDialog creates a new window, then
                // releases the cached views and menus.
                win.Closed += (x, y) =>
                {
                    if (!string.IsNullOrEmpty(stringId))
                    {
                        Singleton<Contexts>.Instance.CurrentContext[stringId] = null;
                    }

                    OnWindowClosed();
                };

                return true;
            }
            else
            {
                // Path for a window that is already open: it is restored if minimized and brought
                // to the front, and nothing is rebuilt.
                if (win.WindowState == WindowState.Minimized)
                {
                    win.WindowState = WindowState.Normal;
                }

                win.Activate();

                return false;
            }


        }

        /// <summary>
        /// Returns "JCMatterModelWnd" plus the id, so matter 42 gives "JCMatterModelWnd42"; returns
        /// an empty string when there is no usable id.
        /// </summary>
        private string GetExistingMatterWindowStringId()
        {
            if (this.m_Matter != null && m_Matter.Id != 0)
            {
                return ("JCMatterModelWnd" + m_Matter.Id.ToString());
            }

            return (string.Empty);
        }

        /// <summary>
        /// A closed date takes priority over restriction: a matter that is both closed and
        /// restricted gets ClosedMatterIcon. A null matter gets MatterIcon.
        /// </summary>
        public Style MatterWindowIcon
        {
            get
            {
                string resource = "MatterIcon";

                if (m_Matter != null)
                {
                    if (m_Matter.ClosedDate.HasValue)
                    {
                        resource = "ClosedMatterIcon";
                    }
                    else if (m_Matter.IsRestricted)
                    {
                        resource = "DossierMurailleIcon";
                    }
                }

                return Singleton<JCCoreResource>.Instance.Dictionary[resource] as Style;
            }
        }

        /// <summary>
        /// Joins the number and the client or supplier name with " - ". For example, number "A-1"
        /// and name "X" give "A-1 - X".
        /// </summary>
        public string MatterWindowTitle
        {
            get
            {
                return (m_Matter.Number + " - " + m_Matter.ClientOrSupplierName);
            }
        }

        public string MatterNumber
        {
            get
            {
                return m_Matter.Number;
            }
        }

        public string MatterTypeName
        {
            get
            {
                return m_Matter.MatterTypeName;
            }
        }

        public string ClientOrSupplierName
        {
            get
            {
                return m_Matter.ClientOrSupplierName;
            }
        }

        public string MatterDescription
        {
            get
            {
                return m_Matter.Description;
            }
        }

        /// <summary>
        /// Built on first read from Context and the underlying matter. The setter raises a change
        /// notice only when a different handler is assigned.
        /// </summary>
        public virtual ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new ValriRio.CSRHandler(Context, m_Matter.GetMatter() );
                }

                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        /// <summary>
        /// The field is assigned before SetTreeViewItems runs, so the TopTreeViewItems reads inside
        /// that method get this same list and do not call the getter's build step again.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> TopTreeViewItems
        {
            get
            {
                if (m_TopTreeViewItems == null)
                {
                    m_TopTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                    SetTreeViewItems();
                }

                return m_TopTreeViewItems;
            }
        }

        /// <summary>
        /// Adds entries in display order, each gated by HasAccess with its own permission id and
        /// level 1. The reports entry is also left out when the underlying matter's
        /// MatterTypeSystemId is 18. The finance entry also needs BTMatter.IsMatterWithFinancial.
        /// The parameters entry has no permission check and depends only on TypeSystemId not being
        /// 14 or 18.
        /// </summary>
        protected virtual void SetTreeViewItems()
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-801, 1, Context))
            {
                TopTreeViewItems.Add(new SummaryMatterMenuView(m_Matter, Context, MenuContainerModel));
            } 

            if (Singleton<PermissionManager>.Instance.HasAccess(-802, 1, Context))
            {
                // DefaultControlView is a delegate that receives the menu view and returns its
                // content, so the actor model is built only when this entry is opened.
                TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.IntervenorsTitle,
                                                            new JCIcon("PersonsIcon"),
                                                            Context,
                                                            MenuContainerModel)
                {
                    DefaultControlView = GetMatterActorCollectionControlView
                });
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-804, 1, Context))
            {
                TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.ActivityManagementTitle,
                                                            new JCIcon("ReminderIcon"),
                                                            Context,
                                                            MenuContainerModel)
                {
                    DefaultControlView = GetActivityCollectionControlView
                });
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-805, 1, Context))
            {
                TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.DocumentsMenuTitle,
                                                            new JCIcon("DocumentsIcon"),
                                                            Context,
                                                            MenuContainerModel)
                {
                    DefaultControlView = GetDocumentCollectionControlView
                });
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-806, 1, Context))
            {
                TopTreeViewItems.Add(new MatterFunctionsMenuView(m_Matter, Context, MenuContainerModel));
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-807, 1, Context) && m_Matter.GetMatter().MatterTypeSystemId != 18)
            {
                TopTreeViewItems.Add(new JCReportsMenuModel(new int[] { m_Matter.Id }, Context, MenuContainerModel));
            }

            // Forfaits
            if (Singleton<PermissionManager>.Instance.HasAccess(-197, 1, Context))
            {
                BottomTreeViewItems.Add(new OBVATO.CRM.UI.JCForfaitMatterMenuModel(m_Matter, Context, MenuContainerModel));
            }

            // Services aux sociétés
            if (Singleton<PermissionManager>.Instance.HasAccess(-196, 1, Context))
            {
                // Passes the bottom list itself, along with the matter id, so the wrapper can
                // place its own entries there.
                OBVATO.CRM.UI.InHouseWrapper.InitMatterModel(BottomTreeViewItems, m_Matter.Id, Context, MenuContainerModel);
            }
            
            if (BTMatter.IsMatterWithFinancial(m_Matter.GetMatter()) == true
                && Singleton<PermissionManager>.Instance.HasAccess(-812, 1, Context))
            {
                BottomTreeViewItems.Add(new JCStandardMenuView("Finance",
                                                            new JCIcon("DollarIcon"),
                                                            Context,
                                                            MenuContainerModel)
                {
                    DefaultControlView = GetFinanceControlView
                });
            }

            if ( m_Matter.TypeSystemId != 14 
                 && m_Matter.TypeSystemId != 18 )
            {
                BottomTreeViewItems.Add(new MatterParametersMenuView(m_Matter, Context, MenuContainerModel));
            }
        }

        /// <summary>
        /// Builds and initializes the actor model once; later calls return the same ControlView.
        /// </summary>
        private FrameworkElement GetMatterActorCollectionControlView(JCStandardMenuView menuView)
        {
            if(m_matterActorCollectionModel == null)
            {
                m_matterActorCollectionModel = new JCMatterActorCollectionModel(m_Matter.Id, Context);
                m_matterActorCollectionModel.Initialize();
            }
            
            return (m_matterActorCollectionModel.ControlView);
        }
        
        /// <summary>
        /// The read permission is checked on every call. Without it, a new
        /// JCInvalidReadRightsControl is returned and the cached report is neither built nor used.
        /// </summary>
        private FrameworkElement GetActivityCollectionControlView(JCStandardMenuView menuView)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-1001, 1, Context))
            { 
                if (m_matterActivityReportView == null)
                {
                    m_matterActivityReportView = new ActivityReportView(new int[] { m_Matter.Id }, Context, menuView.ContainerManager);
                    m_matterActivityReportView.Title = m_matterActivityReportView.GetDefaultTitle();
                    m_matterActivityReportView.CanEditPivotColumn = true;

                    // Loading starts here and is not waited on, so the ControlView is returned
                    // while its data may still be arriving.
                    m_matterActivityReportView.InitializeAsync();

                }

                return (m_matterActivityReportView.ControlView);
            }
            else
            {
                return new JCInvalidReadRightsControl();
            }
        }

        private FrameworkElement GetDocumentCollectionControlView(JCStandardMenuView menuView)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-1201, 1, Context))
            {
                if (m_matterDocumentsCollectionModel == null)
                {
                    // Uses the menu view's ContainerManager, not MenuContainerModel, like the
                    // activity view above.
                    m_matterDocumentsCollectionModel = new JaltetroDocumentCollectionView(m_Matter.GetMatter(), Context, menuView.ContainerManager);
                }

                return (m_matterDocumentsCollectionModel.ControlView);
            }
            else
            {
                return new JCInvalidReadRightsControl();
            }
        }

        /// <summary>
        /// Has no permission check of its own; access is checked once, when SetTreeViewItems
        /// decides whether to add the finance entry.
        /// </summary>
        private FrameworkElement GetFinanceControlView(JCStandardMenuView menuView)
        {
            if (m_matterFinanceModel == null)
            {
                m_matterFinanceModel = new JCMatterFinanceMenuModel(new int[] { m_Matter.Id }, Context, MenuContainerModel);
            }

            return (m_matterFinanceModel.ControlView);
        }

        /// <summary>
        /// Only SetTreeViewItems fills this list, and it runs on the first read of
        /// TopTreeViewItems. Reading this property before that returns an empty list.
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
        /// Created on first read. The setter raises a change notice only when a different model is
        /// assigned.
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
                    NotifyPropertyChanged("MenuContainerModel");
                }
            }
        }

        public bool TreeviewRetracted
        {
            get { return m_TreeviewRetracted; }
            set 
            { 
                m_TreeviewRetracted = value;
                NotifyPropertyChanged("TreeviewRetracted");
            }
        }

        /// <summary>
        /// Returns a new RelayCommand on each read. Running it flips TreeviewRetracted, which
        /// raises its own change notice.
        /// </summary>
        public ICommand ToggleTreeview
        {
            get
            {
                return new RelayCommand(x => { TreeviewRetracted = !TreeviewRetracted; });
            }
        }

        /// <summary>
        /// Always true, so the tree view can always be retracted.
        /// </summary>
        public bool RetractableTreeview
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// An auto-property that this class never assigns.
        /// </summary>
        public ICommand DoCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Undoes what ShowDialog set up. Setting both menu lists to null means a later ShowDialog
        /// rebuilds the menu through the TopTreeViewItems getter, and that rebuild also creates and
        /// fills a new bottom list.
        /// </summary>
        private void OnWindowClosed()
        {
            if (m_Matter!= null)
            {
                m_Matter.PropertyChanged -= DataPropertyChanged;
            }

            if (m_matterDocumentsCollectionModel != null)
            {
                m_matterDocumentsCollectionModel.DetachCollection();
                m_matterDocumentsCollectionModel = null;
            }

            if (m_matterActivityReportView != null)
            {
                m_matterActivityReportView.DetachCollection();
                m_matterActivityReportView = null;
            }

            if (m_matterActorCollectionModel != null)
            {
                m_matterActorCollectionModel.DetachCollection();
                m_matterActorCollectionModel = null;
            }

            m_BottomTreeViewItems = null;
            m_TopTreeViewItems = null;
        }

        /// <summary>
        /// The base handling runs first. A null or empty name is passed on as
        /// NotifyPropertyChanged(null), which in WPF tells bindings that every property may have
        /// changed.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            if (string.IsNullOrEmpty(propertyName))
            {
                NotifyPropertyChanged(null);
                return;
            }

            // Maps each matter property to the view properties that depend on it. For example, a
            // change to ClientOrSupplierName updates both the window title and
            // ClientOrSupplierName.
            if (propertyName == "ClosedDate" || propertyName == "IsRestricted")
            {
                NotifyPropertyChanged("MatterWindowIcon");
            }
            else if (propertyName == "Number" || propertyName == "ClientOrSupplierName")
            {
                NotifyPropertyChanged("MatterWindowTitle");
                NotifyPropertyChanged("MatterNumber");
                NotifyPropertyChanged("ClientOrSupplierName");
            }
            else if (propertyName == "Description")
            {
                NotifyPropertyChanged("MatterDescription");
            }
            else if (propertyName == "MatterTypeName")
            {
                NotifyPropertyChanged("MatterTypeName");
            }
        }

        /// <summary>
        /// The titled container is the DockPanel's only child, so with LastChildFill it takes all
        /// the space. Its DataContext is MenuContainerModel, while the outer menu control binds to
        /// this view.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            DockPanel contentPanel = new DockPanel()
            {
                LastChildFill = true
            };

            JCTitledContainerControl treeViewContainer = new JCTitledContainerControl()
            {
                DataContext = MenuContainerModel
            };

            contentPanel.Children.Add(treeViewContainer);
            DockPanel.SetDock(treeViewContainer, Dock.Bottom);

            JCMenuWindowControl objControl = new JCMenuWindowControl()
            {
                MenuContent = contentPanel,                
                DataContext = this
            };

            return (objControl);
        }
    }
}
