/*
 * Builds the grouped subquery erc_grp for an aging aggregate. Transactions with their current
 * balance are joined to their matter, the matter's ERC actor, that actor's non-deleted employee
 * record and that record's info bureau. The rows are filtered by the default conditions plus any
 * criteria, then summed per ERC actor and info bureau.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    class DAAccountERCAggregate : DAAccountAgingBaseAggregate
    {
        public DAAccountERCAggregate(DbStorage storage) : base(storage) { }

        protected override void AppendFromTable(QueryBuilder queryBuilder, ICriteria criteria)
        {
            queryBuilder += "(SELECT ";

            AppendIntervalsSums(queryBuilder);
            if (Intervals != null && Intervals.Count > 0)
                queryBuilder += ", ";

            AppendAccountSum(queryBuilder: queryBuilder, start: null, end: null, asAttribute: AccountAgingAggregateAttributes.AgingTotal);
            queryBuilder += ", ";

            // COALESCE counts a missing provision as zero. For example, provisions 100, null and
            // 50 sum to 150, and a group holding only nulls gives 0 instead of null.
            queryBuilder += "SUM(COALESCE(" + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + ",0)) AS " + Column(AccountAgingAggregateAttributes.ProvBadDebt);

            queryBuilder += "FROM ";

            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            // The literal alias tr must match the alias that
            // AppendTransactionsWithCurrentBalanceSubQuery gives its subquery.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc ON " + Column("erc", IndexedDataEntity.Actor, StandardAttributes.Id)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);

            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erce ON " + Column("erce", BusinessEntity.Employee, EmployeeAttributes.ActorId)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
            // The deleted check sits in the ON clause. A deleted employee therefore only nulls the
            // erce and erdi columns, and the transaction stays in its group.
            queryBuilder += " AND " + Column("erce", BusinessEntity.Employee, TrackingAttributes.Deleted)
                + " = " + queryBuilder.FormatParam(false);

            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS erdi ON " + Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id)
                + " = " + Column("erce", BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

            queryBuilder += " WHERE ";
            AppendDefaultWhere(queryBuilder);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += "AND ";
                queryBuilder += criteria.ToString(this);
            }

            queryBuilder += " GROUP BY ";
            queryBuilder += Column("erc", IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id);

            queryBuilder += " ) as erc_grp";
        }
    }
}
