/*
 * Builds SQL text that lists to-do tasks with the name of their actor, for paged report rows, a
 * row count, and a chosen subset of columns. All three query builders share the same FROM body
 * from BuildVirtualTableQuery: the task table left-joined to the actor table, followed by a WHERE
 * that drops deleted tasks. Caller criteria are then appended, followed by ordering and
 * offset/limit where the query pages. Task columns are renamed to report attribute names, so the
 * task End column comes back as EndDate.
 */
using System;
using System.Collections.Generic;

using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    internal class DAToDoTaskReport : DataAccessCollector
    {
        public const String c_Prefix = "todo";
        /// <summary>
        /// The alias is used both in the join and in the ActorName column, so both places must keep
        /// the same value.
        /// </summary>
        public const String c_ActorAlias = "aa";

        public DAToDoTaskReport(DbStorage storage) : base(storage, c_Prefix, typeof(ToDoTaskReportAttributes))
        {
            this.ConstructMappings(c_Prefix, typeof(ToDoTaskReportAttributes));
        }

        /// <summary>
        /// Criteria are rendered by criteria.ToString(this), which passes this collector in so the
        /// criteria can build their column names through it. With no sort entries, rows come newest
        /// task id first.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += ("SELECT " + Column(EventEntity.ToDoTask, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id));
            queryBuilder += (", " + Column(EventEntity.ToDoTask, ToDoTaskAttributes.ActorId, true) + " AS " + Column(ToDoTaskReportAttributes.ActorId));
            queryBuilder += (", " + Column(EventEntity.ToDoTask, ToDoTaskAttributes.Content, true) + " AS " + Column(ToDoTaskReportAttributes.Content));
            queryBuilder += (", " + Column(EventEntity.ToDoTask, ToDoTaskAttributes.Deadline, true) + " AS " + Column(ToDoTaskReportAttributes.Deadline));
            queryBuilder += (", " + Column(EventEntity.ToDoTask, ToDoTaskAttributes.End, true) + " AS " + Column(ToDoTaskReportAttributes.EndDate));
            // This reads the name from the aliased actor table rather than the task table.
            queryBuilder += (", " + Column(c_ActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ToDoTaskReportAttributes.ActorName));

            queryBuilder += "FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            // The virtual table already ends in a WHERE clause, so extra criteria are added with
            // AND.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }
            //sorting must be explicitly set, it can't be set as a default value
            if (sortDescriptor.Count == 0)
                queryBuilder += ("ORDER BY " + Column(EventEntity.ToDoTask, StandardAttributes.Id, true) + " DESC ");
            else
                this.AppendSortExpression(queryBuilder, null, sortDescriptor);

            // Offset and limit are appended after ORDER BY, so each page follows the chosen or
            // default order.
            this.AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// The FROM body and criteria are the same as in the load query, so the count covers the
        /// rows that query would return before paging. There is no ORDER BY or offset/limit because
        /// the result is a single number.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            // The count uses DISTINCT task ids so that rows repeated by the actor join are not
            // counted twice.
            queryBuilder += ("SELECT COUNT(DISTINCT " + Column(EventEntity.ToDoTask, StandardAttributes.Id, true) + ") ");

            queryBuilder += "FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// The selected columns appear in the same order as the attributes sequence. For example,
        /// the input [Content, an unmapped attribute, Deadline] gives the columns Content and
        /// Deadline, separated by one comma. If none of the attributes maps to a column, the SELECT
        /// has no column list.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            Boolean first = true;
            foreach (Enum attribute in attributes)
            {
                // Attributes that are not listed here add no column and no separator.
                String column = null;
                if (attribute.Equals(StandardAttributes.Id))
                    column = (Column(EventEntity.ToDoTask, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id));
                else if (attribute.Equals(ToDoTaskReportAttributes.ActorId))
                    column = (Column(EventEntity.ToDoTask, ToDoTaskAttributes.ActorId, true) + " AS " + Column(ToDoTaskReportAttributes.ActorId));
                else if (attribute.Equals(ToDoTaskReportAttributes.Content))
                    column = (Column(EventEntity.ToDoTask, ToDoTaskAttributes.Content, true) + " AS " + Column(ToDoTaskReportAttributes.Content));
                else if (attribute.Equals(ToDoTaskReportAttributes.Deadline))
                    column = (Column(EventEntity.ToDoTask, ToDoTaskAttributes.Deadline, true) + " AS " + Column(ToDoTaskReportAttributes.Deadline));
                else if (attribute.Equals(ToDoTaskReportAttributes.EndDate))
                    column = (Column(EventEntity.ToDoTask, ToDoTaskAttributes.End, true) + " AS " + Column(ToDoTaskReportAttributes.EndDate));
                else if (attribute.Equals(ToDoTaskReportAttributes.ActorName))
                    column = (Column(c_ActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ToDoTaskReportAttributes.ActorName));

                if (column == null)
                    continue;

                // The flag puts a comma before every column except the first one that is actually
                // written, so skipped attributes never leave a stray separator.
                if (!first)
                    queryBuilder += ", ";
                else
                    first = false;

                queryBuilder += column;
            }

            queryBuilder += "FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            //sorting must be explicitly set, it can't be set as a default value
            if (sortDescriptor.Count == 0)
                queryBuilder += ("ORDER BY " + Column(EventEntity.ToDoTask, TrackingAttributes.CreatedOn, true) + " ASC ");
            else
                this.AppendSortExpression(queryBuilder, null, sortDescriptor);

            // Without explicit sorting, this query orders by creation time ascending, unlike the
            // load query, which orders by id descending.
            this.AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Returns plain text, not a builder, so each query method can embed it after FROM and keep
        /// extending the same statement.
        /// </summary>
        public override String BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += TableName(EventEntity.ToDoTask);

            // The join is LEFT, so a task with no matching actor is still listed, with a null
            // actor name.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ActorAlias + " ON " + Column(c_ActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(EventEntity.ToDoTask, ToDoTaskAttributes.ActorId, true);

            queryBuilder += " WHERE ";
            this.AppendDefaultWhere(queryBuilder);

            // Trailing semicolons are trimmed so the caller can still append AND criteria, ORDER
            // BY and paging after this text.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Only tasks not flagged as deleted are included; the parentheses keep the condition
        /// grouped when criteria are added after it with AND.
        /// </summary>
        protected void AppendDefaultWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "(";

            // NOT is applied directly to the Deleted column as a boolean, so a task whose Deleted
            // value is NULL is also left out, because NOT NULL is not true in SQL.
            queryBuilder += "NOT " + Column(EventEntity.ToDoTask, TrackingAttributes.Deleted, true);

            queryBuilder += ")";
        }
    }
}
