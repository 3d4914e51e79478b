/*
 * Builds the SQL for a per-employee report that sums time, billed fees, outlays and their total,
 * and counts distinct matters and clients. BuildLoadQuery and BuildCountQuery both read from the
 * join text produced by BuildVirtualTableQuery. Both add the caller's criteria as a WHERE clause
 * and group through AppendGroupQuery, so the count equals the number of rows the load query can
 * return. The three billing-based amount columns share one function-call expression that
 * GetBillingAmount builds on first use and keeps in m_BillingAmountQuery.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DATECByEmployeeReport : DATECReport
    {
        /// <summary>
        /// Empty until GetBillingAmount first runs; afterwards it holds the built expression, so
        /// later calls reuse it.
        /// </summary>
        protected string m_BillingAmountQuery = "";

        public DATECByEmployeeReport(DbStorage storage)
            : base(storage)
        {
        }

        /// <summary>
        /// criteria may be null or empty, and then no WHERE is added; sortDescriptor must be
        /// non-null because its Count is read. With no sort keys, rows fall back to employee name
        /// order.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT ";
            AppendEmployeeId(qb, TECReportAttributes.EmployeeId); qb += ", ";
            AppendEmployeeName(qb, TECReportAttributes.EmployeeName); qb += ", ";
            AppendTimeAmount(qb, TECReportAttributes.RealTime); qb += ", ";
            AppendFeeAmount(qb, TECReportAttributes.Honoraires); qb += ", ";
            AppendOutlayAmount(qb, TECReportAttributes.Debours); qb += ", ";
            AppendTotalAmount(qb, TECReportAttributes.TotalTEC); qb += ", ";
            // DISTINCT is needed because the joins repeat a matter for each activity and time
            // entry. For example, five time rows on two matters of one client give MatterCount 2
            // and ClientCount 1.
            qb += "COUNT(DISTINCT " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " ) AS " + Column(TECReportAttributes.MatterCount) + ", ";
            qb += "COUNT(DISTINCT " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " ) AS " + Column(TECReportAttributes.ClientCount);

            qb += "FROM ";
            qb += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }

            AppendGroupQuery(qb);

            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY ";
                AppendEmployeeName(qb);
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        /// <summary>
        /// Counts employee groups, not joined rows: the inner query uses the same FROM, WHERE and
        /// GROUP BY as the load query, and the outer COUNT(*) counts its rows.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT COUNT(*) FROM (";

            qb += "SELECT 1 FROM ";
            qb += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }

            AppendGroupQuery(qb);
            qb += ") vv";
            return qb;
        }

        /// <summary>
        /// The id keeps two employees with the same name apart; the name is grouped so it can be
        /// selected as a plain column.
        /// </summary>
        public void AppendGroupQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY ";
            AppendEmployeeId(queryBuilder);
            queryBuilder += ", ";
            AppendEmployeeName(queryBuilder);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            return Storage.CreateQueryBuilder();
        }

        /// <summary>
        /// Starts from activities and supplies the shared FROM text for both queries. Inner joins
        /// drop activities that lack a definition, matter or bureau. Left joins keep activities
        /// with no invoice, time entries or actors, leaving those columns NULL. Deleted = false
        /// sits in the ON clause, so deleted time entries become NULLs instead of dropping the
        /// activity. The actor table appears three times under separate aliases: the time entry's
        /// actor, the assignee at index 1 of AssigneeActorIds, and the matter's responsible.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return (
                Storage.CreateQueryBuilder() +
                TableName(IndexedDataEntity.Activity) +
                "JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true) +
                "JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) +
                "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) +
                "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " +  Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true) +
                "LEFT JOIN " + TableName(EventEntity.ActivityTime) + " ON " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + 
                    " AND " + Column(EventEntity.ActivityTime, TrackingAttributes.Deleted, true) + " = false " +
                "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS tea ON " + Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true) +
                "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS faa ON " + Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + "[1]" +
                "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd_actor ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
                ).CommandText.TrimEnd(';');
        }

        /// <summary>
        /// The CASE has no ELSE, so non-outlay rows yield NULL, which SUM skips; a group with no
        /// outlay rows gets NULL, not zero.
        /// </summary>
        public void AppendOutlayAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN " + GetBillingAmount() + " END)";

            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        public void AppendTimeAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(CASE WHEN NOT " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true) + " END)";

            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        /// <summary>
        /// The negated twin of AppendOutlayAmount, so fee and outlay split the billing values that
        /// AppendTotalAmount sums. For example, rows billed 50 as outlay and 120 otherwise give
        /// Debours 50, Honoraires 120 and TotalTEC 170.
        /// </summary>
        public void AppendFeeAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(CASE WHEN NOT " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN " + GetBillingAmount() + " END)";

            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        public void AppendTotalAmount(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "SUM(" + GetBillingAmount() + ")";

            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        /// <summary>
        /// The function receives activity, definition and time-entry values, so it runs once per
        /// joined row. An activity with three time entries is billed three times, each with that
        /// entry's elapsed time and rate. The semicolon is trimmed so the text can sit inside SUM
        /// and CASE.
        /// </summary>
        internal string GetBillingAmount()
        {
            if (string.IsNullOrEmpty(m_BillingAmountQuery))
            {
                QueryBuilder qb = Storage.CreateQueryBuilder();
                qb += "(SELECT ledger.activity_time_billing(";
                qb += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + ",";
                qb += Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + ",";
                qb += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) + ",";
                qb += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true) + ",";
                qb += Column(EventEntity.ActivityTime, StandardAttributes.Id, true) + ",";
                qb += Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true) + ",";
                qb += Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true) + ") )";

                m_BillingAmountQuery = qb.CommandText.TrimEnd(';');
            }

            return m_BillingAmountQuery;
        }
    }
}
