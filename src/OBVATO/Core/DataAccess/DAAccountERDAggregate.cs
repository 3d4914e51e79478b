/*
 * Builds the derived table erd_grp that an aging aggregate reads from. For each pair of
 * responsible actor and info bureau it holds the per-interval sums, the aging total and the summed
 * bad-debt provision. Transactions with a current balance are joined to their matter, the matter's
 * responsible actor (erd), that actor's non-deleted employee row (erde) and the employee's info
 * bureau (erdi). The default conditions come right after WHERE, caller criteria follow with AND,
 * and the grouping closes the subquery.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    internal class DAAccountERDAggregate : DAAccountAgingBaseAggregate
    {
        #region Constructors

        public DAAccountERDAggregate(DbStorage storage)
            : base(storage)
        { }

        #endregion

        protected override void AppendFromTable(QueryBuilder queryBuilder, ICriteria criteria)
        {
            queryBuilder += "(SELECT ";
            AppendIntervalsSums(queryBuilder);
            // The separating comma is written only when Intervals holds at least one entry.
            if (Intervals != null && Intervals.Count > 0)
                queryBuilder += ", ";
            AppendAccountSum(queryBuilder, null, null, AccountAgingAggregateAttributes.AgingTotal);
            // COALESCE makes a null provision count as 0, so a group whose transactions all lack a
            // provision yields 0 rather than NULL.
            queryBuilder += ", SUM(COALESCE(" + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + ",0)) AS " + Column(AccountAgingAggregateAttributes.ProvBadDebt);
            queryBuilder += "FROM ";
            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd ON " + Column("erd", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erde ON " + Column("erde", BusinessEntity.Employee, EmployeeAttributes.ActorId) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
            // Putting the Deleted test in the ON clause keeps the transaction row when the
            // employee is deleted; erde and erdi then come back null.
            queryBuilder += " AND " + Column("erde", BusinessEntity.Employee, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false);
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS erdi ON " + Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column("erde", BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

            queryBuilder += " WHERE ";
            AppendDefaultWhere(queryBuilder);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += "AND ";
                queryBuilder += criteria.ToString(this);
            }

            queryBuilder += " GROUP BY ";
            queryBuilder += Column("erd", IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id);
            queryBuilder += " ) as erd_grp";
        }
    }
}
