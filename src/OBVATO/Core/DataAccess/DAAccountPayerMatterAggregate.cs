/*
 * Builds the SQL source table for an account aging aggregate with one row per payer, matter and
 * InfoBureau. AppendFromTable writes an outer SELECT of interval sums, an aging total and a
 * provision sum. That SELECT reads from the per-payor transaction subquery built by
 * AppendTransactionsWithCurrentBalanceSubQuery, joins the matter, payor, actor and InfoBureau
 * tables, filters by the default and caller criteria, and is aliased payer_matter_grp. Both
 * methods append in order to the same QueryBuilder, and the subquery's date cutoff comes from
 * QueryDate.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
namespace OBVATO.Core.DataAccess {
    /// <summary>
    /// Aging aggregate that overrides the FROM clause so totals are grouped per payer and matter
    /// instead of per transaction.
    /// </summary>
    internal class DAAccountPayerMatterAggregate : DAAccountAgingBaseAggregate {
        public DAAccountPayerMatterAggregate(DbStorage storage) : base(storage) {
        }
        /// <summary>
        /// Emits the whole derived table, including its WHERE and GROUP BY, so the caller's
        /// criteria are applied inside the grouping rather than after it.
        /// </summary>
        protected override void AppendFromTable(QueryBuilder queryBuilder, ICriteria criteria) {
            queryBuilder += "(SELECT ";
            AppendIntervalsSums(queryBuilder);
            // The separating comma is written only when interval columns were emitted, so an empty
            // interval list does not leave a leading comma before the aging total.
            if (Intervals != null && Intervals.Count > 0)
                queryBuilder += ", ";
            AppendAccountSum(queryBuilder, null, null, AccountAgingAggregateAttributes.AgingTotal);
            // Sums the provision share each payor received in the subquery; a NULL share, for
            // example when a transaction's payor amounts total zero, counts as 0.
            queryBuilder += ", SUM(COALESCE(" + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + ",0)) AS " + Column(AccountAgingAggregateAttributes.ProvBadDebt);
            queryBuilder += "FROM ";
            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);
            // LEFT JOIN keeps transactions without a matter; they fall into a group whose matter
            // id is NULL.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) 
                         + " = " + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            queryBuilder += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor) + " ON " + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true)
                         + " = " + Column("tr", IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " AND " + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) 
                         + " = " + Column("tr", LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId) + " AND " //The subquery is per payor than this also needs to be per payor, repeat per sub transaction payor
                         + " NOT " + Column(LedgerEntity.SubLedgerTransactionPayor, TrackingAttributes.Deleted, true); 
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS payer ON " + Column("payer", IndexedDataEntity.Actor, StandardAttributes.Id) + " = "
                            + Column(LedgerEntity.SubLedgerTransactionPayor,SubLedgerTransactionPayorAttributes.ActorId, true);
            queryBuilder += "LEFT JOIN   " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = "
                            + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += " WHERE ";
            AppendDefaultWhere(queryBuilder);
            // With null or empty criteria only the default filter applies; otherwise the criteria
            // are rendered against this aggregate's column names and ANDed on.
            if (criteria != null && !criteria.IsEmpty) {
                queryBuilder += "AND ";
                queryBuilder += criteria.ToString(this);
            }
            queryBuilder += " GROUP BY ";
            // Grouping by payer, matter and InfoBureau gives one result row per combination, so a
            // transaction shared by two payers adds to two rows.
            queryBuilder += Column("payer", IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);
            queryBuilder += " ) as payer_matter_grp";
        }
        /// <summary>
        /// Produces the subquery aliased tr, with one row per transaction and payor row, holding
        /// that payor's share of the provision and the payor's open amount as cu.
        /// </summary>
        protected override void AppendTransactionsWithCurrentBalanceSubQuery(QueryBuilder queryBuilder) {
            // The same cutoff is used for transaction dates and applied-detail dates, so both
            // sides of the balance are measured at one point in time.
            var qDate = QueryDate;
            queryBuilder += "(SELECT";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Balance, true) + ",";
            // The provision is split across the payers in proportion to each payer's share.
            queryBuilder += "(" + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision, true) + " * COALESCE(" + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) + ", 0) / NULLIF(SUM(COALESCE("
                         + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) + ", 0)) OVER (PARTITION BY " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + "), 0)) AS " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision, false) + ",";
            queryBuilder += Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) + ",";
            // cu starts from the payor's amount and adds applied amounts. Example: amount 500 and
            // a 200 payment applied to this transaction give 300. When the transaction is the
            // source of an application, the amount is added instead.
            queryBuilder += "(COALESCE(" + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) + ", 0) +";
            queryBuilder += "COALESCE(SUM(CASE";
            queryBuilder += "WHEN " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "THEN -" + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);
            queryBuilder += "ELSE " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);
            queryBuilder += "END), 0)) AS cu";
            queryBuilder += "FROM " + TableName(IndexedDataEntity.SubLedgerTransaction);
            queryBuilder += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor) + " ON " + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "AND NOT " + Column(LedgerEntity.SubLedgerTransactionPayor, TrackingAttributes.Deleted, true);
            // LEFT JOIN keeps transactions with no applications, whose cu is then just the payor
            // amount because the SUM is coalesced to 0.
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetail) + " ON ";
            queryBuilder += Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceTransDate, true) + " < " + queryBuilder.FormatParam(qDate);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetail, TrackingAttributes.Deleted, true);
            // Matches applications in either direction; the CASE above uses AppliedToId to choose
            // the sign.
            queryBuilder += "AND (" + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "OR " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ")";
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetailPayor) + " ON " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.AppliedDetailId, true) + " = " + Column(LedgerEntity.AppliedDetail, StandardAttributes.Id, true);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetailPayor, TrackingAttributes.Deleted, true);
            // Restricting applied payor rows to the same actor and transaction means each payor's
            // cu counts only that payor's own part of every application.
            queryBuilder += "AND " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.ActorId, true) + " = " + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);
            queryBuilder += "AND " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.TransactionId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            // The comparison is strict, so transactions and applications dated on the query date
            // itself are left out.
            queryBuilder += "WHERE " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < " + queryBuilder.FormatParam(qDate);
            // Grouping by transaction id and payor row id collapses the many applied-detail rows
            // per payor back to one row.
            queryBuilder += "GROUP BY " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + "," + Column(LedgerEntity.SubLedgerTransactionPayor, StandardAttributes.Id, true) + ") AS tr";
        }
    }
}
