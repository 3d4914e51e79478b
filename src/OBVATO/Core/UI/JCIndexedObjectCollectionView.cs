/*
 * Provides a generic list view for business objects of type T, held in a
 * VirtualizedObjectCollection<T> with custom filters, a search string, selection helpers, Excel
 * export and an active/inactive/all toggle. Subclasses supply the collection and filters through
 * CreateCollection and CreateFilters, and Initialize or InitializeAsync then runs DoInitialize to
 * load filters, build the filter views, attach the filters to the collection and load it. Filter
 * updates, filter reloads and data-object change notifications are queued on throttlers and run
 * under m_TaskSync with IsLoading raised, so commands that require IsLoading == 0 stay disabled
 * meanwhile. Most of these paths end in OnCollectionRefreshed, which queues an update of
 * RealCount.
 */
using OBVATO.Classes;
using OBVATO.Core.Camera.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Filter.UI;
using OBVATO.Core.Handler;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Abstract base: CreateCollection must return a VirtualizedObjectCollection&lt;T&gt;,
    /// otherwise IndexedObjects is null and initialization stops before filters are created.
    /// </summary>
    public abstract class JCIndexedObjectCollectionView<T> : JCVirtualCollectionView where T :  BusinessObject
    {
        /// <summary>
        /// Backing field for RealCount, written from IndexedObjects.GetRealCount inside
        /// OnCollectionRefreshed.
        /// </summary>
        private long m_RealCount;

        /// <summary>
        /// Collection views built by SyncFilters over the filter collection and its filter items;
        /// an empty list means the next SyncFilters builds them anew, a filled one means it only
        /// refreshes them.
        /// </summary>
        private List<ICollectionView> m_MultiFiltersCollectionViews;

        /// <summary>
        /// Guards m_LastAddItem so it is read, run and cleared as one step in OnCollectionChanged.
        /// </summary>
        protected object m_LastAddItemLock = new object();

        /// <summary>
        /// One-shot callback: OnCollectionChanged runs it at most once, on the next change
        /// notification after it is set, and then clears it.
        /// </summary>
        protected Action m_LastAddItem;

        #region Public Properties

        /// <summary>
        /// Criteria preset for this collection
        /// </summary>
        public ICriteria PresetCriteria { get; set; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Null when Collection is unset or is not a VirtualizedObjectCollection&lt;T&gt;; callers
        /// that may run before initialization check for null first.
        /// </summary>
        protected VirtualizedObjectCollection<T> IndexedObjects
        {
            get { return Collection as VirtualizedObjectCollection<T>; }
        }

        #endregion

        /// <summary>
        /// Backing field for AcceptSelectionCommand, created on first read.
        /// </summary>
        ICommand m_AcceptSelectionCommand;

        /// <summary>
        /// stored filters comma separated
        /// </summary>
        public string SelectedFilters { get; set; }



        #region Constuctor

        /// <summary>
        /// The base receives a null collection; Collection is assigned later by Initialize or
        /// InitializeAsync. The data-object throttler is built with a three-second TimeSpan and the
        /// refresh and reload throttlers with one second, all tied to m_CancellationToken.
        /// </summary>
        public JCIndexedObjectCollectionView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            :base(null, context, containerManager, closeOnSelect)
        {
            PresetCriteria = presetCriteria;

            m_DataObjectNotifierThrottler = new JCThrottler(1, new TimeSpan(0, 0, 3), true, m_CancellationToken.Token);

            m_OnCollectionRefreshedThrottler = new JCThrottler(1, new TimeSpan(0, 0, 1), true, m_CancellationToken.Token);
            m_ReloadFiltersThrottler = new JCThrottler(1, new TimeSpan(0, 0, 1), true, m_CancellationToken.Token);
        }

        /// <summary>
        /// Column definitions, collection and filters are created on the calling thread; only
        /// DoInitialize is handed to JCUIDispatcher.ExecuteTask, where it runs under m_TaskSync
        /// with IsLoading raised so it does not overlap throttled work.
        /// </summary>
        public void InitializeAsync()
        {
            BuildColumnDefinitions();

            Collection = CreateCollection(Context, PresetCriteria);

            var indexedObjects = IndexedObjects;
            // Stops without creating filters when CreateCollection did not produce a
            // VirtualizedObjectCollection<T>.
            if (indexedObjects == null)
                return;

            var customFilters = CreateFilters(Context);
            // Enabled before the filters are handed to DoInitialize, which may run on another
            // thread.
            customFilters.EnableUIThreadSafety();

            JCUIDispatcher.ExecuteTask(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    DoInitialize(indexedObjects, customFilters, SelectedFilters, m_normalFilters);
                    IsLoading--;
                }
            });
        }

        /// <summary>
        /// Same steps as InitializeAsync, but DoInitialize runs inline on the caller without taking
        /// m_TaskSync or raising IsLoading.
        /// </summary>
        public void Initialize()
        {
            BuildColumnDefinitions();

            Collection = CreateCollection(Context, PresetCriteria);

            var indexedObjects = IndexedObjects;
            if (indexedObjects == null)
                return;

            var customFilters = CreateFilters(Context);
            customFilters.EnableUIThreadSafety();

            DoInitialize(indexedObjects, customFilters, SelectedFilters, m_normalFilters);
        }

        /// <summary>
        /// Order matters: default filters are set before LoadFilters or Initialize is called,
        /// filter views are synced and selections applied before the filters are attached to the
        /// collection, and Filters and SearchString are set before Load so the first load already
        /// uses them.
        /// </summary>
        protected virtual void DoInitialize(VirtualizedObjectCollection<T> indexedObjects, FilterCollection customFilters, string selectedFilters, string[] searchString)
        {
            customFilters.DefaultFilters = GetDefaultFilters(selectedFilters);
            // Editable filter sets are loaded with LoadFilters; otherwise Initialize is used. Both
            // receive true.
            if (CanEditFilters)
            {
                customFilters.LoadFilters(true);
            }
            else
            {
                customFilters.Initialize(true);
            }

            SyncFilters(customFilters);

            SetSelectedFilters(selectedFilters, customFilters);

            CustomFilters = customFilters;
            indexedObjects.Filters = customFilters;
            indexedObjects.SearchString = searchString;

            indexedObjects.Load();

            // Queues the RealCount update after the first load.
            OnCollectionRefreshed();
        }

        /// <summary>
        /// Parses the stored selection string through JCCustomFilterSelections; returns null for a
        /// null or empty string or when no selection results. Each selection adds its Filter name,
        /// and a non-empty Value is split on commas into item ids. Example: Filter "Status" with
        /// Value "3,x,7" gives SelectedFilters ["Status"] and one MultiFilterSetting keyed "Status"
        /// with Ids 3, 0, 7.
        /// </summary>
        protected FilterCollectionSettings GetDefaultFilters(string selectedFilters)
        {
            if (string.IsNullOrEmpty(selectedFilters))
                return null;

            var defaultFilters = new JCCustomFilterSelections();
            defaultFilters.StringSettings = selectedFilters;
            if (defaultFilters.Count == 0)
                return null;

            var retVal = new FilterCollectionSettings();
            retVal.SelectedFilters = new List<string>();
            retVal.MultiFilterItems = new List<MultiFilterSetting>();

            foreach (var sel in defaultFilters)
            {
                retVal.SelectedFilters.Add(sel.Filter);

                if (!string.IsNullOrEmpty(sel.Value))
                {
                    var selectedItems = sel.Value.Split(',');
                    retVal.MultiFilterItems.Add(new MultiFilterSetting
                    {
                        Key = sel.Filter,
                        Items = selectedItems.Select(x => 
                        {
                            // int.TryParse leaves id at 0 when a part is not a number, so such
                            // parts become id 0 rather than being skipped.
                            int id = 0;
                            int.TryParse(x, out id);
                            return new MultiFilterItemSetting { Id = id };
                        }).ToArray()
                    });
                }
            }
            return retVal;
        }

        #endregion

        /// <summary>
        /// Create a container to store collection object
        /// </summary>
        /// <returns></returns>
        protected abstract IList CreateCollection(Context context, ICriteria presetCriteria);

        /// <summary>
        /// Create Collection filters
        /// </summary>
        /// <returns></returns>
        protected abstract FilterCollection CreateFilters(Context context);

        /// <summary>
        /// The new filter collection is built at once on the caller; the swap is queued on
        /// m_ReloadFiltersThrottler. Clearing MultiFiltersCollectionViews first is required:
        /// otherwise SyncFilters would only refresh views over the old filter collection instead of
        /// building views over the new one.
        /// </summary>
        protected override void ReloadFilters()
        {
            var customFilters = ReCreateFilters(Context);
            customFilters.EnableUIThreadSafety();

            m_ReloadFiltersThrottler.Queue(new Action(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    MultiFiltersCollectionViews.Clear();
                    SyncFilters(customFilters);
                    CustomFilters = customFilters;
                    if (IndexedObjects != null)
                    {
                        // Skipped while the collection is unset, but CustomFilters is still
                        // replaced.
                        IndexedObjects.Filters = customFilters;
                        IndexedObjects.Load();
                    }

                    OnCollectionRefreshed();
                    IsLoading--;
                }
            }));
        }

        #region Public functions

        /// <summary>
        /// Returns ids in the order GetIds gives them; needs IndexedObjects to be set.
        /// </summary>
        public int[] GetAllIds()
        {
            return IndexedObjects.GetIds().ToArray();
        }

        /// <summary>
        /// Loads each unloaded selected item before reading Data; items whose Data is null or not a
        /// T are skipped, so the result may be shorter than the selection and is empty when nothing
        /// is selected.
        /// </summary>
        public int[] GetSelectedIds()
        {
            var retVal = new List<int>();
            if (SelectedItems != null)
            {
                foreach (var item in SelectedItems)
                {
                    if (!item.IsLoaded)
                        item.Load();
                    if (item.Data != null && item.Data is T)
                    {
                        retVal.Add(((T)item.Data).Id);
                    }
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Returns 0 when nothing is selected or the selected item's Data is not a T.
        /// </summary>
        public int GetSelectedId()
        {
            var item = GetSelectedIndexedObject();
            if (item == null)
                return 0;
            return item.Id;
        }

        /// <summary>
        /// Loads the selected item on demand and returns its Data only when it is a T; null
        /// otherwise.
        /// </summary>
        public T GetSelectedIndexedObject()
        {
            if (SelectedItem != null)
            {
                if (SelectedItem != null)
                {
                    if (!SelectedItem.IsLoaded)
                        SelectedItem.Load();

                    if (SelectedItem.Data != null && SelectedItem.Data is T)
                        return (T)SelectedItem.Data;
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Declared with new, so it runs only when called through this type, not through a
        /// base-class reference. Switches the view to pick mode: opening an item accepts the
        /// selection, the container closes on select, the right toolbar holds only an OK button and
        /// the left toolbar only a reset-filters button.
        /// </summary>
        public new void InitializeFind()
        {
            OpenItemCommand = AcceptSelectionCommand;
            CloseOnSelect = true;

            RightToolbarItems.Clear();
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style,
                AcceptSelectionCommand, UIStrings.TxtAcceptSelect, null));

            LeftToolbarItems.Clear();
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style,
                ClearFiltersCommand, UIStrings.ResetFilters, null));
        }

        /// <summary>
        /// The base handling runs first; then the pending m_LastAddItem callback runs once and is
        /// cleared so later changes do not repeat it.
        /// </summary>
        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);
            lock (m_LastAddItemLock)
            {
                if (m_LastAddItem != null)
                {
                    m_LastAddItem();
                    m_LastAddItem = null;
                }
            }
        }

        /// <summary>
        /// Builds a fresh filter collection with the same default-filter and load steps as
        /// DoInitialize, then copies attributes from the current filter with the same Key onto each
        /// new one. New filters without a match keep their fresh state. CustomFilters must not be
        /// null here, since FirstOrDefault is called on it.
        /// </summary>
        protected virtual FilterCollection ReCreateFilters(Context context)
        {
            var currentFilters = CustomFilters;
            var newFilters = CreateFilters(context);

            newFilters.DefaultFilters = GetDefaultFilters(SelectedFilters);
            if (CanEditFilters)
            {
                newFilters.LoadFilters(true);
            }
            else
            {
                newFilters.Initialize(true);
            }

            foreach (var newFilter in newFilters)
            {
                var currentFilter = currentFilters.FirstOrDefault(x => x.Key == newFilter.Key);
                if (currentFilter != null)
                {
                    newFilter.CopyAttributes(currentFilter);
                }
            }

            return newFilters;
        }

        /// <summary>
        /// Allowed only once filters and collection exist and no queued work is running (IsLoading
        /// is 0).
        /// </summary>
        protected override bool CanUncheckFilters()
        {
            return CustomFilters != null && Collection != null && IsLoading == 0;
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            return SelectedItem != null && SelectedItem.IsLoaded;
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            // Requires exactly one selected item, and the current item must already be loaded.
            return SelectedItem != null && SelectedItem.IsLoaded && SelectedItems.Count() == 1;
        }

        /// <summary>
        /// Queued on m_UpdateFilterThrottler and skipped when filters or collection are unset.
        /// SyncFilters re-evaluates the filter views, and the search string is refreshed from
        /// m_normalFilters, all inside the DeferRefresh scope before the RealCount update is
        /// queued.
        /// </summary>
        protected internal override void UpdateFilter()
        {
            m_UpdateFilterThrottler.Queue(new Action(() =>
            {
                lock (m_TaskSync)
                {
                    if (CustomFilters != null && Collection != null)
                    {
                        IsLoading++;
                        using (IndexedObjects.DeferRefresh())
                        {
                            SyncFilters(CustomFilters);
                            IndexedObjects.SearchString = m_normalFilters;
                            IndexedObjects.Refresh();
                        }
                        OnCollectionRefreshed();
                        IsLoading--;
                    }
                }
            }));
        }

        /// <summary>
        /// Refreshes the collection with the filters it already holds; unlike UpdateFilter it
        /// neither resyncs filter views nor changes the search string.
        /// </summary>
        protected override void UpdateCustomFilters()
        {
            m_UpdateCustomFiltersThrottler.Queue(new Action(() =>
            {
                lock (m_TaskSync)
                {
                    if (IndexedObjects != null)
                    {
                        IsLoading++;
                        IndexedObjects.Refresh();
                        OnCollectionRefreshed();
                        IsLoading--;
                    }
                }
            }));
        }

        /// <summary>
        /// Runs the delete transaction only after a Yes answer. The confirmation text defaults to
        /// UIStrings.TxtDeleteConfirm. A non-success status is reported through ErrDeleteStatus,
        /// and an exception is shown by its message and not rethrown.
        /// </summary>
        protected virtual void ExecuteDeleteTransaction(DbStorage.MethodInTransaction method, string confirmation = null)
        {
            if (confirmation == null)
                confirmation = UIStrings.TxtDeleteConfirm;
            if (JCMsgBox.ShowYesNo(confirmation, MessageBoxYesNoAction.Delete) == MessageBoxResult.Yes)
            {
                try
                {
                    var status = Context.Storage.Transaction(method);
                    if (status != Status.Success)
                        JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, status.GetStatusString()));
                }
                catch (Exception ex)
                {
                    JCMsgBox.ShowError(ex.Message);
                }
            }
        }

        #region Event

        /// <summary>
        /// Throttler for data-object change notifications, built in the constructor with a
        /// three-second TimeSpan.
        /// </summary>
        protected JCThrottler m_DataObjectNotifierThrottler;
        /// <summary>
        /// Ignores changed objects that are not a T. For a T, queued work calls DeferAddItem first
        /// when the object is new, then re-evaluates filter views, refreshes the collection and
        /// queues the RealCount update.
        /// </summary>
        protected virtual void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            if (e.Data is T)
            {
                m_DataObjectNotifierThrottler.Queue(new Action(() =>
                {
                    lock (m_TaskSync)
                    {
                        if (IndexedObjects != null)
                        {
                            if (e.IsNew)
                            {
                                DeferAddItem(e.Data.Id);
                            }
                            SyncFilters(CustomFilters);
                            IndexedObjects.Refresh();
                            OnCollectionRefreshed();
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// Hook for new objects of type T; does nothing here.
        /// </summary>
        protected virtual void DeferAddItem(int objectId)
        {

        }

        /// <summary>
        /// Waits 200 ms, then continues through ContinueWithUI. In close-on-select mode the first
        /// item becomes the selection and is reported; otherwise the object's position in the id
        /// list picks the item. Example: ids [5, 9, 12] and objectId 9 give index 1, and
        /// Collection[1] is reported if Collection has more than one item.
        /// </summary>
        protected void AddItem(int objectId)
        {
            Task.Factory.Delay(200).ContinueWithUI(() =>
            {
                if (CloseOnSelect)
                {
                    if (Collection.Count > 0)
                    {
                        var newItem = Collection[0];
                        SelectedItem = newItem as IVirtualListItem;
                        OnItemAdded(newItem);
                    }
                }
                else
                {
                    var ids = IndexedObjects.GetIds();
                    if (ids != null)
                    {
                        int idx = ids.IndexOf(objectId);
                        if (idx >= 0 && idx < Collection.Count)
                        {
                            OnItemAdded(Collection[idx]);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Returns null, not an empty array, when nothing is selected. When any selected item is
        /// unloaded the whole range 0 to Count is loaded before its Data is read, and Data is cast
        /// to T without a type check.
        /// </summary>
        protected int[] GetSelectedIndexedObjectIds()
        {
            if (SelectedItems.Any())
            {
                return SelectedItems.Cast<IVirtualListItem>().Select(x =>
                {
                    if (!x.IsLoaded)
                        IndexedObjects.LoadRange(0, IndexedObjects.Count);
                    return ((T)x.Data).Id;
                }).ToArray();
            }
            return null;
        }
         
        #endregion

        #region Command

        /// <summary>
        /// ShouldShowOnlySelected is reset at once; the rest is queued. The text filter is cleared
        /// only when it is non-empty, and then every selected item of every MultiFilter is
        /// deselected, all inside a DeferRefresh scope.
        /// </summary>
        protected override void UncheckFilters()
        {
            ShouldShowOnlySelected = false;
            m_UncheckFiltersThrottler.Queue(new Action(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    using (IndexedObjects.DeferRefresh())
                    {
                        if (!string.IsNullOrEmpty(Filter))
                        {
                            m_Filter = string.Empty;
                            // Clearing m_normalFilters before SyncFilters makes the collection's
                            // SearchString null.
                            m_normalFilters = null;
                            NotifyPropertyChanged("Filter");
                            SyncFilters(CustomFilters);
                            IndexedObjects.SearchString = m_normalFilters;
                            IndexedObjects.Refresh();
                        }

                        foreach (var f in CustomFilters)
                        {
                            if (f is MultiFilter)
                            {
                                foreach (FilterItem item in ((MultiFilter)f).GetSelectedItems())
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                    }
                    OnCollectionRefreshed();
                    IsLoading--;
                }
            }));
        }

        /// <summary>
        /// Runs on the UI dispatcher via Invoke. The filters argument is only used when no views
        /// exist yet; later calls refresh the existing views so their HasMatches predicates are
        /// re-evaluated, which is why a new FilterCollection requires the view list to be cleared
        /// first.
        /// </summary>
        protected virtual void SyncFilters(FilterCollection filters)
        {
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(() =>
            {
                if (MultiFiltersCollectionViews.Count == 0)
                {
                    // GetDefaultView returns the shared default view, so the predicate set below
                    // applies wherever this filter collection is bound.
                    ICollectionView filterCv = CollectionViewSource.GetDefaultView(filters);
                    if (!CanEditFilters)
                    {
                        // With non-editable filters, only IFilter entries that have matches stay
                        // visible.
                        filterCv.Filter = filter =>
                        {
                            return filter is IFilter && ((IFilter)filter).HasMatches;
                        };
                        MultiFiltersCollectionViews.Add(filterCv);
                    }

                    foreach (var f in filters.Where(x => x is MultiFilter))
                    {
                        ICollectionView collV;
                        if (f is TreeViewFilter)
                        {
                            var tvf = (TreeViewFilter)f;
                            collV = CollectionViewSource.GetDefaultView(tvf.Items);
                            if (collV != null)
                            {
                                // Tree items stay visible when they match themselves or contain a
                                // matching descendant; the same rule is set on every nested
                                // Children collection below.
                                collV.Filter = x =>
                                {
                                    return ((TreeViewFilterItem)x).HasMatches || ((TreeViewFilterItem)x).HasInnerMatch;
                                };
                                MultiFiltersCollectionViews.Add(collV);
                            }

                            foreach (var innerItem in tvf.GetFlatItems().Where(x => x.Children.Any()))
                            {
                                collV = CollectionViewSource.GetDefaultView(innerItem.Children);
                                if (collV != null)
                                {
                                    collV.Filter = x =>
                                    {
                                        return ((TreeViewFilterItem)x).HasMatches || ((TreeViewFilterItem)x).HasInnerMatch;
                                    };
                                    MultiFiltersCollectionViews.Add(collV);
                                }
                            }
                        }
                        else
                        {
                            collV = CollectionViewSource.GetDefaultView(((MultiFilter)f).Items);
                            // Plain multi-filter items are shown only when HasMatches is true.
                            collV.Filter = x => (((FilterItem)x).HasMatches);
                            MultiFiltersCollectionViews.Add(collV);
                        }
                    }
                }
                else
                {
                    foreach (var cv in MultiFiltersCollectionViews)
                    {
                        cv.Refresh();
                    }
                }
            });
        }

        /// <summary>
        /// Created on first read, so callers never see null.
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

        /// <summary>
        /// Queued on the one-second refresh throttler; reads the real count from the collection
        /// into RealCount, skipping the read while the collection is unset.
        /// </summary>
        protected virtual void OnCollectionRefreshed()
        {
            m_OnCollectionRefreshedThrottler.Queue(new Action(() =>
            {             
                lock (m_TaskSync)
                {
                    IsLoading++;
                    if (IndexedObjects != null)
                    {
                        RealCount = IndexedObjects.GetRealCount();
                    }
                    IsLoading--;
                }
            }));
        }

        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public long RealCount
        {
            get { return m_RealCount; }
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
        /// Subscribes to data-object change notifications; DetachCollection removes the same
        /// handler, so the two calls pair up.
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
        /// Accept current selection, close on select mode
        /// </summary>
        public ICommand AcceptSelectionCommand
        {
            // Created on first read with an empty name; executable while at least one item is
            // selected.
            get
            {
                if (m_AcceptSelectionCommand == null)
                {
                    m_AcceptSelectionCommand = new NamedRelayCommand("", ExecuteAcceptSelectionCommand,
                        CanExecuteAcceptSelectionCommand);
                }
                return m_AcceptSelectionCommand;
            }
        }

        private void ExecuteAcceptSelectionCommand(object parameter)
        {
            // Closes the hosting container, passing true.
            ContainerManager.CloseContainer(true);
        }

        private bool CanExecuteAcceptSelectionCommand(object parameter)
        {
            return SelectedItems.Any();
        }

        /// <summary>
        /// Export Excel actions
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteExportToExcel(object parameter)
        {
            ExportToExcel excel = new ExportToExcel();
            excel.FooterData = FooterExcelData;
            // Exports the selection when there is one, otherwise every item of the collection.
            if (SelectedItems.Any())
            {
                excel.dataToPrint = SelectedItems.Cast<IVirtualListItem>().Select(x =>
                {
                    // The first unloaded item found loads the whole range 0 to Count.
                    if (!x.IsLoaded)
                        IndexedObjects.LoadRange(0, IndexedObjects.Count);
                    return x;
                }).ToList();
            }
            else
            {
                excel.dataToPrint = IndexedObjects.Select(x =>
                {
                    if (!x.IsLoaded)
                        IndexedObjects.LoadRange(0, IndexedObjects.Count);
                    return x;
                }).ToList();
            }

            // The report is generated only when column definitions exist; otherwise nothing is
            // exported.
            if (ColumnDefinitions != null && ColumnDefinitions.Count > 0)
            {
                excel.SetColumns(ColumnDefinitions);
                excel.GenerateReport();
            }
        }

        /// <summary>
        /// Returns a new empty dictionary on each read; subclasses override it to supply footer
        /// values keyed by int.
        /// </summary>
        protected virtual Dictionary<int, object> FooterExcelData
        {
            get { return new Dictionary<int, object>(); }
        }

        /// <summary>
        /// Export is allowed only with a collection and no queued work running.
        /// </summary>
        protected override bool CanExecuteExportToExcel(object parameter)
        {
            return Collection != null && IsLoading == 0;
        }

        #region Toggle Filter Active

        /// <summary>
        /// Passes the string "toggle", which is neither null nor bool, so each execution cycles the
        /// state.
        /// </summary>
        public ICommand ToggleFilterActiveCommand
        {
            get
            {
                if (m_ToggleFilterActiveCommand == null)
                {
                    m_ToggleFilterActiveCommand = new RelayCommand(_ => ExecuteToggleFilterActiveCommand("toggle"), _ => CanExecuteToggleFilterActiveCommand(null));
                }
                return m_ToggleFilterActiveCommand;
            }
        }

        /// <summary>
        /// Created on first read with three commands that set active, inactive and all explicitly.
        /// </summary>
        public ObservableCollection<NamedRelayCommand> ToggleFilterActiveCommands
        {
            get
            {
                if (m_ToggleFilterActiveCommands == null)
                {
                    m_ToggleFilterActiveCommands = new ObservableCollection<NamedRelayCommand>();
                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterActive, (_) => ExecuteToggleFilterActiveCommand(true), _ => CanExecuteToggleFilterActiveCommand(null)));
                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterInactive, (_) => ExecuteToggleFilterActiveCommand(false), _ => CanExecuteToggleFilterActiveCommand(null)));
                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterAll, (_) => ExecuteToggleFilterActiveCommand(null), _ => CanExecuteToggleFilterActiveCommand(null)));
                }
                return m_ToggleFilterActiveCommands;
            }
        }

        public bool DisableFilterActive { get; set; }

        /// <summary>
        /// Picks the button style from the three states: true for active, false for inactive, null
        /// for all.
        /// </summary>
        public Style ToggleFilterActiveStyle
        {
            get
            {
                if (ShowFilterActive.HasValue)
                {
                    if (ShowFilterActive.Value)
                    {
                        return Singleton<JCCoreResource>.Instance.Dictionary["FilterActiveButton"] as Style;
                    }
                    else
                    {
                        return Singleton<JCCoreResource>.Instance.Dictionary["FilterInactiveButton"] as Style;
                    }
                }

                return Singleton<JCCoreResource>.Instance.Dictionary["FilterAllButton"] as Style;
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

        /// <summary>
        /// Also notifies the style and tooltip properties, since both are derived from this value.
        /// </summary>
        public bool? ShowFilterActive
        {
            get { return m_ShowFilterActive; }
            set
            {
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
        /// Starts collapsed, so the toggle button stays hidden until a subclass makes it visible.
        /// </summary>
        private Visibility m_ToggleFilterActiveVisible = Visibility.Collapsed;

        public Visibility ToggleFilterActiveVisible
        {
            get { return m_ToggleFilterActiveVisible; }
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
        /// Builds a drop-down button whose command, command list, tooltip, style, visibility and
        /// enabled state bind by name to this object's properties; DataContext is set to this so
        /// the paths resolve. Renaming any of those properties breaks its binding silently.
        /// </summary>
        protected FrameworkElement GetFilterActiveCommandButton()
        {
            var getFilterActiveCommandButton = new JCDropDownButton();
            Binding commandBinding = new Binding("ToggleFilterActiveCommand");
            getFilterActiveCommandButton.SetBinding(JCDropDownButton.CommandProperty, commandBinding);

            Binding commandListBinding = new Binding("ToggleFilterActiveCommands");
            getFilterActiveCommandButton.SetBinding(JCDropDownButton.CommandListProperty, commandListBinding);

            Binding tooltipBinding = new Binding("ToggleFilterActiveToolTip");
            getFilterActiveCommandButton.SetBinding(JCDropDownButton.ToolTipProperty, tooltipBinding);

            Binding styleBinding = new Binding("ToggleFilterActiveStyle");
            getFilterActiveCommandButton.SetBinding(JCDropDownButton.ButtonStyleProperty, styleBinding);

            Binding visibleBinding = new Binding("ToggleFilterActiveVisible");
            getFilterActiveCommandButton.SetBinding(JCDropDownButton.VisibilityProperty, visibleBinding);

            Binding isEnableBinding = new Binding("IsLoading") { Converter = new JCNullOrEmptyConverter() };
            getFilterActiveCommandButton.SetBinding(JCDropDownButton.IsEnabledProperty, isEnableBinding);

            getFilterActiveCommandButton.SetValue(JCDropDownButton.DropButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["DropDownButton"] as Style);
            getFilterActiveCommandButton.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));

            getFilterActiveCommandButton.DataContext = this;
            return getFilterActiveCommandButton;
        }

        /// <summary>
        /// Hook called after ShowFilterActive changes and before UpdateFilter; does nothing here.
        /// </summary>
        protected virtual void DoToggleFilterActive()
        {

        }

        #endregion

        /// <summary>
        /// Null selects all, a bool sets active or inactive, and any other value cycles null to
        /// true to false and back to null. DoToggleFilterActive then runs before UpdateFilter
        /// queues the refresh.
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
                if (!ShowFilterActive.HasValue)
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

        /// <summary>
        /// The argument is ignored; the toggle is available whenever no queued work is running.
        /// </summary>
        private bool CanExecuteToggleFilterActiveCommand(string p)
        {
            return IsLoading == 0;
        }
        #endregion

        /// <summary>
        /// Backing field for ToggleFilterActiveCommand, created on first read.
        /// </summary>
        private ICommand m_ToggleFilterActiveCommand;
        /// <summary>
        /// Backing field for ToggleFilterActiveCommands, filled on first read.
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_ToggleFilterActiveCommands;

        /// <summary>
        /// Throttler for OnCollectionRefreshed, built with a one-second TimeSpan.
        /// </summary>
        protected JCThrottler m_OnCollectionRefreshedThrottler;

        /// <summary>
        /// Null means all objects are shown; true and false select active or inactive.
        /// </summary>
        private bool? m_ShowFilterActive;
        /// <summary>
        /// Throttler for ReloadFilters, built with a one-second TimeSpan.
        /// </summary>
        protected JCThrottler m_ReloadFiltersThrottler;
    }
}
