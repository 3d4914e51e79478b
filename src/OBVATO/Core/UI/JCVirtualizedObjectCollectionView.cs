/*
 * A base for list views that show objects of type T from a virtualized, lazily loaded collection,
 * with filter panels, selection helpers, Excel export and a three-state active/inactive/all
 * toggle. Subclasses supply the collection, the filter set and how an id is read from an object.
 * Initialize or InitializeAsync builds the columns, creates the collection and filters, and loads
 * from index 0. Later filter changes, resets and data-object notifications are queued on
 * throttlers and run under the shared m_TaskSync lock, with IsLoading raised around the work so
 * commands that test IsLoading == 0 stay disabled meanwhile. After each refresh
 * OnCollectionRefreshed queues a recount into RealCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Linq;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace OBVATO.Core.UI
{
    public abstract class JCVirtualizedObjectCollectionView<T> : JCVirtualCollectionView where T : class
    {
        /// <summary>
        /// Backing value for RealCount, filled only by OnCollectionRefreshed from
        /// VirtualizedObjects.GetRealCount.
        /// </summary>
        private long m_RealCount;
        /// <summary>
        /// Views that SyncFilters builds over the filter collections. ReloadFilters clears this
        /// list and ResetFilters sets it to null, and either way SyncFilters builds the views again
        /// on its next call instead of refreshing them.
        /// </summary>
        private List<ICollectionView> m_MultiFiltersCollectionViews;
        
        private ICommand m_AcceptSelectionCommand;

        /// <summary>
        /// null shows all objects, true only active ones and false only inactive ones;
        /// ToggleFilterActiveStyle and ToggleFilterActiveToolTip are derived from it.
        /// </summary>
        private bool? m_ShowFilterActive = null;
        private ICommand m_ToggleFilterActiveCommand = null;
        private ObservableCollection<NamedRelayCommand> m_ToggleFilterActiveCommands = null;

        /// <summary>
        /// Queues reactions to data-object changes; built in the constructor with a three-second
        /// span and the view's cancellation token.
        /// </summary>
        protected JCThrottler m_DataObjectNotifierThrottler;
        /// <summary>
        /// Queues RealCount updates; built with a one-second span and the same cancellation token.
        /// </summary>
        protected JCThrottler m_OnCollectionRefreshedThrottler;

        /// <summary>
        /// Passes null as the base's first argument, so Collection and VirtualizedObjects stay null
        /// until Initialize or InitializeAsync calls CreateCollection.
        /// </summary>
        public JCVirtualizedObjectCollectionView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false) : base(null, context, containerManager, closeOnSelect)
        {
            // Kept and handed to CreateCollection each time the view is initialized.
            PresetCriteria = presetCriteria;
            m_DataObjectNotifierThrottler = new JCThrottler(1, new TimeSpan(0, 0, 3), true, m_CancellationToken.Token);
            m_OnCollectionRefreshedThrottler = new JCThrottler(1, new TimeSpan(0, 0, 1), true, m_CancellationToken.Token);
        }

        public ICriteria PresetCriteria
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized filter selection that GetDefaultFilters turns into default filters, read on
        /// initialize and when filters are recreated.
        /// </summary>
        public string SelectedFilters
        {
            get;
            set;
        }

        public long RealCount
        {
            get => m_RealCount;
            // Raises the change only when the count really differs, so unchanged counts after a
            // refresh do not notify bindings.
            set
            {
                if (m_RealCount != value)
                {
                    m_RealCount = value;
                    NotifyPropertyChanged("RealCount");
                }
            }
        }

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

        /// <summary>
        /// Subscribes to DataObjectNotifier so changes to data objects can refresh this view;
        /// DetachCollection removes the same handler.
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
        /// Columns, collection and filter objects are created on the calling thread; loading the
        /// filters and the first page is handed to JCUIDispatcher.ExecuteTask under m_TaskSync,
        /// with IsLoading raised for its duration.
        /// </summary>
        public void InitializeAsync()
        {
            this.BuildColumnDefinitions();

            this.Collection = this.CreateCollection(this.Context, this.PresetCriteria);
            var virtualizedObjects = this.VirtualizedObjects;

            // When CreateCollection returns a list that is not a VirtualizedObjectCollection<T>,
            // the as-cast yields null and no filters are set up or loaded.
            if(virtualizedObjects == null)
            {
                return;
            }

            var customFilters = this.CreateFilters(this.Context);
            // Thread safety is turned on before the filters are handed to the task that loads
            // them.
            customFilters.EnableUIThreadSafety();

            JCUIDispatcher.ExecuteTask(() =>
            {
                lock (m_TaskSync)
                {
                    this.IsLoading++;
                    DoInitialize(virtualizedObjects, customFilters, SelectedFilters, m_normalFilters);
                    this.IsLoading--;
                }
            });
        }

        /// <summary>
        /// Same steps as InitializeAsync, but DoInitialize runs on the calling thread, without the
        /// lock or an IsLoading change.
        /// </summary>
        public void Initialize()
        {
            this.BuildColumnDefinitions();

            this.Collection = this.CreateCollection(this.Context, this.PresetCriteria);
            var virtualizedObjects = this.VirtualizedObjects;

            if (virtualizedObjects == null)
            {
                return;
            }

            var customFilters = this.CreateFilters(this.Context);
            customFilters.EnableUIThreadSafety();
            DoInitialize(virtualizedObjects, customFilters, SelectedFilters, m_normalFilters);
        }

        /// <summary>
        /// DefaultFilters is set before the filters are loaded (editable) or initialized. Then the
        /// filter views are synced and the selection applied, and only after that are the filters
        /// and search terms attached to the collection and the load from index 0 started, so the
        /// first load already uses them.
        /// </summary>
        protected virtual void DoInitialize(VirtualizedObjectCollection<T> virtualizedObjects, FilterCollection customFilters, string selectedFilters, string[] searchString)
        {
            customFilters.DefaultFilters = this.GetDefaultFilters(selectedFilters);

            if(CanEditFilters)
            {
                customFilters.LoadFilters();
            }
            else
            {
                customFilters.Initialize();
            }

            this.SyncFilters(customFilters);

            this.SetSelectedFilters(selectedFilters, customFilters);

            this.CustomFilters = customFilters;
            virtualizedObjects.Filters = (FilterCollection)customFilters;
            virtualizedObjects.SearchString = searchString;
            virtualizedObjects.Load(0);

            // Queues a RealCount update for the freshly loaded collection.
            this.OnCollectionRefreshed();
        }

        /// <summary>
        /// Returns null for a null or empty string and when the parsed selection holds no entries.
        /// Each entry adds its Filter key to SelectedFilters; a non-empty Value becomes a
        /// MultiFilterSetting whose item ids come from the comma-separated parts, for example Value
        /// "3,x,7" gives ids 3, 0, 7.
        /// </summary>
        protected FilterCollectionSettings GetDefaultFilters(string selectedFilters)
        {
            if (string.IsNullOrEmpty(selectedFilters))
            {
                return null;
            }

            var jcCustomFilterSelections = new JCCustomFilterSelections();
            jcCustomFilterSelections.StringSettings = selectedFilters;

            if(jcCustomFilterSelections.Count == 0)
            {
                return null;
            }

            var filterCollectionSettings = new FilterCollectionSettings();
            filterCollectionSettings.SelectedFilters = new List<string>();
            filterCollectionSettings.MultiFilterItems = new List<MultiFilterSetting>();

            foreach (var jcCustomFilterSelection in jcCustomFilterSelections)
            {
                filterCollectionSettings.SelectedFilters.Add(jcCustomFilterSelection.Filter);

                if (!string.IsNullOrEmpty(jcCustomFilterSelection.Value))
                {
                    var ids = jcCustomFilterSelection.Value.Split(new char[] { ',' });

                    filterCollectionSettings.MultiFilterItems.Add(new MultiFilterSetting()
                    {
                        Key = jcCustomFilterSelection.Filter,
                        Items = ids.Select(x =>
                        {
                            // TryParse leaves id at 0 for a part that does not parse, so bad or
                            // empty parts turn into id 0 rather than throwing.
                            int id = 0;
                            int.TryParse(x, out id);
                            return new MultiFilterItemSetting() { Id = id };
                        }).ToArray()
                    });
                }
            }

            return filterCollectionSettings;
        }

        /// <summary>
        /// The new filter set is built at once and carries over the attributes of the old one. The
        /// throttled work then clears the tracked views so SyncFilters builds views over the new
        /// filter instances instead of refreshing views of the old ones.
        /// </summary>
        protected override void ReloadFilters()
        {
            var customFilters = ReCreateFilters(this.Context);
            customFilters.EnableUIThreadSafety();

            this.m_UpdateFilterThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    this.IsLoading++;
                    this.MultiFiltersCollectionViews.Clear();
                    this.SyncFilters(customFilters);
                    this.CustomFilters = customFilters;

                    if (this.VirtualizedObjects != null)
                    {
                        this.VirtualizedObjects.Filters = customFilters;
                        this.VirtualizedObjects.Load(0);
                    }

                    this.OnCollectionRefreshed();
                    this.IsLoading--;
                }
            });
        }

        /// <summary>
        /// Loading takes place only when the returned list is a
        /// VirtualizedObjectCollection&lt;T&gt;; any other list leaves VirtualizedObjects null.
        /// </summary>
        protected abstract IList CreateCollection(Context context, ICriteria presetCriteria);

        protected abstract FilterCollection CreateFilters(Context context);

        public virtual int[] GetAllIds()
        {
            return VirtualizedObjects.GetIds().ToArray();
        }

        /// <summary>
        /// Loads each unloaded selected item on the spot before reading its Data. Items whose Data
        /// is null or not a T are skipped, so the array can be shorter than the selection; with no
        /// SelectedItems it is empty.
        /// </summary>
        public int[] GetSelectedIds()
        {
            var idList = new List<int>();

            if(SelectedItems != null)
            {
                foreach (IVirtualListItem selectedItem in SelectedItems)
                {
                    if (!selectedItem.IsLoaded)
                    {
                        selectedItem.Load();
                    }

                    if (selectedItem.Data != null && selectedItem.Data is T)
                    {
                        idList.Add(this.GetVirtualObjectId((T)selectedItem.Data));
                    }
                }
            }

            return idList.ToArray();
        }

        /// <summary>
        /// Returns 0 when nothing usable is selected, so callers get 0 as the value for no
        /// selection.
        /// </summary>
        public int GetSelectedId()
        {
            var virtualObject = this.GetSelectedVirtualObject();

            if(virtualObject == null)
            {
                return 0;
            }

            return this.GetVirtualObjectId(virtualObject);
        }

        /// <summary>
        /// Forces the selected item to load if needed and returns its data as T, or null when
        /// nothing is selected or the data is not a T.
        /// </summary>
        public T GetSelectedVirtualObject()
        {
            if (SelectedItem != null && SelectedItem != null)
            {
                var selected = SelectedItem;
                if (!selected.IsLoaded)
                {
                    selected.Load();
                }

                if (selected.Data != null && selected.Data is T)
                {
                    return (T)selected.Data;
                }
            }

            return null;
        }

        /// <summary>
        /// Same loading and type checks as GetSelectedIds, but returns the objects themselves.
        /// </summary>
        public IEnumerable<T> GetSelectedVirtualObjects()
        {
            var selectedItems = new List<T>();

            if (SelectedItems != null)
            {
                foreach (IVirtualListItem selectedItem in SelectedItems)
                {
                    if (!selectedItem.IsLoaded)
                    {
                        selectedItem.Load();
                    }

                    if (selectedItem.Data != null && selectedItem.Data is T)
                    {
                        selectedItems.Add((T)selectedItem.Data);
                    }
                }
            }

            return selectedItems;
        }

        /// <summary>
        /// Declared with new, so it runs only when called through this type. OpenItemCommand is
        /// pointed at AcceptSelectionCommand before Initialize runs, then the right toolbar is
        /// replaced by a single OK button and the left toolbar by a reset-filters button.
        /// </summary>
        public new void InitializeFind()
        {
            this.OpenItemCommand = this.AcceptSelectionCommand;
            this.Initialize();
            this.CloseOnSelect = true;
            this.RightToolbarItems.Clear();
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, this.AcceptSelectionCommand, UIStrings.TxtAcceptSelect, null));
            LeftToolbarItems.Clear();
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, ClearFiltersCommand, UIStrings.ResetFilters, null));
        }

        /// <summary>
        /// Builds a fresh filter set the same way DoInitialize does, then copies the attributes of
        /// each current filter onto the new filter with the same Key, so user settings survive the
        /// rebuild. New filters without a match keep their defaults. CustomFilters must already be
        /// set.
        /// </summary>
        protected FilterCollection ReCreateFilters(Context context)
        {
            var oldFilters = this.CustomFilters;
            var customFilters = this.CreateFilters(context);
            customFilters.DefaultFilters = GetDefaultFilters(SelectedFilters);

            if (CanEditFilters)
            {
                customFilters.LoadFilters();
            }
            else
            {
                customFilters.Initialize();
            }

            foreach (var newFilter in customFilters)
            {
                var oldFilter = oldFilters.FirstOrDefault(x => x.Key == newFilter.Key);

                if (oldFilter != null)
                {
                    newFilter.CopyAttributes(oldFilter);                    
                }
            }

            return customFilters;
        }

        protected virtual void ResetFilters(bool keepSelection = true)
        {
            // The old filters are copied to a list before Reset so their attributes can still be
            // read afterwards.
            List<IFilter> oldFilters = this.CustomFilters.ToList();
            // Setting the list to null makes SyncFilters build the views again, since the property
            // getter creates an empty list.
            this.m_MultiFiltersCollectionViews = null;
            this.CustomFilters.Reset();

            // With keepSelection false, as in UncheckFilters, the filters stay in their reset
            // state.
            if (keepSelection)
            {
                foreach (var newFilter in this.CustomFilters)
                {
                    var oldFilter = oldFilters.FirstOrDefault(x => x.Key == newFilter.Key);

                    if (oldFilter != null)
                    {
                        newFilter.CopyAttributes(oldFilter);
                    }
                }
            }

            this.SyncFilters(this.CustomFilters);
        }

        protected override bool CanUncheckFilters()
        {
            // Unchecking is allowed only once filters and collection exist and no throttled work
            // is running.
            return this.CustomFilters != null && this.Collection != null && this.IsLoading == 0;
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Delete needs a loaded item, since the item's data is read only after loading.
            return SelectedItem != null && SelectedItem.IsLoaded;
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            return SelectedItem != null && SelectedItem.IsLoaded;
        }

        /// <summary>
        /// Queued on the update throttler and skipped when the view is not initialized.
        /// DeferRefresh groups the view sync, the new search terms and the refresh into one
        /// refresh, and the count is queued only after the deferral ends.
        /// </summary>
        protected internal override void UpdateFilter()
        {
            this.m_UpdateFilterThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    if (this.CustomFilters != null && this.Collection != null)
                    {
                        this.IsLoading++;
                        using (VirtualizedObjects.DeferRefresh())
                        {
                            this.SyncFilters(this.CustomFilters);
                            this.VirtualizedObjects.SearchString = m_normalFilters;
                            this.VirtualizedObjects.Refresh();
                        }
                        this.OnCollectionRefreshed();
                        this.IsLoading--;
                    }
                }
            });
        }
        private bool CanExecuteToggleFilterActiveCommand(string p)
        {
            // Ignores its argument; every toggle command is enabled only while nothing is loading.
            return IsLoading == 0;
        }

        /// <summary>
        /// Refreshes the collection with the current filters without syncing the filter views or
        /// changing the search terms.
        /// </summary>
        protected override void UpdateCustomFilters()
        {
            this.m_UpdateCustomFiltersThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    if (this.VirtualizedObjects != null)
                    {
                        this.IsLoading++;
                        this.VirtualizedObjects.Refresh();
                        this.OnCollectionRefreshed();
                        this.IsLoading--;
                    }
                }
            });
        }

        protected virtual void ExecuteDeleteTransaction(DbStorage.MethodInTransaction method, string confirmation = null)
        {
            // With no text given, the standard delete confirmation is used.
            if (confirmation == null)
            {
                confirmation = UIStrings.TxtDeleteConfirm;
            }

            if (JCMsgBox.ShowYesNo(confirmation,
                MessageBoxYesNoAction.Delete, "",
                System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    // Runs only after the user answers Yes. A status other than Status.Default and
                    // any exception are shown as error messages rather than passed on.
                    var status = Context.Storage.Transaction(method);

                    if (status != Status.Default)
                    {
                        JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
                    }
                }
                catch (Exception ex)
                {
                    JCMsgBox.ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns false here, so a subclass must override it before data-object changes have any
        /// effect.
        /// </summary>
        protected virtual bool CanExecuteDataObjectNotifier(DataObjectChangedEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Matching changes are queued on the three-second throttler, so a burst of notifications
        /// can lead to fewer reloads. Filters are reset while keeping their selection and the
        /// collection is refreshed; for a new object AddItem runs only when the refresh is not
        /// deferred.
        /// </summary>
        protected virtual void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            if (CanExecuteDataObjectNotifier(e))
            {
                this.m_DataObjectNotifierThrottler.Queue(() =>
                {
                    lock (m_TaskSync)
                    {
                        if (this.VirtualizedObjects != null)
                        {
                            this.ResetFilters(true);
                            this.VirtualizedObjects.Refresh();

                            if (!this.VirtualizedObjects.IsRefreshDeferred && e.IsNew)
                            {
                                this.AddItem(e.Data.Id);
                            }
                            this.OnCollectionRefreshed();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Runs on the UI thread and finds the object's position among the collection ids. For ids
        /// [5, 9, 12] and objectId 9 the index is 1, so Collection[1] goes to OnItemAdded; a
        /// missing id or an index at or beyond Collection.Count does nothing.
        /// </summary>
        protected void AddItem(int objectId)
        {
            JCUIDispatcher.ExecuteUI(() =>
            {
                var ids = this.VirtualizedObjects.GetIds();
                if (ids != null)
                {
                    var index = ids.IndexOf(objectId);

                    if (index != -1)
                    {
                        if (index < this.Collection.Count)
                        {
                            this.OnItemAdded(this.Collection[index]);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// null until initialization, and whenever Collection is not a
        /// VirtualizedObjectCollection&lt;T&gt;.
        /// </summary>
        protected VirtualizedObjectCollection<T> VirtualizedObjects
        {
            get
            {
                return this.Collection as VirtualizedObjectCollection<T>;
            }
        }

        /// <summary>
        /// Supplies the ids returned by GetSelectedIds and GetSelectedId.
        /// </summary>
        protected abstract int GetVirtualObjectId(T virtualObject);

        protected override void UncheckFilters()
        {
            // The show-only-selected mode is turned off at once, before the queued work runs.
            this.ShouldShowOnlySelected = false;
            this.m_UncheckFiltersThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    this.IsLoading++;
                    using (VirtualizedObjects.DeferRefresh())
                    {
                        // The text filter and the search terms are cleared and the Filter binding
                        // is notified; the null search terms then reach the collection inside the
                        // same deferred refresh as the filter reset.
                        this.m_Filter = string.Empty;
                        this.m_normalFilters = null;
                        NotifyPropertyChanged("Filter");
                        this.ResetFilters(false);
                        this.VirtualizedObjects.SearchString = m_normalFilters;
                        this.VirtualizedObjects.Refresh();
                    }
                    this.OnCollectionRefreshed();
                    this.IsLoading--;
                }
            });
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher, since it creates and refreshes WPF collection
        /// views. GetDefaultView returns one shared view per source, so its predicate affects every
        /// control bound to that collection. The first call after the list was emptied builds and
        /// tracks the views; later calls only refresh them.
        /// </summary>
        protected virtual void SyncFilters(FilterCollection filters)
        {
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(() =>
            {
                if (this.MultiFiltersCollectionViews.Count == 0)
                {
                    ICollectionView collectionView = CollectionViewSource.GetDefaultView(filters);

                    // When filters cannot be edited, filters without matches are hidden. Editable
                    // filter sets stay fully visible, and that view is not tracked.
                    if (!CanEditFilters)
                    {
                        collectionView.Filter = delegate (object filter)
                        {
                            return filter is IFilter && ((IFilter)filter).HasMatches;
                        };
                        this.MultiFiltersCollectionViews.Add(collectionView);
                    }

                    foreach (MultiFilter multiFilter in filters.Where(x => x is MultiFilter))
                    {
                        // For tree filters the root items and every children collection of any
                        // node with children get a predicate that also keeps nodes whose
                        // descendants match, so parents of matching leaves stay visible.
                        if (multiFilter is TreeViewFilter)
                        {
                            var treeViewFilter = (TreeViewFilter)multiFilter;
                            collectionView = CollectionViewSource.GetDefaultView(treeViewFilter.Items);

                            if (collectionView != null)
                            {
                                collectionView.Filter = delegate (object x)
                                {
                                    return ((TreeViewFilterItem)x).HasMatches || ((TreeViewFilterItem)x).HasInnerMatch;
                                };
                                this.MultiFiltersCollectionViews.Add(collectionView);
                            }

                            foreach (var item in treeViewFilter.GetFlatItems().Where(x => x.Children.Any()))
                            {
                                collectionView = CollectionViewSource.GetDefaultView(item.Children);
                                if (collectionView != null)
                                {
                                    collectionView.Filter = delegate (object x)
                                    {
                                        return ((TreeViewFilterItem)x).HasMatches || ((TreeViewFilterItem)x).HasInnerMatch;
                                    };

                                    this.MultiFiltersCollectionViews.Add(collectionView);
                                }
                            }
                        }
                        else
                        {
                            // Other multi filters show only the items that have matches.
                            collectionView = CollectionViewSource.GetDefaultView(multiFilter.Items);
                            collectionView.Filter = delegate (object x)
                            {
                                return ((FilterItem)x).HasMatches;
                            };

                            this.MultiFiltersCollectionViews.Add(collectionView);
                        }
                    }
                }
                else
                {
                    foreach (var view in this.MultiFiltersCollectionViews)
                    {
                        // Refresh re-evaluates each predicate against the HasMatches values of the
                        // latest load.
                        view.Refresh();
                    }
                }
            });
        }

        /// <summary>
        /// Queued on the one-second throttler, so several refreshes close together can share a
        /// single recount of RealCount.
        /// </summary>
        protected virtual void OnCollectionRefreshed()
        {
            this.m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    this.IsLoading++;
                    if (this.VirtualizedObjects != null)
                    {
                        this.RealCount = this.VirtualizedObjects.GetRealCount();
                    }
                    this.IsLoading--;
                }
            });
        }

        /// <summary>
        /// Created once on first access; it closes the container with true and is enabled only when
        /// something is selected.
        /// </summary>
        public ICommand AcceptSelectionCommand
        {
            get
            {
                if (this.m_AcceptSelectionCommand == null)
                {
                    this.m_AcceptSelectionCommand = new NamedRelayCommand(
                        "",
                        new Action<object>(this.ExecuteAcceptSelectionCommand),
                        new Predicate<object>(this.CanExecuteAcceptSelectionCommand));
                }

                return this.m_AcceptSelectionCommand;
            }
        }

        private void ExecuteAcceptSelectionCommand(object parameter)
        {
            this.ContainerManager.CloseContainer(true);
        }

        private bool CanExecuteAcceptSelectionCommand(object parameter)
        {
            return SelectedItems.Any();
        }

        /// <summary>
        /// Exports the selected items when there are any, otherwise the whole collection. When an
        /// item is not yet loaded, the entire collection range is loaded before that item is
        /// returned. A report is generated only when columns are defined.
        /// </summary>
        protected override void ExecuteExportToExcel(object parameter)
        {
            var excelGenerator = new ExportToExcel();
            excelGenerator.FooterData = this.FooterExcelData;
            if (SelectedItems.Any())
            {
                excelGenerator.dataToPrint = SelectedItems.Cast<IVirtualListItem>()
                    .Select(x =>
                    {
                        if (!x.IsLoaded)
                        {
                            this.VirtualizedObjects.LoadRange(0, this.VirtualizedObjects.Count);
                        }

                        return x;
                    }).ToList();
            }
            else
            {
                excelGenerator.dataToPrint = this.VirtualizedObjects.Select(x =>
                    {
                        if (!x.IsLoaded)
                        {
                            this.VirtualizedObjects.LoadRange(0, this.VirtualizedObjects.Count);
                        }
                        return x;
                    }).ToList();
            }
            if (this.ColumnDefinitions != null && this.ColumnDefinitions.Count > 0)
            {
                excelGenerator.SetColumns(this.ColumnDefinitions);
                excelGenerator.GenerateReport();
            }
        }

        /// <summary>
        /// Empty by default; subclasses can return footer values keyed by int for the export.
        /// </summary>
        protected virtual Dictionary<int, object> FooterExcelData
        {
            get
            {
                return new Dictionary<int, object>();
            }
        }

        protected override bool CanExecuteExportToExcel(object parameter)
        {
            // Export is enabled only once the collection exists and no throttled work is running.
            return Collection != null && IsLoading == 0;
        }

        public ICommand ToggleFilterActiveCommand
        {
            get
            {
                if (m_ToggleFilterActiveCommand == null)
                {
                    // Passes the string "toggle", which is neither null nor a bool, so each click
                    // cycles the state in ExecuteToggleFilterActiveCommand.
                    m_ToggleFilterActiveCommand = new RelayCommand((x) => ExecuteToggleFilterActiveCommand("toggle"), 
                        (x) => CanExecuteToggleFilterActiveCommand(null));
                }

                return m_ToggleFilterActiveCommand;
            }
        }

        /// <summary>
        /// The three drop-down entries pass true, false and null, which set the state directly
        /// instead of cycling it.
        /// </summary>
        public ObservableCollection<NamedRelayCommand> ToggleFilterActiveCommands
        {
            get
            {
                if (m_ToggleFilterActiveCommands == null)
                {
                    m_ToggleFilterActiveCommands = new ObservableCollection<NamedRelayCommand>();

                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterActive, 
                        (x) => ExecuteToggleFilterActiveCommand(true), (x) => CanExecuteToggleFilterActiveCommand(null)));

                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterInactive, 
                        (x) => ExecuteToggleFilterActiveCommand(false), (x) => CanExecuteToggleFilterActiveCommand(null)));
                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterAll, 
                        (x) => ExecuteToggleFilterActiveCommand(null), (x) => CanExecuteToggleFilterActiveCommand(null)));
                }

                return m_ToggleFilterActiveCommands;
            }
        }

        public System.Windows.Style ToggleFilterActiveStyle
        {
            get
            {
                if (ShowFilterActive.HasValue)
                {
                    if (ShowFilterActive.Value)
                    {
                        return Singleton<JCCoreResource>.Instance.Dictionary["FilterActiveButton"] as System.Windows.Style;
                    }
                    else
                    {
                        return Singleton<JCCoreResource>.Instance.Dictionary["FilterInactiveButton"] as System.Windows.Style;
                    }
                }
                return Singleton<JCCoreResource>.Instance.Dictionary["FilterAllButton"] as System.Windows.Style;
            }
        }

        public string ToggleFilterActiveToolTip
        {
            get
            {
                if (ShowFilterActive.HasValue)
                {
                    if (ShowFilterActive.Value)
                    {
                        return UIStrings.FilterActive;
                    }
                    else
                    {
                        return UIStrings.FilterInactive;
                    }
                }

                return UIStrings.FilterAll;
            }
        }

        public bool? ShowFilterActive
        {
            get
            {
                return m_ShowFilterActive;
            }
            set
            {
                // Style and tooltip are derived from this value, so their changes are raised along
                // with it.
                if (m_ShowFilterActive != value)
                {
                    m_ShowFilterActive = value;

                    NotifyPropertyChanged("ShowFilterActive");
                    NotifyPropertyChanged("ToggleFilterActiveStyle");
                    NotifyPropertyChanged("ToggleFilterActiveToolTip");
                }
            }
        }

        /// <summary>
        /// Collapsed by default; a subclass has to set it before the toggle button is shown.
        /// </summary>
        Visibility m_ToggleFilterActiveVisible = Visibility.Collapsed;
        public Visibility ToggleFilterActiveVisible
        {
            get
            {
                return m_ToggleFilterActiveVisible;
            }
            set
            {
                if (m_ToggleFilterActiveVisible != value)
                {
                    m_ToggleFilterActiveVisible = value;
                    NotifyPropertyChanged("ToggleFilterActiveVisible");
                }
            }
        }

        /// <summary>
        /// Builds the drop-down toggle with its DataContext set to this view, so each binding path
        /// names a property of this class. IsEnabled is bound to IsLoading through
        /// JCNullOrEmptyConverter.
        /// </summary>
        protected FrameworkElement GetFilterActiveCommandButton()
        {
            var button = new JCDropDownButton();
            var binding = new System.Windows.Data.Binding("ToggleFilterActiveCommand");
            button.SetBinding(JCDropDownButton.CommandProperty, binding);

            var bindingCmdList = new System.Windows.Data.Binding("ToggleFilterActiveCommands");
            button.SetBinding(JCDropDownButton.CommandListProperty, bindingCmdList);

            var bindingTool = new System.Windows.Data.Binding("ToggleFilterActiveToolTip");
            button.SetBinding(JCDropDownButton.ToolTipProperty, bindingTool);

            var bindingStyle = new System.Windows.Data.Binding("ToggleFilterActiveStyle");
            button.SetBinding(JCDropDownButton.ButtonStyleProperty, bindingStyle);

            var bindingVisible = new System.Windows.Data.Binding("ToggleFilterActiveVisible");
            button.SetBinding(JCDropDownButton.VisibilityProperty, bindingVisible);

            var bindingEnabled = new System.Windows.Data.Binding("IsLoading");
            bindingEnabled.Converter = new JCNullOrEmptyConverter();
            button.SetBinding(JCDropDownButton.IsEnabledProperty, bindingEnabled);

            button.SetValue(JCDropDownButton.DropButtonStyleProperty,
                Singleton<JCCoreResource>.Instance.Dictionary["DropDownButton"] as System.Windows.Style);
            button.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
            button.DataContext = this;

            return button;
        }

        /// <summary>
        /// Empty hook called before UpdateFilter, so an override can apply the new ShowFilterActive
        /// value to the filters before they are re-evaluated.
        /// </summary>
        protected virtual void DoToggleFilterActive()
        {
        }

        /// <summary>
        /// null selects all and a bool sets the state directly. Any other argument cycles null to
        /// true, then false, then back to null: starting from null, three "toggle" calls give true,
        /// false, null. The hook then runs and a throttled filter update is queued.
        /// </summary>
        public void ExecuteToggleFilterActiveCommand(object parameter)
        {
            if (parameter == null)
            {
                ShowFilterActive = null;
            }
            else if (parameter is bool && Convert.ToBoolean(parameter))
            {
                ShowFilterActive = true;
            }
            else if (parameter is bool && !Convert.ToBoolean(parameter))
            {
                ShowFilterActive = false;
            }
            else
            {
                if (ShowFilterActive == null)
                {
                    ShowFilterActive = true;
                }
                else if (ShowFilterActive == true)
                {
                    ShowFilterActive = false;
                }
                else
                {
                    ShowFilterActive = null;
                }
            }

            DoToggleFilterActive();
            UpdateFilter();
        }
    }
}
