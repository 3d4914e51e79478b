/*
 * Narrows the invoiced-activity detail report, built with false passed to the base, to rows whose
 * activity-time record is either absent or present and not flagged deleted.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    class DAInvoicedActivityTecReport : DAInvoicedActivityDetailReport
    {
        public DAInvoicedActivityTecReport(DbStorage storage) : base(storage, false)
        {

        }

        /// <summary>
        /// The outer parentheses wrap the whole test, so surrounding AND/OR terms cannot split the
        /// two alternatives.
        /// </summary>
        internal override void AppendDefaultWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "(";
            queryBuilder += "((";
            queryBuilder += this.Column(EventEntity.ActivityTime, StandardAttributes.Id) + " IS NOT NULL AND NOT ";
            queryBuilder += this.Column(EventEntity.ActivityTime, TrackingAttributes.Deleted);
            queryBuilder += ") OR ";
            queryBuilder += this.Column(EventEntity.ActivityTime, StandardAttributes.Id) + " IS NULL";
            queryBuilder += ")";
            queryBuilder += ")";
        }
    }
}
