/*
 * Builds a single-row query that sums Amount and Quantity over activity rows. Deleted activities
 * are always excluded, and the caller's criteria narrow the rest.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataTransfer;
using OBVATO.Core.Filter;
using OBVATO.Core.Models;
using OBVATO.Core.Storage;
using OBVATO.Core.SQL;

namespace OBVATO.Core.DataAccess
{
    internal class DASampleAggregate : DataAccessAggregation
    {
        public DASampleAggregate(DbStorage storage)
            : base(storage, "sag", typeof(SampleAggregateAttributes))
        {

        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // SUM skips NULL amounts. With no matching rows both columns come back NULL rather
            // than 0.
            query += query.AggregateFunction(AggregateFunctions.Sum, Column(EventEntity.Activity, ActivityAttributes.Amount), Column(SampleAggregateAttributes.SumAmount));
            query += ",";
            query += query.AggregateFunction(AggregateFunctions.Sum, Column(EventEntity.Activity, ActivityAttributes.Quantity), Column(SampleAggregateAttributes.SumQuantity));
            query += "FROM " + TableName(EventEntity.Activity);
            query += "WHERE ";
            // The deleted test is always the first condition, so the criteria can only be added to
            // it with AND.
            query += "NOT " + Column(EventEntity.Activity, TrackingAttributes.Deleted);

            // The parentheses keep an OR in the criteria from overriding the deleted test.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += "AND ";
                query += "(" + criteria.ToString(this) + ")";
            }

            return query;
        }
    }
}
