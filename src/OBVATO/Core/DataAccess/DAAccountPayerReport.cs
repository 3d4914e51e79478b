/*
 * Builds the SQL for an account aging report with one row per payer. The transactions subquery
 * works out each payor's current amount on every transaction dated before QueryDate, after applied
 * details. BuildVirtualTableQuery joins those rows to their matter, the payor row and the payer
 * actor, and ends in an open WHERE clause. AppendSubQueryTable and BuildAttributeQuery then group
 * that body by payer id and use the base class's sum helpers. Since the body already ends with the
 * default conditions, every caller adds its own conditions with AND.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Per-payer variant of the aging report; each grouped row is keyed by the payer actor's id.
    /// </summary>
    class DAAccountPayerReport : DAAccountAgingBaseReport
    {
        public DAAccountPayerReport(DbStorage storage) : base(storage)
        {

        }

        public string Language { get; set; }
       
        /// <summary>
        /// Emits the grouped per-payer query as a derived table named grp. The column order is
        /// fixed: payer id, payer name, interval sums when Intervals is set, then aging total,
        /// bad-debt provision and balance count.
        /// </summary>
        protected override void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor)
        {                  
            queryBuilder += "(SELECT " + Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.PayerId) + ", " + Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.PayerName) + ", ";
            // Interval columns are left out entirely when Intervals is null, so their trailing
            // separator is added only inside this branch.
            if (Intervals != null)
            {                
                AppendIntervalsSums(queryBuilder);
                queryBuilder += ", ";
            }
            AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
            queryBuilder += ", ";
            AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
            queryBuilder += ", ";
            AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                // The virtual table already ends in WHERE plus the default conditions, so criteria
                // are joined to them with AND rather than opening a new clause.
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            // A null sort descriptor leaves rows unordered, an empty one falls back to ordering by
            // payer name, and otherwise the descriptor's own expression is used.
            if (sortDescriptor != null)
            {
                if(sortDescriptor.Count == 0)
                {                    
                    queryBuilder += "ORDER BY " + Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }          
            }
            queryBuilder += " ) as grp";
        }

        /// <summary>
        /// Builds a paged query that returns only the requested attributes per payer.
        /// ProcessCriteria splits the criteria in two: vcd is applied to the raw transaction rows
        /// before grouping, while filter is applied in the outer WHERE over grp, so it can test
        /// aggregated columns such as AgingTotal.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            ICriteria vcd;
            ICriteria filter;
            ProcessCriteria(criteria, out vcd, out filter);
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT * FROM ";
            queryBuilder += "(SELECT ";
            bool first = true;
            // Each requested attribute maps to at most one select expression, and attributes not
            // matched below add no column.
            foreach (Enum att in attributes)
            {
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }
                if (att.Equals(AccountAgingReportAttributes.PayerId))
                {
                    queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.PayerId);
                }
                else if (att.Equals(AccountAgingReportAttributes.PayerName))
                {
                    queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.PayerName);
                }
                else if (att.Equals(AccountAgingReportAttributes.Aging_0))
                {
                    AppendIntervalsSums(queryBuilder);
                }
                else if (att.Equals(AccountAgingReportAttributes.AgingTotal))
                {
                    AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
                }
                else if (att.Equals(AccountAgingReportAttributes.ProvBadDebt))
                {
                    AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
                }
                else if (att.Equals(AccountAgingReportAttributes.BalanceCount))
                {
                    AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
                }
            }
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            if (vcd != null && !vcd.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += vcd.ToString(this);
            }
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }
            queryBuilder += " ) as grp";
            // This WHERE sits outside the grouped query, so it compares per-payer totals rather
            // than single transactions.
            if (filter != null && !filter.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += filter.ToString(this);
            }
            // Offset and limit apply to the outer, filtered result, so paging counts only payers
            // that passed the filter.
            AppendOffsetLimit(queryBuilder, offset, limit);            
            return queryBuilder;
        }

        /// <summary>
        /// Returns the FROM body that both grouped queries share. It joins the transactions with
        /// their current balance, their matter, the payor row matching both transaction and actor,
        /// and the payer actor.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            AppendTransactionsWithCurrentBalanceSubQuery(qb);
            qb += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " +
                Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " +
                Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            // This is an inner join, so a transaction row without a live payor row for the same
            // actor is dropped. Matching on actor id as well as transaction id pairs each subquery
            // row with its own payor only.
            qb += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor) + " ON " +
                Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) +
                " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " AND " +
                Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) +
                 " = " + Column(c_TransactionsWithCurrentBalance, LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId) + 
                 " AND  NOT " + Column(LedgerEntity.SubLedgerTransactionPayor, TrackingAttributes.Deleted, true);
            // The actor is left-joined, so payor rows whose actor row is absent still count, with
            // a null payer name.
            qb += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS payer ON " +
                Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " +
                Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);
            // The body ends with the default conditions and no trailing clause, so callers can
            // append AND conditions directly.
            qb += " WHERE ";
            AppendDefaultWhere(qb);
            // Trailing semicolons are removed because this text is placed inside a larger
            // statement.
            return qb.CommandText.TrimEnd(';');                                    
        }

        /// <summary>
        /// Builds the derived table tr with one row per transaction and payor row dated strictly
        /// before QueryDate. Its column cu holds that payor's current balance.
        /// </summary>
        protected override void AppendTransactionsWithCurrentBalanceSubQuery(QueryBuilder queryBuilder)
        {
            // QueryDate is read once, so both date comparisons use the same value.
            DateTime qd = QueryDate;
            queryBuilder += "(SELECT";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Balance, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision, true) + ",";
            queryBuilder += Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) + ",";
            // cu is the payor amount plus the payor shares of applied details: negated where this
            // transaction is the target, positive where it is the source. Example: an amount of
            // 100 with 30 applied to it gives 100 + (-30) = 70. A payor with no applied details
            // keeps 100, because both COALESCE calls turn null into 0.
            queryBuilder += "(COALESCE(" + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) + ", 0) +";
            queryBuilder += "COALESCE(SUM(CASE";
            queryBuilder += "WHEN " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "THEN -" + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);
            queryBuilder += "ELSE " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);            
            queryBuilder += "END), 0)) AS cu";
            queryBuilder += "FROM " + TableName(IndexedDataEntity.SubLedgerTransaction);
            queryBuilder += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor) + " ON " +
                Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) +
                " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "AND NOT " + Column(LedgerEntity.SubLedgerTransactionPayor, TrackingAttributes.Deleted, true);
            // This is a left join, so transactions without any applied detail still appear. Only
            // applied details that are not deleted and whose source date is before QueryDate
            // change the balance.
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetail) + " ON ";            
            queryBuilder += Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceTransDate, true) + " < " + queryBuilder.FormatParam(qd, false);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetail, TrackingAttributes.Deleted, true);
            queryBuilder += "AND (" + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "OR " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ")";
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetailPayor) + " ON " +
                Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.AppliedDetailId, true) + " = " + Column(LedgerEntity.AppliedDetail, StandardAttributes.Id, true);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetailPayor, TrackingAttributes.Deleted, true);
            // Limiting the match to the same actor and transaction keeps one payor's applications
            // from changing another payor's balance on a shared transaction.
            queryBuilder += "AND " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.ActorId, true) + " = " + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);
            queryBuilder += "AND " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.TransactionId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            // The matter table is joined only when a matter id criteria exists, so that criteria,
            // added below, can refer to it.
            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON ";
                queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + " =  " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            }
            // The comparison is strict, so transactions dated exactly on QueryDate are left out.
            queryBuilder += "WHERE " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < " + 
                queryBuilder.FormatParam(qd, false);
            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "AND " + m_MatterIdsCriteria.ToString(this);
            }
            // Grouping by transaction id and payor row id folds the applied detail join back to
            // one row per payor of each transaction, so the SUM covers all of that payor's
            // applications.
            queryBuilder += "GROUP BY " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + "," + Column(LedgerEntity.SubLedgerTransactionPayor, StandardAttributes.Id, true) +
                ") AS tr";
        }    
    }
}
