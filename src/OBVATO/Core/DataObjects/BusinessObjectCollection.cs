using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The BusinessObjectCollection holds a collection of
    /// BusinessObject where all the Object are of the same
    /// type.  Every time an object is added, we make sure that
    /// the type is correct.
    /// <para>
    /// The class BusinessObjectCollection implements the interface IBusinessObject
    /// in order to offer Save capability to the whole Collection.
    /// </para>
    /// </summary>
    /// <typeparam name="T">the BusinessObject type</typeparam>
    public abstract class BusinessObjectCollection<T> : ObservableItemCollection<T>, IBusinessObjectCollection
        where T : BusinessObject
    {
        #region Private fields
        // flag indicating whether not all item's properties are notified
        private bool m_IsNotifyingAllItemsProperty;
        protected abstract IBusinessObjectCreator<T> InstanceCreator { get;}
        private bool m_IsDirty;
        private Logger m_logger = null;
        private ChangeTracker m_changeTracker = null;
        private BusinessObject m_parent;
        private bool m_loaded;
        private DataAccessBase m_dataAccessInstance = null;
        private Context m_context = null;
        private SortDescriptor m_sortDescriptor;

        /// <summary>
        /// Indicate the the data access is overriden by item. 
        /// This is used when the items of the collection are of different type.
        /// Example: a dependency that have a list of task of different type.
        /// </summary>
        protected bool OverrideItemDataAccessInstance { get; set; }
        private Dictionary<Type, DataAccessBase> m_itemDataAccessInstances = new Dictionary<Type, DataAccessBase>();
        private QueryBuilder m_lastQuery = null;

        private Enum m_parentIdAttribute = null;

        protected Enum ParentIdAttribute => m_parentIdAttribute;
        #endregion

        #region Constructors & Destructor

        public BusinessObjectCollection(Context context = null)
            : this(null, null, false, context)
        {
        }

        /// <summary>
        /// CTOR with context option
        /// </summary>
        /// <param name="context">The context. If null default context represents the default one.</param>
        public BusinessObjectCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context ) 
            : base()
        {
            if (!CoreInitializer.IsInitiazed)
                CoreInitializer.Intialize();

            // A null context falls back to the current context. A read-only context disables
            // change tracking before it starts.
            m_context = context == null ? Contexts.Instance.CurrentContext : context;
            m_changeTracker = new ChangeTracker(this);

            if (m_context.IsReadOnly)
                m_changeTracker.Disable();

            m_changeTracker.RegisterCollectionMember(this);

            if (parent != null ) {
                this.m_parent = parent;
                this.m_parentIdAttribute = parentIdAttribute;
                // The parent's tracker is linked only on request. HasChanged, Save and Delete
                // distinguish child from root by the parent alone.
                if( assignParentTracker )
                    m_changeTracker.ParentTracker = parent.Tracker;
            }

            m_changeTracker.Start();
        }

        #endregion

        #region Collection Addition Methods

        /// <summary>
        /// Adds an item object to the collection.
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            base.Add(item);
            // One data access instance is shared per type so that all items use the same mapping.
            // With the override, every item takes the collection's instance. Otherwise the first
            // item added fixes the instance for typeof(T), and every later item gets that one.
            if (OverrideItemDataAccessInstance)
                item.DataAccessInstance = DataAccessInstance;
            else
            {
                DataAccessBase instance = null;
                m_itemDataAccessInstances.TryGetValue(typeof(T), out instance);
                if (instance == null)
                    m_itemDataAccessInstances[typeof(T)] = item.DataAccessInstance;
                else
                    item.DataAccessInstance = instance;
            }
        }


        /// <summary>
        /// Add a BusinessObject object to the collection.
        /// </summary>
        /// <param name="businessObject">The BusinessObject object to add to the collection.</param> 
        public void Add(BusinessObject businessObject)
        {
            // An object that is not a T is silently ignored.
            if (businessObject is T)
            {
                this.Add(businessObject as T);
            }
        }


        /// <summary>
        /// Add a range of items to the collection.
        /// </summary>
        /// <param name="collection">The collection of T to add to the collection.</param>
        public void AddRange(IEnumerable<T> collection)
        {
            foreach (T businessObject in collection)
            {
                this.Add(businessObject);
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Loads the business object collection
        /// </summary>
        /// <returns>Status instance</returns>
        public Status Load()
        {
            return Load(0, 0);
        }

        /// <summary>
        /// Loads the business object collection
        /// </summary>
        /// <param name="offset">zero-based record number to start reading from in the cursor</param>
        /// <param name="limit">max number of records to retrieve</param>
        /// <returns>Status instance</returns>
        public virtual Status Load(uint offset = 0, uint limit = 0)
        {
            QueryBuilder queryBuilder = BuildDefaultLoadQuery();
            AppendPermissionQuery(1, queryBuilder);
            AppendGroupByExpression(queryBuilder);
            AppendSortExpression(queryBuilder);

            return Load(queryBuilder, offset, limit);
        }


        /// <summary>
        /// Load the collection from storage using the specified query.
        /// </summary>
        /// <param name="query">the query used to load the collection</param>
        /// <param name="offset">zero-based record number to start reading from in the cursor</param>
        /// <param name="limit">max number of records to retrieve</param>
        public Status Load(QueryBuilder query, uint offset = 0, uint limit = 0)
        {
            AssertOffsetLimit(offset, limit);
            Status status = Status.UnknownError;
            // When the collection is already loaded this returns Success without querying, so the
            // new query, offset and limit are ignored. Call Refresh or set NeedsToBeLoaded to
            // force a reload.
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Load"))
            {
                if (m_loaded)
                    return Status.Success;

                if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                {
                    logger.Warn("Insufficient privileges.");
                    return Status.InvalidRight;
                }

                // Suspend change tracking
                m_changeTracker.GetCollectionTracker(this).Stop();
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    // The storage reference is opened with true on every query path in this class,
                    // and with false on Save and Delete.
                    storageRef.Open(true);

                    // build the standard query
                    if (query == null)
                    {
                        query = BuildDefaultLoadQuery();
                        AppendPermissionQuery(1, query);
                    }

                    // If there are none specified offset and limit by the function invocation and the MaxCount is defined, 
                    // Create a limit with MaxCount+1 to verify if there is more object to load in the where statement
                    if (limit == 0 && offset == 0)
                    {
                        // A limit of MaxCount+1 lets the data access see one extra row. That extra
                        // row is how it can report MoreObjectAvailable without a separate count
                        // query. Example: with MaxCount 50, up to 51 rows are requested.
                        if (MaxCount.HasValue && MaxCount.Value > 0)
                            limit = (uint)(MaxCount.Value + 1);
                    }

                    // If an limit clause is specified.
                    AppendOffsetLimit(query, offset, limit);

                    // Load the data
                    status = DoLoad(query);

                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    // Close(exp) receives the exception so the storage reference can end any
                    // pending work. The status it returns replaces UnknownError as the result.
                    status = storageRef.Close(exp);
                    Log.Error(exp);
                }

                // Start Tracking
                if (status == Status.Success || status == Status.NotFound)
                    StartTracker();

                // m_loaded stays false on NotFound. An empty result is therefore queried again on
                // the next Load, although tracking was still restarted above.
                m_loaded = status == Status.Success;
            }
            return status;
        }


        /// <summary>
        /// Load the collection from storage using the specified field/value filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="offset">zero-based record number to start reading from in the cursor</param>
        /// <param name="limit">max number of records to retrieve</param>
        public Status Load(JCAttributeCollection filter, uint offset = 0, uint limit = 0)
        {
            QueryBuilder queryBuilder = BuildFilterQuery(filter);
            return Load(queryBuilder, offset, limit);
        }

        /// <summary>
        /// Load the collection from storage using the specified criteria.
        /// </summary>
        /// <param name="offset">zero-based record number to start reading from in the cursor</param>
        /// <param name="limit">max number of records to retrieve</param>
        public Status Load(ICriteria criteria, uint offset = 0, uint limit = 0)
        {
            if (criteria == null)
                return Load(offset, limit);

            QueryBuilder queryBuilder = BuildCriteriaQuery(criteria);

            AppendGroupByExpression(queryBuilder);
            AppendSortExpression(queryBuilder);

            return Load(queryBuilder, offset, limit);
        }

        #endregion

        #region Storage accesses

        /// <summary>
        /// Get Table name as map or specified in the instance data access
        /// </summary>
        public string TableName()
        {
            return DataAccessInstance.TableName;
        }

        /// <summary>
        /// Check if the attribute is map or else
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public bool HasColumn(Enum attribute)
        {
            return DataAccessInstance.HasColumn(attribute);
        }

        /// <summary>
        /// Get Target Column Name as per map or fall back on the stored default column.
        /// </summary>
        /// <param name="attribute">The a BusinessObjectAttributes value</param>
        /// <returns> the column name as map or as defined in the related data class</returns>
        public string ColumnName(Enum attribute )
        {
            return DataAccessInstance.ColumnName(attribute);
        }

        public string ColumnName(Enum table, Enum attribute)
        {
            return DataAccessInstance.ColumnName(table, attribute);
        }

        public string ColumnName(Enum table, Enum attribute, string tableAlias)
        {
            return DataAccessInstance.ColumnName(table, attribute, tableAlias);
        }

        public string ColumnName(string tableName, Enum attribute)
        {
            return DataAccessInstance.ColumnName(tableName, attribute);
        }

        public virtual QueryBuilder BuildIdsQuery(IEnumerable<int> ids)
        {
            QueryBuilder queryBuilder = BuildDefaultLoadQuery();
            // A default WHERE may already exist from AddDefaultWhere, so the clause is joined with
            // AND instead of opening a second WHERE.
            if (queryBuilder.ContainsKeyword("WHERE"))
                queryBuilder += "AND";
            else
                queryBuilder += "WHERE";

            // An empty sequence gives "IN (NULL)", which matches nothing.
            var idsStr = queryBuilder.FormatParam(ids, true);
            queryBuilder.Append("{0} IN {1}", ColumnName(StandardAttributes.Id), idsStr);
            AppendPermissionQuery(1, queryBuilder);

            return queryBuilder;
        }

        public virtual QueryBuilder BuildIdsQuery(Enum entity, IEnumerable<int> ids)
        {
            QueryBuilder queryBuilder = BuildDefaultLoadQuery();
            if (queryBuilder.ContainsKeyword("WHERE"))
                queryBuilder += "AND";
            else
                queryBuilder += "WHERE";

            var idsStr = queryBuilder.FormatParam(ids, true);
            queryBuilder.Append("{0} IN {1}", ColumnName(entity, StandardAttributes.Id), idsStr);
            AppendPermissionQuery(1, queryBuilder);

            return queryBuilder;
        }

        #endregion

        #region Persistency methods

        /// <summary>
        /// Save all the changes that have been done in the collection in the stoage
        /// </summary>
        /// <returns>
        /// Status of the save operation
        /// </returns>
        public Status Save()
        {
            Status status = Status.Success;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                // Save depends on IsDirty, not on HasChanged. If IsDirty was never set, tracked
                // changes are not written and Success is returned.
                if (IsDirty)
                {
                    if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 2, Context))
                    {
                        logger.Warn("Insufficient privileges.");
                        return Status.InvalidRight;
                    }

                    DbStorageRef storageRef = m_context.Storage.NewReference();
                    try
                    {
                        storageRef.Open(false);
                        storageRef.BeginTransaction();

                        status = DoSave();

                        // The reference-integrity check runs only after the writes succeed. Its
                        // status decides whether EndTransaction commits.
                        if (status == Status.Success)
                            status = storageRef.CheckReferenceIntegrity();

                        storageRef.EndTransaction(status);
                        storageRef.Close();
                    }
                    catch (Exception exp)
                    {
                        status = storageRef.Close(exp);
                        logger.Error("an exception occurred when trying to save collection. {0}", exp.Message);
                    }

                    // After a successful save, reset the tracking information.
                    if (status == Status.Success && m_parent == null)
                    {                        
                        m_changeTracker.Clear();
                        IsDirty = false;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Delete all objects in the collection from storage
        /// </summary>
        /// <returns>
        /// Status of the delete operation
        /// </returns>
        public Status Delete()
        {
            Status status = Status.Success;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Delete"))
            {
                if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 4, Context))
                {
                    logger.Warn("Insufficient privileges.");
                    return Status.InvalidRight;
                }

                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(false);
                    storageRef.BeginTransaction();

                    status = DoDelete();

                    if (status == Status.Success)
                        status = storageRef.CheckReferenceIntegrity();

                    storageRef.EndTransaction(status);
                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    status = storageRef.Close(exp);
                    logger.Error("an exception occurred when trying to delete collection. {0}", exp.Message);
                }

                // After a successful delete, reset the tracking information.
                if (status == Status.Success && m_parent == null)
                {
                    m_changeTracker.Clear();
                    IsDirty = false;
                }
            }
            return status;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Returns a BusinessObject from a collection using it's Id.
        /// </summary>
        /// <param name="id">The id value of the BusinessObject to get.</param>
        /// <returns>If an object with the given Id exists in the collection it is returned, else null is returned.</returns>
        internal T GetItem(int id)
        {
            foreach (T item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Synchronize the itemAttribute of the items of the collection with the ID of the specified relatedObject.
        /// </summary>
        /// <param name="relatedObject">The related object.</param>
        /// <param name="itemAttribute">The item attribute.</param>
        public virtual void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            if (relatedObject != null)
            {
                foreach (T item in this)
                {
                    item.SyncWithRelatedObject(relatedObject, itemAttribute);
                }
            }
        }

        /// <summary>
        /// Refreshes the collection from storage. The consequence of refreshing is: 
        /// All pending changes will be lost and everything will be reloaded.  
        /// </summary>
        /// <returns>Status.Success if no errors occurs.</returns>
        public Status Refresh()
        {
            // remove all items from collections
            Tracker.Stop();
            this.Clear();
            // Refresh resets m_loaded so that Load runs again; otherwise Load would return Success
            // at once.
            m_loaded = false;
            m_IsDirty = false;
            Tracker.Start();
 
            return Load(m_lastQuery );
       }

        /// <summary>
        /// Query the storage for the current count of this instance.
        /// </summary>
        /// <param name="criteria">Filtering</param>
        /// <returns>The count</returns>
        public long QueryCount(ICriteria criteria = null)
        {
            // -1 means the count failed or returned null. 0 is returned when read access is
            // denied.
            long result = -1;

            if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                return 0;

            using (LoggerHelper.CreateMethodLogger(Log, "QueryCount"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);
                    QueryBuilder queryBuilder = BuildCountQuery(criteria);

                    object value = null;
                    Status status = DataAccessInstance.ExecuteScalar(queryBuilder, out value);
                    if (status == Status.Success && value != null)
                        result = value.CastTo<long>();

                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    storageRef.Close(exp);
                    Log.Error(exp);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads only the given attributes of every item (no criteria).
        /// </summary>
        public Status Query(params Enum[] attributes)
        {
            return Query((IEnumerable<Enum>)attributes);
        }

        /// <summary>
        /// Reads only the attributes given first, for the criteria given last:
        /// Query(attribute1, attribute2, ..., criteria).
        /// </summary>
        public Status Query(params object[] attributesThenCriteria)
        {
            ICriteria criteria = attributesThenCriteria.LastOrDefault() as ICriteria;
            return Query(attributesThenCriteria.OfType<Enum>().ToArray(), criteria);
        }

        /// <summary>
        /// Query the storage for the specified attributes and criteria.
        /// </summary>
        /// <param name="attributes">Which attributes to load</param>
        /// <param name="criteria">Filtering</param>
        /// <returns>The Status</returns>
        public Status Query(IEnumerable<Enum> attributes, ICriteria criteria=null, uint offset = 0, uint limit = 0)
        {

            QueryBuilder queryBuilder = BuildCriteriaQuery(attributes, criteria);
            AppendGroupByExpression(queryBuilder);
            AppendSortExpression(queryBuilder);
 
            return Load(queryBuilder, offset, limit);
        }

        /// <summary>
        /// Gets all (sorted) unpaginated ids of the associated collection data source. 
        /// </summary>
        /// <param name="idAttribute">The identifier attribute.</param>
        /// <param name="criteria">The criteria.</param>
        /// <param name="selectDistinct">if set to <c>true</c>  [select distinct].</param>
        /// <param name="includeDeleted">true keeps the rows flagged deleted.</param>
        /// <returns></returns>
        public List<int> GetIds(Enum idAttribute = null, ICriteria criteria = null, bool selectDistinct = true, bool includeDeleted = false)
        {
            // GetIds returns null on an exception but an empty list when access is denied.
            // GetDistinct returns null in both cases.
            List<int> result = null;

            if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                return new List<int>();

            using (LoggerHelper.CreateMethodLogger(Log,"MethodName"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);

                    if (idAttribute == null)
                        idAttribute = StandardAttributes.Id;

                    QueryBuilder queryBuilder = GetIdsQuery(idAttribute, criteria, selectDistinct, includeDeleted);
                    result = DataAccessInstance.GetIds(queryBuilder);

                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    storageRef.Close(exp);
                    Log.Error(exp);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the IDs query.
        /// </summary>
        /// <param name="idAttribute">The identifier attribute.</param>
        /// <param name="criteria">The criteria.</param>
        /// <param name="selectDistinct">if set to <c>true</c> [select distinct].</param>
        /// <returns></returns>
        public QueryBuilder GetIdsQuery(Enum idAttribute = null, ICriteria criteria = null, bool selectDistinct = true, bool includeDeleted = false)
        {
            if (idAttribute == null)
                idAttribute = StandardAttributes.Id;

            QueryBuilder queryBuilder = BuildGetIdsQuery(idAttribute, criteria, selectDistinct, includeDeleted);
            AppendPermissionQuery(1, queryBuilder);
            AppendGroupByExpression(queryBuilder);
            // Sorting is added only without DISTINCT. A DISTINCT select may not allow ORDER BY on
            // columns outside the selected one.
            if (!selectDistinct)
                AppendSortExpression(queryBuilder);
            return queryBuilder;
        }

        /// <summary>
        /// Gets the index of the item on the selected column.
        /// </summary>
        /// <param name="idValue">The identifier value.</param>
        /// <param name="idAttribute">The identifier attribute.</param>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public int GetIndex(int idValue, Enum idAttribute = null, ICriteria criteria = null)
        {
            // -1 is returned on an exception and also when the access check fails. 0 is returned
            // when access is denied.
            int result = -1;

            if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                return 0;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "MethodName"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);

                    if (idAttribute == null)
                        idAttribute = StandardAttributes.Id;

                    QueryBuilder queryBuilder = BuildGetIndexQuery(idAttribute, criteria);
                    AppendPermissionQuery(1, queryBuilder);
                    AppendGroupByExpression(queryBuilder);

                    // The permission and group-by clauses go into the inner query, before
                    // wrapping, so they filter the rows that are numbered.
                    queryBuilder = WrapIndexSubQuery(idValue, queryBuilder);
                    result = DataAccessInstance.GetIndex(queryBuilder);

                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    storageRef.Close(exp);
                    logger.Error("an exception occurred when trying to get the index. {0}", exp.Message);
                }


            }
            return result;
        }

        /// <summary>
        /// Gets the distinct.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public List<DT> GetDistinct<DT>(Enum attribute = null, ICriteria criteria = null)
        {
            List<DT> result = null;

            if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                return null;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "MethodName"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);

                    if (attribute == null)
                        attribute = StandardAttributes.Id;

                    QueryBuilder queryBuilder = BuildGetIdsQuery(attribute, criteria);
                    AppendPermissionQuery(1, queryBuilder);
                    AppendGroupByExpression(queryBuilder);

                    result = DataAccessInstance.GetDistinct<DT>(queryBuilder);

                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    storageRef.Close(exp);
                    logger.Error("an exception occurred when trying to get distinct values. {0}", exp.Message);
                }

            }
            return result;
        }

        /// <summary>
        /// Gets the latest modification date.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public DateTime? GetLatestModificationDate(ICriteria criteria = null)
        {
            DateTime? result = null;

            if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                return null;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "GetLatestModificationDate"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);
                    result = DataAccessInstance.GetLatestModificationDate(criteria);
                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    storageRef.Close(exp);
                    logger.Error("an exception occurred when trying to get the latest modification date. {0}", exp.Message);
                }

            }
            return result;
        }

        /// <summary>
        /// Gets the highest rank.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public int? GetHighestRank(ICriteria criteria = null)
        {
            int? result = null;

            if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                return null;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "GetHighestRank"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);
                    result = DataAccessInstance.GetHighestRank(criteria);
                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    storageRef.Close(exp);
                    logger.Error("an exception occurred when trying to get the highest rank. {0}", exp.Message);
                }

            }
            return result;
        }

        /// <summary>
        /// Queries for the specified aggregate function.
        /// </summary>
        /// <param name="aggregateFunction">The aggregate function.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public AggregateType QueryAggregate<AggregateType>(AggregateFunctions aggregateFunction, Enum attribute, ICriteria criteria = null, AggregateType defaultValue = default(AggregateType))
        {
            AggregateType result = defaultValue;

            if (!PermissionManager.Instance.CouldHaveAccess(typeof(T), 1, Context))
                return result;

            using (LoggerHelper.CreateMethodLogger(Log, "QueryAggregate"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);
                    result = DataAccessInstance.QueryAggregate(aggregateFunction, attribute, criteria, defaultValue);
                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    storageRef.Close(exp);
                    Log.Error(exp);
                }
            }
            return result;
        }

        public virtual List<Audit.BOLoggingDetailData> BuildLoggingDetails()
        {
            List<Audit.BOLoggingDetailData> details = new List<Audit.BOLoggingDetailData>();
            CollectionTracker collectionTracker = Tracker.GetCollectionTracker(this);

            // Audit details are gathered in the same order DoSave uses: deletions, then additions,
            // then updates. Updates compare Change.Initial with Change.New.
            List<object> objects = collectionTracker.DeletedItems;
            if (objects != null && objects.Count > 0)
                foreach (T item in objects)
                    item.AddDeleteLoggingDetails(details);

            objects = collectionTracker.AddedItems;
            if (objects != null && objects.Count > 0)
                foreach (T item in objects)
                    item.AddCreateLoggingDetails(details);

            objects = collectionTracker.UpdatedItems;
            if (objects != null && objects.Count > 0)
                foreach (Change change in objects)
                {
                    T initial = change.Initial as T;
                    T known = change.New as T;
                    known.AddUpdateLoggingDetails(details, initial);
                }

            return details;
        }
        #endregion

        #region Query Helpers

        /// <summary>
        /// Builds the query based on a filter collection.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildFilterQuery(JCAttributeCollection filter)
        {
            QueryBuilder queryBuilder = BuildDefaultLoadQuery();
            bool needAndClause = false;

            // needAndClause is true right after a new WHERE, so the first condition is not
            // prefixed with AND. It is reset after each condition so later ones get AND.
            if (!queryBuilder.ContainsKeyword("WHERE"))
            {
                queryBuilder += "WHERE";
                needAndClause = true;
            }

            // Entries with a null value, and entries keyed by StandardAttributes, are left out of
            // the filter. Each remaining entry becomes "column=value", and the entries are ANDed
            // together.
            IEnumerable<KeyValuePair<Enum, object>> and_filter = filter.Where(x => x.Value != null && !(x.Key is StandardAttributes));

            foreach (KeyValuePair<Enum, object> attribute in and_filter)
            {
                if (!needAndClause)
                    queryBuilder += "AND";

                queryBuilder += ColumnName(attribute.Key) + "=" + ComputeQueryValue(attribute.Key, attribute.Value);

                needAndClause = false;
            }

            AppendPermissionQuery(1, queryBuilder); 
            return queryBuilder;
        }

        /// <summary>
        /// Builds the query based on a criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildCriteriaQuery(ICriteria criteria)
        {
            // Build default query without sort expression.
            QueryBuilder queryBuilder = BuildDefaultLoadQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                bool needAndClause = false;
                if (!queryBuilder.ContainsKeyword("WHERE"))
                {
                    queryBuilder += "WHERE";
                    needAndClause = true;
                }

                if (!needAndClause)
                    queryBuilder += "AND";

                queryBuilder += "(" + criteria.ToString(DataAccessInstance) + ")";
            }

            AppendPermissionQuery(1, queryBuilder);

            return queryBuilder;
        }

        /// <summary>
        /// Builds the query based on a criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildCriteriaQuery(IEnumerable<Enum> attributes, ICriteria criteria)
        {
            // Build default query without sort expression.
            QueryBuilder queryBuilder = BuildDefaultQuery(attributes);

            if (criteria != null && !criteria.IsEmpty)
            {
                bool needAndClause = false;
                if (!queryBuilder.ContainsKeyword("WHERE"))
                {
                    queryBuilder += "WHERE";
                    needAndClause = true;
                }

                if (!needAndClause)
                    queryBuilder += "AND";

                queryBuilder += "(" + criteria.ToString(DataAccessInstance) + ")";
            }

            AppendPermissionQuery(1, queryBuilder);

            return queryBuilder;
        }

        /// <summary>
        /// Removes all item from the collection
        /// </summary>
        protected override void ClearItems()
        {
            // With tracking stopped the items are dropped in bulk, after detaching item
            // notifications. With tracking running each removal goes through RemoveItem, so it can
            // be recorded as a deletion.
            if (!Tracker.IsRunning())
            {
                DetachItemNotification();

                base.ClearItems();
            }
            else
            {
                // Removal goes from the last index down so the remaining indices stay valid.
                for (int index = Count - 1; index >= 0; index--)
                    RemoveItem(index);               
            }
        }

        /// <summary>
        /// Builds the default load query.
        /// </summary>
        /// <returns>a default load query</returns>
        protected virtual QueryBuilder BuildDefaultQuery(IEnumerable<Enum> attributes )
        {
            QueryBuilder queryBuilder = Context.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            bool firstOne = true;
            foreach (Enum attribute in attributes)
            {
                if (firstOne)
                {
                    firstOne = false;
                }
                else
                {
                    queryBuilder += ",";
                }
                queryBuilder += ColumnName(TableName(), attribute);
            }

            queryBuilder += "FROM " + DataAccessInstance.BuildFromTableQuery(queryBuilder);

            AddDefaultWhere(queryBuilder);
            return queryBuilder;
        }

        /// <summary>
        /// Builds the Ids query. (didn't want to modify the original method)
        /// </summary>
        /// <param name="idAttributes">The column to use for the Ids</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildGetIdsQuery(Enum idAttributes, ICriteria criteria, bool selectDistinct = true, bool includeDeleted = false)
        {
            QueryBuilder queryBuilder = Context.Storage.CreateQueryBuilder();
            bool filterDeleted = !includeDeleted && HasColumn(TrackingAttributes.Deleted);

            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + ColumnName(TableName(), idAttributes);
            queryBuilder += "FROM   " + DataAccessInstance.BuildFromTableQuery(queryBuilder);

            // WHERE is written only when a deleted-flag filter or a non-empty criteria follows.
            // Any permission clause appended later then joins with AND or starts its own WHERE.
            if ((criteria != null && !criteria.IsEmpty) || filterDeleted)
                queryBuilder += "WHERE ";

            if (filterDeleted)
            {
                queryBuilder += ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false, false);
                if (criteria != null && !criteria.IsEmpty)
                    queryBuilder += "AND";
            }

            if (criteria != null && !criteria.IsEmpty)
                queryBuilder += "(" + criteria.ToString(DataAccessInstance) + ")";

            return queryBuilder;
        }

        /// <summary>
        /// Builds the index query.
        /// </summary>
        /// <param name="idAttribute">The column to use for the Ids</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildGetIndexQuery(Enum idAttribute, ICriteria criteria)
        {
            QueryBuilder queryBuilder = Context.Storage.CreateQueryBuilder();
            // ROW_NUMBER is computed over the collection's sort, or ascending by the id column
            // when there is none. The resulting index is therefore 1-based in that order.
            queryBuilder += "SELECT " + ColumnName(TableName(), idAttribute) + " AS id, ROW_NUMBER() OVER ( ";

            if (m_sortDescriptor != null && m_sortDescriptor.Count > 0)
                AppendSortExpression(queryBuilder);
            else
                queryBuilder += "ORDER BY " + ColumnName(TableName(), idAttribute) + " ASC ";

            queryBuilder += " ) AS index ";
            queryBuilder += "FROM   " + DataAccessInstance.BuildFromTableQuery(queryBuilder);

            if ((criteria != null && !criteria.IsEmpty) || (HasColumn(TrackingAttributes.Deleted)))
                queryBuilder += "WHERE ";

            if (HasColumn(TrackingAttributes.Deleted))
            {
                queryBuilder += ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false, false);
                if (criteria != null && !criteria.IsEmpty)
                    queryBuilder += "AND";
            }

            if (criteria != null && !criteria.IsEmpty)
                queryBuilder += "(" + criteria.ToString(DataAccessInstance) + ")";

            return queryBuilder;
        }

        protected virtual QueryBuilder WrapIndexSubQuery(int idValue, QueryBuilder indexSubQuery)
        {
            QueryBuilder queryBuilder = Context.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT rows.index FROM (";

            // A trailing ';' is trimmed so the inner query can be embedded as a subquery.
            queryBuilder += indexSubQuery.CommandText.TrimEnd(';');
            queryBuilder += ") rows WHERE id = " + queryBuilder.FormatParam(idValue,false);

            return queryBuilder;
        }

        #endregion

        /// <summary>
        /// Notifies the properties of all items in the collection.
        /// </summary>
        /// <param name="property"></param>
        public void NotifyAllItemsProperty(string property)
        {
            // The flag blocks re-entry if an item's notification calls back into this method
            // during the loop.
            if (!m_IsNotifyingAllItemsProperty)
            {
                m_IsNotifyingAllItemsProperty = true;
                // notify items
                foreach (T item in this)
                {
                    item.NotifyPropertyChanged(property);
                }
                m_IsNotifyingAllItemsProperty = false;
            }
        }

        /// <summary>
        /// Gets a boolean value indicating the dirty state of the collection.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                bool result = false;
                // A root collection reports changes anywhere in its tracker. A child collection
                // reports only its own collection tracker.
                if (m_parent == null)
                    result = m_changeTracker.HasChanged();
                else
                    result = m_changeTracker.GetCollectionTracker(this).HasChanged();

                return result;
            }
        }

        /// <summary>
        /// Check the validity of the collection and its member
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            bool isValid = true;
            foreach(T item in this.Items)
            {
                if( !item.IsValid() )
                    isValid = false;
            }

            return isValid;
            
        }

        /// <summary>
        /// Gets the default sort descriptor of this instance.
        /// </summary>
        /// <value>
        /// The default sort descriptor.
        /// </value>
        public SortDescriptor SortDescriptor
        {
            get
            {
                if (m_sortDescriptor == null)
                    m_sortDescriptor = new SortDescriptor();
                return m_sortDescriptor;
            }
            set
            {
                m_sortDescriptor = value;
            }
        }

      
        /// <summary>
        /// Gets the list of Ids of the collections items
        /// </summary>
        public int[] Ids
        {
            get
            {
                int[] id = new int[Count];
                for (int i = 0; i < id.Length; i++)
                    id[i] = this[i].Id;
                return id;
            }
        }

        /// <summary>
        /// Gets the maximum count.
        /// </summary>
        /// <value>
        /// The maximum number of object that a collection can load
        /// in one request.
        /// </value>
        public int? MaxCount { get; set; }

        /// <summary>
        /// Gets the ChangeTracker instance for the business object
        /// </summary>
        public ChangeTracker Tracker
        {
            get { return m_changeTracker; }
        }

        /// <summary>
        /// The tracker is cleared before restarting, so the items as loaded become the unchanged
        /// baseline for each item's tracker.
        /// </summary>
        internal void StartTracker()
        {
            m_changeTracker.Clear();
            m_changeTracker.Start();    
            foreach(T item in this)
                item.StartTracker();
        }

        /// <summary>
        /// Gets a boolean value indicating the Dirty state of the collection
        /// </summary>
        public bool IsDirty 
        { 
            get { return m_IsDirty; } 
            set 
            { 
                if (m_IsDirty != value) 
                    m_IsDirty = value; 
            } 
        }

        public BusinessObject Parent { get { return m_parent; } }

        /// <summary>
        /// Gets a value indicating whether business object has been 
        /// successfully Load from storage or not.
        /// </summary>
        internal bool NeedsToBeLoaded
        {
            get { return !m_loaded; }
            set { m_loaded = !value; }
        }

        internal DataAccessBase DataAccessInstance
        {
            get
            {
                // The data access instance is created lazily on first use and then cached for the
                // collection's lifetime.
                if (m_dataAccessInstance == null)
                    m_dataAccessInstance = CreateDAInstance();

                return m_dataAccessInstance;
            }
        }

        /// <summary>
        /// Gets the context of the business object.
        /// </summary>
        public Context Context { get { return m_context; } }

        /// <summary>
        /// Creates an instance of the data access associated with this class instance.
        /// </summary>
        /// <returns></returns>
        internal abstract DataAccessBase CreateDAInstance();
        #region Load methods

        /// <summary>
        /// The does load implementation.
        /// </summary>
        /// <remarks>
        /// Overridden for loading lazy attributes
        /// </remarks>
        public Status DoLoad()
        {
            return DoLoad(BuildDefaultLoadQuery());
        }

        /// <summary>
        /// Load the collection's items.
        /// </summary>
        internal virtual Status DoLoad(QueryBuilder query)
        {
            Status status = Status.Success;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "DoLoad"))
            {
                // Tracking is stopped before Clear, so clearing the previous contents is not
                // recorded as deletions. ClearItems removes items one by one only while the
                // tracker is running.
                Tracker.Stop();
                this.Clear();

                DataAccessInstance.MaxCount = MaxCount;
                List<JCAttributeCollection> collection;
                status = DataAccessInstance.Load(query, out collection);
                // MoreObjectAvailable counts as a successful load. The rows read so far are kept,
                // and the caller can tell from the status that the result was capped.
                if ((status == Status.Success || status == Status.MoreObjectAvailable) && collection != null)
                    foreach (JCAttributeCollection attributes in collection)
                        Add(attributes);

                if (status == Status.Success || status == Status.MoreObjectAvailable)
                {
                    // Only a query that loaded successfully is remembered. Refresh reuses it, and
                    // it still carries any LIMIT/OFFSET appended by Load.
                    m_lastQuery = query;

                    // Populate lazy attributes of BO if any
                    foreach (T item in this)
                    {
                        item.FinishLoad();
                    }
                    // StartTracker clears the tracker after FinishLoad, so changes made while
                    // populating lazy attributes are not counted as user edits.
                    StartTracker();
                }
            }
            return status;
        }

        /// <summary>
        /// Overridden default save operation.
        /// </summary>
        public virtual Status DoSave()
        {
            Status status = Status.Success;

            using(LoggerHelper.CreateMethodLogger(Log, "DoSave"))
            {
                CollectionTracker tracker = m_changeTracker.GetCollectionTracker(this);

                // Deletions run first, then inserts, then updates. Any status other than Success
                // stops at once and leaves the tracker uncleared. Save then ends the transaction
                // with that status.
                status = ProcessItems(tracker.DeletedItems, Operation.Delete);
                if( status == Status.Success ) 
                    status = ProcessItems(tracker.AddedItems, Operation.Insert);
                if( status == Status.Success ) 
                    status = ProcessItems(tracker.UpdatedItems, Operation.Update);

                if( status != Status.Success )
                    return status;

                // A child collection's tracker is cleared here, inside the transaction. A root
                // collection is cleared by Save or Delete only after the transaction succeeds.
                if (m_parent != null)
                {
                    Tracker.Clear();
                    IsDirty = false;
                }
            }
            return status;
        }

        /// <summary>
        /// Overridden default delete operation.
        /// </summary>
        public virtual Status DoDelete()
        {
            // Clearing while the tracker runs records every item as deleted. DoSave then deletes
            // them, skipping items that are still new.
            this.Clear();
            return DoSave();
        }

        internal enum Operation { Read, Insert, Delete, Update };

        internal virtual Status ProcessItems(List<Object> items, Operation operation)
        {
            Status status = Status.Success;

            using(LoggerHelper.CreateMethodLogger(Log, "ProcessItems"))
            {
                if (items.Count > 0)
                {
                    foreach (Object itemObject in items)
                    {
                        Operation currentOperation = operation;

                        T currentItem;
                        // Updated entries are Change records and the item is read from Change.New.
                        // The other two lists hold the items themselves.
                        if( currentOperation == Operation.Update ) 
                            currentItem = ((Change)itemObject).New as T;
                        else 
                            currentItem = itemObject as T;

                        // An item flagged as deleted is deleted whatever list it came from. An
                        // added item that was also deleted is both new and deleted, so nothing is
                        // written for it.
                        if( currentItem.IsDeleted ) 
                            currentOperation = Operation.Delete;

                        switch (currentOperation)
                        {
                        case Operation.Delete:
                            if (!currentItem.IsNew)
                            {
                                status = currentItem.DoDelete();
                                if (status != Status.Success)
                                    return status;
                            }
                            break; 
                        case Operation.Insert:
                            if (currentItem.IsDirty)
                            {
                                status = currentItem.DoSave();
                                if (status != Status.Success)
                                    return status;
                            }
                            break; 
                        case Operation.Update: 
                            // Updates skip new items, which the insert pass already handled. Clean
                            // items are skipped in every pass.
                            if (currentItem.IsDirty && !currentItem.IsNew)
                            {
                                status = currentItem.DoSave();
                                if (status != Status.Success)
                                    return status;
                            }
                            break; 
                        }
                    }
                }
            }
            return status;
        }


        /// <summary>
        /// Create a new instance of the BO bound to this collection.
        /// </summary>
        /// <param name="attributes">The OBVATO attributes to be added to the instance.</param>
        /// <returns></returns>
        protected T CreateInstance(JCAttributeCollection attributes)
        {
            T newInstance = InstanceCreator.Create(attributes, m_context);
            // Tracking is paused while InitializeInstance runs, so setup values do not make a
            // fresh instance look edited.
            newInstance.Tracker.Pause();
            InitializeInstance(newInstance);
            newInstance.Tracker.Resume();
            return newInstance;
        }

        /// <summary>
        /// Initialize the specified object nested in an instance of this collection.
        /// </summary>
        /// <param name="instance">The instance.</param>
        protected abstract void InitializeInstance(T instance);

        /// <summary>
        /// Computes the query value for the attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected string ComputeQueryValue(Enum attribute, object value)
        {
            return DataAccessInstance.ComputeQueryValue(attribute, value);
        }

        /// <summary>
        /// Builds the default load query.
        /// </summary>
        /// <returns>a default load query</returns>
        protected virtual QueryBuilder BuildDefaultLoadQuery()
        {
            QueryBuilder queryBuilder = Context.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT *";
            queryBuilder += "FROM " + DataAccessInstance.BuildFromTableQuery(queryBuilder);

            AddDefaultWhere(queryBuilder);
            return queryBuilder;
        }

        /// <summary>
        /// Adds the default where statement which is typically used to make sure that deleted does not get queried.
        /// The <see cref="BuildDefaultLoadQuery"/> assumes usage of this method. This method is also assumed to be in
        /// the the provided queryBuilders ending statement.
        /// </summary>
        /// <param name="queryBuilder">The query builder that must be appended to.</param>
        protected virtual void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            // A child collection is limited to rows whose parent-id column equals the parent's Id.
            // Rows flagged as deleted are excluded when that column exists.
            if (HasColumn(TrackingAttributes.Deleted) || (Parent != null && ParentIdAttribute != null))
            {
                queryBuilder += "WHERE";

                if (HasColumn(TrackingAttributes.Deleted))
                {
                    queryBuilder += ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false, false);
                }

                if (Parent != null && ParentIdAttribute != null)
                {
                    if (HasColumn(TrackingAttributes.Deleted))
                        queryBuilder += "AND";
                    queryBuilder += ColumnName(ParentIdAttribute) + "=" + ComputeQueryValue(ParentIdAttribute, Parent.Id);
                }
            }
        }

        /// <summary>
        /// Appends the group by expression.
        /// </summary>
        /// <param name="queryBuilder">The query builder.</param>
        protected virtual void AppendGroupByExpression(QueryBuilder queryBuilder)
        {
            // Empty Implementation
        }

        /// <summary>
        /// Appends the sort expression.
        /// </summary>
        /// <param name="queryBuilder">The query builder.</param>
        protected virtual void AppendSortExpression(QueryBuilder queryBuilder)
        {
            // Each sort key becomes "column ASC|DESC" with an optional NULLS FIRST/LAST. Example:
            // two keys give "ORDER BY a ASC , b DESC NULLS LAST".
            if (m_sortDescriptor != null && m_sortDescriptor.Count > 0)
            {
                queryBuilder += "ORDER BY";
                for (int i = 0; i < m_sortDescriptor.Count; i++)
                {
                    if (i > 0)
                        queryBuilder += ",";
                    queryBuilder += ColumnName(m_sortDescriptor[i].Item1, m_sortDescriptor[i].Item2) + " " + GetOrder(m_sortDescriptor[i].Item3) + " " + GetSortNullOptions(m_sortDescriptor[i].Item4);
                }
            }
        }

        protected virtual void AppendPermissionQuery(int actionId, QueryBuilder queryBuilder)
        {
            // A permission subquery is added only for Restricted access, and matched on the
            // table-qualified id column. The action ids used in this class are 1 for reads, 2 for
            // saves and 4 for deletes.
            if (PermissionManager.Instance.GetAccess(typeof(T), actionId, Context) == FeaturePermissionAccess.Restricted)
            {
                bool needAndClause = false;
                if (!queryBuilder.ContainsKeyword("WHERE"))
                {
                    queryBuilder += "WHERE";
                    needAndClause = true;
                }

                if (!needAndClause)
                    queryBuilder += "AND";

                PermissionManager.Instance.AppendPermissionQuery(queryBuilder, typeof(T), TableName() + "." + ColumnName(StandardAttributes.Id), actionId, Context);
            }
        }

        protected void AppendRoleObjectLinkQuery(QueryBuilder queryBuilder, int[] objectClassIds)
        {
            // The role-link filter applies only once the business schema exists at that version.
            // Users with no profiles, or with the system-admin role, are not filtered.
            if (!Context.Storage.IsSchemaCreated(DABusinessSchema_1_0.c_name, "1.23"))
                return;

            int[] profiles = Context.CurrentProfileIds;
            var sysAdmin = BTRole.GetId(OBVATO.Classes.RoleSystemId.SystemAdmin, Context);
            if (profiles == null || profiles.Count() == 0 || profiles.Contains(sysAdmin))
                return;

            bool needAndClause = false;
            if (!queryBuilder.ContainsKeyword("WHERE"))
            {
                queryBuilder += "WHERE";
                needAndClause = true;
            }

            if (!needAndClause)
                queryBuilder += "AND";

            var attributesMapper = Context.Storage.GetAttributesMapping(BusinessEntity.RoleObjectLink);
            // A row passes if it has a link to one of the current profiles, or if it has no role
            // link at all. Unlinked objects stay visible to everyone.
            queryBuilder += "( EXISTS (";
            queryBuilder += "SELECT true";
            queryBuilder += "FROM " + Context.Storage.TableName(BusinessEntity.RoleObjectLink);
            queryBuilder += "WHERE ";
            queryBuilder += attributesMapper.Get(RoleObjectLinkAttributes.ObjectClassId) + " IN (" + string.Join(",", objectClassIds) + ")";
            queryBuilder += "AND ";
            queryBuilder += attributesMapper.Get(RoleObjectLinkAttributes.ObjectId) + " = " + TableName() + "." + ColumnName(StandardAttributes.Id);
            queryBuilder += "AND ";
            queryBuilder += attributesMapper.Get(RoleObjectLinkAttributes.RoleId) + " IN (" + string.Join(",", profiles) + ")";
            queryBuilder += "AND " + ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false, false);
            queryBuilder += ") OR ";

            queryBuilder += "NOT EXISTS (";
            queryBuilder += "SELECT true";
            queryBuilder += "FROM " + Context.Storage.TableName(BusinessEntity.RoleObjectLink);
            queryBuilder += "WHERE ";
            queryBuilder += attributesMapper.Get(RoleObjectLinkAttributes.ObjectClassId) + " IN (" + string.Join(",", objectClassIds) + ")";
            queryBuilder += "AND ";
            queryBuilder += attributesMapper.Get(RoleObjectLinkAttributes.ObjectId) + " = " + TableName() + "." + ColumnName(StandardAttributes.Id);
            queryBuilder += "AND " + ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false, false);
            queryBuilder += ") )";
        }


        #endregion

        #region Private methods
        /// <summary>
        /// Gets the order.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <returns></returns>
        protected string GetOrder(SortOrder order)
        {
            return order == SortOrder.DESC ? "DESC" : "ASC";
        }

        /// <summary>
        /// Gets the sort null options.
        /// </summary>
        /// <param name="nullOption">The null option.</param>
        /// <returns></returns>
        protected string GetSortNullOptions(SortNullOptions nullOption)
        {
            var result = string.Empty;

            switch (nullOption)
            {
                case SortNullOptions.NullsFirst:
                    result = "NULLS FIRST";
                    break;
                case SortNullOptions.NullsLast:
                    result = "NULLS LAST";
                    break;
                case SortNullOptions.Default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Appends an limit statement, if limit not 0 and appends an offset
        /// statement if offset not 0, to the queryBuilder's statement.
        /// </summary>
        /// <param name="queryBuilder">a query builder to whom the limit statement will be appended to</param>
        /// <param name="offset">zero-based record number to start reading from in the cursor</param>
        /// <param name="limit">max number of records to retrieve</param>
        protected virtual void AppendOffsetLimit(QueryBuilder queryBuilder, uint offset, uint limit)
        {
            // Zero means "not set" for both values. LIMIT is written before OFFSET, as in
            // PostgreSQL syntax.
            if (limit > 0)
                queryBuilder += "LIMIT " + limit.ToString();
            if (offset > 0)
                queryBuilder += "OFFSET " + offset.ToString();
        }

        /// <summary>
        /// Load dependencies of this business object
        /// </summary>
        /// <returns></returns>
        protected virtual Status LoadDependencies()
        {
            // This reads this[0] and throws when the collection is empty.
            foreach (ILazy dependency in this[0].Dependencies)
            {
                var depCollection = dependency.GetType().GetGenericArguments()[0] as IBusinessObjectCollection;
            }
            return Status.Success;
        }

        /// <summary>
        /// Internally used to create a businessobject of type T.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns>a businessobject of type T.</returns>
        protected virtual T Add(JCAttributeCollection attributes)
        {
            T instance = CreateInstance(attributes);
            Add(instance);
            return instance;
        }

        #region Count

        /// <summary>
        /// Builds the count query.
        /// </summary>
        /// <returns></returns>
        protected virtual QueryBuilder BuildDefaultCountQuery()
        {
            QueryBuilder queryBuilder = Context.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT count(*)";
            queryBuilder += "FROM " + DataAccessInstance.BuildFromTableQuery(queryBuilder);

            AddDefaultWhere(queryBuilder);
            return queryBuilder;
        }

        /// <summary>
        /// Builds the count query with a specific criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = BuildDefaultCountQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                bool needAndClause = false;
                if (!queryBuilder.ContainsKeyword("WHERE"))
                {
                    queryBuilder += "WHERE";
                    needAndClause = true;
                }

                if (!needAndClause)
                    queryBuilder += "AND";

                queryBuilder += "(" + criteria.ToString(DataAccessInstance) + ")";
            }

            AppendPermissionQuery(1, queryBuilder);

            return queryBuilder;
        }
        #endregion

        private void AssertOffsetLimit(uint offset, uint limit)
        {
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("BusinessObjectCollection2");
                return m_logger;
            }
        }
        #endregion
    }
}
