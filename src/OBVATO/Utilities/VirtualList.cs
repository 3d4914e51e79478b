/*
 * Exposes a data-virtualized list of VirtualListItem<T> placeholders that also acts as its own
 * ICollectionView for WPF. Subclasses supply pages of data and a total count through LoadRange,
 * and say through CanSort whether sorting is offered. Refresh empties the backing array, raises a
 * Reset, and queues page 0 on the thread pool. Each loaded page is written into the array on the
 * dispatcher thread, and a change in total size triggers another Reset. Indexing an unloaded
 * position creates an empty placeholder, which is filled in place when its page arrives. Separate
 * locks guard the array, the set of queued pages and the Loading counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Windows.Data;
using System.Windows.Threading;

namespace OBVATO.Utilities
{
    /// <summary>
    /// Provides a datasource suited for data virtualization in a ListView, DataGrid, etc.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class VirtualList<T>: ICollectionView, IEnumerable, INotifyCollectionChanged, ICollectionViewFactory, IDisposable, IList<VirtualListItem<T>>, ICollection<VirtualListItem<T>>, IEnumerable<VirtualListItem<T>>, IList, ICollection, INotifyPropertyChanged where T : class
    {
        #region ICollectionView Support

        /// <summary>
        /// Nesting depth of DeferRefresh. It is changed only inside dispatcher invokes.
        /// </summary>
        private volatile int _deferRefreshCount;
        /// <summary>
        /// Records that a refresh or reset was asked for while deferred, so that it runs when the
        /// last deferral ends.
        /// </summary>
        private volatile bool _needsRefresh;

        private System.Globalization.CultureInfo _cultureInfo;

        private VirtualListItem<T> _currentItem;
        /// <summary>
        /// Starts before the first item: position -1, with _isCurrentBeforeFirst set to true.
        /// </summary>
        private int _currentPosition = -1;
        private bool _isCurrentBeforeFirst = true;
        private bool _isCurrentAfterLast;

        private SortDescriptionCollection _sortDescriptionCollection;

        /// <summary>
        /// Shared, unchanging event args, reused for every notification instead of being allocated
        /// each time.
        /// </summary>
        private static readonly PropertyChangedEventArgs _culturePropertyChanged = new("Culture");
        private static readonly PropertyChangedEventArgs _isCurrentBeforeFirstChanged = new("IsCurrentBeforeFirst");
        private static readonly PropertyChangedEventArgs _isCurrentAfterLastChanged = new("IsCurrentAfterLast");
        private static readonly PropertyChangedEventArgs _currentPositionChanged = new(nameof(CurrentPosition));
        private static readonly PropertyChangedEventArgs _currentItemChanged = new(nameof(CurrentItem));
        private static readonly NotifyCollectionChangedEventArgs _collectionReset = new(NotifyCollectionChangedAction.Reset);

        public bool IsRefreshDeferred
        {
            get
            {
                return _deferRefreshCount > 0;
            }
        }

        private void ThrowIfDeferred()
        {
            if (IsRefreshDeferred)
            {
                throw new Exception("Can't do this while CollectionView refresh is deferred.");
            }
        }

        /// <summary>
        /// Runs on the dispatcher. For example, with two nested deferrals and a Refresh in between,
        /// the first dispose leaves the count at 1 and does nothing. The second brings it to 0 and
        /// runs a single Refresh.
        /// </summary>
        private void EndDeferRefresh()
        {
            _dispatcher.Invoke(() =>
            {
                if (--_deferRefreshCount == 0 && _needsRefresh)
                {
                    _needsRefresh = false;
                    Refresh();
                }
            });
        }

        #region Event Management

        private event EventHandler CurrentChanged;
        event EventHandler ICollectionView.CurrentChanged
        {
            add
            {
                CurrentChanged += value;
            }
            remove
            {
                CurrentChanged -= value;
            }
        }
        private event CurrentChangingEventHandler CurrentChanging;
        event CurrentChangingEventHandler ICollectionView.CurrentChanging
        {
            add
            {
                CurrentChanging += value;
            }
            remove
            {
                CurrentChanging -= value;
            }
        }

        private void OnCurrentChanged()
        {
            if (CurrentChanged != null)
            {
                CurrentChanged(this, EventArgs.Empty);
            }
        }

        private void SortDescriptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {


        }
        #endregion

        /// <summary>
        /// Stores the whole new state before raising anything, so handlers see consistent values.
        /// CurrentChanged goes out first, then property notifications, and only for values that
        /// changed. Items are compared by reference.
        /// </summary>
        private void SetCurrent(VirtualListItem<T> newItem, int newPosition)
        {
            bool oldIsBeforeFirst = _isCurrentBeforeFirst;
            bool oldIsAfterLast = _isCurrentAfterLast;
            VirtualListItem<T> oldValue = _currentItem;
            int oldPosition = _currentPosition;

            _isCurrentBeforeFirst = (newPosition < 0);
            // Compared against Count at the moment of the call. On an empty list, position 0
            // counts as after last.
            _isCurrentAfterLast = (newPosition >= this.Count);
            _currentItem = newItem;
            _currentPosition = newPosition;

            if (!Object.ReferenceEquals(oldValue, _currentItem))
            {
                OnCurrentChanged();
            }
            if (oldIsBeforeFirst != _isCurrentBeforeFirst)
            {
                OnPropertyChanged(_isCurrentBeforeFirstChanged);
            }
            if (oldIsAfterLast != _isCurrentAfterLast)
            {
                OnPropertyChanged(_isCurrentAfterLastChanged);
            }
            if (!Object.ReferenceEquals(oldValue, _currentItem))
            {
                OnPropertyChanged(_currentItemChanged);
            }
            if (oldPosition != _currentPosition)
            {
                OnPropertyChanged(_currentPositionChanged);
            }
        }

        /// <summary>
        /// With no handlers the move always goes ahead. Otherwise any handler can set Cancel to
        /// block it.
        /// </summary>
        private bool OnCurrentChanging()
        {
            if (CurrentChanging == null)
                return true;

            var e = new CurrentChangingEventArgs();
            CurrentChanging(this, e);
            return !e.Cancel;
        }

        bool ICollectionView.CanFilter
        {
            get
            {
                return false;
            }
        }

        bool ICollectionView.CanGroup
        {
            get
            {
                return false;
            }
        }
        bool ICollectionView.CanSort
        {
            get
            {
                return CanSort();
            }
        }

        /// <summary>
        /// The cast yields null for objects that are not VirtualListItem&lt;T&gt;, and those report
        /// false.
        /// </summary>
        bool ICollectionView.Contains(object item)
        {
            return Contains(item);
        }

        private bool Contains(object item)
        {
            return Contains(item as VirtualListItem<T>);
        }

        System.Globalization.CultureInfo ICollectionView.Culture
        {
            get
            {
                return _cultureInfo;
            }
            // Null is rejected. PropertyChanged is raised only when a different instance is
            // assigned.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                if (!object.ReferenceEquals(_cultureInfo, value))
                {
                    _cultureInfo = value;
                    OnPropertyChanged(_culturePropertyChanged);
                }
            }
        }



        object ICollectionView.CurrentItem
        {
            get
            {
                return CurrentItem;
            }
        }

        /// <summary>
        /// Throws while a refresh is deferred, as the other current-item accessors do.
        /// </summary>
        private object CurrentItem
        {
            get
            {
                ThrowIfDeferred();
                return _currentItem;
            }
        }

        int ICollectionView.CurrentPosition
        {
            get
            {
                return CurrentPosition;
            }
        }

        private int CurrentPosition
        {
            get
            {
                ThrowIfDeferred();
                return _currentPosition;
            }
        }

        /// <summary>
        /// Runs on the dispatcher so the counter only changes on that thread. Callers dispose the
        /// returned object to end this deferral level.
        /// </summary>
        public IDisposable DeferRefresh()
        {
            return _dispatcher.Invoke(() =>
            {
                _deferRefreshCount++;
                return new RefreshDeferrer(this);
            });
        }

        private class RefreshDeferrer : IDisposable
        {
            private VirtualList<T> _list;

            public RefreshDeferrer(VirtualList<T> list)
            {
                _list = list;
            }

            /// <summary>
            /// Clearing _list makes a second Dispose a no-op, so one deferral is never ended twice.
            /// </summary>
            public void Dispose()
            {
                if (_list != null)
                {
                    _list.EndDeferRefresh();
                    _list = null;
                }
            }
        }

        // ICollectionView can filter on a given criteria - we don't support this in VirtualList (maybe an exercise for the reader?)
        Predicate<object> System.ComponentModel.ICollectionView.Filter
        {
            // Filtering is not offered: the getter returns null and the setter throws.
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        // ICollectionView can group records on a given criteria - we don't support this in VirtualList (maybe an exercise for the reader?)
        System.Collections.ObjectModel.ObservableCollection<GroupDescription> System.ComponentModel.ICollectionView.GroupDescriptions
        {
            get
            {
                return null;
            }
        }
        System.Collections.ObjectModel.ReadOnlyObservableCollection<object> System.ComponentModel.ICollectionView.Groups
        {
            get
            {
                return null;
            }
        }
        bool System.ComponentModel.ICollectionView.IsCurrentAfterLast
        {
            get
            {
                ThrowIfDeferred();
                return _isCurrentAfterLast;
            }
        }
        bool System.ComponentModel.ICollectionView.IsCurrentBeforeFirst
        {
            get
            {
                ThrowIfDeferred();
                return _isCurrentBeforeFirst;
            }
        }
        // used to indicate that the Count = 0 (can be supported with a core property (Count == 0),
        bool System.ComponentModel.ICollectionView.IsEmpty
        {
            get
            {
                return IsEmpty;
            }
        }

        /// <summary>
        /// Zero before the first load, and again right after a refresh clears the array.
        /// </summary>
        private bool IsEmpty
        {
            get
            {
                return Count == 0;
            }
        }

        // try to set the index of the VirtualList to the passed in param (item)
        bool System.ComponentModel.ICollectionView.MoveCurrentTo(object item)
        {
            ThrowIfDeferred();
            // IndexOf gives -1 for null or for another list's item. That moves current to
            // before-first and returns false.
            int position = IndexOf(item as VirtualListItem<T>);
            return MoveCurrentToPosition(position);
        }
        // set to the first item in the list
        bool System.ComponentModel.ICollectionView.MoveCurrentToFirst()
        {
            ThrowIfDeferred();
            return MoveCurrentToPosition(0);
        }
        // set to the last item in the list
        bool System.ComponentModel.ICollectionView.MoveCurrentToLast()
        {
            // On an empty list this is -1, which moves to before-first.
            ThrowIfDeferred();
            // Set to final item in list
            return MoveCurrentToPosition(Count - 1);
        }
        // set to the next item in the list
        bool System.ComponentModel.ICollectionView.MoveCurrentToNext()
        {
            ThrowIfDeferred();
            int position = _currentPosition + 1;
            // Allows Count itself, meaning after-last. For example, with Count 3 and current 2,
            // this moves to 3 and returns false.
            return (position <= this.Count) && MoveCurrentToPosition(position);
        }
        // set to the item at the given index
        bool System.ComponentModel.ICollectionView.MoveCurrentToPosition(int position)
        {
            return MoveCurrentToPosition(position);
        }
        // set to the item at the given index
        private bool MoveCurrentToPosition(int position)
        {
            // Valid positions run from -1 (before first) to Count (after last), both inclusive.
            ThrowIfDeferred();
            if ((position < -1) || (position > this.Count))
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }

            // The same position, or a cancelled CurrentChanging, leaves the state untouched. A
            // cancelled move returns false; otherwise the result tells whether a current item exists.
            if (position != _currentPosition)
            {
                if (!OnCurrentChanging())
                {
                    return false;
                }
                if ((position == -1) || (position == this.Count))
                {
                    SetCurrent(null, position);
                }
                else
                {
                    // Indexing may create an empty placeholder if that row's page has not loaded
                    // yet.
                    SetCurrent(this[position], position);
                }
            }

            return (_currentPosition >= 0) && (_currentPosition < this.Count);
        }
        // set to the previous item
        bool System.ComponentModel.ICollectionView.MoveCurrentToPrevious()
        {
            ThrowIfDeferred();
            int position = _currentPosition - 1;
            // Allows -1, meaning before-first. Anything lower is refused without throwing.
            return (position >= -1) && MoveCurrentToPosition(position);
        }

        System.ComponentModel.SortDescriptionCollection System.ComponentModel.ICollectionView.SortDescriptions
        {
            get
            {
                return this.SortDescriptions;
            }
        }

        /// <summary>
        /// Null when the subclass cannot sort. Otherwise the same collection, created on first
        /// access, is passed to every LoadRange call.
        /// </summary>
        public SortDescriptionCollection SortDescriptions
        {
            get
            {
                if (!CanSort())
                {
                    return null;
                }

                if (_sortDescriptionCollection == null)
                {
                    _sortDescriptionCollection = new SortDescriptionCollection();
                    ((INotifyCollectionChanged)_sortDescriptionCollection).CollectionChanged += SortDescriptionsChanged;
                }

                return _sortDescriptionCollection;
            }
        }

        /// <summary>
        /// The list is its own source and, through CreateView, its own view, so WPF uses it
        /// directly instead of wrapping it.
        /// </summary>
        System.Collections.IEnumerable ICollectionView.SourceCollection
        {
            get
            {
                return this;
            }
        }

        ICollectionView ICollectionViewFactory.CreateView()
        {
            return this;
        }
        #endregion

        #region Constructor & Destructor

        #region Thread Support
        /// <summary>
        /// listLock guards m_List. m_LoadingLock guards the Loading counter. workItemsLock guards
        /// workItems.
        /// </summary>
        private object listLock = new object();
        private object m_LoadingLock = new object();
        private object workItemsLock = new object();

        /// <summary>
        /// Page indexes that are queued or being loaded. A page listed here is not queued again.
        /// </summary>
        private HashSet<int> workItems = new();
        #endregion

        public const int DefaultPageSize = 50;

        /// <summary>
        /// New virtual list with default page size on the current dispatcher thread...
        /// </summary>
        public VirtualList() : this(DefaultPageSize, Singleton<JCUIDispatcher>.Instance.Current)
        {
        }
        /// <summary>
        /// New virtual list with default page size on the passed in dispatcher thread...
        /// </summary>
        public VirtualList(Dispatcher dispatcher) : this(DefaultPageSize, dispatcher)
        {
        }

        /// <summary>
        /// New virtual list with custom page size on the passed in dispatcher thread...
        /// </summary>
        public VirtualList(int pageSize, Dispatcher dispatcher)
        {
            // The page size must be positive, because Load and LoadAsync divide by it.
            if (pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            _dispatcher = dispatcher;
            // The version goes from 0 to 1 here. No other shown member changes it.
            m_Version++;
            m_PageSize = pageSize;

            // The array stays null, so Count is 0 until a load sizes it. Nothing is loaded until
            // Refresh, Load, LoadRange or LoadAsync is called.
            lock (listLock)
            {
                m_List = null;
            }
        }

        /// <summary>
        /// Dispose - us dispose to clean up any thread resources, etc...
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs the actual dispose- this is when to clean up any thread resource, etc...
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        /// <summary>
        /// While deferred this only records the request. Otherwise it runs doRefresh synchronously
        /// on the dispatcher. With a null dispatcher it does nothing.
        /// </summary>
        public void Refresh()
        {
            if (IsRefreshDeferred)
            {
                _needsRefresh = true;
            }
            else if (_dispatcher != null)
            {
                _dispatcher.Invoke(()=> { doRefresh(); });
            }
        }

        private void doRefresh()
        {
            // Checked again on the dispatcher, because a deferral may have begun after Refresh
            // checked.
            if (IsRefreshDeferred)
            {
                _needsRefresh = true;
                return;
            }

            // workItemsLock is held so that clearing page 0 from the pending set and queuing it
            // again happen as one step against LoadAsync and DoLoadAsync.
            lock (workItemsLock)
            {
                lock (listLock)
                {
                    m_List = null;
                }

                // Listeners see an empty list and current moves to before-first before any new
                // data arrives.
                FireCollectionReset();
                // Dropping page 0 from the set forces a fresh load, even if an earlier page-0 load
                // is still running.
                workItems.Remove(0);
                LoadAsync(0);
            }

        }
        /// <summary>
        /// Returns true only when the array was reallocated, and the caller raises a Reset only
        /// then. A new array starts without the earlier placeholders.
        /// </summary>
        private bool PopulatePageData(int startIndex, IList<T> pageData, int overallCount)
        {
            lock (listLock)
            {
                bool changed = false;

                if ((m_List == null) || (m_List.Length != overallCount))
                {
                    // A negative total is treated as an empty list.
                    if (overallCount <0) overallCount = 0;

                    m_List = new VirtualListItem<T>[overallCount];
                    changed = true;
                }

                // A negative start index only resizes the array and fills nothing.
                if (startIndex >= 0)
                {
                    for (int i = 0; i < pageData.Count; i++)
                    {
                        int index = startIndex + i;

                        // check bounds
                        if (index < m_List.Length)
                        {
                            if (m_List[index] == null)
                            {
                                m_List[index] = new VirtualListItem<T>(this, index, pageData[i]);
                            }
                            else
                            {
                                // Existing placeholders are updated in place, so rows already
                                // bound to them receive the data. For example, with a total of 120
                                // and a page of 50 starting at 100, indexes 100 to 119 are filled
                                // and the rest are skipped.
                                m_List[index].Data = pageData[i];
                            }
                        }
                    }
                }

                return changed;
            }
        }

        /// <summary>
        /// A reset requested while deferred is postponed through _needsRefresh.
        /// </summary>
        private void FireCollectionReset()
        {
            if (IsRefreshDeferred)
            {
                _needsRefresh = true;
            }
            else
            {
                SetCurrent(null, -1);
                NotifyPropertyChanged(nameof(Count));
                OnCollectionReset();
            }
        }

        /// <summary>
        /// Loads synchronously on the calling thread. For example, with a page size of 50, index
        /// 123 gives 123 − 23 = 100, so rows 100 to 149 are loaded.
        /// </summary>
        public void Load(int index)
        {
            // Align page start index with load
            int startIndex = index - (index % m_PageSize);
            LoadRange(startIndex, m_PageSize);
        }
        private void LoadPage(int pageIndex)
        {
            // Page 2 with a page size of 50 starts at index 100.
            int startIndex = pageIndex * m_PageSize;
            LoadRange(startIndex, m_PageSize);
        }
        /// <summary>
        /// Runs the subclass query on the calling thread, then applies the result on the dispatcher
        /// if there is one, or directly if there is not.
        /// </summary>
        public void LoadRange(int startIndex, int count)
        {
            int overallCount = 0;

            // Loading counts LoadRange calls in progress. Its PropertyChanged is raised on the
            // calling thread while this lock is held.
            lock (m_LoadingLock)
            {
                Loading++;
            }

            IList<T> result;
            try
            {
                // Any exception propagates to the caller after Loading is decremented.
                // SortDescriptions is null when sorting is not offered.
                result = LoadRange(startIndex, count, SortDescriptions, out overallCount);
            }
            finally
            {
                lock (m_LoadingLock)
                {
                    Loading--;
                }
            }

            // A null result leaves the list unchanged.
            if (result != null)
            {
                if (_dispatcher == null)
                {
                    if (PopulatePageData(startIndex, result, overallCount))
                        FireCollectionReset();
                }
                else
                {
                    // Invoke blocks until the array update and any Reset have run on the UI
                    // thread.
                    _dispatcher.Invoke(() =>
                    {
                        if (PopulatePageData(startIndex, result, overallCount))
                            FireCollectionReset();
                    });
                }
            }
        }
        /// <summary>
        /// Loads the items for the given index
        /// </summary>
        public void LoadAsync(int index)
        {
            // Maps the index to its page. With a page size of 50, index 123 is page 2.
            int pageIndex = index / m_PageSize;
            lock (workItemsLock)
            {
                // Add returns false when the page is already pending, so duplicate requests queue
                // nothing.
                if (workItems.Add(pageIndex))
                {
                    ThreadPool.QueueUserWorkItem((o) => DoLoadAsync(o), pageIndex);
                }
            }
        }
        private void DoLoadAsync(object args)
        {
            try
            {
                LoadPage((int)args);
            }
            catch (Exception)
            {
                // A page that fails to load stays unloaded and can be requested again.
            }
            finally
            {
                // The page leaves the pending set whether or not the load succeeded, so later
                // requests can queue it again.
                lock (workItemsLock)
                {
                    workItems.Remove((int)args);
                }
            }
        }

        /// <summary>
        /// The total reported through overallCount sets the list length. Returned items are placed
        /// from startIndex on, and any past that total are ignored.
        /// </summary>
        protected abstract IList<T> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount);
        /// <summary>
        /// Decides both ICollectionView.CanSort and whether SortDescriptions exists.
        /// </summary>
        protected abstract bool CanSort();

        /// <summary>
        /// Gets the current Version Number
        /// </summary>
        internal int Version
        {
            get
            {
                return m_Version;
            }
        }

        public bool Contains(VirtualListItem<T> item)
        {
            return IndexOf(item) != -1;
        }
        /// <summary>
        /// The index is read from the item itself, without searching. An item created by another
        /// list gives -1.
        /// </summary>
        public int IndexOf(VirtualListItem<T> item)
        {
            if ((item != null) && (ReferenceEquals(item.List, this)))
            {
                return item.Index;
            }
            return -1;
        }
        public void CopyTo(VirtualListItem<T>[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(arrayIndex));
            }
            // This check applies even to an empty list, so arrayIndex must always fall inside the
            // array.
            if (arrayIndex >= array.Length)
            {
                throw new ArgumentException("arrayIndex is greater or equal than the array length");
            }
            if (arrayIndex + (this.Count) > array.Length)
            {
                throw new ArgumentException("Number of elements in list is greater than available space");
            }
            // Enumerating creates placeholders for every row that has not been touched yet.
            foreach (VirtualListItem<T> item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        #region Properties

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public int Loading
        {
            get
            {
                return m_Loading;
            }
            set
            {
                if (m_Loading != value)
                {
                    m_Loading = value;
                    NotifyPropertyChanged(nameof(Loading));
                }
            }
        }

        /// <summary>
        /// Read under listLock, because the array is replaced whole by refreshes and loads.
        /// </summary>
        public int Count
        {
            get
            {
                lock (listLock)
                {
                    return (m_List == null) ? 0 : m_List.Length;
                }
            }
        }

        public VirtualListItem<T> this[int index]
        {
            get
            {
                // The first access to a row creates an empty placeholder. Its Data is filled
                // later, when PopulatePageData receives that row's page.
                lock (listLock)
                {
                    if (m_List[index] == null)
                        m_List[index] = new VirtualListItem<T>(this, index);
                    return m_List[index];
                }
            }
            // Rows are produced only by loading, so assignment is not supported.
            set
            {
                throw new NotSupportedException();
            }
        }

        // Not supported - since we use page size, we can't support inserting into our collection
        void IList<VirtualListItem<T>>.Insert(int index, VirtualListItem<T> item)
        {
            throw new NotSupportedException();
        }

        // Not supported - since we use page size, we can't support removing items from our collection
        void IList<VirtualListItem<T>>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        // Not supported - since we use page size, we can't support inserting into our collection
        void ICollection<VirtualListItem<T>>.Add(VirtualListItem<T> item)
        {
            throw new NotSupportedException();
        }

        // Not supported - since we use page size, we can't support Clearing items from the collection
        void ICollection<VirtualListItem<T>>.Clear()
        {
            throw new NotSupportedException();
        }

        // Not supported - since we use page size, we can't support removing items from our collection
        bool ICollection<VirtualListItem<T>>.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        // Not supported - since we use page size, we can't support removing items from our collection
        bool ICollection<VirtualListItem<T>>.Remove(VirtualListItem<T> item)
        {
            throw new NotSupportedException();
        }

        // Returns the typed enumerator
        IEnumerator<VirtualListItem<T>> IEnumerable<VirtualListItem<T>>.GetEnumerator()
        {
            // Count is read again on each step, so a reset during enumeration changes where it
            // stops.
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        // Returns the enumerator
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new (propertyName);
            OnPropertyChanged(args);
        }
        #endregion

        #region Events
        #region Property Changed

        /// <summary>
        /// Kept private and exposed only through the explicit interface event.
        /// </summary>
        private event PropertyChangedEventHandler PropertyChanged;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        #endregion

        #region Collection Changed

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Uses the shared static Reset args.
        /// </summary>
        private void OnCollectionReset()
        {
            OnCollectionChanged(_collectionReset);
        }

        private event NotifyCollectionChangedEventHandler CollectionChanged;
        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add
            {
                CollectionChanged += value;
            }
            remove
            {
                CollectionChanged -= value;
            }
        }
        #endregion
        #endregion

        private int m_Version;
        protected int m_PageSize;
        /// <summary>
        /// Null until the first load, and after each refresh. Loads either replace it whole or fill
        /// its slots, always under listLock.
        /// </summary>
        private volatile VirtualListItem<T>[] m_List;

        int m_Loading;
        /// <summary>
        /// Null means loaded pages are applied on the loading thread and Refresh does nothing.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        #region Implement IList support- in case some other class casts to IList...
        public int Add(Object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            return Contains(value as VirtualListItem<T>);
        }

        public int IndexOf(object value)
        {
            return IndexOf(value as VirtualListItem<T>);
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public bool IsFixedSize
        {
            get { return false; } // The IList doesn't have a FixedSize, but we return false because the UI layer will try to Remove if a layout change,etc....
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Behaves the same as the typed indexer: the first access creates a placeholder.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                lock (listLock)
                {
                    if (m_List[index] == null)
                        m_List[index] = new VirtualListItem<T>(this, index);
                    return m_List[index];
                }
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// An array of any other element type casts to null, and the typed overload then throws
        /// ArgumentNullException.
        /// </summary>
        public void CopyTo(System.Array array, int index)
        {
            CopyTo(array as VirtualListItem<T>[], index);
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the list itself. The internal locks are separate objects.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }
        #endregion
    }
}
