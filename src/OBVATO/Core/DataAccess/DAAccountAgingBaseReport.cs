/*
 * Builds the SQL behind account aging reports, where each transaction's balance is computed as of
 * a limit date and the balances are summed into age buckets. Each Build* method first splits the
 * caller's criteria with ProcessCriteria. Filters on base tables go into the inner query, which
 * subclasses write through AppendSubQueryTable. Filters on report columns wrap the outer SELECT.
 * The first matter-id criterion is stored in m_MatterIdsCriteria before AppendSubQueryTable runs,
 * because AppendTransactionsWithCurrentBalanceSubQuery reads it to narrow the transaction
 * subquery. The protected Append* helpers emit the per-transaction balance subquery, the
 * matter-type filter and the aggregate columns that subclasses put together.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Translation;
using OBVATO.Core.VirtualTable;
using OBVATO.Utilities;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report query base class; subclasses choose the columns and grouping of the inner table and
    /// reuse the helpers below.
    /// </summary>
    internal abstract class DAAccountAgingBaseReport : DataAccessCollector
    {
        /// <summary>
        /// Prefix handed to the base class and to ConstructMappings for mapping report attributes
        /// to columns.
        /// </summary>
        public const string c_Prefix = "acag";
        /// <summary>
        /// Alias of the derived table built by AppendTransactionsWithCurrentBalanceSubQuery; the
        /// aggregate helpers qualify its columns with it.
        /// </summary>
        public const string c_TransactionsWithCurrentBalance = "tr";
        /// <summary>
        /// Name of the computed current-balance column inside that derived table.
        /// </summary>
        public const string c_CurrentBalance = "cu";
        /// <summary>
        /// SQL alias for the client actor join.
        /// </summary>
        public const string c_ClientActorAlias = "cl";
        public const string c_ERCActorAlias = "erc";
        public const string c_ERDActorAlias = "erd";
        public const string c_ERCEmployeeAlias = "erce";
        public const string c_ERDEmployeeAlias = "erde";
        public const string c_ERCInfobureauAlias = "erdi";
        public const string c_ERDInfobureauAlias = "erdi";
        public const string c_PayerAlias = "payer";
        public const string c_PayerInfobureauAlias = "payeri";

        /// <summary>
        /// First Matter.Id criterion found in the request, or null; it is overwritten by every
        /// Build* call before the subquery is appended.
        /// </summary>
        protected ICriteria m_MatterIdsCriteria;

        /// <summary>
        /// Writes the inner table (with its alias) that the outer SELECT reads from, applying only
        /// the first-level criteria.
        /// </summary>
        protected abstract void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor);

        /// <summary>
        /// IncludeZero defaults to true, so zero-balance transactions are kept unless a caller
        /// turns it off.
        /// </summary>
        public DAAccountAgingBaseReport(DbStorage storage) : base(storage, c_Prefix, typeof(AccountAgingReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(AccountAgingReportAttributes));
            // Fixed list of output attributes that AppendIntervalsSums pairs, by position, with
            // the entries of Intervals.
            IntervalEnumList = BTAccountAging.GetIntervalEnumList();
            IncludeZero = true;
        }

        /// <summary>
        /// Temporary filter to give a day for account aging
        /// </summary>
        public DateTime? LimitDate { get; set; }

        /// <summary>
        /// this filter will let the user decides bounderies for the aging intervals
        /// e.g. [0-15] [16-30] [31-60] [61-90] [120-XXX]
        /// </summary>
        public List<Tuple<int, int>> Intervals { get; set; }

        /// <summary>
        /// Its length caps how many intervals are emitted; Intervals entries past its end are
        /// ignored.
        /// </summary>
        public List<AccountAgingReportAttributes> IntervalEnumList { get; private set; }
        /// <summary>
        /// Exclusive upper bound for dates; if LimitDate is day D, QueryDate is D+1, so anything
        /// dated on D still passes a "&lt; QueryDate" test; with no LimitDate, today is used.
        /// </summary>
        protected DateTime QueryDate => LimitDate.GetValueOrDefault(DateTime.Today).AddDays(1);
        public bool SupplierOnly { get; set; }
        public int CollectionCodeTypeId { get; set; }

        /// <summary>
        /// Splits a criteria tree in two: firstLevel holds criteria for base-table columns and
        /// literals, and secondLevel holds criteria on AccountAgingReportAttributes, which exist
        /// only as computed columns of the inner table.
        /// </summary>
        protected void ProcessCriteria(ICriteria criteria, out ICriteria firstLevel, out ICriteria secondLevel)
        {
            firstLevel = null;
            secondLevel = null;
            if (criteria is Criteria)
            {
                // Each child is split recursively and added to new Criteria nodes under the same
                // combinator (Item2), so the tree's shape is kept; a node whose children produce
                // nothing on one side leaves that side null.
                foreach (var criterion in (criteria as Criteria).GetCriterions())
                {
                    ICriteria first = null, second = null;
                    ProcessCriteria(criterion.Item1, out first, out second);
                    if (first != null)
                    {
                        if (firstLevel == null) firstLevel = new Criteria();
                        (firstLevel as Criteria).Add(first, criterion.Item2);
                    }
                    if (second != null)
                    {
                        if (secondLevel == null) secondLevel = new Criteria();
                        (secondLevel as Criteria).Add(second, criterion.Item2);
                    }
                }
            }
            else if (criteria is Criterion)
            {
                // Literal criteria are always placed in the inner query.
                if ((criteria as Criterion).Operator == Criterion.Operators.Literal)
                {
                    firstLevel = criteria;
                    return;
                }
                // The check is on the exact runtime type of the attribute enum, so only report
                // attributes move to the outer WHERE.
                if ((criteria as Criterion).Attribute.GetType() == typeof(AccountAgingReportAttributes))
                {
                    secondLevel = criteria;
                    return;
                }
                firstLevel = criteria;
            }
        }

        /// <summary>
        /// Depth-first search that returns the first criterion on Matter.Id, or null when none
        /// exists; later matches are ignored.
        /// </summary>
        protected ICriteria GetMatterIdCriteria(ICriteria criteria)
        {
            ICriteria matterIds = null;
            if (criteria is Criteria)
            {
                foreach (var criterion in (criteria as Criteria).GetCriterions())
                {
                    matterIds = GetMatterIdCriteria(criterion.Item1);
                    if (matterIds != null)
                        return matterIds;
                }
            }
            else if (criteria is Criterion)
            {
                var attribute = (criteria as Criterion).Attribute;
                var entity = (criteria as Criterion).Entity;

                if (attribute != null &&
                    entity != null &&
                    IndexedDataEntity.Matter.Equals(entity) &&
                    StandardAttributes.Id.Equals(attribute)
                    )
                    return criteria;
            }
            return matterIds;
        }

        /// <summary>
        /// Wraps the subclass's inner table so the report-level filters can refer to its computed
        /// aggregate columns.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // ProcessCriteria must run before AppendSubQueryTable, which takes firstLevel, and
            // m_MatterIdsCriteria must be set before the transaction subquery reads it.
            ProcessCriteria(criteria, out ICriteria firstLevel, out ICriteria secondLevel);
            m_MatterIdsCriteria = GetMatterIdCriteria(criteria);
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT * FROM ";

            AppendSubQueryTable(query, firstLevel, sortDescriptor);

            // Keeps only rows that have at least one counted balance or a nonzero bad-debt
            // provision.
            query += " WHERE (" + Column(AccountAgingReportAttributes.BalanceCount) + " > 0";
            query += "    OR " + Column(AccountAgingReportAttributes.ProvBadDebt) + " != 0)";
            if (secondLevel != null && !secondLevel.IsEmpty)
            {
                query += " AND ";
                query += secondLevel.ToString(this);
            }
            // Offset and limit are applied after both levels of filtering, so paging counts report
            // rows only.
            AppendOffsetLimit(query, offset, limit, false);
            return query;
        }

        /// <summary>
        /// Same filtering as BuildLoadQuery without sorting or paging, so the count matches the
        /// loaded rows.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            ProcessCriteria(criteria, out ICriteria firstLevel, out ICriteria secondLevel);
            m_MatterIdsCriteria = GetMatterIdCriteria(criteria);
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) ";

            query += " FROM ";

            AppendSubQueryTable(query, firstLevel, null);

            query += " WHERE (" + Column(AccountAgingReportAttributes.BalanceCount) + " > 0";
            query += "    OR " + Column(AccountAgingReportAttributes.ProvBadDebt) + " != 0)";

            if (secondLevel != null && !secondLevel.IsEmpty)
            {
                query += " AND ";
                query += secondLevel.ToString(this);
            }
            return query;
        }

        /// <summary>
        /// Report attributes resolve through this class's column mapping; any other attribute is
        /// qualified with the given alias and entity.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            ProcessCriteria(criteria, out ICriteria firstLevel, out ICriteria secondLevel);
            m_MatterIdsCriteria = GetMatterIdCriteria(criteria);
            QueryBuilder q = Storage.CreateQueryBuilder();
            var column = (idAttributes is AccountAgingReportAttributes) ? Column(idAttributes) : Column(alias, entity, idAttributes);
            q += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + column;

            q += "FROM ";

            AppendSubQueryTable(q, firstLevel, null);

            q += " WHERE (" + Column(AccountAgingReportAttributes.BalanceCount) + " > 0";
            q += "    OR " + Column(AccountAgingReportAttributes.ProvBadDebt) + " != 0)";
            if (secondLevel != null && !secondLevel.IsEmpty)
            {
                q += " AND ";
                q += secondLevel.ToString(this);
            }
            return q;
        }

        /// <summary>
        /// Emits a derived table with one row per sub-ledger transaction dated before QueryDate and
        /// its balance as of that date.
        /// </summary>
        protected virtual void AppendTransactionsWithCurrentBalanceSubQuery(QueryBuilder queryBuilder)
        {
            var queryDate = QueryDate;

            queryBuilder += "(SELECT";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Balance, true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision, true) + ",";

            // The balance is billing minus cashing, plus the applied amounts. An application made
            // to this transaction subtracts its amount, and one whose source is this transaction
            // adds it. For example, with billing 100 and a 30 payment applied to it, the balance
            // is 100 − 0 − 30 = 70.
            queryBuilder += "((COALESCE(" + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Billing, true) + ", 0) - ";
            queryBuilder += "COALESCE(" + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Cashing, true) + ", 0)) + ";
            queryBuilder += "COALESCE(SUM(CASE";
            queryBuilder += "WHEN " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "THEN -" + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.Amount, true);
            queryBuilder += "ELSE " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.Amount, true);
            queryBuilder += "END), 0)) AS " + c_CurrentBalance;
            queryBuilder += "FROM " + TableName(IndexedDataEntity.SubLedgerTransaction);
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetail) + " ON ";
            // Only applications dated before QueryDate and not deleted are counted; the LEFT JOIN
            // keeps transactions that have none, and COALESCE turns their empty sum into 0.
            queryBuilder += Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceTransDate, true) + " < " + queryBuilder.FormatParam(queryDate);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetail, TrackingAttributes.Deleted, true);
            queryBuilder += "AND (" + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            queryBuilder += "OR " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ")";

            // The matter table is joined only when a matter-id criterion exists, so that
            // criterion's column resolves here.
            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON ";
                queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + " =  " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            }
            queryBuilder += "WHERE " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < " + queryBuilder.FormatParam(queryDate);
            if (m_MatterIdsCriteria != null)
            {
                queryBuilder += "AND " + m_MatterIdsCriteria.ToString(this);
            }
            // Grouping by transaction id gives one row per transaction with the applied amounts
            // summed.
            queryBuilder += "GROUP BY " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + ") AS " + c_TransactionsWithCurrentBalance;
        }

        /// <summary>
        /// Filters matters by type. When SupplierOnly is false it drops supplier matters and
        /// deleted matters whose previous type was supplier. When it is true it keeps only those.
        /// </summary>
        protected void AppendDefaultWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "((";
            if (!SupplierOnly) queryBuilder += " NOT ";
            queryBuilder += "(" + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true) + " = " + queryBuilder.FormatParam((int)MatterTypeSystemIds.Supplier) + " OR (";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true) + " = " + queryBuilder.FormatParam((int)MatterTypeSystemIds.Deleted) + " AND ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PreviousTypeSystemId, true) + " = " + queryBuilder.FormatParam((int)MatterTypeSystemIds.Supplier) + ")))";

            // With IncludeZero off, transactions whose current balance is exactly 0 are excluded.
            if (!IncludeZero)
                queryBuilder += "AND " + c_TransactionsWithCurrentBalance + "." + c_CurrentBalance + " <> 0";
            queryBuilder += ")";
        }

        public bool IncludeZero { get; set; }

        protected void AppendIntervalsSums(QueryBuilder queryBuilder)
        {
            // add intervals   
            var queryDate = QueryDate.AddDays(-1);
            // Emits one summed column per interval, separated by commas; no column at all when
            // Intervals is null.
            if (Intervals != null)
            {
                bool first = true;
                for (int i = 0, count = Math.Min(Intervals.Count, IntervalEnumList.Count); i < count; i++)
                {
                    var interval = Intervals[i];
                    if (!first)
                    {
                        queryBuilder += ", ";
                    }
                    else
                        first = false;
                    // Item1 and Item2 are day offsets back from the limit date D. (0,15) gives
                    // dates in D−15 through D. (16,30) gives D−30 through D−16. An Item2 of 0, as
                    // in (120,0), leaves no lower bound, so it covers everything up to D−120.
                    AppendAccountSum(queryBuilder,
                                     (interval.Item2) != 0 ? queryDate.AddDays(-interval.Item2) : (DateTime?)null,
                                     interval.Item1 == 0 ? queryDate : queryDate.AddDays(-interval.Item1),
                                     IntervalEnumList[i]
                                    );
                }
            }
        }

        /// <summary>
        /// Sums current balances of non-provision transactions; end is inclusive by day, because
        /// "&lt; end+1" is used, start is inclusive, and a null bound is left open.
        /// </summary>
        protected virtual void AppendAccountSum(QueryBuilder queryBuilder, DateTime? start, DateTime? end, AccountAgingReportAttributes asAttribute)
        {
            // add Aging  
            queryBuilder += "SUM(CASE WHEN ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " <> " + queryBuilder.FormatParam(((int)SubLedgerTransactionType.Provision));
            if (end != null) queryBuilder += " AND " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " < " + queryBuilder.FormatParam(end.Value.AddDays(1));
            if (start != null) queryBuilder += " AND " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(start.Value);
            queryBuilder += " THEN ( ";
            queryBuilder += c_TransactionsWithCurrentBalance + "." + c_CurrentBalance;
            queryBuilder += ") ELSE 0 END) AS " + Column(asAttribute);
        }

        /// <summary>
        /// Sums the provision amounts of provision-type transactions only.
        /// </summary>
        protected virtual void AppendProvisionSum(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder += "SUM(CASE WHEN ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " = " + queryBuilder.FormatParam(((int)SubLedgerTransactionType.Provision));
            queryBuilder += " THEN ( ";
            queryBuilder += " COALESCE(" + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + ")";
            queryBuilder += ") ELSE 0 END) AS " + Column(asAttribute);
        }

        /// <summary>
        /// Latest date among transactions of the given types, passed as their integer codes; NULL
        /// when none match.
        /// </summary>
        protected void AppendLastTransactionDate(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute, params SubLedgerTransactionType[] types)
        {
            queryBuilder += "MAX(CASE WHEN ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " in " + queryBuilder.FormatParam(types.Select(x => (int)x).ToArray(), true);
            queryBuilder += " THEN ( ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date);
            queryBuilder += ") ELSE NULL END) AS " + Column(asAttribute);
        }

        /// <summary>
        /// Counts non-provision transactions whose current balance is nonzero.
        /// </summary>
        protected virtual void AppendCurrentBalanceCount(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder += "COUNT(CASE WHEN ";
            queryBuilder += Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " <> " + queryBuilder.FormatParam(((int)SubLedgerTransactionType.Provision));
            queryBuilder += " AND ";
            queryBuilder += c_TransactionsWithCurrentBalance + "." + c_CurrentBalance + " <> 0";
            queryBuilder += " THEN 1 ELSE NULL END) AS " + Column(asAttribute);
        }

        /// <summary>
        /// Has no effect here; subclasses may override it to add a column.
        /// </summary>
        protected virtual void AppendHasOpenCollection(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
        }
    }
}
