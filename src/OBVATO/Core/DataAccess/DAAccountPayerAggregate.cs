/*
 * Builds the SQL source for an aging aggregate that splits amounts per payer instead of per
 * transaction. AppendFromTable emits a derived table aliased payer_grp, holding the interval sums,
 * the aging total and the summed provision, grouped by payer actor and info bureau. Its FROM
 * clause calls the overridden AppendTransactionsWithCurrentBalanceSubQuery. That subquery yields
 * tr, one row per transaction and payor link, carrying a proportional provision and a per-payer
 * current balance named cu. Both date filters read the inherited QueryDate, and the interval
 * columns depend on the inherited Intervals.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	using static AccountAgingAggregateAttributes;
	using static BusinessEntity;
	using static IndexedDataEntity;
	using static IndexedMatterAttributes;
	using static IndexedSubLedgerTransactionAttributes;
	using static LedgerEntity;
	using static StandardAttributes;
	using static TrackingAttributes;
	using static AppliedDetailAttributes;
	using static SubLedgerTransactionPayorAttributes;
	using static AppliedDetailPayorAttributes;

	class DAAccountPayerAggregate : DAAccountAgingBaseAggregate
	{
		// The names that more than one of the static imports above hold: the indexed transaction
		// and matter (whose balance, provision and office columns the queries read), the business
		// actor of the payer.
		private static readonly IndexedDataEntity SubLedgerTransaction = IndexedDataEntity.SubLedgerTransaction;
		private static readonly BusinessEntity Actor = BusinessEntity.Actor;
		private static readonly IndexedSubLedgerTransactionAttributes Type = IndexedSubLedgerTransactionAttributes.Type;
		private static readonly IndexedMatterAttributes InfoBureauId = IndexedMatterAttributes.InfoBureauId;

		public DAAccountPayerAggregate(DbStorage storage) : base(storage)
		{
		}

		protected override void AppendFromTable(QueryBuilder queryBuilder, ICriteria criteria)
		{
			queryBuilder += "(SELECT ";
			AppendIntervalsSums(queryBuilder);

			// The separating comma is written only when interval sums were emitted; with null or
			// empty Intervals the account sum follows "SELECT " directly.
			if (Intervals != null && Intervals.Count > 0)
				queryBuilder += ", ";
			AppendAccountSum(queryBuilder, null, null, AgingTotal);

			// The provision read here is already the payer's share computed in tr, and COALESCE
			// makes a missing share count as 0 in ProvBadDebt.
			queryBuilder += ", SUM(COALESCE(" + Column("tr", SubLedgerTransaction, Provision) + ",0)) AS " +
			                Column(ProvBadDebt);

            queryBuilder += "FROM ";
			AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

			// A left join keeps transactions without a matter, and their info bureau then comes
			// out null.
			queryBuilder +=
				"LEFT JOIN " + TableName(Matter) +
				" ON " + Column(Matter, Id, true) + " = " + Column("tr", SubLedgerTransaction, MatterId);

		    // This inner join keeps only rows with a non-deleted payor link whose actor matches
		    // the payer of the tr row.
		    queryBuilder +=
		        "JOIN " + TableName(SubLedgerTransactionPayor) +
		        " ON " + Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) + " = " + Column("tr", SubLedgerTransaction, Id) +
		        " AND " + Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) + " = " + Column("tr", SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId) +
		        " AND " + " NOT " + Column(SubLedgerTransactionPayor, Deleted, true);

            // The alias payer lets the GROUP BY below name the actor's id column.
            queryBuilder +=
		        "LEFT JOIN " + TableName(Actor) + " AS payer" +
		        " ON " + Column("payer", Actor, Id) + " = " + Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);

            queryBuilder +=
		        "LEFT JOIN " + "  " + TableName(InfoBureau) +
		        " ON " + Column(InfoBureau, Id, true) + " = " + Column(Matter, InfoBureauId, true);

			queryBuilder += " WHERE ";
			AppendDefaultWhere(queryBuilder);

			// Extra criteria are appended with AND only when present and non-empty, rendered
			// against this aggregate so their columns resolve to its tables.
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += "AND ";
				queryBuilder += criteria.ToString(this);
			}

            // The result has one row per payer and info bureau pair, and rows without a bureau
            // group together under null.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column("payer", Actor, Id) + ", ";
            queryBuilder += Column(InfoBureau, Id, true);

            queryBuilder += " ) as payer_grp";
        }

        /// <summary>
        /// With provision 90 and payor amounts 60 and 30, the two payers get 90*60/90=60 and
        /// 90*30/90=30. NULLIF turns an all-zero amount total into null rather than a division by
        /// zero.
        /// </summary>
        protected override void AppendTransactionsWithCurrentBalanceSubQuery(QueryBuilder queryBuilder)
        {
            // The date is read once, so the application filter and the transaction filter compare
            // against the same value.
            var queryDate = QueryDate;
            queryBuilder += "(SELECT";
            queryBuilder += Column(SubLedgerTransaction, Id, true) + ", ";
            queryBuilder += Column(SubLedgerTransaction, MatterId, true) + ",";
            queryBuilder += Column(SubLedgerTransaction, Date, true) + ",";
            queryBuilder += Column(SubLedgerTransaction, Type, true) + ",";
            queryBuilder += Column(SubLedgerTransaction, Balance, true) + ",";
            // The provision is split across the payers in proportion to each payer's share.
            queryBuilder += "(" + Column(SubLedgerTransaction, Provision, true) + " * COALESCE(" +
                            Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) + ", 0) / NULLIF(SUM(COALESCE(" +
                            Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) + ", 0)) OVER (PARTITION BY " +
                            Column(SubLedgerTransaction, Id, true) + "), 0)) AS " + Column(Provision) + ",";
            queryBuilder += Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) + ",";

            // cu is the payor's own amount adjusted by applications. When the transaction is the
            // target, the applied amount is subtracted; when it is the source, it is added. For
            // example, 100 with 40 applied to it gives 60.
            queryBuilder += "(COALESCE(" + Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) + ", 0) +";

            queryBuilder += "COALESCE(SUM(CASE";
            queryBuilder += "WHEN " + Column(AppliedDetail, AppliedToId, true) + " = " +
                            Column(SubLedgerTransaction, Id, true);
            queryBuilder += "THEN -" + Column(AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);

            queryBuilder += "ELSE " + Column(AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);

            queryBuilder += "END), 0)) AS cu";

            queryBuilder += "FROM " + TableName(SubLedgerTransaction);

            queryBuilder +=
                "JOIN " + TableName(SubLedgerTransactionPayor) +
                " ON " + Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) + " = " + Column(SubLedgerTransaction, Id, true);
            queryBuilder += "AND NOT " + Column(SubLedgerTransactionPayor, Deleted, true);

            // Only non-deleted applications with a source date before the query date are counted,
            // and only those touching this transaction from either side.
            queryBuilder += "LEFT JOIN " + TableName(AppliedDetail) + " ON ";
            queryBuilder += Column(AppliedDetail, SourceTransDate, true) + " < " + queryBuilder.FormatParam(queryDate);
            queryBuilder += "AND NOT " + Column(AppliedDetail, Deleted, true);
            queryBuilder += "AND (" + Column(AppliedDetail, AppliedToId, true) + " = " +
                            Column(SubLedgerTransaction, Id, true);
            queryBuilder += "OR " + Column(AppliedDetail, SourceId, true) + " = " + Column(SubLedgerTransaction, Id,
                                true) + ")";

            // Application splits are limited to the same payer and transaction, so cu sums only
            // this payer's portion. The left join still yields a row when nothing applies, and
            // COALESCE then adds 0.
            queryBuilder +=
                "LEFT JOIN " + TableName(AppliedDetailPayor) +
                " ON " + Column(AppliedDetailPayor, AppliedDetailId, true) + " = " + Column(AppliedDetail, Id, true);
            queryBuilder += "AND NOT " + Column(AppliedDetailPayor, Deleted, true);
            queryBuilder += "AND " + Column(AppliedDetailPayor, AppliedDetailPayorAttributes.ActorId, true) + " = " + Column(SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);
            queryBuilder += "AND " + Column(AppliedDetailPayor, AppliedDetailPayorAttributes.TransactionId, true) + " = " + Column(SubLedgerTransaction, Id, true);
            // The comparison is strict, so transactions dated on the query date are excluded.
            queryBuilder += "WHERE " + Column(SubLedgerTransaction, Date, true) + " < " + queryBuilder.FormatParam(queryDate);

            // Grouping by transaction and payor link gives one tr row per pair, and the windowed
            // provision sum runs over these grouped rows.
            queryBuilder += "GROUP BY " + Column(SubLedgerTransaction, Id, true) + "," +
                            Column(SubLedgerTransactionPayor, Id, true) + ") AS tr";

        }
	}
}
