/*
 * Builds the SQL fragments for an invoiced-activity report with one row per employee and matter,
 * listing the employee, info bureau, matter number, description and client name beside the
 * amounts. Rows are grouped on employee id and name, matter id, info bureau id and client name,
 * and each row carries a combined key built from employee id and matter id. Because the grouping
 * spans several columns, the count nests the whole grouped query and counts its rows.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAInvoicedActivityEmployeeMatterReport : DAInvoicedActivityBaseReport
    {
        public DAInvoicedActivityEmployeeMatterReport(DbStorage storage, bool isInvoicedOnly) :
            base(storage, isInvoicedOnly)
        {
            // Marks the report as grouped, matching the multi-column GROUP BY below.
            IsGrouped = true;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            // A single COUNT(DISTINCT ...) cannot cover a multi-column grouping, so the grouped
            // query is nested and its rows are counted; SELECT 1 is enough because only the number
            // of rows matters.
            queryBuilder += "SELECT COUNT(*) FROM (";
            queryBuilder += "SELECT 1 FROM ";            
            queryBuilder += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }
            // The GROUP BY goes after the criteria and inside the parentheses, so each employee
            // and matter pair counts as one row.
            AppendGroupQuery(queryBuilder);
            // The derived table is given the alias vv so the outer SELECT can read from it.
            queryBuilder += ") vv";
            return queryBuilder;
        }

        public override void AppendSelectQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "SELECT ";
            // The combined id comes first, ahead of the separate employee and matter columns that
            // make it up.
            AppendUniqueCombinedId(queryBuilder, InvoicedActivityReportAttributes.UniqueCombinedId);
            queryBuilder += ", ";
            AppendEmployeeId(queryBuilder, InvoicedActivityReportAttributes.EmployeeId);
            queryBuilder += ", ";
            AppendEmployeeName(queryBuilder, InvoicedActivityReportAttributes.EmployeeName);
            queryBuilder += "," 
                + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(InvoicedActivityReportAttributes.InfoBureauId)
                + ", " + Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(InvoicedActivityReportAttributes.InfoBureauIdentifiant) 
                + ", " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(InvoicedActivityReportAttributes.MatterId)
                + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(InvoicedActivityReportAttributes.MatterNumber) + ", ";
            AppendMatterFullDescription(queryBuilder, InvoicedActivityReportAttributes.MatterDescription);
            // The client name is read from the actor table through the matter-client alias, and
            // the same expression is repeated in the GROUP BY.
            queryBuilder += ", " + Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoicedActivityReportAttributes.ClientName);
            AppendAmounts(queryBuilder);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            return Storage.CreateQueryBuilder();
        }

        public override void AppendGroupQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY ";
            // A null alias writes the bare expression, because a GROUP BY item must not carry an
            // AS clause.
            AppendEmployeeId(queryBuilder, null);
            queryBuilder += ", ";
            AppendEmployeeName(queryBuilder, null);
            queryBuilder += ", " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
                + ", " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
                + ", " + Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
        }

        public override void AppendDefaultSortQuery(QueryBuilder queryBuilder)
        {
            // ASC applies only to the matter number; employee name uses the default ascending
            // order, so rows run by employee, then by matter.
            queryBuilder += "ORDER BY " + Column(InvoicedActivityReportAttributes.EmployeeName) + ", " + Column(InvoicedActivityReportAttributes.MatterNumber) + " ASC";
        }

        /// <summary>
        /// Joins employee id, an underscore and matter id with SQL's || operator, so employee 12
        /// and matter 345 give 12_345. The AS clause is added only when an alias is passed, which
        /// lets the same expression be used without a name.
        /// </summary>
        public override void AppendUniqueCombinedId(QueryBuilder queryBuilder, Enum alias = null)
        {
            AppendEmployeeId(queryBuilder, null);
            queryBuilder += " || '_' || ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            if (alias != null)
                queryBuilder += " AS " + Column(alias);
        }
    }
}
