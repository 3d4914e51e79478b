/*
 * Builds the SQL for invoiced-activity reports by joining activities to their ledger transactions,
 * time entries, fees, definitions, matters and four separately aliased actor rows.
 * BuildVirtualTableQuery returns that join followed by an open WHERE clause, so BuildLoadQuery and
 * the count queries can add caller criteria with " AND ". Subclasses supply the select list,
 * grouping and default order through the virtual Append hooks, and use the shared helpers for
 * employee and amount expressions. When IsGrouped is set, those helpers wrap each amount in sum.
 * IsInvoicedOnlyReport changes both how the ledger table is joined and which rows
 * AppendDefaultWhere keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
	internal class DAInvoicedActivityBaseReport : DataAccessCollector
	{

		/// <summary>
		/// Prefix handed to the base constructor and to ConstructMappings together with
		/// InvoicedActivityReportAttributes.
		/// </summary>
		public const string c_Prefix = "ts";
		/// <summary>
		/// The Actor table is joined four times in BuildVirtualTableQuery, and each of these
		/// aliases names one join so that Column(alias, ...) can tell the matter client, time-entry
		/// actor, first assignee and matter responsible apart.
		/// </summary>
		public const string c_MatterClientActorAlias = "mca";
		public const string c_TimeEntryActorAlias = "tea";
		public const string c_FirstAssigneeActorAlias = "faa";
		public const string c_ERDActorAlias = "erd_actor";
		public const string c_TimeBillingAlias = "ti";
		/// <summary>
		/// Caches the billing subquery text built by GetBillingAmount; an empty value means it has
		/// not been built yet.
		/// </summary>
		protected string m_BillingAmountQuery = "";

		public DAInvoicedActivityBaseReport(DbStorage storage, bool isInvoicedOnly)
			: base(storage, c_Prefix, typeof(InvoicedActivityReportAttributes))
		{
			ConstructMappings(c_Prefix, typeof(InvoicedActivityReportAttributes));
			IsInvoicedOnlyReport = isInvoicedOnly;
		}

		/// <summary>
		/// When true, the amount helpers emit sum(CASE ...), so the subclass must also supply a
		/// GROUP BY for the non-aggregated select columns.
		/// </summary>
		public bool IsGrouped { get; set; }
		public bool IsInvoicedOnlyReport { get; set; }
		/// <summary>
		/// Rendered first in the WHERE clause and followed by AND; null adds no matter restriction.
		/// </summary>
		public ICriteria MatterRestrictionCriteria { get; set; }
		/// <summary>
		/// Assembles the query in this order: select hook, joined source that already ends in WHERE
		/// conditions, optional caller criteria, group hook, sort, then offset and limit.
		/// sortDescriptor is read for Count, so it must not be null; an empty descriptor falls back
		/// to AppendDefaultSortQuery.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			AppendSelectQuery(queryBuilder);
			queryBuilder += "FROM ";
			queryBuilder += BuildVirtualTableQuery();
			// Joined with AND because BuildVirtualTableQuery already ends inside a WHERE clause.
			if (criteria != null && !criteria.IsEmpty) {
				queryBuilder += " AND ";
				queryBuilder += criteria.ToString(this);
			}
			AppendGroupQuery(queryBuilder);
			if (sortDescriptor.Count == 0) {
				AppendDefaultSortQuery(queryBuilder);
			}
			else {
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}
			AppendOffsetLimit(queryBuilder, offset, limit, true);
			return queryBuilder;
		}

		/// <summary>
		/// Counts joined rows, one per activity and time-entry pair, not groups; the grouped
		/// subclasses override this.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT COUNT(*) FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty) {
				queryBuilder += " AND ";
				queryBuilder += criteria.ToString(this);
			}
			return queryBuilder;
		}

		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			return Storage.CreateQueryBuilder();
		}

		/// <summary>
		/// Hooks that subclasses override to supply the select list, default order and grouping;
		/// the base versions add nothing.
		/// </summary>
		public virtual void AppendSelectQuery(QueryBuilder queryBuilder) { }
		public virtual void AppendDefaultSortQuery(QueryBuilder queryBuilder) { }
		public virtual void AppendGroupQuery(QueryBuilder queryBuilder) { }

		/// <summary>
		/// Inner joins to the event activity, definition, matter and info bureau drop activities
		/// that lack any of them. Left joins keep activities that have no time entry, fee,
		/// classification or actor. Each time entry that is not deleted yields its own row, so an
		/// activity with three time entries gives three rows. The result ends with " WHERE " and
		/// the default conditions, with any trailing ';' removed.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			// Invoiced-only starts from the ledger transactions and inner-joins activities whose
			// InvoiceId matches one of them. Otherwise activities are the base, and those without
			// an invoice get null transaction columns.
			if (IsInvoicedOnlyReport)
			{
				queryBuilder += TableName(IndexedDataEntity.SubLedgerTransaction);
				queryBuilder += "JOIN " + TableName(IndexedDataEntity.Activity) + " ON " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
			}
			else 
			{
				queryBuilder += TableName(IndexedDataEntity.Activity);
				queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true);
			}
			queryBuilder += "JOIN " + TableName(EventEntity.Activity) + " ON " + Column(EventEntity.Activity, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true);
			// The deleted test sits in the ON clause, so a deleted time entry yields null time
			// columns instead of removing the activity row.
			queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityTime) + " ON " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AND " + Column(EventEntity.ActivityTime, TrackingAttributes.Deleted, true) + " = false ";
			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Fee) + " ON " + Column(BusinessEntity.Fee, StandardAttributes.Id, true) + " = " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, true);
			queryBuilder += "JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
			queryBuilder += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " ON " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true) + " = " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, true);
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);
			queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_MatterClientActorAlias + " ON " + Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_TimeEntryActorAlias + " ON " + Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true);
			// Matches the actor against element [1] of the activity's AssigneeActorIds array
			// column.
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_FirstAssigneeActorAlias + " ON " + Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + "[1]";
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ERDActorAlias + " ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
			queryBuilder += " WHERE ";
			AppendDefaultWhere(queryBuilder);
			// The trailing ';' is trimmed so the text can be embedded and extended by the callers.
			return queryBuilder.CommandText.TrimEnd(';');
		}

		/// <summary>
		/// Produces "restriction AND ((((time present and not deleted) OR time absent) AND mode
		/// test)". The outer parenthesis opened by "(((" is closed only by the final ")".
		/// </summary>
		internal virtual void AppendDefaultWhere(QueryBuilder queryBuilder)
		{
			// restrict access to matters the user is not allowed to see
			if (MatterRestrictionCriteria != null)
			{
				queryBuilder += MatterRestrictionCriteria.ToString(this);
				queryBuilder += " AND ";
			}
			// time where not deleted or null
			queryBuilder += "(((";
			queryBuilder += Column(EventEntity.ActivityTime, StandardAttributes.Id, true) + " IS NOT NULL AND NOT ";
			queryBuilder += Column(EventEntity.ActivityTime, TrackingAttributes.Deleted, true);
			queryBuilder += ") OR " + Column(EventEntity.ActivityTime, StandardAttributes.Id, true) + " IS NULL";
			queryBuilder += ")";
			if (!IsInvoicedOnlyReport)
			{
				// COALESCE to 0 keeps activities with no classification row; without it, NULL != 8
				// would be unknown and those rows would be dropped.
				queryBuilder += "AND COALESCE(" + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, true) + ",0) !=" + 8.ToString();
			}
			else 
			{
				// Invoiced-only rows need a matching ledger transaction whose Type is not 17.
				queryBuilder += "AND (";
				queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " IS NOT NULL AND ";
				queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + 17.ToString();
				queryBuilder += ")";
			}
			queryBuilder += ")";
		}

		/// <summary>
		/// With alias null, these helpers emit the bare expression, which is the form used in GROUP
		/// BY or other expressions.
		/// </summary>
		protected void AppendMatterFullDescription(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true);
			if (alias != null) {
				queryBuilder += " AS " + Column(alias);
			}
		}

		protected void AppendOccuredOn(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true);
			if (alias != null) {
				queryBuilder += " AS " + Column(alias);
			}
		}

		/// <summary>
		/// Chooses the employee by precedence: the time-entry actor, else the first assignee, else
		/// the matter's responsible actor. For example, a time entry with no actor on an activity
		/// with assignees [42, 7] gives 42. Called without an alias by the subclasses' GROUP BY and
		/// COUNT(DISTINCT ...).
		/// </summary>
		public void AppendEmployeeId(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "coalesce(";
			queryBuilder += Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ",";
			queryBuilder += Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
			queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + "" + ")";
			if (alias != null) {
				queryBuilder += " AS " + Column(alias);
			}
		}

		/// <summary>
		/// Uses the same precedence as AppendEmployeeId, applied to the Name column.
		/// </summary>
		protected void AppendEmployeeName(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "coalesce(";
			queryBuilder += Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + ",";
			queryBuilder += Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + ", ";
			queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + "" + ")";
			if (alias != null) {
				queryBuilder += " AS " + Column(alias);
			}
		}

		/// <summary>
		/// Starts with a comma so it can follow existing select columns. It appends six amount
		/// columns: outlay, billable time, non-billable time, time for the two pro bono modes,
		/// fixed billable fees (flat rate and legal aid) and hourly billable fees.
		/// </summary>
		protected void AppendAmounts(QueryBuilder queryBuilder)
		{
			queryBuilder += ", ";
			AppendOutlayAmount(queryBuilder, Column(InvoicedActivityReportAttributes.Outlay));
			queryBuilder += ", ";
			AppenTimeAmount(queryBuilder, Column(InvoicedActivityReportAttributes.TimeBillable), true, PricingModeIds.FlatRate, PricingModeIds.HourlyRate, PricingModeIds.LegalAid);
			queryBuilder += ", ";
			AppenTimeAmount(queryBuilder, Column(InvoicedActivityReportAttributes.TimeNonBillable), false, PricingModeIds.NonBillable);
			queryBuilder += ", ";
			AppenTimeAmount(queryBuilder, Column(InvoicedActivityReportAttributes.TimePB), true, PricingModeIds.ProbonoExludeOutlay, PricingModeIds.ProbonoWithOutlay);
			queryBuilder += ", ";
			AppendFeeAmount(queryBuilder, Column(InvoicedActivityReportAttributes.FeeBillableFixed), true, PricingModeIds.FlatRate, PricingModeIds.LegalAid);
			queryBuilder += ", ";
			AppendFeeAmount(queryBuilder, Column(InvoicedActivityReportAttributes.FeeBillableHourly), true, PricingModeIds.HourlyRate);
		}

		/// <summary>
		/// Rows whose definition is not an outlay get NULL from the CASE, which sum ignores.
		/// Without IsGrouped, the bare parentheses still form a valid expression.
		/// </summary>
		internal void AppendOutlayAmount(QueryBuilder queryBuilder, string alias)
		{
			if (IsGrouped) {
				queryBuilder += "sum";
			}
			queryBuilder += "(CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN "  + GetBillingAmount();
			queryBuilder += " END ) AS " + alias;
		}

		/// <summary>
		/// Yields elapsed time for rows whose definition is not an outlay and that pass the filter.
		/// The pricing mode is taken from the activity, else the ledger transaction, else the
		/// matter. When codeInvoicable is true, the filter is "IsFacturable AND mode IN (...)".
		/// When it is false, the filter is "NOT IsFacturable OR mode IN (...)", so TimeNonBillable
		/// counts time that is non-facturable or is in NonBillable mode.
		/// </summary>
		internal void AppenTimeAmount(QueryBuilder queryBuilder, string alias, bool? codeInvoicable, params int[] priceMode)
		{
			if (IsGrouped) {
				queryBuilder += "sum";
			}
			queryBuilder += "(CASE WHEN NOT " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true);
			if (codeInvoicable != null || (priceMode != null && priceMode.Any())) {
				queryBuilder += " AND (";
				if (codeInvoicable != null) {
					queryBuilder += ((bool)codeInvoicable ? "" : " NOT ") + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true);
				}
				if (priceMode != null && priceMode.Any()) {
					queryBuilder += (codeInvoicable == null || (bool)codeInvoicable) ? " AND " : " OR ";
					queryBuilder += "COALESCE(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PricingModeSystemId, true) + ",";
					queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.PricingModeSystemId, true) + ",";
					queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + ")";
					queryBuilder += " IN (" + String.Join(",", priceMode) + ")";
				}
				queryBuilder += ")";
			}
			queryBuilder += " THEN " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true);
			queryBuilder += " END ) AS " + alias;
		}

		/// <summary>
		/// Builds the same filter as AppenTimeAmount but yields the billing amount. Invoiced-only
		/// reports also require the activity's own pricing mode to be outside FlatRate and
		/// LegalAid, unless the classification system id is 8. A null activity mode makes NOT IN
		/// unknown, so such rows pass only through the classification test.
		/// </summary>
		internal void AppendFeeAmount(QueryBuilder queryBuilder, string alias, bool? codeInvoicable, params int[] priceMode)
		{
			if (IsGrouped) {
				queryBuilder += "sum";
			}
			queryBuilder += "(CASE WHEN NOT " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true);
			if (IsInvoicedOnlyReport)
			{
				var invoiceOnlyAmounts = new int[] { PricingModeIds.FlatRate, PricingModeIds.LegalAid };
				queryBuilder += " AND (";
				queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PricingModeSystemId, true) + " NOT IN (" + String.Join(",", invoiceOnlyAmounts) + ")";
				queryBuilder += "OR COALESCE(" + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, true) + ",0) =" + 8.ToString();
				queryBuilder += ")";
			}
			if (codeInvoicable != null || (priceMode != null && priceMode.Any())) {
				queryBuilder += " AND (";
				if (codeInvoicable != null) {
					queryBuilder += ((bool)codeInvoicable ? "" : " NOT ") + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true);
				}
				if (priceMode != null && priceMode.Any()) {
					queryBuilder += (codeInvoicable == null || (bool)codeInvoicable) ? " AND " : " OR ";
					queryBuilder += "COALESCE(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PricingModeSystemId, true) + ",";
					queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.PricingModeSystemId, true) + ",";
					queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + ")";
					queryBuilder += " IN (" + String.Join(",", priceMode) + ")";
				}
				queryBuilder += ")";
			}
			queryBuilder += " THEN " + GetBillingAmount();
			queryBuilder += " END ) AS " + alias;
		}

		//ledger.activity_time_billing(a.id, ad.id, a.debours, a.honoraires, ent.id, ent.elapsed_time, ent.fee_rate)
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
				m_BillingAmountQuery = queryBuilder.CommandText.TrimEnd(';');
			}
			return m_BillingAmountQuery;
		}

		/// <summary>
		/// The base emits nothing; subclasses that select a combined row key override this.
		/// </summary>
		public virtual void AppendUniqueCombinedId(QueryBuilder queryBuilder, Enum alias = null) 
		{
		}
	}
}
