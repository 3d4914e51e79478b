/*
 * Reads and writes the rows of one database table. It turns enum-keyed attribute collections into
 * SQL text and turns reader rows back into collections. Protected Build*Query methods produce
 * QueryBuilder text, and internal Do* methods run that text through commands from the shared
 * DbStorage. Public methods such as Load, Save, Delete and BatchUpdate wrap the Do* calls, log any
 * exception and map it to a Status through Storage.GetStatus. The attribute-to-column mapping read
 * at construction drives column naming, soft-delete filtering and which values go into INSERT and
 * UPDATE. Subclasses can override query building, the FROM clause and value conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// A constructor sets the table name and mapping once, and every later query and column lookup
    /// depends on them. The writable settings LoadDeletedObject, MaxCount and
    /// IncludeTrackingColumns change what later queries include.
    /// </summary>
    public abstract class DataAccessBase : IDataAccess
    {
        /// <summary>
        /// Created lazily by the Log property, whose logger name carries m_databaseName.
        /// </summary>
        private Logger m_logger;
        /// <summary>
        /// The entity passed to the constructor; with a list of entities, the first one.
        /// </summary>
        private Enum m_entity;
        private string m_tableName;
        private DbStorage m_storage;
        /// <summary>
        /// Maps attributes to column names and column names back to attributes. It names columns in
        /// built queries and places reader values into collections.
        /// </summary>
        private StorageAttributesMapper m_attributesMapping;
        /// <summary>
        /// Empty when the storage has no DbDescriptor; used only in the logger name.
        /// </summary>
        private string m_databaseName;

        public DataAccessBase(Enum entity, DbStorage storage)
        {
            m_storage = storage;
            m_entity = entity;
            // The table name and the attribute mapping both come from the storage for this entity.
            m_tableName = m_storage.TableName(entity);
            m_attributesMapping = m_storage.GetAttributesMapping(entity);
            m_databaseName = storage.DbDescriptor != null ? this.Storage.DbDescriptor.Name : string.Empty;
        }

        public DataAccessBase(List<Enum> entities, DbStorage storage)
        {
            m_storage = storage;
            // Only the first entity gives TableName, so queries target its table, while the merged
            // mapping below can name columns of every listed entity that has a table.
            m_entity = entities[0];
            m_tableName = m_storage.TableName(entities[0]);
            // A fresh mapper collects the columns of all entities; StorageAttributesMapper.Merge
            // decides what happens when two entities map the same attribute.
            m_attributesMapping = new StorageAttributesMapper();
            // A layout at an older version (MultiEntitiesDb) lacks the tables of later schemas.
            foreach (var t in entities.Where(x => m_storage.HasTable(x)))
            {
                m_attributesMapping.Merge(m_storage.GetAttributesMapping(t));
            }
            m_databaseName = storage.DbDescriptor != null ? this.Storage.DbDescriptor.Name : string.Empty;
        }

        /// <summary>
        /// Prefixes the column with "table." only when a table name is given, e.g. ("t", "id")
        /// gives "t.id"; a null or empty table returns the column alone.
        /// </summary>
        protected string BuildColumnName(string tableName, string columnName)
        {
            if (!string.IsNullOrEmpty(tableName))
            {
                return tableName + "." + columnName;
            }

            return columnName;
        }

        /// <summary>
        /// Selects one row by id and adds Deleted = false when the table has that column, so
        /// soft-deleted rows are never returned here, whatever LoadDeletedObject says. The FROM
        /// part comes from BuildFromTableQuery so a subclass can add joins.
        /// </summary>
        protected virtual QueryBuilder BuildLoadQuery(int id)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT *";

            query += "FROM   " + BuildFromTableQuery(query);
            query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id, false);

            if (HasColumn(TrackingAttributes.Deleted))
            {
                query += " AND " + ColumnName(TrackingAttributes.Deleted) + 
                    "=" + query.FormatParam(false, false);
            }

            return query;
        }

        /// <summary>
        /// Joins one equality per filter entry with AND, e.g. {Id: 5, Name: "x"} gives "id=... AND
        /// name=...". Unlike the id and criteria overloads, it adds no Deleted condition.
        /// </summary>
        protected virtual QueryBuilder BuildLoadQuery(JCAttributeCollection filter)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT *";

            query += "FROM   " + BuildFromTableQuery(query);

            query += "WHERE ";

            var first = true;
            foreach (var key in filter)
            {
                if (!first)
                {
                    query += " AND ";
                }
                
                query += ColumnName(key.Key) + "=" + query.FormatParam((object)key.Value, false);

                first = false;
            }

            return query;
        }

        /// <summary>
        /// Puts the Deleted = false test before the criteria unless LoadDeletedObject is set. The
        /// criteria text is wrapped in parentheses so an OR inside it stays grouped under the AND.
        /// The criteria builds its SQL through ToString(this), which lets it call back into this
        /// class for column names.
        /// </summary>
        protected virtual QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT *";

            query += "FROM   " + BuildFromTableQuery(query);

            query += "WHERE ";

            if (HasColumn(TrackingAttributes.Deleted) && !LoadDeletedObject)
            {
                query += ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(false, false) + " AND ";
            }
            
            query += "(" + criteria.ToString(this) + ")";

            return query;
        }

        /// <summary>
        /// Column names and values both come from the same collection through CanBeAdded, in the
        /// same iteration order, so the n-th column lines up with the n-th value. The PostgreSQL
        /// RETURNING clause lets DoSave read the new key with ExecuteScalar.
        /// </summary>
        protected virtual QueryBuilder BuildCreateQuery(JCAttributeCollection attributes)
        {
            return Storage.CreateQueryBuilder()
                + "INSERT INTO " + TableName +
                "            (" + ComputeColumnNames(attributes) + ")" +
                "VALUES (" + ComputeValuesString(attributes) + ")" +
                "RETURNING " + ColumnName(StandardAttributes.Id);
        }

        /// <summary>
        /// The row is matched by the Id in the collection; ComputeSetString keeps that Id and every
        /// other StandardAttributes key out of the SET list.
        /// </summary>
        protected virtual QueryBuilder BuildSaveQuery(JCAttributeCollection attributes)
        {
            var query = Storage.CreateQueryBuilder();

            query += "UPDATE " + TableName;
            query += "SET " + ComputeSetString(attributes);
            query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" +
                query.FormatParam(attributes[StandardAttributes.Id], false);

            return query;
        }

        /// <summary>
        /// Unlike Save, these attributes are not filtered by CanSaveAttribute or for null, so every
        /// key becomes an assignment after FromAttribute. The ids are formatted as a list (second
        /// argument true) for an IN test, e.g. ids {3, 7} update rows 3 and 7.
        /// </summary>
        protected virtual QueryBuilder BuildBatchUpdateQuery(JCAttributeCollection attributes, int[] ids)
        {
            var query = Storage.CreateQueryBuilder();

            query += "UPDATE " + TableName;

            var first = true;
            foreach (var att in attributes.Keys)
            {
                if (first)
                {
                    query += "SET ";
                    first = false;
                }
                else
                {
                    query += ", ";
                }

                query += ColumnName(att) + " = " + query.FormatParam(FromAttribute(att, attributes[att]), false);
            }

            query +="WHERE " + ColumnName(StandardAttributes.Id) + " " + query.Operator(Criterion.Operators.In) + " " +
                query.FormatParam(ids, true);

            return query;
        }

        /// <summary>
        /// Builds the same SET list as the id overload, but the criteria chooses the rows, and
        /// soft-deleted rows are always excluded when the table has a Deleted column.
        /// </summary>
        protected virtual QueryBuilder BuildBatchUpdateQuery(JCAttributeCollection attributes, ICriteria filter)
        {
            var query = Storage.CreateQueryBuilder();

            query += "UPDATE " + TableName;

            var first = true;
            foreach (var att in attributes.Keys)
            {
                if (first)
                {
                    query += "SET ";
                }
                else
                {
                    query += ", ";
                }

                query += ColumnName(att) + " = " + query.FormatParam(FromAttribute(att, attributes[att]), false);
                first = false;
            }

            query += "WHERE ";
             if (HasColumn(TrackingAttributes.Deleted))
            {
                query += ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(false, false) + " AND ";
            }

            query += "(" + filter.ToString(this) + ")";

            return query;
        }

        /// <summary>
        /// Soft delete sets Deleted to true, plus ModifiedBy when deletedBy is non-empty and the
        /// column exists. A physical DELETE is used when hardDelete is set or the table has no
        /// Deleted column.
        /// </summary>
        protected virtual QueryBuilder BuildDeleteQuery(int id, string deletedBy = null, bool hardDelete = false)
        {
            var query = Storage.CreateQueryBuilder();
            if (!hardDelete && HasColumn(TrackingAttributes.Deleted))
            {
                query += "UPDATE " + TableName;
                query += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(true, false);
                if (!string.IsNullOrEmpty(deletedBy) && HasColumn(TrackingAttributes.ModifiedBy))
                {
                    query += ", " + ColumnName(TrackingAttributes.ModifiedBy) + "=" +
                        query.FormatParam(deletedBy, false);
                }

                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id, false);
            }
            else
            {
                query += "DELETE FROM " + TableName;
                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id, false);
            }

            return query;
        }

        /// <summary>
        /// Runs INSERT or UPDATE, then reloads the row by id into the same collection. This brings
        /// database-filled values, such as the new id or columns skipped on write, into the
        /// caller's collection. The reload's Status is not returned, and exceptions from any step
        /// propagate.
        /// </summary>
        internal virtual void DoSave(JCAttributeCollection attributes, bool isNew)
        {
            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                if (isNew)
                {
                    command.CommandText = BuildCreateQuery(attributes).CommandText;
                    // ExecuteScalar yields the id from RETURNING, and Convert.ToInt32 accepts
                    // other numeric types, e.g. a long 42 becomes 42. The id is written back
                    // before the reload so that DoLoad can find the row.
                    attributes[StandardAttributes.Id] = Convert.ToInt32(command.ExecuteScalar());
                }
                else
                {
                    command.CommandText = BuildSaveQuery(attributes).CommandText;
                    command.ExecuteNonQuery();
                }

                command.CommandText = "";
            }

            DoLoad(Convert.ToInt32(attributes[StandardAttributes.Id]), attributes);
        }

        internal virtual void DoBatchUpdate(JCAttributeCollection attributes, int[] ids)
        {
            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = BuildBatchUpdateQuery(attributes, ids).CommandText;
                command.ExecuteNonQuery();

                command.CommandText = "";
            }
        }

        internal virtual void DoBatchUpdate(JCAttributeCollection attributes, ICriteria filter)
        {
            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = BuildBatchUpdateQuery(attributes, filter).CommandText;
                command.ExecuteNonQuery();

                command.CommandText = "";
            }
        }

        /// <summary>
        /// Reads at most one row into the given collection, and rows after the first are not read.
        /// The result is Success when there is at least one row. No rows gives NotFound, and so
        /// does a further result set reported by NextResult.
        /// </summary>
        internal virtual Status DoLoad(
            QueryBuilder query, 
            StorageAttributesMapper attributeMappings, 
            JCAttributeCollection attributes)
        {
            var status = Status.Success;

            using (var command = Storage.CreateCommand())
            {
                // When Storage.WorkMemInKB is positive, the query is prefixed with a PostgreSQL
                // SET of work_mem, e.g. 4096 gives "SET work_mem = 4096;SELECT ...". Zero or less
                // sends the query unchanged.
                command.CommandType = CommandType.Text;

                //set the work mine?
                command.CommandText = Storage.WorkMemInKB > 0 
                    ? $"SET work_mem = {Storage.WorkMemInKB};{query.CommandText}"
                    : query.CommandText;

                // Times ExecuteReader plus the read; the elapsed time is logged with the full
                // command text below.
                var sw = LoggerHelper.GetWatch(Log);

                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        dataReader.Read();
                        ReadRecord(dataReader, attributeMappings, attributes);
                        if (dataReader.NextResult())
                        {
                            status = Status.NotFound;
                        }
                    }
                    else
                    {
                        status = Status.NotFound;
                    }

                    LoggerHelper.LogWatch(Log, sw, "ExecuteReader() : {0} | " + command.CommandText);

                    return status;
                }
            }
        }

        /// <summary>
        /// Reads every row, up to MaxCount, into its own collection built from the mapping. When
        /// the result is empty, rows stays null and the status is still Success, so callers must
        /// check for null rather than for an empty list.
        /// </summary>
        internal virtual Status DoLoad(
            QueryBuilder query, 
            StorageAttributesMapper attributeMappings,
            out List<JCAttributeCollection> rows)
        {
            var status = Status.Success;

            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;

                //set the work mine?
                command.CommandText = Storage.WorkMemInKB > 0
                    ? $"SET work_mem = {Storage.WorkMemInKB};{query.CommandText}"
                    : query.CommandText;

                rows = null;

                Stopwatch stopWatchOne = null, stopWatchTwo = null, stopWatchThree = null;
                TimeSpan loopTimeSpan = new TimeSpan();
                // The stopwatches exist only with debug logging. One times ExecuteReader, two
                // times the whole read and three times each record. The log therefore shows
                // execute time, read time without record building, and total record-building time.
                if (Log.IsDebugEnabled())
                {
                    stopWatchOne = new Stopwatch();
                    stopWatchTwo = new Stopwatch();
                    stopWatchThree = new Stopwatch();
                    stopWatchOne.Start();
                }

                using (var dataReader = command.ExecuteReader())
                {
                    if (null != stopWatchOne)
                    {
                        stopWatchOne.Stop();
                        stopWatchTwo.Start();
                    }

                    if (dataReader.HasRows)
                    {
                        rows = new List<JCAttributeCollection>();
                        while (dataReader.Read())
                        {
                            if (stopWatchOne != null)
                            {
                                stopWatchThree.Reset();
                                stopWatchThree.Start();
                            }

                            // The check runs after Read has fetched the next row, so
                            // MoreObjectAvailable means a row beyond the limit exists. With
                            // MaxCount 50, 60 rows give 50 records and MoreObjectAvailable, while
                            // exactly 50 rows give 50 records and Success. MaxCount 0 gives an
                            // empty list and MoreObjectAvailable whenever any row exists.
                            if (MaxCount != null && rows.Count == MaxCount)
                            {
                                status = Status.MoreObjectAvailable;
                                break;
                            }

                            // Each record starts from the mapping's collection builder, so it is a
                            // new collection separate from any other row's.
                            JCAttributeCollection record = attributeMappings.BuildAttributeCollection();
                            ReadRecord(dataReader, attributeMappings, record);
                            rows.Add(record);

                            if (null != stopWatchOne)
                            {
                                stopWatchThree.Stop();
                                loopTimeSpan += stopWatchThree.Elapsed;
                            }
                        }
                    }
                    else
                    {
                        status = Status.Success;
                    }

                    if (null != stopWatchOne)
                    {
                        stopWatchTwo.Stop();
                        Log.Debug("ExecuteReader() : {0} | {1} | {2} | {3}", stopWatchOne.Elapsed, stopWatchTwo.Elapsed - loopTimeSpan, loopTimeSpan, command.CommandText);
                    }

                    return status;
                }
            }
        }

        /// <summary>
        /// The three single-row overloads differ only in which load query they build, and all of
        /// them read with the mapping from construction.
        /// </summary>
        internal virtual Status DoLoad(int id, JCAttributeCollection attributes)
        {
            return DoLoad(BuildLoadQuery(id), m_attributesMapping, attributes);
        }

        internal virtual Status DoLoad(JCAttributeCollection filter, JCAttributeCollection attributes)
        {
            return DoLoad(BuildLoadQuery(filter), m_attributesMapping, attributes);
        }

        internal virtual Status DoLoad(ICriteria criteria, JCAttributeCollection attributes)
        {
            return DoLoad(BuildLoadQuery(criteria), m_attributesMapping, attributes);
        }

        /// <summary>
        /// Exceptions propagate from here; the public Delete catches them and turns them into a
        /// Status.
        /// </summary>
        internal virtual void DoDelete(int id, string deletedBy = null, bool hardDelete = false)
        {
            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = BuildDeleteQuery(id, deletedBy, hardDelete).CommandText;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds to the mapping that every later query, column lookup and ReadRecord call of this
        /// instance uses.
        /// </summary>
        protected void AddMapping(Enum attribute, string colomnName)
        {
            m_attributesMapping.AddMapping(attribute, colomnName);
        }

        protected enum Operation
        {
            Read,
            Insert,
            Delete,
            Update
        }

        /// <summary>
        /// The public Load methods catch all exceptions, log them and return the status from
        /// Storage.GetStatus, so callers see failures only as a Status. This overload also logs the
        /// id.
        /// </summary>
        public virtual Status Load(int id, JCAttributeCollection attributes)
        {
            var dbResult = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("Load"))
            {
                try
                {
                    dbResult = DoLoad(id, attributes);
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to load data. id:{0}, message:{1}", id,
                        e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        public virtual Status Load(JCAttributeCollection filter, JCAttributeCollection attributes)
        {
            var dbResult = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("Load"))
            {
                try
                {
                    dbResult = DoLoad(filter, attributes);
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to load data. {0}", e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        public virtual Status Load(ICriteria criteria, JCAttributeCollection attributes)
        {
            var dbResult = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("Load"))
            {
                try
                {
                    dbResult = DoLoad(criteria, attributes);
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to load data. {0}", e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        /// <summary>
        /// Runs a query the caller built. On an exception, rows stays null and the error is logged
        /// together with query text taken from the QueryBuilder.
        /// </summary>
        public virtual Status Load(QueryBuilder query, StorageAttributesMapper attributeMappings, out List<JCAttributeCollection> rows)
        {
            var dbResult = Status.Success;
            rows = null;
            using (LoggerHelper.CreateMethodLogger(Log))
            {
                try
                {
                    dbResult = DoLoad(query, attributeMappings, out rows);
                }
                catch (Exception e)
                {
                    Log.Error(e,"An exception occurred when trying to load data. "+e.Message+"; Query="+query.GetObfuscatedCommandText());
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        /// <summary>
        /// Reads the rows with the mapping from construction.
        /// </summary>
        public virtual Status Load(QueryBuilder query, out List<JCAttributeCollection> rows)
        {
            return Load(query, m_attributesMapping, out rows);
        }

        /// <summary>
        /// Collects the first column of each row as an int and skips NULLs. Non-int values go
        /// through Convert.ToInt32, e.g. a bigint 9 becomes 9. It uses the same work_mem prefix as
        /// DoLoad and does not catch exceptions.
        /// </summary>
        public virtual List<int> GetIds(QueryBuilder query)
        {
            var list = new List<int>();

            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;

                //set the work mine?
                command.CommandText = Storage.WorkMemInKB > 0
                    ? $"SET work_mem = {Storage.WorkMemInKB};{query.CommandText}"
                    : query.CommandText;

                var sw = LoggerHelper.GetWatch(Log);

                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            var value = dataReader[0];
                            if (!(value is DBNull))
                            {
                                int id = 0;
                                if (value is int)
                                {
                                    id = (int) value;
                                }
                                else
                                {
                                    id = Convert.ToInt32(value);
                                }

                                list.Add(id);
                            }
                        }
                    }
                }

                LoggerHelper.LogWatch(Log, sw, "GetIds() : {0} | " + command.CommandText);
            }

            return list;
        }

        /// <summary>
        /// Reads the first column of the first row as a 1-based position and returns it 0-based, so
        /// a value of 3 gives 2. No row or a NULL gives -1. This method sends the query without the
        /// work_mem prefix.
        /// </summary>
        public virtual int GetIndex(QueryBuilder query)
        {
            var rank = -1;

            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = query.CommandText;

                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.HasRows && dataReader.Read())
                    {
                        var value = dataReader[0];
                        if (!(value is DBNull))
                        {
                            if (value is int)
                            {
                                rank = (int) value - 1;
                            }
                            else
                            {
                                rank = Convert.ToInt32(value) - 1;
                            }
                        }
                    }
                }
            }

            return rank;
        }

        /// <summary>
        /// Converts the first column of each row with CastTo&lt;DT&gt; and skips NULLs. Duplicates
        /// are kept as the query returns them, so any distinctness must come from the query itself.
        /// </summary>
        public virtual List<DT> GetDistinct<DT>(QueryBuilder query)
        {
            var list = new List<DT>();

            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;

                //set the work mine?
                command.CommandText = Storage.WorkMemInKB > 0
                    ? $"SET work_mem = {Storage.WorkMemInKB};{query.CommandText}"
                    : query.CommandText;

                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            var value = dataReader[0];
                            if (!(value is DBNull))
                            {
                                list.Add(value.CastTo<DT>());
                            }
                        }
                    }
                }
            }

            return list;
        }
        
#region public methods
        /// <summary>
        /// Builds an empty collection shaped by this instance's mapping.
        /// </summary>
        public virtual JCAttributeCollection BuildAttributeCollection()
        {
            return m_attributesMapping.ConstructAttributeCollection();
        }

        /// <summary>
        /// True when the attribute is mapped; the builders use it to decide whether Deleted,
        /// ModifiedBy, ModifiedOn and Rank columns take part in a query.
        /// </summary>
        public bool HasColumn(Enum attribute)
        {
            return m_attributesMapping.Contains(attribute);
        }

        /// <summary>
        /// Returns the unqualified column name from this instance's mapping.
        /// </summary>
        public string ColumnName(Enum attribute)
        {
            return m_attributesMapping.Get(attribute);
        }

        /// <summary>
        /// Columns of this table are qualified with its name and looked up in this instance's
        /// mapping, which may hold merged entities. Columns of another entity use that entity's
        /// mapping from the storage. E.g. an entity on table "t_class" whose attribute maps to
        /// "class_id" gives "t_class.class_id" when this table is "t_item".
        /// </summary>
        public virtual string ColumnName(Enum entity, Enum attribute)
        {
            var tableName = Storage.TableName(entity);
            if (tableName == TableName)
            {
                return ColumnName(tableName, attribute);
            }

            var attributeMappings = Storage.GetAttributesMapping(entity);

            return tableName + "." + attributeMappings.Get(attribute);
        }

        /// <summary>
        /// Uses the same lookup as the qualified overload but leaves off the table prefix.
        /// </summary>
        public virtual string UnqualifiedColumnName(Enum entity, Enum attribute)
        {
            var tableName = Storage.TableName(entity);
            if (tableName == TableName)
            {
                return ColumnName(attribute);
            }

            var attributeMappings = Storage.GetAttributesMapping(entity);

            return attributeMappings.Get(attribute);
        }
        
        /// <summary>
        /// Qualifies with the alias instead of the table name, for queries that alias tables; a
        /// null or empty alias falls back to the table-qualified form.
        /// </summary>
        public string ColumnName(Enum entity, Enum attribute, string tableAlias)
        {
            if (string.IsNullOrEmpty(tableAlias))
            {
                return ColumnName(entity, attribute);
            }

            var tableName = Storage.TableName(entity);
            if (tableName == TableName)
            {
                return ColumnName(tableAlias, attribute);
            }

            var attributeMappings = Storage.GetAttributesMapping(entity);

            return tableAlias + "." + attributeMappings.Get(attribute);
        }

        /// <summary>
        /// Always adds the prefix, unlike BuildColumnName, so an empty table name gives ".column".
        /// </summary>
        public string ColumnName(string tableName, Enum attribute)
        {
            return tableName+"."+ColumnName(attribute);

        }

        /// <summary>
        ///  convert one value to attribute type 
        /// </summary>
        public virtual object ToAttribute(Enum attribute, object value)
        {
            // Only the Id is converted: non-int values such as a long 7 or a string "7" go through
            // Convert.ToInt32. Every other attribute keeps the reader value unless a subclass
            // overrides this method.
            if (attribute.Equals(StandardAttributes.Id))
            {
                if (!(value is int))
                {
                    return Convert.ToInt32(value);
                }
            }

            return value;
        }

        /// <summary>
        /// Applied to every value before it is formatted into SQL; this base version returns the
        /// value unchanged.
        /// </summary>
        public virtual object FromAttribute(Enum attribute, object value)
        {
            return value;
        }

        /// <summary>
        /// Walks every column of the current row. A non-null mapped column is converted with
        /// ToAttribute and stored under its attribute, and a NULL in a mapped column sets the
        /// attribute to null. A non-null unmapped column goes by name into a dictionary under
        /// ExtraAttributes.Child, and a NULL unmapped column is dropped.
        /// </summary>
        internal virtual void ReadRecord(IDataRecord record, StorageAttributesMapper attributeMappings, JCAttributeCollection attributes)
        {
            using (LoggerHelper.CreateMethodLogger(Log))
            {
                object extraAttributes = null;
                for (var i = 0; i < record.FieldCount; i++)
                {
                    var colName = record.GetName(i);
                    var value = record[i];
                    if (!DBNull.Value.Equals(value))
                    {
                        // Here the mapper is looked up by column name and returns the attribute,
                        // the reverse of ColumnName.
                        if (attributeMappings.Contains((colName)))
                        {
                            try
                            {
                                attributes[attributeMappings.Get(colName)] = ToAttribute(attributeMappings.Get(colName), value);
                            }
                            catch (Exception e)
                            {
                                // A conversion failure is rethrown with the column name and the
                                // original exception as inner exception. The row's id is added
                                // when the collection already holds one, either from before the
                                // call or from an earlier column of this row.
                                if (attributes.ContainsKey(StandardAttributes.Id))
                                {
                                    throw new Exception(string.Format("Failed to assign an attribute. id:{0}, columnName:{1}, message:{2}", attributes[StandardAttributes.Id], colName, e.Message), e);
                                }
                                
                                throw new Exception(string.Format("Failed to assign an attribute. columnName:{0}, message:{1}", colName, e.Message), e);
                            }
                        }
                        else
                        {
                            // The extra-column dictionary is fetched or created once per row, and
                            // an existing entry under ExtraAttributes.Child is reused. That entry
                            // must be a Dictionary<string, object>, or the cast below throws.
                            if (extraAttributes == null)
                            {
                                if (!attributes.TryGetValue(ExtraAttributes.Child, out extraAttributes))
                                {
                                    extraAttributes = new Dictionary<string, object>();
                                    attributes[ExtraAttributes.Child] = extraAttributes;
                                }
                            }

                            ((Dictionary<string, object>)extraAttributes)[colName] = value;
                        }
                    }
                    else
                    {
                        if (attributeMappings.Contains(colName))
                        {
                            attributes[attributeMappings.Get(colName)] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save the attributes to database
        /// </summary>
        /// <returns>the resulting status</returns>
        public virtual Status Save(JCAttributeCollection attributes, bool isNew)
        {
            var status = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("Save"))
            {
                // A null collection returns InvalidArguments without touching the database; on
                // success, DoSave has already refreshed the collection from the stored row.
                if (attributes == null)
                {
                    methodLogger.Error("attributes is not defined!");
                    return Status.InvalidArguments;
                }

                try
                {
                    DoSave(attributes, isNew);
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to save data. {0} {1}", e.Message, e.StackTrace);
                    status = Storage.GetStatus(e);
                }
            }

            return status;
        }

        public virtual Status BatchUpdate(JCAttributeCollection attributes, int[] ids)
        {
            var dbResult = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("BatchUpdate"))
            {
                if (attributes == null)
                {
                    methodLogger.Error("attributes is not defined!");
                    return Status.InvalidArguments;
                }

                // An empty id array is rejected before any query is built, so the IN list always
                // has at least one id.
                if (ids.Length == 0)
                {
                    methodLogger.Error("ids is empty");
                    return Status.InvalidArguments;
                }

                try
                {
                    DoBatchUpdate(attributes, ids);
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to save data. {0}", e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }
        /// <summary>
        /// The filter is not checked here. Its SQL comes from ToString inside the query builder,
        /// and any exception there is caught and turned into a Status.
        /// </summary>
        public virtual Status BatchUpdate(JCAttributeCollection attributes, ICriteria filter)
        {
            var dbResult = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("BatchUpdate"))
            {
                if (attributes == null)
                {
                    methodLogger.Error("attributes is not defined!");
                    return Status.InvalidArguments;
                }

                try
                {
                    DoBatchUpdate(attributes, filter);
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to save data. {0}", e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }
        /// <summary>
        /// Runs the touch UPDATE and returns the ModifiedOn value it yields through RETURNING,
        /// converted with CastTo.
        /// </summary>
        protected virtual DateTime? DoTouch(int id, string modifiedBy)
        {
            DateTime? modifiedOn = null;

            using (var command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = BuildTouchQuery(id, modifiedBy).CommandText;
                modifiedOn = command.ExecuteScalar().CastTo<DateTime?>();
            }

            return modifiedOn;
        }

        /// <summary>
        /// Writes only ModifiedBy. The returned ModifiedOn is whatever the row holds after the
        /// update, since this UPDATE never writes that column itself.
        /// </summary>
        protected virtual QueryBuilder BuildTouchQuery(int id, string modifiedBy)
        {
            var query = Storage.CreateQueryBuilder();

            query += "UPDATE " + TableName;
            query += "SET " + ColumnName(TrackingAttributes.ModifiedBy) + "=" + query.FormatParam(modifiedBy, false);
            query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" +
                query.FormatParam(FromAttribute(StandardAttributes.Id, id), false);
            query += "RETURNING " + ColumnName(TrackingAttributes.ModifiedOn);

            return query;
        }

        public virtual Status Touch(JCAttributeCollection attributes)
        {
            var dbResult = Status.Success;

            using(var methodLogger = Log.CreateMethodLogger("Touch"))
            {
                if(attributes == null)
                {
                    methodLogger.Error("attributes is not defined!");
                    return Status.InvalidArguments;
                }

                try
                {
                    // The direct casts need a boxed int Id and a string or null ModifiedBy.
                    // Anything else throws InvalidCastException, which the catch below turns into
                    // a Status.
                    var modifiedOn = DoTouch((int) attributes[StandardAttributes.Id], (string) attributes[TrackingAttributes.ModifiedBy]);
                    // When the database returns no value, the collection keeps its old ModifiedOn.
                    if (modifiedOn != null)
                    {
                        attributes[TrackingAttributes.ModifiedOn] = modifiedOn;
                    }
                }
                catch(Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to save data. {0}", e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        public virtual Status Delete(int id, string deletedBy = null, bool hardDelete = false)
        {
            var dbResult = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("Delete"))
            {
                // Id 0 is rejected without a query; any other value, negative ones included, goes
                // on to DoDelete.
                if (id == 0)
                {
                    return Status.InvalidArguments;
                }

                try
                {
                    DoDelete(id, deletedBy, hardDelete);
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to delete data. id: {0}, message: {1}", id,
                        e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        /// <summary>
        /// Runs any query and returns the first column of the first row through value, which stays
        /// null on failure. No work_mem prefix is added.
        /// </summary>
        public virtual Status ExecuteScalar(QueryBuilder query, out object value)
        {
            var dbResult = Status.Success;

            value = null;
            using (var methodLogger = Log.CreateMethodLogger("ExecuteScalar"))
            {
                try
                {
                    var sw = LoggerHelper.GetWatch(Log);

                    using (var command = Storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = query.CommandText;
                        value = command.ExecuteScalar();

                        LoggerHelper.LogWatch(Log, sw, "ExecuteScalar() : {0} | " + command.CommandText);
                    }
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to query data. {0}", e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        /// <summary>
        /// Runs a statement with no results, such as the temporary-table DDL, and reports failure
        /// only as a Status.
        /// </summary>
        public virtual Status ExecuteNonQuery(QueryBuilder query)
        {
            var dbResult = Status.Success;

            using (var methodLogger = Log.CreateMethodLogger("ExecuteNonQuery"))
            {
                try
                {
                    var sw = LoggerHelper.GetWatch(Log);

                    using (var command = Storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = query.CommandText;
                        command.ExecuteNonQuery();

                        LoggerHelper.LogWatch(Log, sw, "ExecuteNonQuery() : {0} | " + command.CommandText);
                    }
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to query data. {0}", e.Message);
                    dbResult = Storage.GetStatus(e);
                }
            }

            return dbResult;
        }

        /// <summary>
        /// Reads the stored ModifiedOn for the id and reports a change when it differs from the
        /// caller's value. It returns false for ids of 0 or below, when Id or ModifiedOn is not
        /// mapped, and when the query fails.
        /// </summary>
        public virtual bool HasConcurrentChange(int id, DateTime? modifiedOn)
        {
            if (id <= 0)
            {
                return false;
            }

            if (!HasColumn(StandardAttributes.Id))
            {
                return false;
            }
            
            if (!HasColumn(TrackingAttributes.ModifiedOn))
            {
                return false;
            }

            var query = Storage.CreateQueryBuilder();

            query += "SELECT " + ColumnName(TrackingAttributes.ModifiedOn) + " FROM " + TableName;

            query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" +
                query.FormatParam(FromAttribute(StandardAttributes.Id, id), false);
            object value = null;
            // When no row matches, value is null, so a non-null modifiedOn counts as a change,
            // while null on both sides counts as equal. The comparison is exact, so any difference
            // in stored precision also counts as a change.
            if (Status.Success == ExecuteScalar(query, out value))
            {
                var queryModifiedOn = value.CastTo<DateTime?>();
                if (queryModifiedOn != modifiedOn)
                {
                    Log.Error("HasConcurrentChange returned TRUE : {0} -> {1}",
                        modifiedOn.GetValueOrDefault(DateTime.MinValue).ToString("yyyy-MM-dd HH:mm:ss.fffff"),
                        value.CastTo<DateTime?>().GetValueOrDefault(DateTime.MinValue).ToString("yyyy-MM-dd HH:mm:ss.fffff"));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Supplies the FROM part of the load queries: here only the table, with the query builder
        /// passed in so a subclass can add joins or parameters.
        /// </summary>
        public virtual string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            return this.TableName;
        }

        /// <summary>
        /// Copies the matching rows into "&lt;TableName&gt;_tmp", skipping soft-deleted rows when
        /// the table has a Deleted column. The criteria is added with AND or WHERE to match, e.g.
        /// table "t" gives CREATE TABLE t_tmp AS SELECT * FROM t WHERE deleted=... AND (...).
        /// </summary>
        public virtual Status CreateTemporaryTable(ICriteria criteria = null)
        {
            var query = Storage.CreateQueryBuilder();

            query += " SELECT *";

            query += " FROM " + TableName;

            if (HasColumn(TrackingAttributes.Deleted))
            {
                query += " WHERE ";
                query += ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(false, false);
            }

            if (criteria != null)
            {
                query += HasColumn(TrackingAttributes.Deleted) ? " AND " : " WHERE ";
                query += "(" + criteria.ToString(this) + ")";
            }

            return CreateTemporaryTable(query.ToString());
        }

        /// <summary>
        /// CREATE TABLE fails when the _tmp table already exists, so DropTemporaryTable must run
        /// before the next create. Errors come back as a Status from ExecuteNonQuery.
        /// </summary>
        public virtual Status CreateTemporaryTable(string asQuery)
        { 
            var query = Storage.CreateQueryBuilder();

            query += "CREATE TABLE "+TableName+"_tmp AS ";

            query += asQuery;

            return ExecuteNonQuery(query);
        }

        public virtual Status DropTemporaryTable()
        {
            var query = Storage.CreateQueryBuilder();

            query += "DROP TABLE " + TableName + "_tmp";

            return ExecuteNonQuery(query);
        }

        /// <summary>
        /// Returns MAX(ModifiedOn) over the rows matching the criteria, soft-deleted ones included,
        /// since no Deleted test is added. It returns null when the column is not mapped or the
        /// query fails.
        /// </summary>
        public virtual DateTime? GetLatestModificationDate(ICriteria criteria = null)
        {
            if (!HasColumn(TrackingAttributes.ModifiedOn))
            {
                return null;
            }

            var query = Storage.CreateQueryBuilder();

            query += "SELECT MAX(" + ColumnName(TrackingAttributes.ModifiedOn) + ") FROM " + TableName;

            if (criteria != null)
            {
                query += " WHERE ";
                query += "(" + criteria.ToString(this) + ")";
            }

            object value = null;
            if (Status.Success == ExecuteScalar(query, out value))
            {
                return value.CastTo<DateTime?>();
            }

            return null;
        }

        /// <summary>
        /// Follows the same steps as GetLatestModificationDate for MAX(Rank), casting the result to
        /// int; it returns null when Rank is not mapped or the query fails.
        /// </summary>
        public virtual int? GetHighestRank(ICriteria criteria = null)
        {
            if (!HasColumn(RankAttributes.Rank))
            {
                return null;
            }

            var query = Storage.CreateQueryBuilder();

            query += "SELECT MAX(" + ColumnName(RankAttributes.Rank) + ") FROM " + TableName;

            if (criteria != null)
            {
                query += " WHERE ";
                query += "(" + criteria.ToString(this) + ")";
            }

            object value = null;
            if (Status.Success == ExecuteScalar(query, out value))
            {
                return value.CastTo<int>();
            }

            return null;
        }

        /// <summary>
        /// Opens a separate connection reference from the storage and asks whether any dependent
        /// row still refers to the id. A true answer becomes ObjectInUse, a failed query returns
        /// its Status, and exceptions propagate to the caller.
        /// </summary>
        internal Status CheckReferenceInMetaData(int id, IEnumerable<MetaDataDependency> metaDataDependencies)
        {
            var status = Status.Success;

            var connection = Storage.NewReference();
            
            //open the connection
            try
            {
                connection.Open(true);

                var query = CreateIsUsedInMetaDataQuery(id, metaDataDependencies);

                object objValue = null;
                status = ExecuteScalar(query, out objValue);
                // The query returns one EXISTS value, which Convert.ToBoolean reads.
                if (status == Status.Success && Convert.ToBoolean(objValue))
                {
                    status = Status.ObjectInUse;
                }

                connection.Close();
            }
            catch (Exception)
            {
                throw;
            }

            return status;
        }

        /// <summary>
        /// Builds SELECT &lt;aggregate&gt;(column) FROM table with an optional WHERE, taking the
        /// aggregate SQL from QueryBuilder.AggregateFunction. It returns defaultValue when the
        /// attribute is not mapped or the query fails.
        /// </summary>
        public virtual AggregateType QueryAggregate<AggregateType>(AggregateFunctions aggregateFunction, Enum attribute, ICriteria criteria, AggregateType defaultValue)
        {
            if (!HasColumn(attribute))
            {
                return defaultValue;
            }

            var query = Storage.CreateQueryBuilder();

            query += "SELECT " + query.AggregateFunction(aggregateFunction, ColumnName(attribute), null) + " FROM " + TableName;

            if (criteria != null)
            {
                query += " WHERE ";
                query += "(" + criteria.ToString(this) + ")";
            }

            object value = null;
            if (Status.Success == ExecuteScalar(query, out value))
            {
                return value.CastTo<AggregateType>();
            }

            return defaultValue;
        }

#endregion


#region properties
        /// <summary>
        /// Only BuildLoadQuery(ICriteria) reads this, so loads by id always skip soft-deleted rows.
        /// </summary>
        public bool LoadDeletedObject { get; set; }
        public string TableName
        {
            get { return m_tableName; }
        }

        /// <summary>
        /// Null means no limit; only the multi-row DoLoad reads it.
        /// </summary>
        public int? MaxCount { get; set; }
        
        public DbStorage Storage
        {
            get
            {
                return m_storage;
            }
        }

        protected StorageAttributesMapper AttributeMappings
        {
            get
            {
                return m_attributesMapping;
            }
        }

        /// <summary>
        /// When true, CanSaveAttribute lets tracking attributes other than CreatedBy and ModifiedBy
        /// into INSERT and UPDATE.
        /// </summary>
        protected bool IncludeTrackingColumns { get; set; }


        /// <summary>
        /// Builds the column list for INSERT, which must use the same filter and order as
        /// ComputeValuesString.
        /// </summary>
        protected string ComputeColumnNames(JCAttributeCollection attributes)
        {
            StringBuilder columnsNames = new StringBuilder();

            foreach (var attribute in attributes)
            {
                if (CanBeAdded(attribute) == false)
                {
                    continue;
                }

                if (columnsNames.Length > 0)
                {
                    columnsNames.Append(", ");
                }

                columnsNames.Append(m_attributesMapping.Get(attribute.Key));
            }

            return columnsNames.ToString();
        }

        /// <summary>
        /// An attribute goes into an INSERT only if it passes CanSaveAttribute, has a non-null
        /// value and is mapped. An Id must also be non-zero, so an Id of 0 leaves the key to the
        /// database, e.g. {Id: 0, Name: "a"} inserts only Name.
        /// </summary>
        private bool CanBeAdded(KeyValuePair<Enum, object> attribute)
        {
            if (CanSaveAttribute(attribute.Key) == false)
                return false; // Not a valid column.

            if (attribute.Value == null)
                return false; // Not Value to save;
            
            if (attribute.Key is StandardAttributes && (StandardAttributes)attribute.Key == StandardAttributes.Id &&
                attribute.Value.CastTo<int>() == 0)
            {
                return false;
            }

            if (m_attributesMapping.Contains(attribute.Key) == false)
            { // If the attribute isnot mapped.
                return false;
            }

            return true;
        }

        /// <summary>
        /// True for every TrackingAttributes value except CreatedBy and ModifiedBy; the exact type
        /// check means only that enum counts.
        /// </summary>
        private bool IsTriggeredTrackingAttribute(Enum attribute)
        {
            var result = false;

            if (attribute.GetType() == typeof(TrackingAttributes))
            {
                var trackingAttribute = (TrackingAttributes)attribute;
                result = trackingAttribute != TrackingAttributes.CreatedBy && trackingAttribute != TrackingAttributes.ModifiedBy; //disable trigger control for this attribute
            }

            return result;
        }

        /// <summary>
        /// Each value goes through FromAttribute and then FormatParam of a fresh query builder, in
        /// the same order as ComputeColumnNames.
        /// </summary>
        protected string ComputeValuesString(JCAttributeCollection attributes)
        {
            StringBuilder values = new StringBuilder();

            var queryBuilder = Storage.CreateQueryBuilder();

            foreach (var attribute in attributes)
            {
                if (CanBeAdded(attribute) == false)
                {
                    continue;
                }

                if (values.Length > 0)
                {
                    values.Append(", ");
                }
                
                values.Append(queryBuilder.FormatParam(FromAttribute(attribute.Key, attributes[attribute.Key]), false));
            }

            return values.ToString();
        }

        /// <summary>
        /// Formats one value the way ComputeValuesString does, for callers that build their own
        /// SQL.
        /// </summary>
        internal string ComputeQueryValue(Enum attribute, object value)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            return queryBuilder.FormatParam(FromAttribute(attribute, value), false);
        }

        /// <summary>
        /// Walks the mapping's keys rather than the collection, so only mapped attributes are
        /// written. Null values are skipped, so Save cannot set a column to NULL. Every
        /// StandardAttributes key, including the Id used in WHERE, is left out.
        /// </summary>
        protected string ComputeSetString(JCAttributeCollection attributes)
        {
            StringBuilder setStr = new StringBuilder();
            var queryBuilder = Storage.CreateQueryBuilder();
            foreach (var attrib in m_attributesMapping.AttributeKeys)
            {
                if (attributes.ContainsKey(attrib) == false)
                {
                    continue;
                }

                if (attributes[attrib] == null)
                {
                    continue;
                }

                if (attrib.GetType() == typeof(StandardAttributes))
                {
                    continue;
                }
                
                if (CanSaveAttribute(attrib) == false)
                {
                    continue;
                }
                
                if (setStr.Length > 0)
                {
                    setStr.Append(", ");
                }

                setStr.Append(ColumnName(attrib));
                setStr.Append("=");
                setStr.Append(queryBuilder.FormatParam(FromAttribute(attrib, attributes[attrib]), false));
            }

            return setStr.ToString();
        }

        /// <summary>
        /// Keeps tracking columns out of writes by default unless IncludeTrackingColumns is set;
        /// subclasses can override this method.
        /// </summary>
        protected virtual bool CanSaveAttribute(Enum attribute)
        {
            return !IsTriggeredTrackingAttribute(attribute) || IncludeTrackingColumns;
        }

        /// <summary>
        /// Builds SELECT EXISTS over a UNION of one subquery per dependency, each matching
        /// non-deleted rows whose text column contains "\"&lt;PropertyName&gt;\":&lt;id&gt;", e.g.
        /// property "classId" and id 12 gives ~* '"classId":12([^0-9]|$)'. A following digit is
        /// not accepted, so ids like 123 do not match. An empty dependency list yields "SELECT
        /// EXISTS ()", which is invalid SQL.
        /// </summary>
        private QueryBuilder CreateIsUsedInMetaDataQuery(
            int id,
            IEnumerable<MetaDataDependency> metaDataDependencies)
        {
            var first = true;

            var query = this.Storage.CreateQueryBuilder();

            query += "SELECT EXISTS (";

            foreach (var dependency in metaDataDependencies)
            {
                if (first == false)
                {
                    query += " UNION ";
                }

                // Each subquery names its columns through this instance's ColumnName, qualified by
                // the dependency's table.
                query += " (SELECT " + ColumnName(dependency.Entity, StandardAttributes.Id);
                query += " FROM " + this.Storage.TableName(dependency.Entity);
                query += " WHERE not " + ColumnName(dependency.Entity, TrackingAttributes.Deleted);
                query += " AND " + ColumnName(dependency.Entity, dependency.Attribute) +
                    " ~* " + string.Format("'\"{0}\":{1}([^0-9]|$)'", dependency.PropertyName, id);
                // The class-id condition is added only when both the attribute and a non-empty
                // filter are set, and the array is formatted as a list for IN.
                if (dependency.ClassIdsAttribute != null && dependency.ClassIdsFilter != null &&
                    dependency.ClassIdsFilter.Length > 0)
                {
                    query += " AND " + ColumnName(dependency.Entity, dependency.ClassIdsAttribute) + " IN " +
                        query.FormatParam(dependency.ClassIdsFilter, true);
                }

                query += " )";
                first = false;
            }

            query += ")";

            return query;
        }

#endregion properties

#region log
        /// <summary>
        /// Created on first use and cached; the database name in the logger name lets log output be
        /// told apart per database.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger != null)
                {
                    return m_logger;
                }

                m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DataAccessBase|DatabaseName:" + m_databaseName);

                return m_logger;
            }
        }
#endregion log
    }
}
