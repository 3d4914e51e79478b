/*
 * Builds SQL that totals activity amounts dated up to a limit day and not yet invoiced by then,
 * split into day-range buckets plus total, outlay and fee columns. The abstract aggregate composes
 * the select list from its sum helpers, then has a subclass write the joined table list. That list
 * must end with AppendDefaultWhere so that caller criteria can follow with AND. The two aggregate
 * subclasses differ only in which matter actor column they join through. The report class groups
 * the same joined, filtered rows by actor and info bureau, adding sorting, paging, a count query
 * and a column-selective query.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Subclasses supply only the FROM part. CanceledActivityStateId, LimitDate, Intervals and
	/// RestrictionCriteria are read while the SQL text is composed, so they must be set before
	/// BuildLoadQuery runs.
	/// </summary>
	abstract class DATECAgingBaseAggregate : DataAccessAggregation
	{
		public const string c_Prefix = "tecca";

		public DATECAgingBaseAggregate(DbStorage storage)

			: base(storage, c_Prefix, typeof(TECAgingAggregateAttributes))
		{
			// IntervalEnumList names the output column for each Intervals entry by position.
			IntervalEnumList = BTTEC.GetIntervalAggregateEnumList();
		}
		
		/// <summary>
		/// Activities in this state are dropped by AppendDefaultWhere; if it is left unset, state 0
		/// is the one excluded.
		/// </summary>
		public int CanceledActivityStateId { get; set; }
		/// <summary>
		/// Null means today; both the filter and every bucket bound are measured from this day.
		/// </summary>
		public DateTime? LimitDate { get; set; }

		/// <summary>
		/// Each tuple is (youngest age, oldest age) in days before the limit day, both ends
		/// inclusive; an oldest age of 0 leaves the bucket with no lower date bound.
		/// </summary>
		public List<Tuple<int, int>> Intervals { get; set; }
		public List<TECAgingAggregateAttributes> IntervalEnumList { get; private set; }
		public ICriteria RestrictionCriteria { get; set; }

		/// <summary>
		/// One day past the limit day, used as an exclusive bound so rows dated on the limit day
		/// itself still count; with LimitDate null and today as day T, this is T+1.
		/// </summary>
		protected DateTime QueryDate => (LimitDate ?? DateTime.Today).AddDays(1);

		
		protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
		{
			QueryBuilder cmdTxt = Storage.CreateQueryBuilder();

			cmdTxt += "SELECT ";
			// Interval columns are optional, while the three totals below are always selected.
			if (Intervals != null && Intervals.Count > 0)
			{
				AppendIntervalsSums(cmdTxt);
				cmdTxt += ", ";
			}

			// With no bounds the sum is taken over every filtered row.
			AppendTecSum(cmdTxt, null, null, TECAgingAggregateAttributes.AgingTotal);

			cmdTxt += ", ";
			AppendOutlaySum(cmdTxt, TECAgingAggregateAttributes.OutlayTotal);

			cmdTxt += ", ";
			AppendFeeSum(cmdTxt, TECAgingAggregateAttributes.FeeTotal);

			cmdTxt += "FROM ";
			AppendFromTable(cmdTxt);

			// AppendFromTable has already opened the WHERE clause, which is why caller criteria
			// are joined with AND.
			if (criteria != null && !criteria.IsEmpty)
			{
				cmdTxt += "AND ";
				cmdTxt += criteria.ToString(this);
			}

			return cmdTxt;
		}

		/// <summary>
		/// Implementations write the tables and joins, then " WHERE " and AppendDefaultWhere,
		/// because BuildLoadQuery adds criteria with AND straight after.
		/// </summary>
		protected abstract void AppendFromTable(QueryBuilder queryBuilder);

		/// <summary>
		/// Keeps activities dated before QueryDate that were not invoiced by then, billable, not
		/// canceled, whose kind suits the matter's pricing mode, on matters still open at QueryDate
		/// and not of type Batonnat.
		/// </summary>
		protected void AppendDefaultWhere(QueryBuilder queryBuilder)
		{
			var queryDate = QueryDate;

			// The fixed filter sits in one pair of parentheses so that AND terms added later
			// cannot bind inside its OR groups.
			queryBuilder += "(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate) + " < " + queryBuilder.FormatParam(queryDate) + " AND ";
			// An invoice transaction dated on or after QueryDate counts as not yet invoiced, so a
			// past limit day shows the balance as it stood on that day.
			queryBuilder += "(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId) + " IS NULL OR ";
			queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(queryDate) + ") AND ";
			queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) + " = true AND ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.State) + " <> " + queryBuilder.FormatParam(CanceledActivityStateId) + " AND ";
			// Outlay activities count only on matters whose pricing mode is in
			// PricingMode_IncludingOutlay, and fee activities only in PricingMode_IncludingFee; a
			// row with a null IsOutlay matches neither branch.
			queryBuilder += "(( " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " = " + queryBuilder.FormatParam(true) + " AND ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " in " + queryBuilder.FormatParam(BTFinancial.PricingMode_IncludingOutlay, true) + ") OR ";
			queryBuilder += " ( " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " = " + queryBuilder.FormatParam(false) + " AND ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " in " + queryBuilder.FormatParam(BTFinancial.PricingMode_IncludingFee, true) + ")) AND ";
			queryBuilder += "(" + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End) + " IS NULL OR ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End) + " >= " + queryBuilder.FormatParam(queryDate) + ") AND ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId) + " <> " + queryBuilder.FormatParam((int)BTMatter.PredefinedMatterType.Batonnat) + ")";

			// RestrictionCriteria joins the fixed filter, so it applies even when the caller
			// passes no criteria.
			if (RestrictionCriteria != null && !RestrictionCriteria.IsEmpty)
			{
				queryBuilder += " AND " + RestrictionCriteria.ToString(this);
			}
		}

		protected void AppendIntervalsSums(QueryBuilder queryBuilder)
		{
			// Steps back to the limit day itself; AppendTecSum adds the day back when it writes
			// its exclusive end.
			var queryDate = QueryDate.AddDays(-1);

			if (Intervals != null)
			{
				bool first = true;

				// Bounded by both lists, so intervals without an output column in IntervalEnumList
				// are dropped.
				for (int i = 0, count = Math.Min(Intervals.Count, IntervalEnumList.Count); i < count; ++i)
				{
					var interval = Intervals[i];

					if (!first)
						queryBuilder += ", ";
					else
						first = false;

					// With limit day D, (0, 30) gives end D and start D-30, so rows 0 to 30 days
					// old; (31, 60) gives D-31 and D-60; (90, 0) gives only end D-90, so rows 90
					// or more days old.
					AppendTecSum(queryBuilder, interval.Item2 == 0 ? (DateTime?)null : queryDate.AddDays(-interval.Item2), interval.Item1 == 0 ? queryDate : queryDate.AddDays(-interval.Item1), IntervalEnumList[i]);
				}
			}
		}

		/// <summary>
		/// Each row contributes Debours when its definition is an outlay and Honoraires otherwise;
		/// when a bound is given, rows outside [start, end] contribute 0.
		/// </summary>
		protected virtual void AppendTecSum(QueryBuilder queryBuilder, DateTime? start, DateTime? end, TECAgingAggregateAttributes asAttribute)
		{
			queryBuilder += "SUM( ";
			if (start != null || end != null)
			{
				queryBuilder += "CASE WHEN ";

				// The end day is included by comparing against the following day exclusively.
				if (end != null)
					queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate) + " < " + queryBuilder.FormatParam(end.Value.AddDays(1));

				if (start != null && end != null)
					queryBuilder += " AND ";

				if (start != null)
					queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate) + " >= " + queryBuilder.FormatParam(start.Value);

				queryBuilder += " THEN ( ";
			}

			queryBuilder += "CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " = " + queryBuilder.FormatParam(true);
			queryBuilder += " THEN " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours) + " ELSE " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + " END";

			if (start != null || end != null)
			{
				queryBuilder += ") ELSE 0 END";
			}

			queryBuilder += ") AS " + Column(asAttribute);
		}

		/// <summary>
		/// Because the default filter keeps only rows whose IsOutlay is true or false, AgingTotal
		/// equals OutlayTotal plus FeeTotal.
		/// </summary>
		protected virtual void AppendFeeSum(QueryBuilder queryBuilder, TECAgingAggregateAttributes asAttribute)
		{
			queryBuilder += "SUM( ";
			queryBuilder += "CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " = " + queryBuilder.FormatParam(false);
			queryBuilder += " THEN " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + " ELSE 0 END";
			queryBuilder += ") AS " + Column(asAttribute);
		}

		protected virtual void AppendOutlaySum(QueryBuilder queryBuilder, TECAgingAggregateAttributes asAttribute)
		{
			queryBuilder += "SUM( ";
			queryBuilder += "CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " = " + queryBuilder.FormatParam(true);
			queryBuilder += " THEN " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours) + " ELSE 0 " + " END";
			queryBuilder += ") AS " + Column(asAttribute);
		}
	}

	/// <summary>
	/// Reaches the actor, the non-deleted employee and the info bureau through the matter's
	/// ResponsibleId.
	/// </summary>
	class DATECAgingByERDAggregate : DATECAgingBaseAggregate
	{
		public DATECAgingByERDAggregate(DbStorage storage)
			: base(storage)
		{
		}

		protected override void AppendFromTable(QueryBuilder queryBuilder)
		{
			queryBuilder += TableName(IndexedDataEntity.Activity);

			queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON ";
			queryBuilder += Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);

			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON ";
			queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);

			// The default filter does not use these alias joins; they are there for caller
			// criteria or RestrictionCriteria that refer to them.
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd_actor ON ";
			queryBuilder += Column("erd_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);

			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erde ON ";
			queryBuilder += Column("erde", BusinessEntity.Employee, EmployeeAttributes.ActorId) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);
			// The deleted test is in the join condition, not the WHERE clause, so an activity
			// whose actor has only deleted employee rows is kept, with a null info bureau.
			queryBuilder += " AND " + Column("erde", BusinessEntity.Employee, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false);

			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS erdi ON ";
			queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column("erde", BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

			// This join exists for the invoice date test in AppendDefaultWhere.
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON ";
			queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId);

			queryBuilder += " WHERE ";
			AppendDefaultWhere(queryBuilder);
		}
	}

	/// <summary>
	/// Same joins and filter as the ERD aggregate, but through the matter's ERCActorId, under the
	/// aliases erc_actor, erce and erci.
	/// </summary>
	class DATECAgingByERCAggregate : DATECAgingBaseAggregate
	{
		public DATECAgingByERCAggregate(DbStorage storage)
			: base(storage)
		{
		}

		protected override void AppendFromTable(QueryBuilder queryBuilder)
		{
			queryBuilder += TableName(IndexedDataEntity.Activity);

			queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON ";
			queryBuilder += Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);

			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON ";
			queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);

			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc_actor ON ";
			queryBuilder += Column("erc_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId);

			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erce ON ";
			queryBuilder += Column("erce", BusinessEntity.Employee, EmployeeAttributes.ActorId) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId);
			queryBuilder += " AND " + Column("erce", BusinessEntity.Employee, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false);

			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS erci ON ";
			queryBuilder += Column("erci", BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column("erce", BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON ";
			queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId);

			queryBuilder += " WHERE ";
			AppendDefaultWhere(queryBuilder);
		}
	}

	/// <summary>
	/// Returns one row per actor id and info bureau id pair, reached through the matter's
	/// ResponsibleId, over the same filter the aggregates use.
	/// </summary>
	class DATECAgingByERDReport : DATECAgingBaseReport
	{
		public DATECAgingByERDReport(DbStorage storage)
            : base(storage)
        {
		}

		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder cmdTxt = Storage.CreateQueryBuilder();

			// The select list refers to the alias constants, while BuildVirtualTableQuery spells
			// out the same aliases in its AS clauses, so the two must stay in agreement.
			cmdTxt += "SELECT " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.ERDId) + ", " +
				Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(TECAgingReportAttributes.ERDName) + ", " +
				Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.InfoBureauId) + ", " +
				Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(TECAgingReportAttributes.InfoBureauIdentifiant) + ", ";

			// The separator is written only when interval columns exist, so a null or empty Intervals
			// still gives a valid select list.
			if (Intervals != null && Intervals.Count > 0)
			{
				AppendIntervalsSums(cmdTxt);
				cmdTxt += ", ";
			}

			AppendTecSum(cmdTxt, null, null, TECAgingReportAttributes.AgingTotal);
			cmdTxt += ", ";

			AppendOutlaySum(cmdTxt, TECAgingReportAttributes.OutlayTotal);
			cmdTxt += ", ";

			AppendFeeSum(cmdTxt, TECAgingReportAttributes.FeeTotal);

			// The virtual table text ends inside its WHERE clause, so criteria below are added
			// with AND.
			cmdTxt += " FROM ";
			cmdTxt += BuildVirtualTableQuery();

			if (criteria != null && !criteria.IsEmpty)
			{
				cmdTxt += " AND ";
				cmdTxt += criteria.ToString(this);
			}

			// Activities with no matching actor or employee fall into a group whose ids are null.
			cmdTxt += " GROUP BY ";
			cmdTxt += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
			cmdTxt += Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id);

			// Without a sort descriptor, rows are ordered by actor name.
			if (sortDescriptor.Count == 0)
				cmdTxt += "ORDER BY " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
			else
				AppendSortExpression(cmdTxt, null, sortDescriptor);

			AppendOffsetLimit(cmdTxt, offset, limit);
			return cmdTxt;
		}

		/// <summary>
		/// Uses the same table text, criteria and grouping as BuildLoadQuery, so the count agrees
		/// with the number of unpaged rows.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder cmdTxt = Storage.CreateQueryBuilder();

			// The count is of the lawyer and office groups, matching the rows of the load query.
			cmdTxt += "SELECT COUNT(*) FROM (SELECT 1 ";
			cmdTxt += " FROM ";
			cmdTxt += BuildVirtualTableQuery();

			if (criteria != null && !criteria.IsEmpty)
			{
				cmdTxt += " AND ";
				cmdTxt += criteria.ToString(this);
			}

			cmdTxt += " GROUP BY ";
			cmdTxt += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
			cmdTxt += Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id);
			// The derived table needs an alias before the outer COUNT can read from it.
			cmdTxt += ") AS erd_groups";

			return cmdTxt;
		}

		/// <summary>
		/// Selects only the requested columns, in the order given, with the same grouping, sorting
		/// and paging as BuildLoadQuery.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder cmdTxt = Storage.CreateQueryBuilder();

			cmdTxt += "SELECT ";

			bool first = true;
			foreach (Enum attribute in attributes)
			{
				if (!first)
					cmdTxt += ", ";
				else
					first = false;

				if (attribute.Equals(TECAgingReportAttributes.ERDId))
				{
					cmdTxt += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.ERDId);
				}
				else if (attribute.Equals(TECAgingReportAttributes.ERDName))
				{
					cmdTxt += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(TECAgingReportAttributes.ERDName);
				}
				else if (attribute.Equals(TECAgingReportAttributes.InfoBureauId))
        {
					cmdTxt += Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.InfoBureauId);
				}
				else if (attribute.Equals(TECAgingReportAttributes.InfoBureauIdentifiant))
        {
					cmdTxt += Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(TECAgingReportAttributes.InfoBureauIdentifiant);
				}
				else if (attribute.Equals(TECAgingReportAttributes.Aging_0))
        {
					// Requesting Aging_0 emits every interval column at once, not just the first.
					AppendIntervalsSums(cmdTxt);
				}
				else if (attribute.Equals(TECAgingReportAttributes.AgingTotal))
        {
					AppendTecSum(cmdTxt, null, null, TECAgingReportAttributes.AgingTotal);
				}
				else if (attribute.Equals(TECAgingReportAttributes.OutlayTotal))
        {
					AppendOutlaySum(cmdTxt, TECAgingReportAttributes.OutlayTotal);
				}
				else if (attribute.Equals(TECAgingReportAttributes.FeeTotal))
        {
					AppendFeeSum(cmdTxt, TECAgingReportAttributes.FeeTotal);
				}
			}

			cmdTxt += " FROM ";
			cmdTxt += BuildVirtualTableQuery();

			if (criteria != null && !criteria.IsEmpty)
			{
				cmdTxt += " AND ";
				cmdTxt += criteria.ToString(this);
			}

			cmdTxt += " GROUP BY ";
			cmdTxt += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
			cmdTxt += Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id);

			if (sortDescriptor.Count == 0)
				cmdTxt += "ORDER BY " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
			else
				AppendSortExpression(cmdTxt, null, sortDescriptor);
			
      AppendOffsetLimit(cmdTxt, offset, limit);
			return cmdTxt;
		}

		/// <summary>
		/// Returns the joined tables and the default filter as plain text that callers place after
		/// FROM.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			QueryBuilder cmdTxt = Storage.CreateQueryBuilder();
			cmdTxt += TableName(IndexedDataEntity.Activity);

			cmdTxt += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON ";
			cmdTxt += Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);

			cmdTxt += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON ";
			cmdTxt += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);

			// The AS clauses here write the alias names literally, while the Column calls use the
			// alias constants.
			cmdTxt += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd_actor ON ";
			cmdTxt += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);

			cmdTxt += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erde ON ";
			cmdTxt += Column(c_ERDEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.ActorId) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);
			cmdTxt += " AND " + Column(c_ERDEmployeeAlias, BusinessEntity.Employee, TrackingAttributes.Deleted) + " = " + cmdTxt.FormatParam(false);

			cmdTxt += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS erdi ON ";
			cmdTxt += Column(c_ERDInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column(c_ERDEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

			cmdTxt += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON ";
			cmdTxt += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId);

			cmdTxt += " WHERE ";
			AppendDefaultWhere(cmdTxt);

			// Trailing semicolons are trimmed so that the text can be embedded and then followed
			// by AND or GROUP BY.
			return cmdTxt.CommandText.TrimEnd(';');
		}
	}
}
