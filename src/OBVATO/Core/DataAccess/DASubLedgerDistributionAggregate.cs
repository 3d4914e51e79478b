using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The billed hours of the sub-ledger distributions (not deleted) of the transactions that
    /// match the criteria; the criteria name the indexed sub-ledger transactions, joined on the
    /// transaction id.
    /// </summary>
    internal class DASubLedgerDistributionAggregate : DataAccessAggregation
    {
        public DASubLedgerDistributionAggregate(DbStorage storage)
            : base(storage, "sldag", typeof(SubLedgerDistributionAggregateAttributes))
        {
        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT " + query.AggregateFunction(AggregateFunctions.Sum, Column(LedgerEntity.SubLedgerDistribution, SubLedgerDistributionAttributes.BilledHour), Column(SubLedgerDistributionAggregateAttributes.SumBilledHour));
            query += "FROM " + TableName(LedgerEntity.SubLedgerDistribution);
            query += "JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(LedgerEntity.SubLedgerDistribution, SubLedgerDistributionAttributes.TransactionId);
            query += "WHERE NOT " + Column(LedgerEntity.SubLedgerDistribution, TrackingAttributes.Deleted);

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND (" + criteria.ToString(this) + ")";
            }

            return query;
        }
    }
}
