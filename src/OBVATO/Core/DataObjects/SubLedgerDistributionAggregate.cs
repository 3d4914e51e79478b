using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The totals of the distribution lines (the shares of the lawyers) of the invoices that
    /// match a criteria: the hours billed. A total over no line is 0.
    /// </summary>
    public class SubLedgerDistributionAggregate : AggregateObject
    {
        public SubLedgerDistributionAggregate(Context context)
            : base(context)
        {
        }

        protected override DataAccessAggregation GetDAInstance()
        {
            return new DASubLedgerDistributionAggregate(Context.Storage);
        }

        public decimal SumBilledHour => Attributes[SubLedgerDistributionAggregateAttributes.SumBilledHour].CastTo<decimal>();
    }
}
