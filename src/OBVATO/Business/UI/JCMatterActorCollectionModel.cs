/*
 * Presents a virtualized, filterable list of the people involved in one or more matters, backed by
 * a VirtualizedActorMatterReport whose query is fixed by PresetCriteria on matter id. Initialize
 * must run first: it builds the columns, creates the report and then, in a dispatcher task,
 * prepares the custom filters, syncs them through BTMatterActor and loads the data. Later filter,
 * search and data-change events each queue work on a throttler, take m_TaskSync, refresh the
 * report and call OnCollectionRefreshed, which recomputes RealCount. Most of these steps raise
 * IsLoading while they run, so commands that check it for zero stay disabled meanwhile. Selected
 * rows are loaded on demand before their data is used for preview, editing, export or the actor
 * getters.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.Business.UI
{
    public class JCMatterActorCollectionModel : JCVirtualCollectionView
    {
        #region Constructors

        /// <summary>
        /// Single-matter constructor: the preset criterion is MatterId Equal to that one id, so
        /// MatterRef can resolve a Matter and BuildColumnDefinitions leaves out the matter-number
        /// column. It also sets CanEditPivotColumn, which the array constructor does not.
        /// </summary>
        public JCMatterActorCollectionModel(int matterId, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(null, context, containerManager, closeOnSelect)
        {
            this.ModelUniqueTag = "JCMatterActorCollectionModel";
            m_MatterIds = new int[1] { matterId };
            PresetCriteria = new Criterion(null, ActorMatterReportAttributes.MatterId, matterId, Criterion.Operators.Equal, null);
            // Both throttlers share the model's cancellation token; the data-change throttler is
            // built with a 3-second span and the count-refresh throttler with a 1-second span.
            m_DataObjectNotifierThrottler = new JCThrottler(1, new TimeSpan(0, 0, 3), true, m_CancellationToken.Token);
            m_OnCollectionRefreshedThrottler = new JCThrottler(1, new TimeSpan(0, 0, 1), true, m_CancellationToken.Token);
            CanEditPivotColumn = true;
        }

        /// <summary>
        /// Multi-matter constructor: with a non-null, non-empty array the criterion is MatterId In
        /// the ids. With null or an empty array PresetCriteria stays null, and the report is
        /// created with no criterion. Example: {4, 9} gives MatterId In {4, 9}, and a matter-number
        /// column is added because the length is not 1.
        /// </summary>
        public JCMatterActorCollectionModel(int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(null, context, containerManager, closeOnSelect)
        {
            this.ModelUniqueTag = "JCMatterActorCollectionModel";
            m_MatterIds = matterIds;

            if (m_MatterIds != null && m_MatterIds.Length > 0)
            {
                PresetCriteria = new Criterion(null, ActorMatterReportAttributes.MatterId, matterIds, Criterion.Operators.In, null);
            }

            m_DataObjectNotifierThrottler = new JCThrottler(1, new TimeSpan(0, 0, 3), true, m_CancellationToken.Token);
            m_OnCollectionRefreshedThrottler = new JCThrottler(1, new TimeSpan(0, 0, 1), true, m_CancellationToken.Token);
        }

        #endregion

        #region Fields and Properties

        public ICriteria PresetCriteria { get; set; }
        public string SelectedFilters { get; set; }
        /// <summary>
        /// Total count names
        /// </summary>
        private long m_RealCount = 0L;
        /// <summary>
        /// Raises the property-changed notification only when the value differs, so a refresh that
        /// yields the same count does not re-notify bindings.
        /// </summary>
        public long RealCount
        {
            get
            {
                return m_RealCount;
            }

            set
            {
                if (m_RealCount != value)
                {
                    m_RealCount = value;
                    NotifyPropertyChanged("RealCount");
                }
            }
        }

        /// <summary>
        /// Holds the default collection views over the filter item lists. SyncFilters fills this
        /// list on its first call and afterwards only refreshes these views, so the set of views is
        /// fixed by the filters present on that first call.
        /// </summary>
        protected List<ICollectionView> MultiFiltersCollectionViews
        {
            get
            {
                if (m_MultiFiltersCollectionViews == null)
                {
                    m_MultiFiltersCollectionViews = new List<ICollectionView>();
                }

                return m_MultiFiltersCollectionViews;
            }
        }
        private List<ICollectionView> m_MultiFiltersCollectionViews = null;

        private bool m_IncludeEmployees = false;
        /// <summary>
        /// When a report exists, the new value is copied onto it but the report is not refreshed
        /// here. CreateCollection copies the value into any report it creates, so it can also be
        /// set before Initialize.
        /// </summary>
        public bool IncludeEmployees
        {
            get
            {
                return m_IncludeEmployees;
            }
            set
            {
                if (m_IncludeEmployees != value)
                {
                    m_IncludeEmployees = value;
                    if (ActorMatters != null)
                    {
                        ActorMatters.IncludeEmployees = value;
                    }
                    NotifyPropertyChanged("IncludeEmployees");
                }
            }
        }

        #endregion

        #region Attributes
        private Matter m_MatterRef = null;
        private JCEditActorModel m_ActorPreviewModel = null;
        private JCEditActorModel m_ActorEditModel = null;
        private ICommand m_EditPersonCommand = null;
        private int[] m_MatterIds = null;

        /// <summary>
        /// Provide a matter ref to the GetPreview model if there is one
        /// </summary>
        public Matter MatterRef
        {
            // Created lazily and cached, and only when exactly one matter id was given. With
            // several ids, an empty array or null, it stays null. GetPreviewModel hands this value
            // to the preview model it creates.
            get
            {
                if (m_MatterRef == null && m_MatterIds != null && m_MatterIds.Length == 1)
                {
                    m_MatterRef = Utilities.Singleton<MatterCreator>.Instance.Create(m_MatterIds[0], Context);
                }
                return m_MatterRef;
            }
        }

        protected JCThrottler m_DataObjectNotifierThrottler = null;
        protected JCThrottler m_OnCollectionRefreshedThrottler = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// Subscribes to DataObjectNotifier; DetachCollection removes the same handler, so the two
        /// calls must stay paired.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();
            DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);
        }

        /// <summary>
        /// The order matters: columns first, then Collection, then the filters. ActorMatters is
        /// read into a local so the queued task works on the report created here. If Collection is
        /// not a VirtualizedActorMatterReport, no filters are built and nothing loads.
        /// EnableUIThreadSafety is called before the filters are handed to the dispatcher task.
        /// </summary>
        public void Initialize()
        {
            BuildColumnDefinitions();
            Collection = CreateCollection(Context, PresetCriteria);
            var actorMatters = ActorMatters;
            if (actorMatters != null)
            {
                var customFilters = CreateFilters(Context);
                customFilters.EnableUIThreadSafety();

                JCUIDispatcher.ExecuteTask(() =>
                {
                    lock (m_TaskSync)
                    {
                        IsLoading++;
                        DoInitialize(actorMatters, customFilters, SelectedFilters, m_normalFilters);
                        IsLoading--;
                    }
                });            
            }
        }

        /// <summary>
        /// The filters are initialized and synced, and the selection string is applied, before they
        /// are assigned to the report. Load therefore runs with the full filter state and the
        /// search terms, and OnCollectionRefreshed then queues the RealCount update.
        /// </summary>
        protected virtual void DoInitialize(VirtualizedActorMatterReport actorMatters, FilterCollection customFilters, string selectedFilters, string[] searchString)
        {
            customFilters.Initialize(true);
            SyncFilters(customFilters);

            SetSelectedFilters(selectedFilters, customFilters);
            CustomFilters = customFilters;

            actorMatters.Filters = customFilters;
            actorMatters.SearchString = searchString;
            actorMatters.Load();
            OnCollectionRefreshed();
        }

        /// <summary>
        /// Loads the selected virtual row if needed, so that Data is populated. Returns null when
        /// nothing is selected or when the data is not an ActorMatterReportItem.
        /// </summary>
        public ActorMatterReportItem GetSelectedActorMatterReportItem()
        {
            if (SelectedItem != null)
            {
                IVirtualListItem currentSelectItem = SelectedItem;
                if (!currentSelectItem.IsLoaded) { currentSelectItem.Load(); }

                return (currentSelectItem.Data as ActorMatterReportItem);
            }

            return null;
        }

        /// <summary>
        /// Rows whose data is null or of another type are skipped, so the result can be shorter
        /// than SelectedItems. When there is no selection the result is an empty list, not null.
        /// </summary>
        public List<ActorMatterReportItem> GetSelectedActorMatterReportItems()
        {
            List<ActorMatterReportItem> selectedActors = new List<ActorMatterReportItem>();

            if (SelectedItems != null)
            {
                foreach (var currentItem in SelectedItems)
                {
                    IVirtualListItem currentVirtualListItem = currentItem as IVirtualListItem;
                    if (!currentVirtualListItem.IsLoaded) { currentVirtualListItem.Load(); }

                    if (currentVirtualListItem.Data != null && currentVirtualListItem.Data is ActorMatterReportItem)
                    {
                        selectedActors.Add((ActorMatterReportItem)currentVirtualListItem.Data);
                    }
                }
            }

            return selectedActors;
        }
        #endregion

        #region Protected Methods

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);
        }

        /// <summary>
        /// The new report takes the current IncludeEmployees value. It is returned as IList for
        /// assignment to Collection, and ActorMatters reads it back by casting.
        /// </summary>
        protected IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            var customerList = new VirtualizedActorMatterReport(context, presetCriteria);
            customerList.IncludeEmployees = IncludeEmployees;

            return customerList;
        }

        protected FilterCollection CreateFilters(Context context)
        {
            return new ActorMatterReportFilters(context);
        }

        /// <summary>
        /// Unchecking is allowed only once both the filters and the collection exist and no queued
        /// step has IsLoading raised.
        /// </summary>
        protected override bool CanUncheckFilters()
        {
            return CustomFilters != null && Collection != null && IsLoading == 0;
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            return (SelectedItem != null && SelectedItem.IsLoaded);
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            return (SelectedItem != null && SelectedItem.IsLoaded);
        }

        /// <summary>
        /// Loads the selected row if needed and shows the preview control of the shared preview
        /// model for that row's actor id. With no selection the preview is cleared.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            if (SelectedItem != null)
            {
                if (!SelectedItem.IsLoaded)
                {
                    SelectedItem.Load();
                }
                SelectedItemPreviewControl = GetPreviewModel((SelectedItem.Data as ActorMatterReportItem).ActorId).PreviewControl;
            }
            else
            {
                SelectedItemPreviewControl = null;
            }
        }

        /// <summary>
        /// Skipped while the filters or the collection are still missing, for example before
        /// Initialize has finished. Inside a DeferRefresh scope it resyncs the filters, applies the
        /// current search terms from m_normalFilters and refreshes the report. The count update is
        /// queued only after the scope closes.
        /// </summary>
        protected internal override void UpdateFilter()
        {
            m_UpdateFilterThrottler.Queue(
                () =>
                {
                    lock (m_TaskSync)
                    {
                        if (CustomFilters != null && Collection != null)
                        {
                            IsLoading++;
                            using (ActorMatters.DeferRefresh())
                            {
                                SyncFilters(CustomFilters);
                                ActorMatters.SearchString = m_normalFilters;
                                ActorMatters.Refresh();
                            }
                            OnCollectionRefreshed();
                            IsLoading--;
                        }
                    }
                });
        }

        /// <summary>
        /// Unlike UpdateFilter, this refreshes only the report and the count. It neither resyncs
        /// the filters nor reapplies the search string.
        /// </summary>
        protected override void UpdateCustomFilters()
        {
            m_UpdateCustomFiltersThrottler.Queue(
                () =>
                {
                    lock (m_TaskSync)
                    {
                        if (ActorMatters != null)
                        {
                            IsLoading++;
                            ActorMatters.Refresh();
                            OnCollectionRefreshed();
                            IsLoading--;
                        }
                    }
                });
        }

        /// <summary>
        /// Only CorporationInfo and IndexedObject&lt;Matter&gt; changes trigger work. That work is
        /// queued on the 3-second throttler and takes m_TaskSync like the other refresh paths, but
        /// unlike them it does not raise IsLoading.
        /// </summary>
        protected virtual void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            if (e.Data is CorporationInfo || e.Data is IndexedObject<Matter>)
            {
                m_DataObjectNotifierThrottler.Queue(
                    () =>
                    {
                        lock (m_TaskSync)
                        {
                            if (ActorMatters != null)
                            {
                                SyncFilters(CustomFilters);
                               ActorMatters.Refresh();
                                var temp1 = ActorMatters.IsRefreshDeferred;
                                OnCollectionRefreshed();
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Typed view of Collection; it is null when Collection holds no
        /// VirtualizedActorMatterReport.
        /// </summary>
        private VirtualizedActorMatterReport ActorMatters
        {
            get
            {
                return Collection as VirtualizedActorMatterReport;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// ShouldShowOnlySelected is cleared at once, and the rest is queued. Inside one
        /// DeferRefresh scope, an active text search is cleared and the report refreshed, and then
        /// every selected item of each MultiFilter is deselected. The count update follows after
        /// the scope closes.
        /// </summary>
        protected override void UncheckFilters()
        {
            ShouldShowOnlySelected = false;
            m_UncheckFiltersThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    using (ActorMatters.DeferRefresh())
                    {
                        if (!string.IsNullOrEmpty(Filter))
                        {
                            // The backing field is cleared directly and the notification is raised
                            // by hand, so bindings see the empty search without going through the
                            // Filter setter.
                            m_Filter = string.Empty;
                            m_normalFilters = null;
                            NotifyPropertyChanged("Filter");
                            SyncFilters(CustomFilters);
                            ActorMatters.SearchString = m_normalFilters;
                            ActorMatters.Refresh();
                        }

                        foreach (var filter in CustomFilters)
                        {
                            if (filter is MultiFilter)
                            {
                                foreach (var item in ((MultiFilter) filter).GetSelectedItems())
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                    }
                    OnCollectionRefreshed();
                    IsLoading--;
                }


            });
        }

        /// <summary>
        /// BTMatterActor.SyncFilters first receives the filters, the current search terms,
        /// PresetCriteria and IncludeEmployees. The collection-view work then runs through the UI
        /// dispatcher's Invoke.
        /// </summary>
        protected virtual void SyncFilters(FilterCollection filters)
        {
            BTMatterActor.SyncFilters(Context, filters, m_normalFilters, PresetCriteria, includeEmployees: IncludeEmployees);

            Utilities.Singleton<JCUIDispatcher>.Instance.Current.Invoke(() =>
            {
                // First call: a view is installed over each MultiFilter's items, hiding entries
                // without matches. For a TreeViewFilter, the root view and the view of every node
                // that has children keep items with HasMatches or HasInnerMatch; the views of
                // other multi filters keep only items with HasMatches.
                if (MultiFiltersCollectionViews.Count == 0)
                {
                    foreach (MultiFilter filter in filters.Where(x => x is MultiFilter))
                    {
                        if (filter is TreeViewFilter)
                        {
                            var treeViewFilter = (TreeViewFilter)filter;

                            ICollectionView rootsView = CollectionViewSource.GetDefaultView(treeViewFilter.Items);
                            if (rootsView != null)
                            {
                                rootsView.Filter = x => ((TreeViewFilterItem)x).HasMatches || ((TreeViewFilterItem)x).HasInnerMatch;
                                MultiFiltersCollectionViews.Add(rootsView);
                            }

                            foreach (var child in treeViewFilter.GetFlatItems().Where(x => x.Children.Any()))
                            {

                                ICollectionView childrenView = CollectionViewSource.GetDefaultView(child.Children);
                                if (childrenView != null)
                                {
                                    childrenView.Filter = x => ((TreeViewFilterItem)x).HasMatches || ((TreeViewFilterItem)x).HasInnerMatch;
                                    MultiFiltersCollectionViews.Add(childrenView);
                                }
                            }
                        }
                        else
                        {
                            ICollectionView collectionView = CollectionViewSource.GetDefaultView(filter.Items);
                            collectionView.Filter = x => ((FilterItem)x).HasMatches;
                            MultiFiltersCollectionViews.Add(collectionView);
                        }
                    }
                }
                else
                {
                    // Later calls reuse the stored views and call Refresh, so the predicates are
                    // re-evaluated against the match flags that were just synced.
                    foreach (var item in MultiFiltersCollectionViews)
                    {
                        item.Refresh();
                    }
                }
            });
        }

        /// <summary>
        /// Queued on the 1-second throttler. RealCount is read from the report's GetRealCount while
        /// IsLoading is raised.
        /// </summary>
        protected virtual void OnCollectionRefreshed()
        {
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    RealCount = ActorMatters.GetRealCount();
                    IsLoading--;
                }
            });
        }

        /// <summary>
        /// Exports the selected rows when there are any, and otherwise every row of the report. Any
        /// unloaded row triggers LoadRange(0, Count) over the whole report before that row is
        /// returned. The report is generated only when column definitions exist.
        /// </summary>
        protected override void ExecuteExportToExcel(object parameter)
        {
            ExportToExcel exportToExcel = new ExportToExcel();

            if (SelectedItems.Any())
            {
                exportToExcel.dataToPrint = SelectedItems.Cast<IVirtualListItem>().Select(x =>
                {
                    if (!x.IsLoaded)
                    {
                        ActorMatters.LoadRange(0, ActorMatters.Count);
                    }
                    return x;
                }).ToList();
            }
            else
            {
                exportToExcel.dataToPrint = ActorMatters.Select(x =>
                {
                    if (!x.IsLoaded)
                    {
                        ActorMatters.LoadRange(0, ActorMatters.Count);
                    }
                    return x;
                }).ToList();
            }
            if (ColumnDefinitions != null && ColumnDefinitions.Count > 0)
            {
                exportToExcel.SetColumns(ColumnDefinitions);
                exportToExcel.GenerateReport();
            }
        }

        protected override bool CanExecuteExportToExcel(object parameter)
        {
            return Collection != null && IsLoading == 0;
        }


        /// <summary>
        /// Adds the actor icon, the sortable name and the relations columns. The matter-description
        /// column, flattened by JCFlattenStringConverter, is added only when the ids are not
        /// exactly one: null, empty or several.
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCIconColumnDefinition(BUIStrings.MatterPerson, "Data.ActorId", new JCActorIdToIconConverter(Context)) { IsReadOnly = true, UniqueTag= "JCMatterActorCollectionModel.ActorId" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterPerson, "Data.ActorName", false, false) { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "JCMatterActorCollectionModel.Name" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterPersonStatus, "Data.Relations", false, false) { Width = 0, IsReadOnly = true, IsSortable = false, UniqueTag = "JCMatterActorCollectionModel.Relations" });

            if (m_MatterIds == null || m_MatterIds.Length != 1)
            {
                ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterDescription", false, false) { IsReadOnly = true,IsSortable=true,Converter = new JCFlattenStringConverter(), UniqueTag = "JCMatterActorCollectionModel.MatterDesc" });
            }
        }

        /// <summary>
        /// The added right-hand button runs OpenItemCommand. It uses the OK icon style in
        /// CloseOnSelect mode and the edit button style otherwise.
        /// </summary>
        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary[CloseOnSelect ? "ToolbarOkIconButton" : "EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit));
        }

        /// <summary>
        /// In CloseOnSelect mode the window is modal, the collection is detached after it closes,
        /// and the modal result is returned, so the caller can then read the selection. Otherwise
        /// the window opens non-modally, true is returned at once, and Collection is cleared when
        /// the window closes.
        /// </summary>
        public bool ShowDialog()
        {
            JCEmptyWindow customWindowNonModal = new JCEmptyWindow
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ActorsIcon"] as Style,
                WindowState = WindowState.Maximized
            };
            if (CloseOnSelect)
            {
                var result = ContainerManager.ShowModal(customWindowNonModal, BUIStrings.MatterPersonWindowTitle, ControlView, this);
                DetachCollection();
                return result;
            }
            ContainerManager.ShowNonModal(customWindowNonModal, BUIStrings.MatterPersonWindowTitle, ControlView, this);
            customWindowNonModal.Closed += delegate
            {
                Collection = null;
            };
            return true;
        }
        /// <summary>
        /// In CloseOnSelect mode this closes the container with true as its result. Otherwise it
        /// loads the row and shows the shared edit model for its actor, passing closeOnSelection
        /// true. It then clears the model's Data so the reused model does not keep that actor.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {

            if (SelectedItem != null) {
                if (!CloseOnSelect)
                {
                    if (!SelectedItem.IsLoaded)
                    {
                        SelectedItem.Load();
                    }
                    var editModel = GetEditModel((SelectedItem.Data as ActorMatterReportItem).ActorId, true);
                    editModel.ShowDialog("");
                    editModel.Data = null;
                }
                else
                {
                    ContainerManager.CloseContainer(true);
                }
            }
        }
        #endregion
        /// <summary>
        /// A single preview model is reused: the first nonzero id creates it with MatterRef, and
        /// later ids only replace its Data. An id of 0 returns the current model unchanged, which
        /// is null if none has been created yet.
        /// </summary>
        protected virtual JCEditActorModel GetPreviewModel(int actorid=0)
        {
            // Create model
            if (actorid != 0)
            {
                Actor actor = Singleton<ActorCreator>.Instance.Create(actorid, Context);
                if (m_ActorPreviewModel == null)
                {
                    m_ActorPreviewModel = new JCEditActorModel(actor, false, null, true) { MatterRef = this.MatterRef };
                }
                else
                {
                    m_ActorPreviewModel.Data = actor;
                }
            } 
            return m_ActorPreviewModel;
        }
        /// <summary>
        /// Same reuse as the preview model. On reuse, CloseOnExistingActorSelection is reset from
        /// the argument, because the constructor applies it only when the model is created.
        /// </summary>
        private JCEditActorModel GetEditModel(int actorid, bool closeOnSelection = false)
        {
            // Create model
            if (actorid != 0)
            {
                Actor actor = Singleton<ActorCreator>.Instance.Create(actorid, Context);
                if (m_ActorEditModel == null)
                {
                    m_ActorEditModel = new JCEditActorModel(actor, closeOnSelection, null, true);
                }
                else
                {
                    m_ActorEditModel.Data = actor;
                    m_ActorEditModel.CloseOnExistingActorSelection = closeOnSelection;
                }
            }
            return m_ActorEditModel;
        }

        /// <summary>
        /// Created once on first access. It is enabled only when both CanAddItems and
        /// CanRemoveItems are true.
        /// </summary>
        public ICommand EditPersonCommand
        {
            get
            {
                if (m_EditPersonCommand == null)
                {
                    m_EditPersonCommand = new RelayCommand(x => { ExecuteEditPersonCommand(x); }, x => { return CanExecuteEditPersonCommand(x); });
                }
                return m_EditPersonCommand;
            }
        }

        #region Edit Involved Person

        /// <summary>
        /// With exactly one id, that matter is created directly. Otherwise read access to the
        /// matter-number feature is required, and a matter picker limited to the ids (or
        /// unrestricted when the array is null) chooses the matter. A cancelled picker or no
        /// selection leaves matter null, so nothing is edited.
        /// </summary>
        private void ExecuteEditPersonCommand(object x)
        {
            Matter matter = null;

            if (m_MatterIds == null || m_MatterIds.Length != 1)
            {
                if (!Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.MatterNumberProperty, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Read, Context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return;
                }

                MatterReportView view = new MatterReportView((m_MatterIds != null) ? new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, m_MatterIds, Criterion.Operators.In, null) : null, true, Context, null);
                view.InitializeFind();

                if (view.ShowDialog())
                {
                    matter = view.GetSelectedMatter();
                }
            }
            else
            {
                matter = Singleton<MatterCreator>.Instance.Create(m_MatterIds.First(), Context);
            }

            if (matter != null)
            {
                MatterHelper.EditIntervenors(matter.Id, Context, ContainerManager);
            }
        }

        private bool CanExecuteEditPersonCommand(object parameter)
        {
            return CanAddItems && CanRemoveItems;
        }

        /// <summary>
        /// Returns the Actor of the selected row, or null when no row is selected or its data is
        /// not an ActorMatterReportItem.
        /// </summary>
        public Actor GetSelectedActor()
        {
            ActorMatterReportItem actorMatterReportItem = GetSelectedActorMatterReportItem();

            if (actorMatterReportItem != null)
            {
                return actorMatterReportItem.Actor;
            }

            return null;
        }

        /// <summary>
        /// The collection's Tracker is stopped while the selected actors are added and is started
        /// again before the collection is returned.
        /// </summary>
        public ActorCollection GetSelectedActors()
        {
            ActorCollection actorCollection = new ActorCollection(Context);
            actorCollection.Tracker.Stop();

            foreach (var item in GetSelectedActorMatterReportItems())
            {
                actorCollection.Add(item.Actor);
            }

            actorCollection.Tracker.Start();

            return actorCollection;
        }
        #endregion

    }
}
