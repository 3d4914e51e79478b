/*
 * Builds a one-row SQL query that totals client-transaction fees, normal plus judicial, across
 * matters. BuildLoadQuery writes the SUM, places the join chain from BuildVirtualTableQuery after
 * FROM, and then adds the caller's criteria as a WHERE clause. Dates must be set before the query
 * is built, because BuildVirtualTableQuery reads it to limit which sub-ledger transactions are
 * joined.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataAccess
{
    internal class DAClientStatsAggregator : DataAccessAggregation
    {
        public DAClientStatsAggregator(DbStorage storage) : base(storage, "clstpmat", typeof(ClientStatsAggregatorAttributes))
        {
        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            // Each fee column is COALESCEd to 0 before the addition, so a row whose judicial fee
            // is NULL still adds its normal fee: 120 and NULL give 120, not NULL.
            queryBuilder += "SUM(COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFee) + ",0) + COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFeeJudicial) + ",0)) AS " + Column(ClientStatsAggregatorAttributes.FeeTotal);
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();            
            AppendWhereCriteria(queryBuilder, criteria);
            return queryBuilder;
        }

        public string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += TableName(IndexedDataEntity.Matter);
            // This is an inner join, so a matter with no matching info bureau row is left out of
            // the total.
            queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS clientactor ON " + Column("clientactor", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId) + " = " + Column("clientactor", IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS ercactor ON " + Column("ercactor", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erdactor ON " + Column("erdactor", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);
            // The type and date tests sit in the ON clause, not in WHERE. Provisions, refunds and
            // out-of-range transactions are therefore just not joined, and the matter row itself
            // stays.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AND " +
                Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " != " + ((int)SubLedgerTransactionType.Provision).ToString() + " AND " +
                Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " != " + ((int)SubLedgerTransactionType.Refund).ToString();
            if (Dates != null)
            {
                if (Dates.Start != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                // Adding one day and comparing with < makes End cover its whole day. An End on the
                // last day of a month becomes < the first of the next month, so transactions at
                // any time on that last day still count.
                if (Dates.End != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
            }
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.ClientTransaction) + " ON " + Column(LedgerEntity.ClientTransaction, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id);            
            // Trailing semicolons are stripped so the text can sit after FROM inside the outer
            // query.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            // Null or empty criteria add no WHERE. Otherwise the rendered criteria are wrapped in
            // parentheses as a single condition.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
        }
        public DateRange Dates { get; set; }
        public ICriteria RestrictionCriteria { get; set; }
    }
}
