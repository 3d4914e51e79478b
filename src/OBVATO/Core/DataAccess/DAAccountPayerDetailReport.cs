/*
 * Builds the SQL for an accounts aging report that has one row per transaction and payer, using
 * the query helpers of DAAccountAgingBaseReport. BuildVirtualTableQuery supplies the shared FROM
 * and WHERE source. That source is a grouped subquery aliased tr, which computes each
 * transaction-payer balance as of QueryDate in a column named cu and is joined to matter, payer
 * actor and info bureau rows. BuildAttributeQuery and AppendSubQueryTable both select from that
 * source inside a derived table aliased grp, and add criteria with AND and an ORDER BY.
 * BuildAttributeQuery picks only the requested columns and wraps grp in an outer SELECT with its
 * own WHERE and paging. The overridden sum and count helpers read tr.cu and the transaction type,
 * and keep type 8 rows apart as provisions.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report query builder whose column overrides below produce per-row CASE expressions rather
    /// than SQL aggregates.
    /// </summary>
    class DAAccountPayerDetailReport : DAAccountAgingBaseReport
    {
        public DAAccountPayerDetailReport(DbStorage storage) : base(storage)
        {
        }

        /// <summary>
        /// Language of the report
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Writes a parenthesized derived table aliased grp with the fixed set of report columns,
        /// so it cannot be narrowed by attribute the way BuildAttributeQuery can. The criteria go
        /// straight into the inner WHERE after the default conditions, with no split into outer and
        /// inner parts.
        /// </summary>
        protected override void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor)
        {
            queryBuilder += "(SELECT " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.TransactionId) + ", "
                                      + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.MatterId) + ", "
                                      + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.MatterNumber) + ", "
                                      + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(AccountAgingReportAttributes.MatterDescription) + ", "
                                      + Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.PayerId) + ", "
                                      + Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.PayerName) + ", "
                                      + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId) + ", "
                                      + Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant) + ", ";

            // Interval columns are emitted only when intervals are configured; the comma is added
            // here because AgingTotal is always written next.
            if (Intervals != null)
            {
                AppendIntervalsSums(queryBuilder);
                queryBuilder += ", ";
            }
            // AgingTotal passes no start or end date, so it takes tr.cu from every row whose type
            // is not 8.
            AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
            queryBuilder += ", ";
            AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
            queryBuilder += ", ";
            AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            // BuildVirtualTableQuery ends inside its WHERE clause, so extra criteria are joined
            // with AND; a null or empty criteria adds nothing.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }
            // A null sort descriptor leaves the derived table unordered, an empty one falls back
            // to payer name, and any other one is rendered by AppendSortExpression.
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
        }

        /// <summary>
        /// Builds SELECT * FROM (SELECT requested columns FROM the virtual table ...) as grp, then
        /// filters and pages the derived table. ProcessCriteria splits the incoming criteria.
        /// Whatever it puts in outerCriteria is rendered inside grp next to the default WHERE,
        /// where the joined table columns are in scope. innerCriteria is rendered against grp,
        /// where only the aliased report columns exist.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, 
            int offset = 0, int limit = 0)
        {
            ICriteria outerCriteria, innerCriteria;
            ProcessCriteria(criteria, out outerCriteria, out innerCriteria);
            QueryBuilder sb = this.Storage.CreateQueryBuilder();
            sb += "SELECT * FROM ";
            sb += "(SELECT ";

            // The comma goes before every attribute except the first, and an unrecognized attribute
            // is passed over without adding a separator.
            bool skip = true;
            // Columns come out in the caller's order, and a duplicated attribute in the list
            // writes its column once per occurrence.
            foreach (var attribute in attributes)
            {
                // HasColumn must list exactly the attributes that the branches below write; an
                // attribute it accepted with no matching branch would leave a dangling comma.
                if (!HasColumn(attribute))
                {
                    continue;
                }
                if (!skip)
                {
                    sb += ", ";
                }
                else
                {
                    skip = false;
                }

                if (attribute.Equals(AccountAgingReportAttributes.TransactionId))
                {
                    sb += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.TransactionId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.MatterId))
                {
                    sb += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.MatterId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.MatterNumber))
                {
                    sb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.MatterNumber);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.MatterDescription))
                {
                    sb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(AccountAgingReportAttributes.MatterDescription);
                }
                if (attribute.Equals(AccountAgingReportAttributes.PayerId))
                {
                    sb += Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.PayerId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.PayerName))
                {
                    sb += Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.PayerName);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauId))
                {
                    sb += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauIdentifiant))
                {
                    sb += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.Aging_0))
                {
                    AppendIntervalsSums(sb);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.AgingTotal))
                {
                    AppendAccountSum(sb, null, null, AccountAgingReportAttributes.AgingTotal);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.ProvBadDebt))
                {
                    AppendProvisionSum(sb, AccountAgingReportAttributes.ProvBadDebt);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.BalanceCount))
                {
                    AppendCurrentBalanceCount(sb, AccountAgingReportAttributes.BalanceCount);
                }
            }
            sb += " FROM ";
            sb += BuildVirtualTableQuery();
            if (outerCriteria != null && !outerCriteria.IsEmpty)
            {
                sb += " AND ";
                sb += outerCriteria.ToString(this);
            }
            // Same ordering rule as in AppendSubQueryTable: null means no ORDER BY, empty means
            // payer name.
            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    sb += "ORDER BY " + Column(c_PayerAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(sb, null, sortDescriptor);
                }
            }
            sb += " ) as grp";

            // innerCriteria filters grp by its report column aliases, after the inner query has
            // been filtered and ordered.
            if (innerCriteria != null && !innerCriteria.IsEmpty)
            {
                sb += " WHERE ";
                sb += innerCriteria.ToString(this);
            }

            // Paging applies to the outer query, so offset and limit count rows of grp that remain
            // after innerCriteria.
            AppendOffsetLimit(sb, offset, limit, false);

            return sb;
        }

        /// <summary>
        /// The set of attributes this report can select. It gates the loop in BuildAttributeQuery,
        /// so any other attribute adds neither a column nor a separator.
        /// </summary>
        private static bool HasColumn(Enum attribute)
        {
            return attribute.Equals(AccountAgingReportAttributes.TransactionId)
                || attribute.Equals(AccountAgingReportAttributes.MatterId)
                || attribute.Equals(AccountAgingReportAttributes.MatterNumber)
                || attribute.Equals(AccountAgingReportAttributes.MatterDescription)
                || attribute.Equals(AccountAgingReportAttributes.PayerId)
                || attribute.Equals(AccountAgingReportAttributes.PayerName)
                || attribute.Equals(AccountAgingReportAttributes.InfoBureauId)
                || attribute.Equals(AccountAgingReportAttributes.InfoBureauIdentifiant)
                || attribute.Equals(AccountAgingReportAttributes.Aging_0)
                || attribute.Equals(AccountAgingReportAttributes.AgingTotal)
                || attribute.Equals(AccountAgingReportAttributes.ProvBadDebt)
                || attribute.Equals(AccountAgingReportAttributes.BalanceCount);
        }

        /// <summary>
        /// Returns the FROM source shared by both query builders, ending in the default WHERE so
        /// callers can append AND conditions. The text is embedded inside larger statements, so a
        /// trailing semicolon is trimmed.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();
            this.AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);
            // Matter is LEFT joined on the transaction's matter id, so transactions without a
            // matter still appear, with null matter columns.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + 
                Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_TransactionsWithCurrentBalance, 
                 IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            // The inner join matches payor rows with the same transaction id and actor id as the
            // tr row, skipping deleted ones; a tr row with no such payor row drops out.
            queryBuilder += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor) + " ON " 
                + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true) 
                + " = " + 
                Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) 
                + " AND " + 
                Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) 
                + " = " + 
                Column(c_TransactionsWithCurrentBalance, LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId)
                + " AND " 
                + " NOT " 
                + Column(LedgerEntity.SubLedgerTransactionPayor, TrackingAttributes.Deleted, true);
            // Actor is joined under the alias payer; the payer id and name columns are read
            // through c_PayerAlias.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor)
                + " AS payer ON " + Column(c_PayerAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = "
                + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);
            // The info bureau is reached through the matter's InfoBureauId, so it is null whenever
            // the matter is absent or has no bureau.
            queryBuilder += "LEFT JOIN   " + TableName(BusinessEntity.InfoBureau)
                + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = "
                + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += " WHERE ";
            this.AppendDefaultWhere(queryBuilder);
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds the derived table tr with one row per transaction and payor. Its cu column holds
        /// the payor's share, adjusted by applications dated before QueryDate. Each non-deleted
        /// applied detail with the transaction as target or as source is joined with its payor
        /// rows; amounts applied to the transaction are subtracted and amounts sourced from it are
        /// added. Example: a share of 100, an application of 30 to it and one of 10 from it give cu
        /// = 100 - 30 + 10 = 80.
        /// </summary>
        protected override void AppendTransactionsWithCurrentBalanceSubQuery(QueryBuilder queryBuilder)
        {
            var qd = this.QueryDate;
            // Transactions including the Balance at Date
            queryBuilder += "(SELECT";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Balance, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision, true) + ",";
            queryBuilder += Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true) + ",";
            // COALESCE on both terms keeps cu numeric. With no matching applied payor rows, SUM is
            // null and the second term becomes 0, so cu equals the payor amount; a null payor
            // amount counts as 0.
            queryBuilder += "(COALESCE(" + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.Amount, true) +", 0) +";
            queryBuilder += "COALESCE(SUM(CASE";
            queryBuilder += "WHEN " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) + " = " +
                Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "THEN -" + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);
            queryBuilder += "ELSE " + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.Amount, true);
            queryBuilder += "END), 0)) AS cu";
            queryBuilder += "FROM " + TableName(IndexedDataEntity.SubLedgerTransaction);
            queryBuilder += "JOIN " + TableName(LedgerEntity.SubLedgerTransactionPayor)+ " ON "
                + Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.TransactionId, true)
                + " = "
                + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "AND NOT "
                + Column(LedgerEntity.SubLedgerTransactionPayor, TrackingAttributes.Deleted, true);
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetail) +" ON ";
            // Applications are cut off strictly before QueryDate, the same bound the transactions
            // get in the WHERE below, so anything dated on or after QueryDate is left out.
            queryBuilder += Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceTransDate, true) + " < "
                + queryBuilder.FormatParam(qd, false);
            queryBuilder += "AND NOT "
                + Column(LedgerEntity.AppliedDetail, TrackingAttributes.Deleted, true);
            queryBuilder += "AND ("
                + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true)
                + " = "
                + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "OR "
                + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, true)
                + " = "
                + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ")";
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetailPayor)+" ON "
                + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.AppliedDetailId, true)
                + " = "
                + Column(LedgerEntity.AppliedDetail, StandardAttributes.Id, true);
            queryBuilder += "AND NOT "
                + Column(LedgerEntity.AppliedDetailPayor, TrackingAttributes.Deleted, true);
            // Only payor rows recorded against this transaction and for this same actor are
            // summed, so one payer's balance does not take in another payer's share of an
            // application.
            queryBuilder += "AND "
                + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.ActorId, true)
                + " = "
                +  Column(LedgerEntity.SubLedgerTransactionPayor, SubLedgerTransactionPayorAttributes.ActorId, true);
            queryBuilder += "AND "
                + Column(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.TransactionId, true)
                + " = "
                +  Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            // Matter is joined inside tr only when m_MatterIdsCriteria is set, which is also the
            // only case in which that criteria is added to this subquery's WHERE.
            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON ";
                queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true)
                    + " =  "
                    +  Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            }
            queryBuilder += "WHERE " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < "
                + queryBuilder.FormatParam(qd, false);
            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "AND " + m_MatterIdsCriteria.ToString(this);
            }
            // Grouping by the transaction id and the payor row id collapses the rows fanned out by
            // the applied detail joins back to one row per payor share, so the SUM covers all of
            // that share's applications.
            queryBuilder += "GROUP BY " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true)
                + "," + Column(LedgerEntity.SubLedgerTransactionPayor, StandardAttributes.Id, true) + ") AS tr";
        }

        /// <summary>
        /// Renders a per-row CASE rather than an aggregate. It gives tr.cu for rows whose type is
        /// not 8 and whose date falls within the optional range, and 0 otherwise. end is inclusive
        /// of its whole day, because it becomes date &lt; end + 1 day, so a transaction at any time
        /// on the end day is counted. A null start or end drops that bound.
        /// </summary>
        protected override void AppendAccountSum(QueryBuilder queryBuilder, DateTime? start, DateTime? end, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder += "(CASE WHEN ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) +
                " <> " + queryBuilder.FormatParam(8, false);
            if (end.HasValue)
            {
                queryBuilder += " AND ";
                queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction,
                    IndexedSubLedgerTransactionAttributes.Date) + " < " + queryBuilder.FormatParam(end.Value.AddDays(1), false);
            }
            if (start.HasValue)
            {
                queryBuilder += " AND ";
                queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction,
                    IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(start.Value, false);
            }
            queryBuilder += " THEN ( ";
            queryBuilder += "tr.cu";
            queryBuilder += ") ELSE 0 END) AS " + Column(asAttribute);
        }

        /// <summary>
        /// Counterpart of AppendAccountSum for type 8 rows: they yield their provision column and
        /// every other row yields 0. A row therefore adds to AgingTotal or to ProvBadDebt, never to
        /// both.
        /// </summary>
        protected override void AppendProvisionSum(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder += "(CASE WHEN ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) +
                " = " + queryBuilder.FormatParam(8, false);
            queryBuilder += " THEN ( ";
            queryBuilder += " COALESCE(" + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + ")";
            queryBuilder += ") ELSE 0 END) AS " + Column(asAttribute);
        }

        /// <summary>
        /// Yields 1 for a row whose type is not 8 and whose balance at QueryDate is nonzero, and
        /// NULL otherwise. A fully settled transaction with cu = 0 is therefore not marked.
        /// </summary>
        protected override void AppendCurrentBalanceCount(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder += "(CASE WHEN ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) +
                " <> " + queryBuilder.FormatParam(8, false);
            queryBuilder += " AND ";
            queryBuilder += "tr.cu <> 0";
            queryBuilder += " THEN 1 ELSE NULL END) AS " + Column(asAttribute);
        }
    }
    
}
