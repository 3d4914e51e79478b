using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Read-only totals over the share transactions matching a criteria (DAShareTransactionAggregate):
    /// the consideration per share credited less that debited, and the total consideration.
    /// </summary>
    public class ShareTransactionAggregate : AggregateObject
    {
        public ShareTransactionAggregate(Context context) : base(context) { }

        /// <summary>
        /// Null when no transaction matches.
        /// </summary>
        public decimal? SumAmountPerAction => Attributes[ShareTransactionAggregateAttributes.SumAmountPerAction].CastTo<decimal?>();
        public decimal? SumAction => Attributes[ShareTransactionAggregateAttributes.SumAction].CastTo<decimal?>();

        protected override DataAccessAggregation GetDAInstance()
        {
            return new DAShareTransactionAggregate(Context.Storage);
        }
    }
}
