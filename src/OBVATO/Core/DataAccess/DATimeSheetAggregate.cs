/*
 * Builds one SQL query that returns a single row of timesheet totals: overall time, outlay and fee
 * amounts split by billable and non-billable, time split the same way, and a grand amount.
 * BuildLoadQuery writes the SELECT list through the Sum helpers, each of which wraps a per-row
 * CASE expression in SUM. AppendFromTable then adds the join chain, and the caller's criteria are
 * added last as the WHERE clause. The CurrentUserActorId property must be set before the query is
 * built for it to take effect.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
	internal class DATimeSheetAggregate : DataAccessAggregation
	{
		public const string c_Prefix = "tsa";
		/// <summary>
		/// Zero means no actor condition is added to the joins.
		/// </summary>
		public int CurrentUserActorId { get; set; }

		public DATimeSheetAggregate(DbStorage storage)
			: base(storage, c_Prefix, typeof(TimeSheetAggregateAttributes))
		{
		}

		/// <summary>
		/// Select items are separated by explicit ", " appends, so a new total must add both its
		/// separator and its Sum call.
		/// </summary>
		protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
		{
			QueryBuilder builder = this.Storage.CreateQueryBuilder();
			builder += "SELECT ";
			builder += "SUM(" + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime) + ") AS " + Column(TimeSheetAggregateAttributes.TotalTime);
			builder += ", ";
			AppendTotalValueSum(builder, true, true, TimeSheetAggregateAttributes.TotalOutlayBillable);
			builder += ", ";
			AppendTotalValueSum(builder, true, false, TimeSheetAggregateAttributes.TotalOutlayNonBillable);
			builder += ", ";
			AppendTotalValueSum(builder, false, true, TimeSheetAggregateAttributes.TotalFeeBillable);
			builder += ", ";
			AppendTotalValueSum(builder, false, false, TimeSheetAggregateAttributes.TotalFeeNonBillable);
			builder += ", ";
			AppendTimeTotalSum(builder, true, TimeSheetAggregateAttributes.TotalTimeBillable);
			builder += ", ";
			AppendTimeTotalSum(builder, false, TimeSheetAggregateAttributes.TotalTimeNonBillable);
			builder += ", ";
			AppendTotalValueSum(builder, TimeSheetAggregateAttributes.TotalAmount);
			AppendFromTable(builder);

			// A null or empty criteria leaves out the WHERE clause, so the totals cover every row
			// the joins produce.
			if ((criteria != null) && !criteria.IsEmpty)
			{
				builder += "WHERE ";
				builder += criteria.ToString(this);
			}

			return builder;
		}

		/// <summary>
		/// Timesheet is inner-joined to Activity, ActivityDefinition, Matter and InfoBureau, so a
		/// timesheet row missing any of these is dropped from every total. ActivityTime, Fee,
		/// ActivityChrono and both Actor joins are LEFT joins and keep the row. SUM ignores the
		/// resulting NULL values.
		/// </summary>
		private void AppendFromTable(QueryBuilder queryBuilder)
		{
			queryBuilder += "FROM " + TableName(IndexedDataEntity.Timesheet);
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.Activity) + " ON " + Column(IndexedDataEntity.Activity, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActivityId);
			queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityTime) + " ON " + Column(EventEntity.ActivityTime, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActivityTimeId);
			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Fee) + " ON " + Column(BusinessEntity.Fee, StandardAttributes.Id) + " = " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId);
			queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityChrono) + " ON " + Column(EventEntity.ActivityChrono, ActivityChronoAttributes.TimeEntryId) + " = " + Column(EventEntity.ActivityTime, StandardAttributes.Id);
			// The condition has no keyword of its own, so it extends the ON clause of the
			// ActivityChrono join written just above it.
			if (CurrentUserActorId != 0)
			{
				queryBuilder += " AND " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId) + " = " + queryBuilder.FormatParam(CurrentUserActorId);;
			}
			queryBuilder += "JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
			queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);
			// Actor is joined twice, under the aliases mca (the matter's client) and tea (the
			// timesheet's actor), so each alias must be used when naming its columns.
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS mca ON " + Column("mca", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS tea ON " + Column("tea", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActorId);
		}

		protected void AppendTotalValueSum(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "SUM( ";
			AppendTotalValue(queryBuilder);
			queryBuilder += ") AS " + Column(alias);
		}

		protected void AppendTotalValueSum(QueryBuilder queryBuilder, bool outlay, bool billable, Enum alias = null)
		{
			queryBuilder += "SUM( ";
			AppendTotalValue(queryBuilder, outlay, billable);
			queryBuilder += ") AS " + Column(alias);
		}

		protected void AppendTimeTotalSum(QueryBuilder queryBuilder, bool billable, Enum alias = null)
		{
			queryBuilder += "SUM( ";
			AppendTimeTotal(queryBuilder, billable);
			queryBuilder += ") AS " + Column(alias);
		}

		/// <summary>
		/// The per-row amount is Debours for an outlay. For anything else it is 0 when the activity
		/// is a fixed fee, and otherwise FeeRate times ElapsedTime. For example, a rate of 150 with
		/// an elapsed time of 2 gives 300.
		/// </summary>
		private void AppendTotalValue(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "(CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " THEN ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours) + " ELSE ";
			queryBuilder += "(CASE WHEN " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.FixedFee) + " THEN 0 ELSE ";
			queryBuilder += Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate) + " * " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime);
			queryBuilder += "END) END)";
			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
            }
		}

		/// <summary>
		/// A row is billable when the matter's pricing mode is neither NonBillable nor
		/// ProbonoWithOutlay. Under ProbonoExludeOutlay it must also be an outlay that is
		/// facturable. Under any other mode it only needs to be facturable. The outer parentheses
		/// let a caller's leading NOT negate the whole test.
		/// </summary>
		private void AppendBillable(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "(" + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " != " + queryBuilder.FormatParam(PricingModeIds.NonBillable) + " AND ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " != " + queryBuilder.FormatParam(PricingModeIds.ProbonoWithOutlay) + " AND ";
			queryBuilder += "(CASE WHEN " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " = " + queryBuilder.FormatParam(PricingModeIds.ProbonoExludeOutlay) + " THEN ";
			queryBuilder += "(" + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " AND " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) + ") ELSE ";
			queryBuilder += "(" + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) + ") END))";
			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}

		/// <summary>
		/// The first NOT binds only to IsOutlay, while the billable test is parenthesised and
		/// negated as a whole. With outlay false and billable true, only fee rows on billable
		/// matters contribute their amount. If the test yields NULL, the row falls to ELSE 0 in
		/// both the billable and the non-billable totals.
		/// </summary>
		private void AppendTotalValue(QueryBuilder queryBuilder, bool outlay, bool billable, Enum alias = null)
		{
			queryBuilder += "(CASE WHEN " + (outlay ? "" : "NOT ") + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " AND ";
			if (!billable)
			{
				queryBuilder += "NOT ";
			}
			AppendBillable(queryBuilder);
			queryBuilder += " THEN ";
			AppendTotalValue(queryBuilder);
			queryBuilder += " ELSE 0 END)";
			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}

		/// <summary>
		/// Only non-outlay rows count here. The same billable test decides whether their
		/// ElapsedTime goes into the billable or the non-billable time total.
		/// </summary>
		private void AppendTimeTotal(QueryBuilder queryBuilder, bool billable, Enum alias = null)
		{
			queryBuilder += "(CASE WHEN NOT " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " AND ";
			if (!billable)
			{
				queryBuilder += "NOT ";
			}
			AppendBillable(queryBuilder);
			queryBuilder += " THEN " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime);
			queryBuilder += " ELSE 0 END)";
			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}
	}
}
