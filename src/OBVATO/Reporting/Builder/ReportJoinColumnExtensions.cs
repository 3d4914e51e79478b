using OBVATO.Core.Filter;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Conditions on the joined columns of a report (MatterJoin, IndexedActivityJoin, ...).
    /// </summary>
    public static class ReportJoinColumnExtensions
    {
        /// <summary>
        /// Adds "column op value" on the column's own table, joined with And unless another
        /// operator is given.
        /// </summary>
        public static Criteria Add(this Criteria criteria, ReportJoinColumn column, object value, Criterion.Operators op,
            Criteria.LogicalOperartors logicalOperator = Criteria.LogicalOperartors.And)
        {
            return criteria.Add(new Criterion(column.Entity, column.Attribute, value, op), logicalOperator);
        }
    }
}
