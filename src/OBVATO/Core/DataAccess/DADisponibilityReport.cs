/*
 * Builds SQL (using PostgreSQL arrays) for a report that lists activities per assignee. Each
 * activity is expanded into one row per assigned actor, and each row is joined to that actor and
 * to a non-deleted employee record that supplies the colour. Every query shape (load, count,
 * chosen attributes, id list) reads from the virtual table of BuildVirtualTableQuery and starts
 * its filter with AppendDefaultWhere, so AssigneeActorIds must be set before building or no rows
 * come back. PrivateCriteria feeds a computed Private column, which ReadRecord checks after each
 * row is read to blank that row's id and description.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DADisponibilityReport : DataAccessCollector
    {
        public const string c_Prefix = "disr";
        /// <summary>
        /// Names the derived table made by unnesting the activity's assignee array in
        /// BuildVirtualTableQuery. Its single column is the AssigneeActorId report column, which
        /// the select list, the IN filter and the Actor join use without a table qualifier.
        /// </summary>
        public const string c_AssigneeActorIdsAlias = "aaids";

        #region Constructor

        /// <summary>
        /// Creates new DADisponibilityReport object and initializes internal variables
        /// </summary>
        public DADisponibilityReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(DisponibilityReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(DisponibilityReportAttributes));
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Actor ids the report is limited to. AppendDefaultWhere turns null or an empty array into
        /// WHERE false, so every query built then returns no rows and a count of 0.
        /// </summary>
        public int[] AssigneeActorIds { get; set; }

        /// <summary>
        /// Rows matching this criteria are the visible ones, because the Private column is computed
        /// as NOT of it and rows that do not match become private. When it is null or empty,
        /// Private is the constant false and no row is masked.
        /// </summary>
        public ICriteria PrivateCriteria { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds query that loads all required data and filter them by filterExpression
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + " AS " + Column(DisponibilityReportAttributes.Description) + ", ";
            queryBuilder += Column(DisponibilityReportAttributes.AssigneeActorId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " AS " + Column(DisponibilityReportAttributes.Start) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime, true) + " AS " + Column(DisponibilityReportAttributes.End) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AllDay, true) + " AS " + Column(DisponibilityReportAttributes.AllDay) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, true) + " AS " + Column(DisponibilityReportAttributes.Complete) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(DisponibilityReportAttributes.AssigneeActorName) + ", ";
            queryBuilder += Column(BusinessEntity.Employee, EmployeeAttributes.Color, true) + " AS " + Column(DisponibilityReportAttributes.EmployeeColor) + ", ";
            // Private is the last select item, and AppendPrivate adds no trailing comma before
            // FROM. ReadRecord reads this column to mask the row.
            AppendPrivate(queryBuilder, DisponibilityReportAttributes.Private);
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendDefaultWhere(queryBuilder);
            // The criteria is wrapped in parentheses because it follows the default WHERE with
            // AND. For example, a criteria "a OR b" without them would read "... AND a OR b", and
            // rows matching b would pass without the assignee restriction.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
            // With no sort requested, rows come latest start time first.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " DESC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
            AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        /// <summary>
        /// Builds query that count all data in virtual table and filter them by filterExpression
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // Counts rows of the same virtual table under the same conditions as BuildLoadQuery.
            // An activity assigned to three requested actors therefore counts three times,
            // matching the rows the load query returns.
            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendDefaultWhere(queryBuilder);
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
            return queryBuilder;
        }

        /// <summary>
        /// Builds a query to query particular attributes
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            bool first = true;
            // Only the listed attributes are mapped; any other attribute adds a separator but no
            // column. Private is selected together with Description, so ReadRecord can mask it
            // for this query.
            foreach (Enum attribute in attributes)
            {
                if (!first)
                    queryBuilder += ", ";

                else
                    first = false;

                if (attribute.Equals(StandardAttributes.Id))
                {
                    queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.Description))
                {
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + " AS " + Column(DisponibilityReportAttributes.Description);
                    queryBuilder += ", ";
                    AppendPrivate(queryBuilder, DisponibilityReportAttributes.Private);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.AssigneeActorId))
                {
                    queryBuilder += Column(DisponibilityReportAttributes.AssigneeActorId);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.AssigneeActorName))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(DisponibilityReportAttributes.AssigneeActorName);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.EmployeeColor))
                {
                    queryBuilder += Column(BusinessEntity.Employee, EmployeeAttributes.Color, true) + " AS " + Column(DisponibilityReportAttributes.EmployeeColor);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.Start))
                {
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " AS " + Column(DisponibilityReportAttributes.Start);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.End))
                {
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime, true) + " AS " + Column(DisponibilityReportAttributes.End);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.AllDay))
                {
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AllDay, true) + " AS " + Column(DisponibilityReportAttributes.AllDay);
                }
                else if (attribute.Equals(DisponibilityReportAttributes.Complete))
                {
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, true) + " AS " + Column(DisponibilityReportAttributes.Complete);
                }
            }
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendDefaultWhere(queryBuilder);
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
            // Default ordering and paging match BuildLoadQuery, so both return rows in the same
            // order for the same arguments.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " DESC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
            AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        /// <summary>
        /// Gets the virtual table definition string (without SELECT)
        /// </summary>
        /// <returns></returns>
        public override string BuildVirtualTableQuery()
        {
            // All joins are inner. An activity needs a matter, an info bureau for that matter and
            // an activity definition, and each assignee row needs an actor and a non-deleted
            // employee for that actor; otherwise the row is dropped.
            var result = Storage.CreateQueryBuilder();
            result += TableName(IndexedDataEntity.Activity);
            result += "JOIN " + TableName(IndexedDataEntity.Matter)
                        + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
                        + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);
            result += "JOIN " + TableName(BusinessEntity.InfoBureau)
                        + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
                        + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            result += "JOIN " + TableName(EventEntity.ActivityDefinition)
                        + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)
                        + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
            // LATERAL unnest turns the activity's assignee id array into one row per element. An
            // activity assigned to [3, 7] yields rows with AssigneeActorId 3 and 7, and an
            // activity whose array is empty or null yields no row at all.
            result += ", LATERAL unnest(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + ") AS " + c_AssigneeActorIdsAlias + "(" + Column(DisponibilityReportAttributes.AssigneeActorId) + ")";
            result += "JOIN " + TableName(IndexedDataEntity.Actor)
                        + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true)
                        + " = " + Column(DisponibilityReportAttributes.AssigneeActorId);
            result += "JOIN " + TableName(BusinessEntity.Employee)
                        + " ON " + Column(BusinessEntity.Employee, EmployeeAttributes.ActorId, true)
                        + " = " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true)
                        + " AND " + Column(BusinessEntity.Employee, TrackingAttributes.Deleted, true) + " = false ";
            // Trailing semicolons are stripped so the text can be embedded after FROM in the other
            // queries.
            return result.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Selects one column of the virtual table under the same default WHERE. DISTINCT matters
        /// because unnesting repeats activity columns: activity 5 assigned to requested actors 7
        /// and 9 sits on two rows but appears once in the result.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
            queryBuilder += "FROM " + BuildVirtualTableQuery();
            AppendDefaultWhere(queryBuilder);
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
            return queryBuilder;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs after the base mapping has filled the attributes for one row. When the Private
        /// column was read and is true, the id is forced to 0 and the description to null, while
        /// start, end and assignee stay readable. Queries that did not select Private leave every
        /// row unmasked.
        /// </summary>
        internal override void ReadRecord(System.Data.IDataRecord record, StorageAttributesMapper attributeMappings, JCAttributeCollection attributes)
        {
            base.ReadRecord(record, attributeMappings, attributes);
            if (attributes.ContainsKey(DisponibilityReportAttributes.Private) && attributes[DisponibilityReportAttributes.Private].CastTo<bool>())
            {
                attributes[StandardAttributes.Id] = 0;
                attributes[DisponibilityReportAttributes.Description] = null;
            }
        }

        /// <summary>
        /// Appends default where condition, so the query wont return any item if the user not own it
        /// </summary>
        private void AppendDefaultWhere(QueryBuilder queryBuilder)
        {
            // The && overlap test on the raw array and the IN test on the unnested id both use
            // AssigneeActorIds. With [7, 9], an activity assigned to [3, 7] passes the overlap
            // test, but only its row for actor 7 passes IN, so assignees outside the list never
            // appear.
            if (AssigneeActorIds != null && AssigneeActorIds.Length > 0)
            {
                queryBuilder += "WHERE (" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + " && " + queryBuilder.FormatParam(AssigneeActorIds);
                queryBuilder += "AND " + Column(DisponibilityReportAttributes.AssigneeActorId) + " IN " + queryBuilder.FormatParam(AssigneeActorIds, true) + ")";
            }
            else
            {
                // No requested assignees means no rows, and criteria appended later with AND
                // cannot widen this.
                queryBuilder += "WHERE false ";
            }
        }

        #endregion

        /// <summary>
        /// Appends one boolean select expression: NOT of PrivateCriteria when set, otherwise a
        /// false parameter. A null alias leaves the expression unnamed, and no separator is added
        /// on either side.
        /// </summary>
        public void AppendPrivate(QueryBuilder queryBuilder, Enum alias)
        {
            if (PrivateCriteria != null && !PrivateCriteria.IsEmpty)
            {
                queryBuilder += "NOT (" + PrivateCriteria.ToString(this) + ")";
            }
            else
            {
                queryBuilder += queryBuilder.FormatParam(false);
            }
            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        Logger m_logger;
        /// <summary>
        /// Created on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DADisponibilityReport");
                return m_logger;
            }
        }
    }
}
