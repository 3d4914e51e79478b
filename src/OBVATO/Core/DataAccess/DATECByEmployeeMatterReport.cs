/*
 * Builds the SQL for a report that sums activity time and billing amounts for each employee and
 * matter pair. BuildVirtualTableQuery supplies the joined source rows. BuildLoadQuery and
 * BuildCountQuery wrap that source with the same optional WHERE clause and the same
 * AppendGroupQuery grouping, so the count matches the number of groups loaded. The amount helpers
 * emit SUM(CASE …) expressions that split rows by the definition's IsOutlay flag. Fees, outlays
 * and totals share one billing subexpression, which GetBillingAmount builds on first use and
 * caches in m_BillingAmountQuery.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DATECByEmployeeMatterReport : DATECReport
    {
        /// <summary>
        /// Cached billing expression. An empty string means it has not been built yet, and
        /// GetBillingAmount fills it once per instance.
        /// </summary>
        protected string m_BillingAmountQuery = "";

        public DATECByEmployeeMatterReport(Storage.DbStorage storage)
            : base(storage)
        {
        }

        /// <summary>
        /// Assembles the query in order: select list, joined source, optional filter, grouping,
        /// ordering, then paging.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(TECReportAttributes.MatterId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(TECReportAttributes.MatterNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(TECReportAttributes.MatterDescription) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(TECReportAttributes.InfoBureauId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + Column(TECReportAttributes.PricingMode) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(TECReportAttributes.InfoBureauIdentifiant) + ", ";
            // Employee name and id come from the shared helpers. GROUP BY and the default ORDER BY
            // call the same helpers with a null alias, so the expressions match exactly.
            AppendEmployeeName(queryBuilder, TECReportAttributes.EmployeeName);
            queryBuilder += ", ";
            AppendEmployeeId(queryBuilder, TECReportAttributes.EmployeeId);
            queryBuilder += ", ";
            AppendTimeAmount(queryBuilder, TECReportAttributes.RealTime);
            queryBuilder += ", ";
            AppendFeeAmount(queryBuilder, TECReportAttributes.Honoraires);
            queryBuilder += ", ";
            AppendOutlayAmount(queryBuilder, TECReportAttributes.Debours);
            queryBuilder += ", ";
            AppendTotalAmount(queryBuilder, TECReportAttributes.TotalTEC);
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            // A null or empty criteria adds no WHERE clause. Otherwise the filter is rendered
            // against this report's columns.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // Grouping must follow the filter and come before ORDER BY and paging.
            AppendGroupQuery(queryBuilder);

            // With no requested sort, groups are ordered by matter number and then by employee
            // name within each matter.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
                queryBuilder += ", ";
                AppendEmployeeName(queryBuilder, null);
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            // Paging is applied last, so offset and limit select from the sorted groups.
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Counts groups rather than source rows. For example, three time entries by one employee
        /// on one matter form one group and count as 1.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) FROM (";
            queryBuilder += "SELECT 1 FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            AppendGroupQuery(queryBuilder);
            // The grouped subquery needs a derived-table alias to be valid in the outer FROM.
            queryBuilder += ") vv";

            return queryBuilder;
        }

        /// <summary>
        /// Groups by employee id, employee name, matter id and info bureau id. Both the load query
        /// and the count query use this grouping.
        /// </summary>
        public void AppendGroupQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY ";
            AppendEmployeeId(queryBuilder, null);
            queryBuilder += ", ";
            AppendEmployeeName(queryBuilder, null);
            queryBuilder += ", " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);
        }

        /// <summary>
        /// Attribute-only loading returns a new query builder with nothing appended.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            return Storage.CreateQueryBuilder();
        }

        /// <summary>
        /// Inner joins drop activities that lack a definition, a matter or an info bureau. Left
        /// joins keep activities that have no invoice transaction, no time entries or no matching
        /// actors. The deleted filter sits in the ON clause, so an activity whose time entries are
        /// all deleted still appears, with NULL time columns. Each time entry adds a row, so all
        /// sums are taken per time entry. The actor table is joined three times under separate
        /// aliases. The [1] subscript takes the first element of the assignee id array. Any
        /// trailing semicolon is stripped so the text can follow FROM.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return (Storage.CreateQueryBuilder()
                // The activity table serves as the temporary root for the entire query 
                + TableName(IndexedDataEntity.Activity)
                + "JOIN " + TableName(EventEntity.ActivityDefinition)
                + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)
                + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true)
                + "JOIN " + TableName(IndexedDataEntity.Matter)
                + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
                + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true)
                + "JOIN " + TableName(BusinessEntity.InfoBureau)
                + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true)
                + "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction)
                + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true)
                + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true)
                + "LEFT JOIN " + TableName(EventEntity.ActivityTime)
                + " ON " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, true)
                + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)
                + " AND " + Column(EventEntity.ActivityTime, TrackingAttributes.Deleted, true) + " = false "
                + "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS tea"
                + " ON " + Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)
                + " = " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true)
                + "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS faa"
                + " ON " + Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)
                + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + "[1]"
                + "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd_actor"
                + " ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
            ).CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Non-outlay rows give NULL in the CASE, and SUM ignores NULLs. If a group has no outlay
        /// rows, the result is NULL rather than 0.
        /// </summary>
        public void AppendOutlayAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN " + GetBillingAmount() + " END)";
            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        /// <summary>
        /// Sums elapsed time from the joined time entries, only for non-outlay definitions.
        /// Activities without time entries add nothing.
        /// </summary>
        public void AppendTimeAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(CASE WHEN NOT " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true) + " END)";
            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        /// <summary>
        /// Uses the same non-outlay condition as AppendTimeAmount, but sums the billing expression
        /// instead of elapsed time.
        /// </summary>
        public void AppendFeeAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(CASE WHEN NOT " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN " + GetBillingAmount() + " END)";
            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        /// <summary>
        /// Sums the billing amount for every row regardless of IsOutlay. When the flag is never
        /// NULL, this equals fees plus outlays.
        /// </summary>
        public void AppendTotalAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(" + GetBillingAmount() + ")";
            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        /// <summary>
        /// Builds a scalar subselect that calls ledger.activity_time_billing once per row. It
        /// passes the activity and definition ids, the activity's debours and honoraires, and the
        /// time entry's id, elapsed time and fee rate. Because ActivityTime is left-joined, the
        /// time arguments may be NULL.
        /// </summary>
        internal string GetBillingAmount()
        {
            if (String.IsNullOrEmpty(m_BillingAmountQuery))
            {
                QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
                queryBuilder += "(SELECT ledger.activity_time_billing(";
                queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + ",";
                queryBuilder += Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + ",";
                queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) + ",";
                queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true) + ",";
                queryBuilder += Column(EventEntity.ActivityTime, StandardAttributes.Id, true) + ",";
                queryBuilder += Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true) + ",";
                queryBuilder += Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true) + ") )";
                // The trailing semicolon is trimmed so the expression can be embedded inside SUM
                // and CASE.
                m_BillingAmountQuery = queryBuilder.CommandText.TrimEnd(';');
            }
            return m_BillingAmountQuery;
        }
    }
}
