/*
 * Shows a matter and its child matters in a non-modal window, with a side menu of tabs that each
 * appear only when the user has the matching feature permission. AttachModel gathers the matter's
 * id and its children's ids into one array, and every tab's collection view uses that array as its
 * filter. The menu lists and tab views are built lazily and cached. DetachModel drops them all,
 * and the next AttachModel tells bindings to read the lists again, which rebuilds them. A
 * throttled change handler runs a detach/attach cycle on the UI thread when one of those matters
 * changes, and closing the window cancels the throttler and detaches.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class ManageMatterView : BusinessObjectEditView, IJCTreeViewMenu
    {
        /// <summary>
        /// Null until AttachModel runs; the owning matter comes first, then its children, e.g.
        /// matter 10 with children 11 and 12 gives [10, 11, 12]. The array is replaced, not changed
        /// in place, on each attach.
        /// </summary>
        private int[] m_MatterIds;

        /// <summary>
        /// Reload requests from DataObjectNotifier_MatterChanged go through this throttler, so a
        /// burst of change events inside its one-second window does not force one rebuild per
        /// event.
        /// </summary>
        private JCThrottler m_MatterChangedThrottler;
        private CancellationTokenSource m_CancelTokenSource;

        public ManageMatterView(MatterModel matter, Context context, JCContainerManager ContainerManager = null) : base(matter, context, ContainerManager)
        {
            // To ensure only one instance of ManageMatterView per JCMultiMatterModel
            ModelUniqueTag = "JCMultiMatterModel";

            // Created before the throttler because the throttler takes this token; the window's
            // Closed handler cancels it, and nothing here creates a new one afterwards.
            m_CancelTokenSource = new CancellationTokenSource();
            m_MatterChangedThrottler = new JCThrottler(1, TimeSpan.FromSeconds(1), true, new CancellationToken?(m_CancelTokenSource.Token));
        }

        public bool ShowDialog(string title = null, string windowStringId = null)
        {
            var strId = windowStringId;
            // Null when no id is given or the context entry under that id is not a JCCoreWindow,
            // and in either case a new window is built.
            var currentWindow = string.IsNullOrEmpty(strId) ? null : Singleton<Contexts>.Instance.CurrentContext[strId] as JCCoreWindow;
            if (currentWindow == null)
            {
                currentWindow = new JCMatterWindow();
                currentWindow.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ManageMatterTypeIcon"] as Style;

                // The title follows MatterWindowTitle, which is raised by the
                // OnDataPropertyChanged and NotifyPropertyChanged overrides below when the number
                // or client name changes.
                var titleBinding = new Binding();
                titleBinding.Source = this;
                titleBinding.Path = new PropertyPath(nameof(MatterWindowTitle));
                titleBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(currentWindow, Window.TitleProperty, titleBinding);

                // Registering under the id makes a later call with the same id activate this
                // window instead of opening a second one.
                if (!string.IsNullOrEmpty(strId))
                {
                    Singleton<Contexts>.Instance.CurrentContext[strId] = currentWindow;
                }
                // Runs the first permitted top menu entry's command before showing, so the window
                // opens on that tab; with no permitted entries nothing is preselected.
                if (TopTreeViewItems.Count > 0)
                {
                    TopTreeViewItems[0].DoCommand.Execute(null);
                }
                base.ContainerManager.ShowNonModal(currentWindow, null, ControlView, this);
                // Copied from the container manager after ShowNonModal, and the tab views built
                // from MenuContainerModel use this container.
                MenuContainerModel.Container = base.ContainerManager.ContainerModel.Container;
                // On close the id is unregistered so the next call creates a fresh window, queued
                // reloads are cancelled, and the cached tab views are detached.
                currentWindow.Closed += (object x, System.EventArgs y) =>
                {
                    if (!string.IsNullOrEmpty(strId))
                    {
                        Singleton<Contexts>.Instance.CurrentContext[strId] = null;
                    }
                    m_CancelTokenSource.Cancel();
                    DetachModel();
                };
                return true;
            }
            else
            {
                if (currentWindow.WindowState == WindowState.Minimized)
                {
                    currentWindow.WindowState = WindowState.Normal;
                }
                currentWindow.Activate();
                // False tells the caller an existing window was brought forward rather than a new
                // one opened.
                return false;
            }
        }

        #region TreeView

        private ObservableCollection<IJCExecutableItem> m_TopTreeViewItems = null;
        /// <summary>
        /// Built once on first read and cached until DetachModel clears it. Entries are added in a
        /// fixed order, and each is skipped when PermissionManager denies its feature.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> TopTreeViewItems
        {
            get
            {
                if (m_TopTreeViewItems == null)
                {
                    m_TopTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterSummaryTab, 1, Context))
                    {
                        m_TopTreeViewItems.Add(new SummaryMatterMenuView(Matter, Context, MenuContainerModel));
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterPeopleTab, 1, Context))
                    {
                        m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.IntervenorsTitle, new JCIcon("PersonsIcon"), Context, MenuContainerModel, 0)
                        {
                            DefaultControlView = GetActorCollectionControlView
                        });
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterActivitiesTab, 1, Context))
                    {
                        m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.ActivityManagementTitle, new JCIcon("ReminderIcon"), Context, MenuContainerModel, 0)
                        {
                            DefaultControlView = GetActivityCollectionControlView
                        });
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterDocumentsTab, 1, Context))
                    {
                        m_TopTreeViewItems.Add(new JCStandardMenuView(BUIStrings.DocumentsMenuTitle, new JCIcon("DocumentsIcon"), Context, MenuContainerModel, 0)
                        {
                            DefaultControlView = GetDocumentCollectionControlView
                        });
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterFunctionTab, 1, Context))
                    {
                        // Goes through the property rather than the field, which returns the same
                        // list because the field is already set at this point.
                        TopTreeViewItems.Add(new MatterFunctionsMenuView(Matter, Context, MenuContainerModel));
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterReportTab, 1, Context))
                    {
                        // Receives m_MatterIds as it stands when the list is built, which is why
                        // the list is cleared on detach and rebuilt after the ids are recomputed.
                        TopTreeViewItems.Add(new JCReportsMenuModel(m_MatterIds, Context, MenuContainerModel));
                    }
                }
                return m_TopTreeViewItems;
            }
        }

        private FrameworkElement GetMatterCollectionControlView()
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MainMatterTab, 1, Context))
            {
                if (m_mattersCollectionModel == null)
                {
                    // AnyOf on the id attribute limits the report to the owning matter and its
                    // children.
                    Criterion criteria = new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, m_MatterIds, Criterion.Operators.AnyOf);
                    m_mattersCollectionModel = new MatterReportView(criteria, false, Context, null);
                    m_mattersCollectionModel.CanAddItems = false;
                    m_mattersCollectionModel.CanRemoveItems = false;

                    // The call is not awaited, so the control view is returned without waiting for
                    // the load.
                    m_mattersCollectionModel.InitializeAsync();
                }
                return m_mattersCollectionModel.ControlView;
            }
            else
                return new JCInvalidReadRightsControl();
        }

        private MatterReportView m_mattersCollectionModel;
        private JCMatterActorCollectionModel m_matterActorsCollectionModel;
        private JaltetroDocumentCollectionView m_matterDocumentsCollectionModel;
        private ActivityReportView m_activityReportView;
        private JCMatterFinanceMenuModel m_matterFinanceModel;

        /// <summary>
        /// No feature check here; the menu entry that calls this is only added when MatterPeopleTab
        /// is granted.
        /// </summary>
        private FrameworkElement GetActorCollectionControlView(JCStandardMenuView menuView)
        {
            if (m_matterActorsCollectionModel == null)
            {
                m_matterActorsCollectionModel = new JCMatterActorCollectionModel(m_MatterIds, Context, null, closeOnSelect: false);
                m_matterActorsCollectionModel.CanAddItems = false;
                m_matterActorsCollectionModel.CanRemoveItems = false;
                m_matterActorsCollectionModel.Initialize();
            }

            return m_matterActorsCollectionModel.ControlView;
        }

        /// <summary>
        /// Needs MainDocumentsTab in addition to the MatterDocumentsTab that adds the menu entry;
        /// without it a read-rights placeholder is shown.
        /// </summary>
        private FrameworkElement GetDocumentCollectionControlView(JCStandardMenuView menuView)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MainDocumentsTab, 1, Context))
            {
                if (m_matterDocumentsCollectionModel == null)
                {
                    MatterCollection col = new MatterCollection(Context);
                    // The document view is fed a matter collection loaded with the same id filter,
                    // not the ids themselves.
                    col.Load(new Criterion(MatterEntity.MatterID, StandardAttributes.Id, m_MatterIds, Criterion.Operators.AnyOf));
                    m_matterDocumentsCollectionModel = new JaltetroDocumentCollectionView(col, Context, ContainerManager);
                }
                return m_matterDocumentsCollectionModel.ControlView;
            }
            else
                return new JCInvalidReadRightsControl();
        }

        private FrameworkElement GetActivityCollectionControlView(JCStandardMenuView menuView)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MainActivitiesTab, 1, Context))
            {
                if (m_activityReportView == null)
                {
                    // Uses the menu entry's container manager, not this view's.
                    m_activityReportView = new ActivityReportView(m_MatterIds, Context, menuView.ContainerManager, false);
                    m_activityReportView.Title = m_activityReportView.GetDefaultTitle();
                    m_activityReportView.CanEditPivotColumn = true;
                    m_activityReportView.InitializeAsync();
                }
                return m_activityReportView.ControlView;
            }
            else
                return new JCInvalidReadRightsControl();
        }

        /// <summary>
        /// Reacts only to Matter objects whose id is the owning matter or one of its children;
        /// other data changes are ignored.
        /// </summary>
        private void DataObjectNotifier_MatterChanged(object sender, DataObjectChangedEventArgs e)
        {
            //Participant matter change
            if (Matter != null && e.Data is Matter && m_MatterIds.Contains(e.Data.Id))
            {
                m_MatterChangedThrottler.Queue(() =>
                {
                    // The rebuild is sent to the UI thread because it replaces collections bound
                    // to WPF controls. Detach runs first so the change handler is removed before
                    // AttachModel adds it again, leaving one registration.
                    JCUIDispatcher.ExecuteUI(() =>
                    {
                        DetachModel();
                        AttachModel();
                    });
                });
            }
        }

        private ObservableCollection<IJCExecutableItem> m_BottomTreeViewItems = null;
        /// <summary>
        /// Lazily built and cleared on detach like the top list. Finance appears only for matters
        /// that BTMatter reports as financial and when the finance tab is permitted. Parameters
        /// appear for every matter type except Email and Organization.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> BottomTreeViewItems
        {
            get
            {
                if (m_BottomTreeViewItems == null)
                {
                    m_BottomTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                    var matter = Matter.GetMatter();
                    if (BTMatter.IsMatterWithFinancial(matter) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterFinanceTab, 1, Context))
                    {
                        m_BottomTreeViewItems.Add(new JCStandardMenuView("Finance", new JCIcon("DollarIcon"), Context, MenuContainerModel, 0)
                        {
                            DefaultControlView = GetFinanceControlView
                        });
                    }
                    if (Matter.TypeSystemId != MatterTypeSystemIds.Email && Matter.TypeSystemId != MatterTypeSystemIds.Organization)
                    {
                        BottomTreeViewItems.Add(new MatterParametersMenuView(Matter, Context, MenuContainerModel));
                    }
                }
                return m_BottomTreeViewItems;
            }
        }

        /// <summary>
        /// No permission check inside; the Finance entry is only added when MatterFinanceTab is
        /// granted.
        /// </summary>
        private FrameworkElement GetFinanceControlView(JCStandardMenuView menuView)
        {
            if (m_matterFinanceModel == null)
            {
                m_matterFinanceModel = new JCMatterFinanceMenuModel(m_MatterIds, Context, MenuContainerModel);
            }
            return m_matterFinanceModel.ControlView;
        }

        private ContainerModel m_MenuContainerModel = null;
        /// <summary>
        /// Created on first read so the menu entries and the default control always get a
        /// container; the setter raises a notification only when the reference changes.
        /// </summary>
        public ContainerModel MenuContainerModel
        {
            get
            {
                if (m_MenuContainerModel == null)
                    m_MenuContainerModel = new ContainerModel();
                return m_MenuContainerModel;
            }
            set
            {
                if (m_MenuContainerModel != value)
                {
                    m_MenuContainerModel = value;
                    NotifyPropertyChanged(nameof(MenuContainerModel));
                }
            }
        }

        private bool m_TreeviewRetracted;
        public bool TreeviewRetracted
        {
            get { return m_TreeviewRetracted; }
            // Raises the notification on every set, even when the value is unchanged.
            set
            {
                m_TreeviewRetracted = value;
                NotifyPropertyChanged(nameof(TreeviewRetracted));
            }
        }

        /// <summary>
        /// A new command is created on each read, and each one flips the current value.
        /// </summary>
        public ICommand ToggleTreeview => new RelayCommand((x) => TreeviewRetracted = !TreeviewRetracted);

        public bool RetractableTreeview => true;

        public ICommand DoCommand { get; set; }
        #endregion

        #region Public properties

        /// <summary>
        /// Number and client or supplier name joined by " - ", e.g. "M-100" and "Client A" give
        /// "M-100 - Client A".
        /// </summary>
        public string MatterWindowTitle => Matter.Number + " - " + Matter.ClientOrSupplierName;
        public string MatterNumber => Matter.Number;
        public string MatterTypeName => Matter.MatterTypeName;
        public string ClientOrSupplierName => Matter.ClientOrSupplierName;
        public string MatterDescription => Matter.Description;


        #endregion

        /// <summary>
        /// The ids are recomputed before the two notifications because the menu getters, read again
        /// by the bindings, pass m_MatterIds to the tab models and menus they build.
        /// </summary>
        protected override void AttachModel()
        {
            List<int> ids = new List<int>() { Matter.Id };
            ids.AddRange(Matter.GetMatter().Childs.Select(x => x.Id));
            m_MatterIds = ids.ToArray();
            DataObjectNotifier.AddHandler(DataObjectNotifier_MatterChanged);
            NotifyPropertyChanged(nameof(BottomTreeViewItems));
            NotifyPropertyChanged(nameof(TopTreeViewItems));
            base.AttachModel();
        }

        /// <summary>
        /// Each cached collection view is detached and dropped so the next attach builds new ones
        /// with the new ids. The finance model has no detach call and is only dropped.
        /// </summary>
        protected override void DetachModel()
        {
            base.DetachModel();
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
            m_matterFinanceModel = null;
            m_BottomTreeViewItems = null;
            m_TopTreeViewItems = null;
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_MatterChanged);
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            // An empty name means every property may have changed, so all bindings are refreshed,
            // the title included through the override below.
            if (string.IsNullOrEmpty(propertyName))
            {
                NotifyPropertyChanged(null);
                return;
            }

            // Only these two data properties feed the window title.
            if (propertyName == "Number" || propertyName == "ClientOrSupplierName")
                NotifyPropertyChanged(nameof(MatterWindowTitle));
        }

        /// <summary>
        /// The nested call passes "MatterWindowTitle", which fails the condition, so it stops after
        /// one extra level.
        /// </summary>
        public override void NotifyPropertyChanged(string propertyName = null)
        {
            base.NotifyPropertyChanged(propertyName);
            if (string.IsNullOrEmpty(propertyName) || propertyName == nameof(Model))
            {
                NotifyPropertyChanged(nameof(MatterWindowTitle));
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The container is the only child, so with LastChildFill it takes the whole panel
            // whatever its dock side.
            var containerDockPanel = new DockPanel() { LastChildFill = true };
            var container = new JCTitledContainerControl()
            {
                DataContext = MenuContainerModel
            };
            containerDockPanel.Children.Add(container);
            DockPanel.SetDock(container, Dock.Bottom);
            // DataContext is this view, so the menu window's bindings resolve to the tree lists
            // and commands above.
            return new JCMenuWindowControl() { MenuContent = containerDockPanel, DataContext = this };
        }

        /// <summary>
        /// Null when Model is not a MatterModel; only the change handler checks for that, and the
        /// other members read it directly.
        /// </summary>
        protected MatterModel Matter => Model as MatterModel;
    }
}
