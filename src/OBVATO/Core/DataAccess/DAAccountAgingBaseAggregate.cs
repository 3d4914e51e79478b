/*
 * Builds the SQL that totals account aging balances. An inner sub-query computes each sub-ledger
 * transaction's current balance as of a cutoff day, and per-interval CASE sums bucket those
 * balances by transaction date. The load query then re-sums the interval, total and provision
 * columns over the source that a derived class appends in AppendFromTable. ProcessCriteria splits
 * incoming criteria: those on report attributes are renamed to aggregate columns and become the
 * outer WHERE, and all others go to AppendFromTable. LimitDate, Intervals and SupplierOnly are
 * read while the query is built, so they must be set before loading.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;

namespace OBVATO.Core.DataAccess
{
    abstract class DAAccountAgingBaseAggregate : DataAccessAggregation
    {
        // The aliases of the sub-query of AppendTransactionsWithCurrentBalanceSubQuery and of the
        // client actor, as DAAccountAgingBaseReport names them.
        public const string c_TransactionsWithCurrentBalance = "tr";
        public const string c_ClientActorAlias = "cl";

        public DAAccountAgingBaseAggregate(DbStorage storage)
           : base(storage, c_Prefix, typeof(AccountAgingAggregateAttributes))
        {
            // Fixed at construction; its length caps how many entries of Intervals are used, and
            // its order gives each interval its column.
            IntervalEnumList = BTAccountAging.GetIntervalAggregateEnumList();
        }

        /// <summary>
        /// The cutoff day; null means today.
        /// </summary>
        public DateTime? LimitDate { get; set; }
        /// <summary>
        /// Each tuple is (near, far) in days back from the cutoff day: near 0 ends the bucket on
        /// the cutoff day itself, far 0 leaves it without an older bound.
        /// </summary>
        public List<System.Tuple<int, int>> Intervals { get; set; }
        public List<AccountAgingAggregateAttributes> IntervalEnumList { get; private set; }
        /// <summary>
        /// Exclusive upper bound: the cutoff day plus one, so a "&lt; QueryDate" test keeps every
        /// transaction dated on the cutoff day whatever its time.
        /// </summary>
        protected DateTime QueryDate { get { return LimitDate.GetValueOrDefault(DateTime.Today).AddDays(1); } }
        public bool SupplierOnly { get; set; }

        protected override DataObjects.QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            ICriteria firstLevel, secondLevel;
            // firstLevel goes to the FROM source, while secondLevel filters the outer aggregate by
            // aggregate column names.
            ProcessCriteria(criteria, out firstLevel, out secondLevel);

            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";

            AppendIntervalGroupSums(queryBuilder);

            // Mirrors the loop bound of AppendIntervalGroupSums, so a comma is written only after
            // at least one interval column; with Intervals null or empty the select starts
            // directly with the AgingTotal sum.
            if (Intervals != null && Math.Min(Intervals.Count, IntervalEnumList.Count) > 0)
            {
                queryBuilder += ", ";
            }
            queryBuilder += "SUM(" + Column(AccountAgingAggregateAttributes.AgingTotal) + ") AS " + Column(AccountAgingAggregateAttributes.AgingTotal);

            queryBuilder += ", ";
            // COALESCE inside the SUM makes a set of rows whose provisions are all null total 0
            // instead of null.
            queryBuilder += "SUM(COALESCE(" + Column(AccountAgingAggregateAttributes.ProvBadDebt) + ",0)) AS " + Column(AccountAgingAggregateAttributes.ProvBadDebt);

            queryBuilder += "FROM ";
            AppendFromTable(queryBuilder, firstLevel);
            // secondLevel is null when no criterion referred to a report attribute.
            if (secondLevel != null && !secondLevel.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += secondLevel.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Must supply a source exposing columns named for each used interval attribute, AgingTotal
        /// and ProvBadDebt, because the outer SELECT re-sums them; the criteria passed in may be
        /// null.
        /// </summary>
        protected abstract void AppendFromTable(QueryBuilder queryBuilder, ICriteria criteria);

        protected virtual void AppendTransactionsWithCurrentBalanceSubQuery(QueryBuilder queryBuilder)
        {
            // The same exclusive bound limits both the transactions and the applied details, so
            // nothing after the cutoff day affects the balance.
            DateTime date = QueryDate;

            queryBuilder += "(SELECT";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, fullName: true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, fullName: true) + ",";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision, fullName: true) + ",";
            // cu is billing minus cashing plus applications: e.g. billing 100, cashing 0 and a 30
            // detail applied to this transaction give 70, while a 30 detail whose source is this
            // transaction gives 130.
            queryBuilder += "((COALESCE(" + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Billing, fullName: true) + ", 0) - ";
            queryBuilder += "COALESCE(" + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Cashing, fullName: true) + ", 0)) + ";
            queryBuilder += "COALESCE(SUM(CASE";
            queryBuilder += "WHEN " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, fullName: true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, fullName: true);
            queryBuilder += "THEN -" + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.Amount, fullName: true);
            queryBuilder += "ELSE " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.Amount, fullName: true);
            queryBuilder += "END), 0)) AS cu";
            queryBuilder += "FROM " + TableName(IndexedDataEntity.SubLedgerTransaction);
            // LEFT JOIN keeps transactions with no applications; their SUM is null and the
            // COALESCE above turns it into 0. Only non-deleted details whose source transaction
            // date is before the bound join.
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.AppliedDetail) + " ON ";
            queryBuilder += Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceTransDate, fullName: true) + " < " + queryBuilder.FormatParam(date, false);
            queryBuilder += "AND NOT " + Column(LedgerEntity.AppliedDetail, TrackingAttributes.Deleted, fullName: true);
            queryBuilder += "AND (" + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, fullName: true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, fullName: true);
            queryBuilder += "OR " + Column(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, fullName: true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, fullName: true) + ")";
            queryBuilder += "WHERE " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, fullName: true) + " < " + queryBuilder.FormatParam(date, false);
            // Grouping by transaction id yields one row per transaction; the alias must stay "tr"
            // because AppendDefaultWhere and AppendAccountSum refer to tr.cu and tr.provision.
            queryBuilder += "GROUP BY " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, fullName: true) + ") AS tr";
        }

        protected void AppendDefaultWhere(QueryBuilder queryBuilder)
        {
            // Keeps transactions with an open balance or a provision.
            queryBuilder += "( (tr.cu <> 0 OR";
            queryBuilder += " tr.provision <> 0 ) AND";
            // SupplierOnly only chooses whether matching matters are kept or excluded; a match is
            // type 14, or type 24 whose previous type was 14.
            if (!SupplierOnly)
            {
                queryBuilder += " NOT ";
            }
            queryBuilder += "(" + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, fullName: true) + " = " + queryBuilder.FormatParam(14, false) + " OR (";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, fullName: true) + " = " + queryBuilder.FormatParam(24, false) + " AND ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PreviousTypeSystemId, fullName: true) + " = " + queryBuilder.FormatParam(14, false) + ")))";
        }

        protected void AppendIntervalsSums(QueryBuilder queryBuilder)
        {
            // Takes back QueryDate's extra day, giving the cutoff day itself.
            DateTime date = QueryDate.AddDays(-1);

            if (Intervals != null)
            {
                bool first = true;
                // Intervals beyond the attribute list are ignored, matching the outer sums in
                // AppendIntervalGroupSums.
                int intervalCount = Math.Min(Intervals.Count, IntervalEnumList.Count);
                for (int i = 0; i < intervalCount; ++i)
                {
                    Tuple<int, int> interval = Intervals[i];

                    if (!first)
                    {
                        queryBuilder += ", ";
                    }
                    else
                    {
                        first = false;
                    }

                    // With cutoff day D, (31, 60) sums transactions dated D-60 through D-31; (0,
                    // 30) sums D-30 through D; (90, 0) sums everything dated on or before D-90.
                    // Here end is never null.
                    AppendAccountSum(queryBuilder, interval.Item2 != 0 ? date.AddDays(-interval.Item2) : new DateTime?(), interval.Item1 == 0 ? date : date.AddDays(-interval.Item1), IntervalEnumList[i]);
                }
            }
        }

        protected void AppendAccountSum(QueryBuilder queryBuilder, DateTime? start, DateTime? end, AccountAgingAggregateAttributes asAttribute)
        {
            queryBuilder += "SUM( ";

            // With both bounds null no CASE is written and the column is a plain SUM(tr.cu).
            if (start != null || end != null)
            {
                queryBuilder += "CASE WHEN ";

                if (end != null)
                {
                    // Adding a day to the exclusive bound makes the end day itself inclusive.
                    queryBuilder += Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " < " + queryBuilder.FormatParam(end.Value.AddDays(1), false);
                }

                if (start != null && end != null)
                {
                    queryBuilder += " AND ";
                }

                if (start != null)
                {
                    // The start bound is inclusive as given, with no day shift.
                    queryBuilder += Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(start.Value, false);
                }

                queryBuilder += " THEN ( ";
            }

            queryBuilder += "tr.cu";

            if (start != null || end != null)
            {
                queryBuilder += ") ELSE 0 END";
            }

            queryBuilder += ") AS " + Column(asAttribute);
        }

        /// <summary>
        /// Recursively splits criteria: inner nodes rebuild two parallel Criteria trees from their
        /// children's parts, and a leaf lands in exactly one of them. Input that is neither
        /// Criteria nor Criterion, including null, yields null for both.
        /// </summary>
        protected void ProcessCriteria(ICriteria criteria, out ICriteria firstLevel, out ICriteria secondLevel)
        {
            firstLevel = null;
            secondLevel = null;

            Criteria nodeCriteria = criteria as Criteria;

            if (nodeCriteria != null)
            {
                // Each child's logical operator is carried into whichever new tree receives its
                // part; a child giving nothing is skipped.
                foreach (Tuple<ICriteria, Criteria.LogicalOperartors> item in nodeCriteria.GetCriterions())
                {
                    ICriteria resultFirstLevel = null;
                    ICriteria resultSecondLevel = null;

                    ProcessCriteria(item.Item1, out resultFirstLevel, out resultSecondLevel);

                    if (resultFirstLevel != null)
                    {
                        if (firstLevel == null)
                        {
                            firstLevel = new Criteria();
                        }

                        (firstLevel as Criteria).Add(resultFirstLevel, item.Item2);
                    }

                    if (resultSecondLevel != null)
                    {
                        if (secondLevel == null)
                        {
                            secondLevel = new Criteria();
                        }

                        (secondLevel as Criteria).Add(resultSecondLevel, item.Item2);
                    }
                }
            }
            else
            {
                Criterion criterion = criteria as Criterion;

                if (criterion != null)
                {
                    // A literal has no attribute to inspect, so it goes to the FROM source.
                    if (criterion.Operator == Criterion.Operators.Literal)
                    {
                        firstLevel = criteria;
                    }
                    else
                    {
                        Enum attribute = (criterion as Criterion).Attribute;

                        if (attribute.GetType() == typeof(AccountAgingReportAttributes))
                        {
                            // The caller's criterion is changed in place, so the same object
                            // afterwards refers to the aggregate attribute.
                            criterion.Attribute = ReportToAggregateAttribute((AccountAgingReportAttributes)attribute);
                            secondLevel = criteria;
                        }
                        else
                        {
                            firstLevel = criteria;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps report columns to aggregate columns of the same name; any value not listed maps to
        /// AgingTotal.
        /// </summary>
        private AccountAgingAggregateAttributes ReportToAggregateAttribute(AccountAgingReportAttributes attribute)
        {
            switch (attribute)
            {
                case AccountAgingReportAttributes.Aging_0:
                    return AccountAgingAggregateAttributes.Aging_0;
                case AccountAgingReportAttributes.Aging_1:
                    return AccountAgingAggregateAttributes.Aging_1;
                case AccountAgingReportAttributes.Aging_2:
                    return AccountAgingAggregateAttributes.Aging_2;
                case AccountAgingReportAttributes.Aging_3:
                    return AccountAgingAggregateAttributes.Aging_3;
                case AccountAgingReportAttributes.Aging_4:
                    return AccountAgingAggregateAttributes.Aging_4;
                case AccountAgingReportAttributes.Aging_5:
                    return AccountAgingAggregateAttributes.Aging_5;
                case AccountAgingReportAttributes.Aging_6:
                    return AccountAgingAggregateAttributes.Aging_6;
                case AccountAgingReportAttributes.Aging_7:
                    return AccountAgingAggregateAttributes.Aging_7;
                case AccountAgingReportAttributes.Aging_8:
                    return AccountAgingAggregateAttributes.Aging_8;
                case AccountAgingReportAttributes.Aging_9:
                    return AccountAgingAggregateAttributes.Aging_9;
                case AccountAgingReportAttributes.ProvBadDebt:
                    return AccountAgingAggregateAttributes.ProvBadDebt;
                default:
                    return AccountAgingAggregateAttributes.AgingTotal;
            }
        }

        /// <summary>
        /// Re-sums, under the same names, the interval columns that the FROM source must provide,
        /// one per used interval in IntervalEnumList order.
        /// </summary>
        private void AppendIntervalGroupSums(QueryBuilder queryBuilder)
        {
            if (Intervals != null)
            {
                bool first = true;
                int intervalCount = Math.Min(Intervals.Count, IntervalEnumList.Count);
                for (int i = 0; i < intervalCount; ++i)
                {
                    AccountAgingAggregateAttributes attribute = IntervalEnumList[i];

                    if (!first)
                    {
                        queryBuilder += ", ";
                    }
                    else
                    {
                        first = false;
                    }

                    queryBuilder += "SUM(" + Column(attribute) + ") AS " + Column(attribute);
                }
            }
        }

        /// <summary>
        /// Prefix passed to the base constructor.
        /// </summary>
        public const string c_Prefix = "acaga";
    }
}
