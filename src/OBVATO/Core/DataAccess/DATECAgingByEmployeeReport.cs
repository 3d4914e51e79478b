/*
 * Builds PostgreSQL text for an aging report of billed activity amounts grouped by employee, and
 * supplies the shared pieces that its matter and code variants reuse. BuildVirtualTableQuery
 * produces the joined source ending in a WHERE clause with default conditions, so every load and
 * count query appends criteria with AND. Each row's employee is resolved by coalescing the
 * time-entry actor, the activity's first assignee and the matter responsible. That same expression
 * serves as select column, grouping key and filter in GetAllowedEmployeeCriteria. The total, fee
 * and outlay sums all wrap one billing subquery, which GetBillingAmount builds once and caches in
 * m_BillingAmountQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using Npgsql;


namespace OBVATO.Core.DataAccess
{
    internal class DATECAgingByEmployeeReport : DATECAgingBaseReport
    {
        /// <summary>
        /// Table aliases for two of the actor joins in BuildVirtualTableQuery. The employee
        /// expressions address columns through these same aliases, so the joins and the expressions
        /// must keep the same values.
        /// </summary>
        public const string c_TimeEntryActorAlias = "tea";
        public const string c_FirstAssigneeActorAlias = "faa";
        public const string c_TimeBillingAlias = "ti";

        /// <summary>
        /// Cached text of the billing subquery. An empty value means it is not built yet, and
        /// GetBillingAmount fills it on first use.
        /// </summary>
        protected string m_BillingAmountQuery = "";

        public DATECAgingByEmployeeReport(DbStorage storage) : base(storage) { }

        public string Language { get; set; }

        #region BaseSql

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            builder += "SELECT ";

            AppendEmployeeName(builder, TECAgingReportAttributes.EmployeeName);
            builder += ", ";

            AppendEmployeeId(builder, TECAgingReportAttributes.EmployeeId);
            builder += ", ";

            // Interval sums are optional, and their comma comes only with them so the select list
            // stays valid.
            if (Intervals != null && Intervals.Count > 0)
            {
                AppendIntervalsSums(builder);
                builder += ", ";
            }

            // Without start or end dates the aging total sums the billing amount of every row in
            // the group.
            AppendTecSum(builder, null, null, TECAgingReportAttributes.AgingTotal);

            builder += ", ";
            AppendOutlaySum(builder, TECAgingReportAttributes.OutlayTotal);
            builder += ", ";

            AppendFeeSum(builder, TECAgingReportAttributes.FeeTotal);

            builder += " FROM ";
            builder += BuildVirtualTableQuery();

            // Clauses from criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                // The source text already ends with WHERE and the default conditions, so criteria
                // are chained with AND.
                builder += " AND ";
                builder += criteria.ToString(this);
            }

            // Group
            builder += " GROUP BY ";
            // The group keys are the same coalesce expressions selected above, so the selected
            // employee columns need no aggregate.
            AppendEmployeeId(builder);
            builder += ", ";
            AppendEmployeeName(builder);

            // Sort
            if (sortDescriptor.Count == 0)
            {
                // The default order is by employee name when the descriptor is empty.
                // sortDescriptor itself must not be null, because Count is read without a check.
                builder += "ORDER BY ";
                AppendEmployeeName(builder);
            }
            else
            {
                AppendSortExpression(builder, null, sortDescriptor);
            }

            AppendOffsetLimit(builder, offset, limit);
            return builder;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder(); ;
            // Counts distinct coalesced employee ids over the same filtered source, without
            // grouping. Rows whose three actor ids are all null produce a NULL id, which
            // COUNT(DISTINCT) skips.
            builder += "SELECT Count(DISTINCT ";
            AppendEmployeeId(builder);
            builder += " )";

            builder += " FROM ";
            builder += BuildVirtualTableQuery();

            // Clauses from criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                builder += " AND ";
                builder += criteria.ToString(this);
            }

            return builder;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // Returns null here. Both subclasses override this method to return an empty builder
            // instead.
            return null;
        }

        #endregion

        public override string BuildVirtualTableQuery()
        {
            QueryBuilder builder = this.Storage.CreateQueryBuilder();

            // The activity index table drives the query, and each join below adds one related row
            // source to every activity.
            builder += TableName(IndexedDataEntity.Activity);
            builder += "JOIN " + TableName(EventEntity.Activity) + " ON " + Column(EventEntity.Activity, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true);
            // A LEFT JOIN keeps activities with no undeleted time entry as one row with null time
            // columns. An activity with several time entries yields one row per entry, and the
            // sums add the billing amount of each row.
            builder += "LEFT JOIN " + TableName(EventEntity.ActivityTime) + " ON " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) +
                " AND " + Column(EventEntity.ActivityTime, TrackingAttributes.Deleted, true) + " = false ";

            // The fee resolves only when a time row carries a fee id. Otherwise its columns are
            // null.
            builder += "LEFT JOIN " + TableName(BusinessEntity.Fee) + " ON " + Column(BusinessEntity.Fee, StandardAttributes.Id, true) + " = " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, true);

            // This inner join drops activities with no matching definition. The IsOutlay flag
            // tested by the fee and outlay sums comes from here.
            builder += "JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
            builder += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " ON " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true) + " = " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, true);

            builder += "JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);

            builder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);

            // The client actor is left-joined, so matters without a client still appear, with a
            // null client name.
            builder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) +
                " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);

            builder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_TimeEntryActorAlias + " ON " + Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) +
                " = " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true);

            // PostgreSQL arrays are 1-based, so [1] picks the first assignee id. An empty or null
            // array yields NULL, and this join then matches no actor.
            builder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_FirstAssigneeActorAlias + " ON " + Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) +
                " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + "[1]";

            // The matter responsible, joined here, is the last fallback in the employee coalesce.
            builder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd_actor ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) +
                " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);

            // Left-joined through the activity's invoice id, so activities with no invoice id keep
            // their rows.
            builder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true);

            // The text always ends with WHERE plus the default conditions, which is why callers
            // can append AND. AppendDefaultWhere must emit at least one condition for the result
            // to be valid SQL.
            builder += " WHERE ";
            AppendDefaultWhere(builder);

            // Returns plain text with any trailing semicolons removed, so it can be embedded
            // inside a larger statement.
            return builder.CommandText.TrimEnd(';');
        }

        public void AppendEmployeeId(QueryBuilder queryBuilder, System.Enum alias = null)
        {
            // Takes the first non-null id, in the order time-entry actor, first assignee, matter
            // responsible. For example, an activity with no time entry and assignees [7, 9]
            // resolves to 7, and with an empty assignee list it resolves to the matter
            // responsible. With a null alias the bare expression is emitted for GROUP BY, IN
            // filters or ORDER BY.
            queryBuilder += "coalesce(" + Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + "," + Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ")";
            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        protected void AppendEmployeeName(QueryBuilder queryBuilder, System.Enum alias = null)
        {
            // Uses the same fallback order as AppendEmployeeId, but on names. If the first present
            // actor has a null name, the coalesce moves on to the next actor's name.
            queryBuilder += "coalesce(" + Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + "," + Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + ", " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + ")";
            if (alias != null)
            {
                queryBuilder += " AS " + Column(alias);
            }
        }

        protected override void AppendTecSum(QueryBuilder queryBuilder, DateTime? start, DateTime? end, TECAgingReportAttributes asAttribute)
        {
            // Produces SUM(billing) or, with bounds, SUM(CASE WHEN date in range THEN billing ELSE
            // 0 END). Rows outside the range therefore count as zero rather than being removed
            // from the group.
            queryBuilder += "SUM( ";
            if (start.HasValue || end.HasValue)
            {
                queryBuilder += "CASE WHEN ";
                if (end.HasValue)
                {
                    // The upper bound is the day after end, exclusive, so the whole end day counts
                    // whatever time TecDate holds. For end = day D the test is TecDate < D + 1
                    // day.
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true) + " < " + queryBuilder.FormatParam(end.Value.AddDays(1));
                }
                if (start.HasValue && end.HasValue)
                {
                    queryBuilder += " AND ";
                }
                if (start.HasValue)
                {
                    // The lower bound is inclusive. With both bounds, start D1 and end D2 give
                    // TecDate < D2 + 1 day AND TecDate >= D1.
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true) + " >= " + queryBuilder.FormatParam(start.Value);
                }
                queryBuilder += " THEN ( ";
            }

            queryBuilder += GetBillingAmount();

            if (start.HasValue || end.HasValue)
            {
                queryBuilder += ") ELSE 0 END";
            }
            queryBuilder += ") AS " + Column(asAttribute);
        }

        protected override void AppendFeeSum(QueryBuilder queryBuilder, TECAgingReportAttributes asAttribute)
        {
            queryBuilder += "SUM( ";
            // Only definitions with IsOutlay false count as fees. A null IsOutlay matches neither
            // this CASE nor the outlay one, so such rows enter the aging total but neither the fee
            // nor the outlay total.
            queryBuilder += "CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " = " + queryBuilder.FormatParam(false) + " THEN ";

            queryBuilder += GetBillingAmount();

            queryBuilder += " ELSE 0 END";
            queryBuilder += ") AS " + Column(asAttribute);
        }

        protected override void AppendOutlaySum(QueryBuilder queryBuilder, TECAgingReportAttributes asAttribute)
        {
            queryBuilder += "SUM( ";
            // This mirrors the fee sum with IsOutlay true. Fee plus outlay equals the aging total
            // only when every definition has IsOutlay set.
            queryBuilder += "CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " = " + queryBuilder.FormatParam(true) + " THEN ";

            queryBuilder += GetBillingAmount();

            queryBuilder += " ELSE 0 END";
            queryBuilder += ") AS " + Column(asAttribute);
        }

        public ICriteria GetAllowedEmployeeCriteria(IEnumerable<int> employees)
        {
            // A null or empty list returns null, which the query builders treat as no criteria.
            // That means no employee restriction at all, rather than an empty result.
            if (employees != null && employees.Any())
            {
                QueryBuilder builder = this.Storage.CreateQueryBuilder();
                AppendEmployeeId(builder);
                // Filters on the same coalesce expression used as the grouping key, so the
                // restriction applies to the employee each row is reported under. The ids are
                // passed as one array parameter.
                builder += " IN " + builder.FormatParam(employees.ToArray(), true);

                // The SQL text, minus any trailing semicolon, is wrapped as a literal criterion so
                // it can be combined with other criteria.
                return new Criterion(null, null, new Litteral(builder.CommandText.TrimEnd(';')), Criterion.Operators.Literal);
            }

            return null;
        }

        internal string GetBillingAmount()
        {
            // Built once per instance. The column references are fixed, so the cached text stays
            // valid for every later call.
            if (string.IsNullOrEmpty(m_BillingAmountQuery))
            {
                QueryBuilder builder = this.Storage.CreateQueryBuilder();
                // A scalar subquery around ledger.activity_time_billing. It passes the activity
                // id, the definition id, the activity's Debours and Honoraires, and the time
                // entry's id, elapsed time and fee rate. The time arguments are null when the
                // activity has no time row.
                builder += "(SELECT ledger.activity_time_billing(";
                builder += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + ",";
                builder += Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + ",";
                builder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) + ",";
                builder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true) + ",";
                builder += Column(EventEntity.ActivityTime, StandardAttributes.Id, true) + ",";
                builder += Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true) + ",";
                builder += Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true) + ") )";

                m_BillingAmountQuery = builder.CommandText.TrimEnd(';');
            }

            return m_BillingAmountQuery;
        }
    }
}
