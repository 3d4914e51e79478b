using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A read-only report: the rows that the data access collector of the subclass (GetDAInstance)
    /// reads for a criteria, sorted by SortDescriptor, each wrapped by CreateInstance.
    /// </summary>
    public abstract class BaseReport<T> : ObservableCollection<T>, IBaseReport where T : BaseReportItem
    {
        private DataAccessCollector m_dataAccessInstance;
        private SortDescriptor m_sortDescriptor;
        private Logger m_logger;

        protected BaseReport(Context context)
        {
            Context = context ?? Contexts.Instance.CurrentContext;
        }

        #region Overridables

        internal abstract DataAccessCollector GetDAInstance();

        protected abstract T CreateInstance(JCAttributeCollection attributes);

        #endregion

        #region Load

        /// <summary>
        /// Replaces the rows by those matching the criteria (all rows when null); offset and limit
        /// of 0 read from the first row and without limit.
        /// </summary>
        public Status Load(ICriteria criteria = null, int offset = 0, int limit = 0)
        {
            return InStorage("Load", () => DoLoad(criteria, offset, limit));
        }

        /// <summary>
        /// Replaces the rows by those matching the criteria, reading only the given attributes.
        /// </summary>
        public Status Query(IEnumerable<Enum> attributes, ICriteria criteria = null, int offset = 0, int limit = 0)
        {
            return InStorage("Query", () => DoLoad(DataAccessInstance.BuildAttributeQuery(attributes, criteria, SortDescriptor, offset, limit)));
        }

        internal virtual Status DoLoad(ICriteria criteria, int offset = 0, int limit = 0)
        {
            return DoLoad(DataAccessInstance.BuildLoadQuery(criteria, SortDescriptor, offset, limit));
        }

        internal virtual Status DoLoad(QueryBuilder query)
        {
            Clear();
            if (query == null)
                return Status.InvalidArguments;

            List<JCAttributeCollection> rows;
            Status status = DataAccessInstance.Load(query, out rows);
            if (status == Status.Success && rows != null)
            {
                foreach (JCAttributeCollection row in rows)
                    Add(CreateInstance(row));
            }
            return status;
        }

        #endregion

        #region Queries

        /// <summary>
        /// The number of rows matching the criteria; -1 when it cannot be read.
        /// </summary>
        public long QueryCount(ICriteria criteria = null)
        {
            long count = -1;
            InStorage("QueryCount", () =>
            {
                object value;
                Status status = DataAccessInstance.ExecuteScalar(DataAccessInstance.BuildCountQuery(criteria), out value);
                if (status == Status.Success && value != null && !(value is DBNull))
                    count = Convert.ToInt64(value);
                return status;
            });
            return count;
        }

        /// <summary>
        /// The ids read from the idAttribute column of entity (of the report itself when entity is
        /// null) for the rows matching the criteria. Without distinct they come in the order of
        /// sortDescriptor, or of the report's SortDescriptor.
        /// </summary>
        public List<int> GetIds(Enum entity, Enum idAttribute, string alias = null, ICriteria criteria = null, bool distinct = true, SortDescriptor sortDescriptor = null)
        {
            List<int> ids = new List<int>();
            InStorage("GetIds", () =>
            {
                QueryBuilder query = DataAccessInstance.BuildGetIdsQuery(entity, idAttribute, alias, criteria, distinct);
                if (!distinct)
                    AppendSort(query, alias, sortDescriptor ?? m_sortDescriptor);
                ids = DataAccessInstance.GetIds(query);
                return Status.Success;
            });
            return ids;
        }

        /// <summary>
        /// The values of a literal expression for the rows matching the criteria.
        /// </summary>
        public List<int> GetIds(Litteral litteralAttributes, string alias = null, ICriteria criteria = null, bool distinct = true)
        {
            List<int> ids = new List<int>();
            InStorage("GetIds", () =>
            {
                ids = DataAccessInstance.GetIds(DataAccessInstance.BuildGetIdsQuery(litteralAttributes, alias, criteria, distinct));
                return Status.Success;
            });
            return ids;
        }

        /// <summary>
        /// The zero-based positions, in the sorted list of the rows matching listCriteria, of the
        /// rows matching selectionCriteria.
        /// </summary>
        public List<int> GetIndexes(ICriteria selectionCriteria, ICriteria listCriteria, string alias = null)
        {
            List<int> indexes = new List<int>();
            InStorage("GetIndexes", () =>
            {
                indexes = DataAccessInstance.GetIds(DataAccessInstance.BuildGetIndexesQuery(SortDescriptor, selectionCriteria, listCriteria, alias));
                return Status.Success;
            });
            return indexes;
        }

        private void AppendSort(QueryBuilder query, string alias, SortDescriptor sortDescriptor)
        {
            if (sortDescriptor == null || sortDescriptor.Count == 0)
                return;

            query += "ORDER BY";
            for (int i = 0; i < sortDescriptor.Count; i++)
            {
                if (i > 0)
                    query += ",";
                query += DataAccessInstance.Column(sortDescriptor[i].Item1 != null ? alias : null, sortDescriptor[i].Item1, sortDescriptor[i].Item2)
                    + (sortDescriptor[i].Item3 == SortOrder.Ascending ? " ASC" : " DESC");
            }
        }

        /// <summary>
        /// Runs an access inside an opened storage reference; an exception gives the storage's
        /// status for it.
        /// </summary>
        private Status InStorage(string methodName, Func<Status> access)
        {
            Status status;
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, methodName))
            {
                DbStorageRef storageRef = Context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);
                    status = access();
                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    status = storageRef.Close(exp);
                    logger.Error("an exception occurred in {0}. {1}", GetType().Name, exp.Message);
                }
            }
            return status;
        }

        #endregion

        #region Properties

        public Context Context { get; private set; }

        public SortDescriptor SortDescriptor
        {
            get
            {
                if (m_sortDescriptor == null)
                    m_sortDescriptor = new SortDescriptor();
                return m_sortDescriptor;
            }
            set { m_sortDescriptor = value; }
        }

        /// <summary>
        /// Created by GetDAInstance on first use; set to null to have it created again.
        /// </summary>
        internal DataAccessCollector DataAccessInstance
        {
            get
            {
                if (m_dataAccessInstance == null)
                    m_dataAccessInstance = GetDAInstance();
                return m_dataAccessInstance;
            }
            set { m_dataAccessInstance = value; }
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BaseReport");
                return m_logger;
            }
        }

        #endregion
    }
}
