using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Represent a collection of hierarchical business object.
    /// </summary>
    /// <typeparam name="T">The type of item in the collection.</typeparam>
    /// <typeparam name="C">The type of the collection.</typeparam>
    public abstract class HierarchicalBusinessObjectCollection<T,C> : BusinessObjectCollection<T> where T : BusinessObject, IHierarchicalBusinessObject
    {
        private Logger m_logger;

        /// <summary>
        /// During a non-flat load, children whose parent has not been read yet, keyed by parent id;
        /// null outside a load.
        /// </summary>
        private Dictionary<int, List<T>> m_pendingItems;

        /// <summary>
        /// Every item loaded in a non-flat load, keyed by id; used to find parents and to serve
        /// GetRecursiveList.
        /// </summary>
        private Dictionary<int, T> m_flatDictionaryItems;


        /// <summary>
        /// Instantiate a new instance of <see cref="HierarchicalBusinessObjectCollection{T,C}" />.
        /// </summary>
        public HierarchicalBusinessObjectCollection(Context context = null)
            : this(null, null, false, context)
        {

        }

        /// <summary>
        /// Instantiate a new instance of <see cref="HierarchicalBusinessObjectCollection{T,C}" />.
        /// </summary>
        /// <param name="parent">The parent of this collection.</param>
        /// <param name="parentIdAttribute">The name of the attribute representing the parent identifier.</param>
        /// <remarks>
        /// Here the assumption is made that the collection is to be loaded using a specific parent id value.
        /// If it is not the case, another constructor should be used.
        /// </remarks>
        public HierarchicalBusinessObjectCollection(BusinessObject parent,
                                                Enum parentIdAttribute, bool assignParentTracker,
                                                Context context)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            // Classification items are sorted by parent id first, with nulls first, so roots
            // arrive early and fewer children wait in the pending list.
            if (Parent is ClassificationDef)
            {
                SortDescriptor.Add(ListEntity.ClassificationItem, HierarchicalAttributes.ParentId, SortOrder.Ascending, SortNullOptions.NullsFirst);

                // Custom ranking orders active and selectable items first, then by rank; otherwise
                // the order is by id.
                if ((Parent as ClassificationDef).LoadCustomSorted && ! (Parent as ClassificationDef).IsDefaultRank)
                {
                    SortDescriptor.Add(ListEntity.ClassificationItem, ClassificationItemAttributes.IsActive, SortOrder.Descending);
                    SortDescriptor.Add(ListEntity.ClassificationItem, HierarchicalAttributes.IsSelectable, SortOrder.Descending);
                    SortDescriptor.Add(ListEntity.ClassificationItem, ClassificationItemAttributes.Rank, SortOrder.Ascending);                    
                }
                else
                    SortDescriptor.Add(ListEntity.ClassificationItem, StandardAttributes.Id, SortOrder.Ascending);
            }
        }


        /// <summary>
        /// Returns an empty new dictionary when no non-flat load has kept the map, so callers never
        /// get null.
        /// </summary>
        public Dictionary<int, T > GetFlatDictionaryItems()
        {
            return m_flatDictionaryItems ?? new Dictionary<int, T>();
        }

        /// <summary>
        /// Uses the flat map when it is still kept, in dictionary order; otherwise walks the tree
        /// depth-first, parent before its children.
        /// </summary>
        public List<T> GetRecursiveList()
        {

            if (m_flatDictionaryItems != null)
                return m_flatDictionaryItems.Values.ToList();

            List<T> recursiveList = new List<T>();
            FillRecursiveList(recursiveList, this);
            return recursiveList;
        }

        private void FillRecursiveList( List<T> recursiveList, IEnumerable<T> items)
        {

            foreach (var item in items)
            {
                recursiveList.Add(item);
                if (item.Children != null && item.Children.Count > 0)                
                    FillRecursiveList(recursiveList, item.Children.Cast<T>());          
            }
        }



        /// <summary>
        /// Add a new business entity object to the collection.
        /// </summary>
        /// <param name="attributes">The attribute to use to create the object to add.</param>
        /// <returns>The object created.</returns>
        protected override T Add(JCAttributeCollection attributes)
        {
            T instance = default(T);
            int parentId = attributes[HierarchicalAttributes.ParentId].CastTo<int>();
            // An item goes to the top level when loading flat, when it has no parent (id 0), or
            // when its parent is the collection's own owner.
            if (LoadFlat || parentId == 0 || (Parent is T && parentId == Parent.Id))
            {
                instance = base.Add(attributes);
            }
            else
            {
                instance = Add(attributes, parentId);
            }

            // Only non-flat loads create the map, so it is filled only in that mode; a duplicate
            // id makes Dictionary.Add throw.
            if (!LoadFlat)
            {
                if (instance != null)
                    m_flatDictionaryItems.Add(instance.Id, instance);
            }

            return instance;
        }

        internal override Status DoLoad(QueryBuilder query)
        {            
            // Both maps are created before the base load because Add uses them for every row.
            if (!LoadFlat)
            {                
                m_pendingItems = new Dictionary<int, List<T>>();
                m_flatDictionaryItems = new Dictionary<int,T>();
            }
            Status status = base.DoLoad(query);
            if (!LoadFlat)
            {                
                // Links children whose parent came after them in the result set; this must follow
                // the base load, once every row is in the map.
                ProcessPendingItems();
            }
            return status;
        }

        protected override void InitializeInstance(T instance)
        {
            instance.Tracker.ParentTracker = Tracker;
        }


        /// <summary>
        /// Gets or sets a value indicating if the collection is to be loaded as a flat collection.
        /// </summary>
        /// <remarks>When true, it means that the hierarchy is not build. 
        /// So the Children property on each item will not be populated. The Parent relationship
        /// will however be still maintained.
        /// </remarks>
        public bool LoadFlat { get; set; }

        /// <summary>
        /// The child is attached at once when its parent is already loaded; otherwise it waits in
        /// the pending list until the load ends.
        /// </summary>
        private T Add(JCAttributeCollection attributes, int parentId)
        {
            T child = CreateInstance(attributes);
            T parent = Find(parentId);
            if (parent != null)
            {
                AddChild(parent, child);
            }
            else
            {
                AddToPendingList(parentId, child);
            }
            return child;
        }

        private void AddToPendingList(int parentId, T item)
        {
            if (! m_pendingItems.ContainsKey(parentId))
            {
                m_pendingItems[parentId] = new List<T>();
            }
            m_pendingItems[parentId].Add(item);
        }

        /// <summary>
        /// Pending children whose parent never appeared in the result stay unattached and are left
        /// out of the tree.
        /// </summary>
        private void ProcessPendingItems()
        {
            foreach (KeyValuePair<int, List<T>> item in m_pendingItems)
            {
                T parent = Find(item.Key);
                if (parent != null)
                {
                    foreach (T child in item.Value)
                    {
                        AddChild(parent, child);
                    }
                }
            }

            m_pendingItems = null;
            // When the owner is itself a hierarchical item, the flat map is dropped after linking,
            // and later reads walk the tree.
            if ( Parent != null && Parent is T)
                m_flatDictionaryItems = null;
        }

        private T Find(int id)
        {
            if (m_flatDictionaryItems.ContainsKey(id))
                return m_flatDictionaryItems[id];
                    
            return default(T);
        }

        /// <summary>
        /// The child's tracker is paused while its parent and tracker are reassigned, and the
        /// parent collection's tracker is stopped around Add, so that loading is not recorded as a
        /// change.
        /// </summary>
        private void AddChild(T parent, T child)
        {
            child.FinishLoad();
            child.Tracker.Pause();
            child.Parent = parent;
            child.Tracker.ParentTracker = ((IBusinessObject)parent.Children).Tracker;

            child.Tracker.Resume();

            parent.Tracker.Pause();
            child.Tracker.ParentTracker.Stop();
            parent.Children.Add(child);
            child.Tracker.ParentTracker.Start();

            parent.Tracker.Resume();
        }


        /// <summary>
        /// Gets the logger instance to be used for logging purpose.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.HierarchicalBusinessObjectCollection");
                }
                return m_logger;
            }
        }
    }
}
