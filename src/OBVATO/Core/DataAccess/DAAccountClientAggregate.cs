/*
 * Builds one aggregate derived table, aliased client_grp, holding interval sums, the total
 * provision and the total aging balance for each client, or for each supplier when SupplierOnly is
 * set. Transactions come from the current-balance subquery and are joined to their matter, to the
 * matter's client actor and then to the client or supplier record. They are filtered by matter
 * type and by the caller's criteria, and grouped by actor id and client or supplier id.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    class DAAccountClientAggregate : DAAccountAgingBaseAggregate
    {
        public DAAccountClientAggregate(DbStorage storage) : base(storage)
        {

        }
        protected override void AppendFromTable(QueryBuilder queryBuilder, ICriteria criteria)
        {
            queryBuilder += "(SELECT ";
            AppendIntervalsSums(queryBuilder);
            // The comma is added only when intervals exist, since AppendIntervalsSums emits
            // nothing for a null list.
            if (Intervals != null && Intervals.Count > 0)
                queryBuilder += ", ";
            // Provision is summed across every transaction, whatever its type, with nulls taken as
            // 0.
            queryBuilder += "SUM(COALESCE(" + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + ",0))";
            queryBuilder += " AS " + Column(AccountAgingAggregateAttributes.ProvBadDebt);
            queryBuilder += ", ";
            // Both bounds are null, so this total covers every non-provision balance before the
            // limit date.
            AppendAccountSum(queryBuilder, null, null, AccountAgingAggregateAttributes.AgingTotal);
            queryBuilder += "FROM ";
            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ClientActorAlias + " ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);

            // The actor is matched to a supplier row or a client row depending on SupplierOnly,
            // which must agree with the matter-type filter in AppendDefaultWhere.
            if (SupplierOnly)
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Supplier) + " ON " + Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }
            else
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }

            queryBuilder += " WHERE ";

            AppendDefaultWhere(queryBuilder);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += "AND ";
                queryBuilder += criteria.ToString(this);
            }

            // Grouping by the actor id together with the client or supplier id gives one row per
            // client or supplier.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            if (SupplierOnly)
            {
                queryBuilder += Column(IndexedDataEntity.Supplier, StandardAttributes.Id, true);
            }
            else
            {
                queryBuilder += Column(IndexedDataEntity.Client, StandardAttributes.Id, true);
            }
            queryBuilder += " ) as client_grp";
        }
    }
}
