using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The totals of the work in progress (the indexed activities) that match a criteria:
    /// planned and entered hours, fees, quantities and outlays. A total over no activity is 0.
    /// </summary>
    public class TECAggregate : AggregateObject
    {
        public TECAggregate(Context context)
            : base(context)
        {
        }

        protected override DataAccessAggregation GetDAInstance()
        {
            return new DATECAggregate(Context.Storage);
        }

        public decimal SumPlanifiedTime => Attributes[TECAggregateAttributes.SumPlanifiedTime].CastTo<decimal>();
        public decimal SumRealTime => Attributes[TECAggregateAttributes.SumRealTime].CastTo<decimal>();
        public decimal SumHonoraires => Attributes[TECAggregateAttributes.SumHonoraires].CastTo<decimal>();
        public decimal SumQuantity => Attributes[TECAggregateAttributes.SumQuantity].CastTo<decimal>();
        public decimal SumDebours => Attributes[TECAggregateAttributes.SumDebours].CastTo<decimal>();
    }
}
