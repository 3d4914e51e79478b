/*
 * Builds the SQL fragments for an invoiced-activity report with one row per activity definition,
 * showing the definition's id, color and code next to the amounts added by the base class. The
 * count, group and select fragments all key on the definition id, so the count equals the number
 * of grouped rows.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAInvoicedActivityCodeReport : DAInvoicedActivityBaseReport
    {
        public DAInvoicedActivityCodeReport(DbStorage storage, bool isInvoicedOnly) :
            base(storage, isInvoicedOnly)
        {
            // Marks the report as grouped, in line with the GROUP BY on the definition id that
            // AppendGroupQuery writes.
            IsGrouped = true;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            // Counting distinct definition ids gives the number of rows the grouped select
            // returns; a plain COUNT(*) would count every activity row instead.
            queryBuilder += "SELECT COUNT(DISTINCT " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) +") ";
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            // Criteria are joined with AND straight after the virtual table text, so they extend
            // the conditions that text already ends with; null or empty criteria add nothing.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }
            return queryBuilder;
        }

        public override void AppendSelectQuery(QueryBuilder queryBuilder)
        {
            // Each column gets a report-attribute alias, which the default sort then refers to by
            // name.
            queryBuilder += "SELECT " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionId) +
                ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionColor) + 
                ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionCode);
            AppendAmounts(queryBuilder);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            return Storage.CreateQueryBuilder();
        }

        public override void AppendGroupQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true);
        }

        public override void AppendDefaultSortQuery(QueryBuilder queryBuilder)
        {
            // Sorts on the output alias of the code rather than the table column, so it depends on
            // the alias set in AppendSelectQuery.
            queryBuilder += "ORDER BY " + Column(InvoicedActivityReportAttributes.DefinitionCode) + " ASC"; 
        }
    }
}
