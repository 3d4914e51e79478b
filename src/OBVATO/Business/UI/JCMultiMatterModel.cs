/*
 * Builds a windowed workspace over several matters at once. The constructor narrows the given ids
 * to the allowed ones, and every section filters on that array. The top tree-view menu is built
 * lazily with at most four sections: matters, matter actors, activities and documents. Each
 * section appears only when its numeric feature id grants display. On first display, each section
 * creates and caches a collection view over the allowed ids. ShowDialog opens or reuses a window,
 * runs the first menu item and subscribes to data-object change notifications. A change to an
 * allowed matter detaches every cached view and refreshes the menus on the UI thread, and closing
 * the window clears its registry slot and detaches everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
namespace OBVATO.Business.UI
{
    public class JCMultiMatterModel : JCCoreView, IJCTreeViewMenu
    {
        #region fields
        /// <summary>
        /// Assigned only in the constructor, so it stays fixed for the life of the model. The
        /// change handler calls LINQ Contains on it, and Contains throws ArgumentNullException if
        /// the array is null.
        /// </summary>
        private int[] m_AllowedMatterIds;

        private ObservableCollection<IJCExecutableItem> m_TopTreeViewItems;
        private ObservableCollection<IJCExecutableItem> m_BottomTreeViewItems;
        private ContainerModel m_MenuContainerModel;
        private bool m_TreeviewRetracted;
        /// <summary>
        /// Each cached section view is created on first display and reset to null by DetachData, so
        /// the next display builds it again.
        /// </summary>
        private MatterReportView m_mattersCollectionModel;
        private JCMatterActorCollectionModel m_matterActorsCollectionModel;
        private JaltetroDocumentCollectionView m_matterDocumentsCollectionModel;
        private ActivityReportView m_activityReportView;
        #endregion fields

        #region constructors
        public JCMultiMatterModel(int[] matterIds, OBVATO.Core.DataObjects.Context context, OBVATO.Core.UI.JCContainerManager ContainerManager = null)
        : base(context, ContainerManager)
        {
            ModelUniqueTag = "JCMultiMatterModel";
            m_AllowedMatterIds = BTMatter.GetAllowedMatterFromIds(matterIds, Context, true, true);
        }
        #endregion constructors

        #region Methods
        /// <summary>
        /// Returns true when a new window was created and shown. Returns false when a window
        /// already registered under windowStringId was brought to the front instead.
        /// </summary>
        public bool ShowDialog(string title = null, string windowStringId = null)
        {
            // Only null falls back to the fixed caption; an empty string is kept as the title.
            Title = title == null ? "Multi-Dossier" : title;
            string stringId = windowStringId;
            JCCoreWindow window = null;
            if (!String.IsNullOrEmpty(stringId))
            {
                // The current context serves as a registry of open windows keyed by string id. If
                // the stored object is not a JCCoreWindow, the `as` cast yields null, a new window
                // is built, and it overwrites that slot.
                window = Singleton<Contexts>.Instance.CurrentContext[stringId] as JCCoreWindow;
            }

            if (window == null)
            {
                window = new JCEmptyWindow
                {
                    JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as Style
                };

                if (!String.IsNullOrEmpty(stringId))
                {
                    Singleton<Contexts>.Instance.CurrentContext[stringId] = window;
                }

                // Reading TopTreeViewItems here builds the permitted menu. The first item's
                // command runs before the window is shown, and nothing runs when no section is
                // permitted.
                if (TopTreeViewItems.Count > 0)
                {
                    TopTreeViewItems[0].DoCommand.Execute(null);
                }

                ContainerManager.ShowNonModal(window, Title, ControlView, this);
                // Points the menu container at the container that ShowNonModal has just set up, so
                // this line must follow that call.
                MenuContainerModel.Container = ContainerManager.ContainerModel.Container;
                // The subscription is added once per new window and is removed by the DetachData
                // call in the Closed handler.
                DataObjectNotifier.AddHandler(DataObjectNotifier_MatterChanged);
                // On close, the slot is cleared so the next call with this id creates a fresh
                // window instead of reusing a closed one.
                window.Closed += (x, y) =>
                {
                    if (!String.IsNullOrEmpty(stringId))
                    {
                        Singleton<Contexts>.Instance.CurrentContext[stringId] = null;
                    }

                    DetachData();
                };
                return true;
            }
            else
            {
                // For an existing window nothing is rebuilt or subscribed again. It is only
                // restored if minimized and then activated.
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();
                return false;
            }
        }
        #endregion Methods

        #region properties

        public ObservableCollection<IJCExecutableItem> TopTreeViewItems
        {
            get
            {
                // Built once and cached until DetachData sets it to null. The four permission
                // checks are independent, so any subset of sections can appear in this fixed
                // order.
                if (this.m_TopTreeViewItems == null)
                {
                    this.m_TopTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                    if (Singleton<PermissionManager>.Instance.HasAccess(-801, OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
                    {
                        // The DefaultControlView delegates put off creating each section's view
                        // until that section is actually shown.
                        m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.Matter90MenuTitle, new JCIcon("MatterMinuteBookIcon"), Context, MenuContainerModel)
                        {
                            DefaultControlView = (JCStandardMenuView menuView) => GetMatterCollectionControlView(menuView)
                        });
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(-802, OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
                    {
                        m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.IntervenorsTitle, new JCIcon("PersonsIcon"), Context, MenuContainerModel)
                        {
                            DefaultControlView = (JCStandardMenuView menuView) => GetActorCollectionControlView(menuView)
                        });
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(-804, OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
                    {
                        m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.ActivityManagementTitle, new JCIcon("ReminderIcon"), Context, MenuContainerModel)
                        {
                            DefaultControlView = (JCStandardMenuView menuView) => GetActivityCollectionControlView(menuView)
                        });
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(-805, OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
                    {
                        m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.DocumentsMenuTitle, new JCIcon("DocumentsIcon"), Context, MenuContainerModel)
                        {
                            DefaultControlView = (JCStandardMenuView menuView) => GetDocumentCollectionControlView(menuView)
                        });
                    }
                }

                return this.m_TopTreeViewItems;
            }
        }

        private FrameworkElement GetMatterCollectionControlView(JCStandardMenuView menuView)
        {
            // The criterion is built on every call but is only used when the view is first
            // created. Later displays return the cached view, and a placeholder control is
            // returned when the type-level display check fails.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Matter), OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
            {
                Criterion crit = new Criterion(IndexedDataEntity.Matter, OBVATO.Core.DataObjects.StandardAttributes.IDAttribute, m_AllowedMatterIds, Criterion.Operators.Contains);
                if (m_mattersCollectionModel == null)
                {
                    m_mattersCollectionModel = new MatterReportView(crit, false, Context, null)
                    {
                        CanAddItems = false,
                        ModelUniqueTag = "MultiMatterCollectionView"
                    };
                    m_mattersCollectionModel.InitializeAsync();
                }
                return m_mattersCollectionModel.ControlView;
            }
            else
            {
                return new JCInvalidReadRightsControl();
            }            
        }

        private FrameworkElement GetActorCollectionControlView(JCStandardMenuView menuView)
        {
            // This section has no CouldHaveAccess check of its own, so its only gate is the menu
            // item's HasAccess check. It also initializes synchronously, while the other sections
            // use InitializeAsync.
            if (m_matterActorsCollectionModel == null)
            {
                m_matterActorsCollectionModel = new JCMatterActorCollectionModel(m_AllowedMatterIds, Context, null, false);
                m_matterActorsCollectionModel.Initialize();
            }
            return m_matterActorsCollectionModel.ControlView;
        }

        private FrameworkElement GetDocumentCollectionControlView(JCStandardMenuView menuView)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(JaltetroDoc), OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
            {
                if (m_matterDocumentsCollectionModel == null)
                {
                    // The allowed matters are loaded into a MatterCollection, and the document
                    // view is built over that collection. The load happens only on first creation,
                    // so later changes show up only after DetachData rebuilds the view.
                    Criterion crit = new Criterion(MatterEntity.Class, OBVATO.Core.DataObjects.StandardAttributes.IDAttribute, m_AllowedMatterIds, Criterion.Operators.Contains);
                    MatterCollection mc = new MatterCollection(Context);
                    mc.Load(crit);
                    m_matterDocumentsCollectionModel = new JaltetroDocumentCollectionView(mc, Context, ContainerManager);
                }
                return m_matterDocumentsCollectionModel.ControlView;
            }
            else
            {
                return new JCInvalidReadRightsControl();
            }
        }

        private FrameworkElement GetActivityCollectionControlView(JCStandardMenuView menuView)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Activity), OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
            {
                if (m_activityReportView == null)
                {
                    // The allowed ids are passed to the activity view directly. The view uses the
                    // menu item's container manager, not this model's.
                    m_activityReportView = new ActivityReportView(m_AllowedMatterIds, Context, menuView.ContainerManager, false, null)
                    {
                        CanEditPivotColumn = true
                    };
                    m_activityReportView.Title = m_activityReportView.GetDefaultTitle();
                    m_activityReportView.InitializeAsync();
                }
                return m_activityReportView.ControlView;
            }
            else
            {
                return new JCInvalidReadRightsControl();
            }
            
        }

        /// <summary>
        /// Nothing is ever added here, so this stays an empty collection that is recreated lazily
        /// after DetachData clears it.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> BottomTreeViewItems
        {
            get
            {
                if (this.m_BottomTreeViewItems == null)
                {
                    this.m_BottomTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                }

                return this.m_BottomTreeViewItems;
            }
        }

        public ContainerModel MenuContainerModel
        {
            get
            {
                if (this.m_MenuContainerModel == null)
                {
                    this.m_MenuContainerModel = new ContainerModel();
                }

                return this.m_MenuContainerModel;
            }
            set
            {
                // Notifies only when a different reference is assigned; assigning the same
                // instance does nothing.
                if (this.m_MenuContainerModel != value)
                {
                    this.m_MenuContainerModel = value;
                    NotifyPropertyChanged("MenuContainerModel");
                }
            }
        }

        public bool TreeviewRetracted
        {
            get
            {
                return this.m_TreeviewRetracted;
            }
            set
            {
                this.m_TreeviewRetracted = value;
                NotifyPropertyChanged("TreeviewRetracted");
            }
        }

        /// <summary>
        /// Each read creates a new RelayCommand, and every execution flips TreeviewRetracted and
        /// raises its change notification.
        /// </summary>
        public ICommand ToggleTreeview
        {
            get
            {
                return new RelayCommand(x =>
                {
                    TreeviewRetracted = !TreeviewRetracted;
                });
            }
        }

        public bool RetractableTreeview
        {
            get
            {
                return true;
            }
        }

        public ICommand DoCommand
        {
            get;
            set;
        }
        #endregion properties

        #region protectedAndPrivateMethods

        /// <summary>
        /// Raising change for both menu properties makes bindings read them again, which rebuilds
        /// the menus that DetachData set to null. The handler is added again because DetachData
        /// removed it.
        /// </summary>
        protected virtual void AttachData()
        {
            NotifyPropertyChanged("BottomTreeViewItems");
            NotifyPropertyChanged("TopTreeViewItems");
            DataObjectNotifier.AddHandler(DataObjectNotifier_MatterChanged);
        }

        /// <summary>
        /// Each cached view is detached and dropped behind a null check, and both menus are
        /// cleared. Sections are then recreated on their next access.
        /// </summary>
        public virtual void DetachData()
        {
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_MatterChanged);
            if (m_mattersCollectionModel != null)
            {
                m_mattersCollectionModel.DetachCollection();
                m_mattersCollectionModel = null;
            }
            if (m_matterActorsCollectionModel != null)
            {
                m_matterActorsCollectionModel.DetachCollection();
                m_matterActorsCollectionModel = null;
            }
            if (m_activityReportView != null)
            {
                m_activityReportView.DetachCollection();
                m_activityReportView = null;
            }
            if (m_matterDocumentsCollectionModel != null)
            {
                m_matterDocumentsCollectionModel.DetachCollection();
                m_matterDocumentsCollectionModel = null;
            }
            m_BottomTreeViewItems = null;
            this.m_TopTreeViewItems = null;
        }

        /// <summary>
        /// The menu window control takes this model as its data context. Beneath it, a titled
        /// container is bound to MenuContainerModel.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            DockPanel pnlMenuContent = new DockPanel()
            {
                LastChildFill = true,
            };

            var containerControl = new JCTitledContainerControl() { DataContext = MenuContainerModel };

            pnlMenuContent.Children.Add(containerControl);
            // As the only child of a panel with LastChildFill set, the container fills the whole
            // panel.
            DockPanel.SetDock(containerControl, Dock.Bottom);

            return new JCMenuWindowControl() { MenuContent = pnlMenuContent, DataContext = this };
        }

        private void DataObjectNotifier_MatterChanged(object sender, OBVATO.Core.DataObjects.DataObjectChangedEventArgs e)
        {
            // Only matters whose Id is in the allowed array trigger a rebuild. For example, with
            // allowed ids {5, 9}, a change to matter 9 rebuilds, while a change to matter 7 or to
            // a non-matter object is ignored.
            if(e.Data is Matter && m_AllowedMatterIds.Contains(e.Data.Id))
            {
                // The rebuild goes through JCUIDispatcher.ExecuteUI because it resets collections
                // that the window is bound to.
                JCUIDispatcher.ExecuteUI(() => 
                {
                    DetachData();
                    AttachData();
                });
            }
        }
        #endregion protectedAndPrivateMethods

    }
}
