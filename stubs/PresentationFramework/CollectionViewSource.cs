// Stand-in for WPF's CollectionViewSource.GetDefaultView and the collection views it gives (System.Windows.Data,
// PresentationFramework), for runs under Mono only. Written from the program's calls: the view of a collection is
// one shared object, which the models sort (SortDescriptions, a list view's CustomSort), filter (Filter), refresh,
// enumerate in that order and whose current item they read and move. Groups are kept as given but not made (only
// screens group).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace System.Windows.Data
{
    public class CollectionViewSource : global::System.Windows.DependencyObject
    {
        private static readonly ConditionalWeakTable<object, ICollectionView> s_Views = new ConditionalWeakTable<object, ICollectionView>();

        /// <summary>
        /// The one view of a collection, made on the first call: a view given as source is its own view, a
        /// collection that makes its views (ICollectionViewFactory) gives it, a list gets a ListCollectionView,
        /// any other sequence a CollectionView. Null for null or for what is not a collection.
        /// </summary>
        public static ICollectionView GetDefaultView(object source)
        {
            if (source is ICollectionView)
                return (ICollectionView)source;
            if (!(source is IEnumerable))
                return null;
            lock (s_Views)
                return s_Views.GetValue(source, x => x is ICollectionViewFactory ? ((ICollectionViewFactory)x).CreateView()
                    : x is IList ? new ListCollectionView((IList)x) : new CollectionView((IEnumerable)x));
        }
    }

    /// <summary>
    /// The items of a collection that pass the filter, in the order of the sort, with a current item. The view
    /// follows its collection: a change of the collection is seen at the next read.
    /// </summary>
    public class CollectionView : DispatcherObject, ICollectionView
    {
        private readonly IEnumerable m_Source;
        private readonly SortDescriptionCollection m_SortDescriptions = new SortDescriptionCollection();
        private readonly ObservableCollection<GroupDescription> m_GroupDescriptions = new ObservableCollection<GroupDescription>();
        private Predicate<object> m_Filter;
        private List<object> m_Items;
        private object m_CurrentItem;
        private bool m_AfterLast;
        private int m_DeferLevel;

        public CollectionView(IEnumerable collection)
        {
            m_Source = collection ?? throw new ArgumentNullException("collection");
            if (collection is INotifyCollectionChanged)
                ((INotifyCollectionChanged)collection).CollectionChanged += (s, e) => { m_Items = null; OnCollectionChanged(); };
            ((INotifyCollectionChanged)m_SortDescriptions).CollectionChanged += (s, e) => OnSortChanged();
            // A new view's current item is its first one.
            m_CurrentItem = Items.FirstOrDefault();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event EventHandler CurrentChanged;
        public event CurrentChangingEventHandler CurrentChanging;

        public IEnumerable SourceCollection { get { return m_Source; } }
        public CultureInfo Culture { get; set; }
        public bool CanFilter { get { return true; } }
        public bool CanSort { get { return true; } }
        public bool CanGroup { get { return false; } }
        public SortDescriptionCollection SortDescriptions { get { return m_SortDescriptions; } }
        public ObservableCollection<GroupDescription> GroupDescriptions { get { return m_GroupDescriptions; } }
        public ReadOnlyObservableCollection<object> Groups { get { return null; } }

        public Predicate<object> Filter
        {
            get { return m_Filter; }
            set { m_Filter = value; Refresh(); }
        }

        /// <summary>
        /// The items in view, made again (filtered, then sorted) when a refresh or a change of the collection
        /// left them to be made.
        /// </summary>
        private List<object> Items
        {
            get
            {
                List<object> items = m_Items;
                if (items == null)
                {
                    IEnumerable<object> passed = m_Source.Cast<object>().Where(x => m_Filter == null || m_Filter(x)).ToList();
                    IComparer comparer = GetComparer();
                    m_Items = items = (comparer == null ? passed : passed.OrderBy(x => x, Comparer<object>.Create(comparer.Compare))).ToList();
                    if (!items.Contains(m_CurrentItem))
                        m_CurrentItem = null;
                }
                return items;
            }
        }

        /// <summary>
        /// The order of the items: by the sort descriptions, each a property path compared in the view's culture.
        /// </summary>
        protected virtual IComparer GetComparer()
        {
            if (m_SortDescriptions.Count == 0)
                return null;
            SortDescription[] sorts = m_SortDescriptions.ToArray();
            Comparer comparer = new Comparer(Culture ?? CultureInfo.CurrentCulture);
            return Comparer<object>.Create((x, y) =>
            {
                foreach (SortDescription sort in sorts)
                {
                    int result = comparer.Compare(GetValue(x, sort.PropertyName), GetValue(y, sort.PropertyName));
                    if (result != 0)
                        return sort.Direction == ListSortDirection.Ascending ? result : -result;
                }
                return 0;
            });
        }

        /// <summary>
        /// The value of a property path ("Definition.Description") of an item; null past a null.
        /// </summary>
        private static object GetValue(object item, string path)
        {
            foreach (string name in (path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (item == null)
                    return null;
                PropertyDescriptor property = TypeDescriptor.GetProperties(item)[name];
                item = property == null ? null : property.GetValue(item);
            }
            return item;
        }

        protected virtual void OnSortChanged()
        {
            Refresh();
        }

        public void Refresh()
        {
            m_Items = null;
            if (m_DeferLevel == 0)
                OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Sorts and filters set until the returned object is disposed refresh the view once.
        /// </summary>
        public IDisposable DeferRefresh()
        {
            ++m_DeferLevel;
            return new DeferHelper(this);
        }

        private sealed class DeferHelper : IDisposable
        {
            private CollectionView m_View;

            public DeferHelper(CollectionView view)
            {
                m_View = view;
            }

            public void Dispose()
            {
                if (m_View != null && --m_View.m_DeferLevel == 0)
                    m_View.Refresh();
                m_View = null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public bool IsEmpty { get { return Items.Count == 0; } }

        public bool Contains(object item)
        {
            return Items.Contains(item);
        }

        /// <summary>
        /// The current item stays current while it is in view; one that leaves the view leaves none current
        /// (the position is then before the first item).
        /// </summary>
        public object CurrentItem { get { return Items.Count == 0 ? null : m_CurrentItem; } }
        public int CurrentPosition { get { return m_CurrentItem != null ? Items.IndexOf(m_CurrentItem) : m_AfterLast ? Items.Count : -1; } }
        public bool IsCurrentBeforeFirst { get { return CurrentPosition < 0; } }
        public bool IsCurrentAfterLast { get { return m_CurrentItem == null && m_AfterLast; } }

        public bool MoveCurrentTo(object item)
        {
            return MoveCurrentToPosition(item == null ? -1 : Items.IndexOf(item));
        }

        public bool MoveCurrentToFirst() { return MoveCurrentToPosition(0); }
        public bool MoveCurrentToLast() { return MoveCurrentToPosition(Items.Count - 1); }
        public bool MoveCurrentToNext() { return MoveCurrentToPosition(CurrentPosition + 1); }
        public bool MoveCurrentToPrevious() { return MoveCurrentToPosition(CurrentPosition - 1); }

        /// <summary>
        /// Makes the item at the position current (none for a position outside the view), unless a handler of
        /// CurrentChanging cancels; true when an item is current.
        /// </summary>
        public bool MoveCurrentToPosition(int position)
        {
            object item = position >= 0 && position < Items.Count ? Items[position] : null;
            if (!Equals(item, CurrentItem) || (item == null && m_AfterLast != (position >= Items.Count)))
            {
                CurrentChangingEventArgs args = new CurrentChangingEventArgs();
                CurrentChanging?.Invoke(this, args);
                if (args.Cancel)
                    return CurrentItem != null;
                m_CurrentItem = item;
                m_AfterLast = item == null && position >= Items.Count;
                CurrentChanged?.Invoke(this, EventArgs.Empty);
            }
            return item != null;
        }
    }

    /// <summary>
    /// The view of a list: it can be ordered by a comparer of its own (CustomSort) instead of sort descriptions.
    /// </summary>
    public class ListCollectionView : CollectionView
    {
        private IComparer m_CustomSort;

        public ListCollectionView(IList list) : base(list)
        {
        }

        /// <summary>
        /// Setting a comparer drops the sort descriptions; adding a sort description drops the comparer.
        /// </summary>
        public IComparer CustomSort
        {
            get { return m_CustomSort; }
            set
            {
                m_CustomSort = null;
                SortDescriptions.Clear();
                m_CustomSort = value;
                Refresh();
            }
        }

        protected override IComparer GetComparer()
        {
            return m_CustomSort ?? base.GetComparer();
        }

        protected override void OnSortChanged()
        {
            if (SortDescriptions.Count > 0)
                m_CustomSort = null;
            base.OnSortChanged();
        }
    }
}
