/*
 * Builds a query that sums the Size column of indexed documents into one TotalFileSize value.
 * There is no deleted filter, so the caller's criteria alone decide which rows count.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataTransfer;
using OBVATO.Core.Filter;
using OBVATO.Core.Models;
using OBVATO.Core.Storage;
using OBVATO.Core.SQL;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedJaltetroDocAggregate : DataAccessAggregation
    {
        public DAIndexedJaltetroDocAggregate(DbStorage storage)
            : base(storage, "igdag", typeof(IndexedJaltetroDocAggregateAttributes))
        {

        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            query += query.AggregateFunction(AggregateFunctions.Sum, Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Size), Column(IndexedJaltetroDocAggregateAttributes.TotalFileSize));
            query += " FROM " + TableName(IndexedJaltetroEntity.Doc);

            // With null or empty criteria there is no WHERE clause, and every row's Size is added.
            // An empty table yields NULL rather than 0.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }
    }
}
