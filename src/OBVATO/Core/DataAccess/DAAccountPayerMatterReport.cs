/*
 * Builds the SQL for an account aging report with one row per payer, matter and info bureau.
 * BuildVirtualTableQuery wraps the per-transaction balance subquery from
 * AppendTransactionsWithCurrentBalanceSubQuery and joins matter, payor row, payer actor and info
 * bureau to it. It ends inside an open WHERE clause, so callers add their criteria with AND.
 * AppendSubQueryTable and BuildAttributeQuery both put that text after FROM, add aggregate sums
 * through base-class helpers, and group by payer id, matter id and info bureau id into a derived
 * table named grp. QueryDate and m_MatterIdsCriteria are not declared here, but they shape the
 * innermost subquery.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Matter and info bureau are reached through LEFT JOINs. A transaction without a matter
    /// therefore still appears, with null matter columns, and is grouped under a null matter id.
    /// </summary>
    class DAAccountPayerMatterReport : DAAccountAgingBaseReport
    {
        public DAAccountPayerMatterReport(DbStorage storage) : base(storage)
        {
        }

        public string Language
        {
            get;
            set;
        }


        /// <summary>
        /// Writes a fixed column list: the seven identifying columns, then the interval sums, then
        /// the total, the bad-debt provision and the current balance count. The commas between
        /// aggregates are added here, so the balance count, which comes last, is written without a
        /// trailing comma before FROM.
        /// </summary>
        protected override void AppendSubQueryTable(QueryBuilder queryBuilder, 
            ICriteria criteria,
            SortDescriptor sortDescriptor)
        {
            queryBuilder += "(SELECT " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + 
                           " AS " + Column(AccountAgingReportAttributes.MatterId) + ", " + 
                           Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) +
                           " AS " + Column(AccountAgingReportAttributes.MatterNumber) + ", " + 
                           Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " +
                           Column(AccountAgingReportAttributes.MatterDescription) + ", " +
                           Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " +
                           Column(AccountAgingReportAttributes.PayerId) + ", " +
                           Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " +
                           Column(AccountAgingReportAttributes.PayerName) + ", " +
                           Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) +
                           " AS " + Column(AccountAgingReportAttributes.InfoBureauId) + ", " +
                           Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " +
                           Column(AccountAgingReportAttributes.InfoBureauIdentifiant) + ", ";

            // Interval sums are optional. When Intervals is null, neither the sums nor their
            // trailing comma are written, and AgingTotal directly follows the info bureau
            // identifiant column.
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

            // BuildVirtualTableQuery ends inside its WHERE clause after AppendDefaultWhere, so
            // caller criteria are joined with AND instead of starting a new WHERE. Null or empty
            // criteria add nothing.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            // Grouping by the payer, matter and info bureau ids gives one row per combination. The
            // selected number, description, name and identifiant columns come from the same joined
            // rows and are not listed here.
            queryBuilder += " GROUP BY ";

            queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);

            // A null sortDescriptor leaves the subquery unordered. An empty one sorts by payer
            // name, and any other is written by the base class AppendSortExpression.
            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(c_PayerAlias, IndexedDataEntity.Actor,
                        IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            // The alias grp names the derived table so that the enclosing statement can select
            // from it.
            queryBuilder += " ) as grp";
        }

        /// <summary>
        /// Unlike AppendSubQueryTable, this selects only the requested attributes, in the given
        /// order, inside SELECT * FROM (...) as grp. The outer query therefore exposes exactly
        /// those aliases, filtered and paged after grouping.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria,
            SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            ICriteria innerCriteria;
            ICriteria outerCriteria;

            // ProcessCriteria splits the criteria. innerCriteria goes into the virtual table WHERE
            // and acts on joined transaction rows before grouping; outerCriteria goes into a WHERE
            // on grp and acts on the grouped rows.
            ProcessCriteria(criteria, out innerCriteria, out outerCriteria);
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT * FROM ";
            queryBuilder += "(SELECT ";

            // first suppresses the separator before the first attribute; every later attribute is
            // preceded by a comma.
            bool first = true;

            foreach (Enum attr in attributes)
            {
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                // Each attribute maps to the same aliased column that AppendSubQueryTable writes,
                // so both queries produce matching column names.
                if (attr.Equals(AccountAgingReportAttributes.MatterId))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) +
                        " AS " + Column(AccountAgingReportAttributes.MatterId);
                }
                else if (attr.Equals(AccountAgingReportAttributes.MatterNumber))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) +
                        " AS " + Column(AccountAgingReportAttributes.MatterNumber);
                }
                else if (attr.Equals(AccountAgingReportAttributes.MatterDescription))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + 
                        " AS " + Column(AccountAgingReportAttributes.MatterDescription);
                }
                if (attr.Equals(AccountAgingReportAttributes.PayerId))
                {
                    queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + 
                        " AS " + Column(AccountAgingReportAttributes.PayerId);
                }
                else if (attr.Equals(AccountAgingReportAttributes.PayerName))
                {
                    queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + 
                        " AS " + Column(AccountAgingReportAttributes.PayerName);
                }
                else if (attr.Equals(AccountAgingReportAttributes.InfoBureauId))
                {
                    queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + 
                        " AS " + Column(AccountAgingReportAttributes.InfoBureauId);
                }
                else if (attr.Equals(AccountAgingReportAttributes.InfoBureauIdentifiant))
                {
                    queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " +
                                   Column(AccountAgingReportAttributes.InfoBureauIdentifiant);
                }
                else if (attr.Equals(AccountAgingReportAttributes.Aging_0))
                {
                    // Aging_0 is the only interval attribute tested. It calls AppendIntervalsSums,
                    // which writes the interval sums at this position in the select list.
                    AppendIntervalsSums(queryBuilder);
                }
                else if (attr.Equals(AccountAgingReportAttributes.AgingTotal))
                {
                    AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
                }
                else if (attr.Equals(AccountAgingReportAttributes.ProvBadDebt))
                {
                    AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
                }
                else if (attr.Equals(AccountAgingReportAttributes.BalanceCount))
                {
                    AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
                }
            }

            queryBuilder += " FROM ";

            queryBuilder += BuildVirtualTableQuery();

            // The same AND rule as in AppendSubQueryTable applies, because the virtual table text
            // already ends in an open WHERE.
            if (innerCriteria != null && !innerCriteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += innerCriteria.ToString(this);
            }

            // The grouping keys must match those in AppendSubQueryTable, so that both queries
            // yield the same row granularity.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);

            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(c_PayerAlias, IndexedDataEntity.Actor,
                        IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            queryBuilder += " ) as grp";

            // Outer criteria are applied to grp after grouping, so they see the aliased columns
            // and aggregates written above, not the raw joined tables.
            if (outerCriteria != null && !outerCriteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += outerCriteria.ToString(this);
            }

            // Offset and limit apply to the final grouped rows, so they page report lines rather
            // than transactions.
            AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            // The transaction subquery comes first. The joins below attach to it and carry its
            // per-payor balance column cu.
            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);
            // The LEFT JOIN keeps transactions that have no matter; their matter columns, and
            // through them the info bureau columns, are null.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + 
                           Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + 
                           Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            // The payor row is matched on both transaction id and actor id, so each subquery row
            // joins back only to its own payor row. Deleted payor rows drop the transaction row
            // entirely, because this is an inner join.
            queryBuilder += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor) + " ON " + 
                           Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) +
                           " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction,
                               StandardAttributes.Id) +
                           " AND " + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) +
                           " = " + Column(c_TransactionsWithCurrentBalance, LedgerEntity.SubLedgerTransactionPayor,
                               SubLedgerTransactionPayorAttributes.ActorId) +
                           " AND " + " NOT " + Column(LedgerEntity.SubLedgerTransactionPayor,
                               TrackingAttributes.Deleted, true);
            // The actor table is joined under the alias payer to supply the payer id and name used
            // by the select lists and GROUP BY.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS payer ON " + 
                           Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + 
                           " = " + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);
            // The info bureau comes from the matter's InfoBureauId, so it is null whenever the
            // matter is missing or has no bureau.
            queryBuilder += "LEFT JOIN   " + 
                           TableName(BusinessEntity.InfoBureau) + 
                           " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + 
                           " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += " WHERE ";

            // The WHERE is filled by AppendDefaultWhere and left open, so callers can append
            // further conditions with AND.
            AppendDefaultWhere(queryBuilder);

            // Trailing semicolons are stripped because this text is embedded after FROM in a
            // larger statement; TrimEnd removes every trailing ';'.
            return queryBuilder.CommandText.TrimEnd(new char[] { ';' });
        }

        /// <summary>
        /// Produces one row per transaction and payor row. Its cu column is that payor's amount on
        /// the transaction, adjusted by that payor's share of applications dated before the
        /// cut-off.
        /// </summary>
        protected override void AppendTransactionsWithCurrentBalanceSubQuery(QueryBuilder queryBuilder)
        {
            // QueryDate is read once, so the applied-detail filter and the transaction filter use
            // the same cut-off.
            DateTime effectiveDate = QueryDate;
            queryBuilder += "(SELECT";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction,
                IndexedSubLedgerTransactionAttributes.MatterId, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date,
                true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type,
                true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Balance,
                true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction,
                IndexedSubLedgerTransactionAttributes.Provision, true) + ",";
            queryBuilder += Column(LedgerEntity.SubLedgerTransactionPayor,
                SubLedgerTransactionPayorAttributes.ActorId, true) + ",";
            // cu starts from the payor amount, or 0 when it is null. Example: an amount of 100
            // with one application targeting this transaction for 30 gives 100 + (-30) = 70; if
            // this transaction is instead the source of a 30 application, cu is 100 + 30 = 130.
            queryBuilder += "(COALESCE(" + Column(LedgerEntity.SubLedgerTransactionPayor,
                                SubLedgerTransactionPayorAttributes.Amount, true) +
                       ", 0) +";
            // When no applied detail payor row matches, SUM yields null and COALESCE turns it into
            // 0, so cu equals the payor amount.
            queryBuilder += "COALESCE(SUM(CASE";
            queryBuilder += "WHEN " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) +
                            " = " +
                            Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            // The sign follows direction: amounts applied to this transaction reduce its balance,
            // and amounts where it is the source add to it.
            queryBuilder += "THEN -" + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount,
                                true);
            queryBuilder += "ELSE " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);
            queryBuilder += "END), 0)) AS cu";
            queryBuilder += "FROM " + TableName(IndexedDataEntity.SubLedgerTransaction);
            queryBuilder += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor) + " ON " +
                            Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) +
                            " = " +
                            Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "AND NOT " + Column(LedgerEntity.SubLedgerTransactionPayor, TrackingAttributes.Deleted,
                                true);
            // Applied details join when this transaction is either the target (AppliedToId) or the
            // source (SourceId). They must also have a source transaction date strictly before the
            // cut-off and must not be deleted.
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetail) + " ON ";
            queryBuilder += Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceTransDate, true) +
                            " < " + queryBuilder.FormatParam(effectiveDate);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetail, TrackingAttributes.Deleted, true);
            queryBuilder += "AND (" + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) +
                            " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "OR " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, true) + " = " +
                            Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ")";
            // Applied detail payor rows are limited to the same actor as the payor row and to this
            // transaction id, so each payor counts only its own share of an application. Being a
            // LEFT JOIN, non-matching rows give nulls, which SUM ignores.
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetailPayor) + " ON " +
                            Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.AppliedDetailId, true) +
                            " = " + Column(LedgerEntity.AppliedDetail, StandardAttributes.Id, true);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetailPayor, TrackingAttributes.Deleted, true);
            queryBuilder += "AND " +
                            Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.ActorId, true) +
                            " = " + Column(LedgerEntity.SubLedgerTransactionPayor,
                                SubLedgerTransactionPayorAttributes.ActorId, true);
            queryBuilder += "AND " + Column(LedgerEntity.AppliedDetailPayor,
                                AppliedDetailPayorAttributes.TransactionId, true) +
                            " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);

            // The matter join is added only when m_MatterIdsCriteria is set, the same condition
            // under which that criteria is appended to the WHERE below.
            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON ";
                queryBuilder +=
                    Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId,
                        true) + " =  " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            }

            // The comparison is strictly less than, so transactions dated on QueryDate itself are
            // excluded.
            queryBuilder += "WHERE " + Column(IndexedDataEntity.SubLedgerTransaction,
                                IndexedSubLedgerTransactionAttributes.Date, true) + " < " +
                            queryBuilder.FormatParam(effectiveDate);

            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "AND " + m_MatterIdsCriteria.ToString(this);
            }

            // Grouping by transaction id and payor row id collapses the applied-detail joins back
            // to one row per transaction-payor pair. The result is named tr for the joins that
            // follow in BuildVirtualTableQuery.
            queryBuilder += "GROUP BY " +
                            Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + "," +
                            Column(LedgerEntity.SubLedgerTransactionPayor, StandardAttributes.Id, true) + ") AS tr";
        }
    }
}
