/*
 * Builds SQL queries that return one row per matter with the start time of its latest activity.
 * BuildLoadQuery and BuildAttributeQuery select from the matter-to-activity join of
 * BuildVirtualTableQuery, filter with WHERE, group by matter id, then sort and page.
 * BuildCountQuery counts distinct matters over the same join and criteria, which equals the number
 * of grouped rows.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DAMatterWithoutActivityReport : DataAccessCollector
    {
        public const string c_Prefix = "mwactr";

        public DAMatterWithoutActivityReport(DbStorage storage) : base(storage, c_Prefix, typeof(MatterWithoutActivityReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(MatterWithoutActivityReportAttributes));
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AS " + Column(MatterWithoutActivityReportAttributes.MatterId) + ", ";
            // MAX runs over the left-joined activities, so a matter with no activity gets a NULL
            // date instead of dropping out.
            queryBuilder += "MAX(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime) + ") AS " + Column(MatterWithoutActivityReportAttributes.LastActivityDate);            
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            // Criteria filter the joined rows before grouping, so a condition on activity columns
            // changes which activities feed MAX.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            AppendGroupBy(queryBuilder);
            // Without a requested sort, matters come back in ascending id order, which gives
            // offset/limit paging a fixed order.
            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " ASC ";
            else AppendSortExpression(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            // DISTINCT is needed because the join repeats a matter once per activity. A matter
            // with four activities counts as one, matching its single grouped row.
            queryBuilder += "SELECT COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ")) FROM ";
            queryBuilder += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            return queryBuilder;
        }

        /// <summary>
        /// Only the requested columns are emitted. The filtering, grouping, default sort and paging
        /// match BuildLoadQuery.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            var first = true;
            foreach (Enum attribute in attributes)
            {
                if (!first)
                    queryBuilder += ", ";
                else first = false;
                if (attribute.Equals(MatterWithoutActivityReportAttributes.MatterId))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AS " + Column(MatterWithoutActivityReportAttributes.MatterId);
                }
                else if (attribute.Equals(MatterWithoutActivityReportAttributes.LastActivityDate))
                {
                    queryBuilder += "MAX(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime) + ") AS " + Column(MatterWithoutActivityReportAttributes.LastActivityDate);
                }
            }
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            AppendGroupBy(queryBuilder);
            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " ASC ";
            else AppendSortExpression(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += TableName(IndexedDataEntity.Matter);
            // The LEFT JOIN keeps matters that have no activity at all.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Activity) + " ON " +
                Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id);
            // Trailing semicolons are stripped so the fragment can follow FROM.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected void AppendGroupBy(QueryBuilder queryBuilder)
        {
            // There is one group per matter id, which lets the select list show the matter id next
            // to the MAX aggregate.
            queryBuilder += "GROUP BY " + Column(IndexedDataEntity.Matter, StandardAttributes.Id);
        }
    }
}
