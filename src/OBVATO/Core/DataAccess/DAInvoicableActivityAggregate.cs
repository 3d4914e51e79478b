using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The total of the invoicable amounts of the activities that match the criteria: the sum of
    /// the amount DAInvoicableActivityReport gives each activity, with the same fee majoration.
    /// </summary>
    internal class DAInvoicableActivityAggregate : DataAccessAggregation
    {
        public DAInvoicableActivityAggregate(DbStorage storage)
            : base(storage, "iaag", typeof(InvoicableActivityAggregateAttributes))
        {
        }

        /// <summary>
        /// The fee majoration, in percent, that the report applies to the fees.
        /// </summary>
        public decimal FeeMajorationPercentage { get; set; }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            DAInvoicableActivityReport report = new DAInvoicableActivityReport(Storage) { FeeMajorationPercentage = FeeMajorationPercentage };

            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT " + query.AggregateFunction(AggregateFunctions.Sum, "activities." + report.Column(InvoicableActivityReportAttributes.InvoicableAmount), Column(InvoicableActivityAggregateAttributes.SumAmount));
            query += "FROM (" + report.BuildLoadQuery(criteria, null).CommandText + ") AS activities";
            return query;
        }
    }
}
