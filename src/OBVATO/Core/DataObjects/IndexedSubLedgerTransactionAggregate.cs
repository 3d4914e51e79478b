using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The totals of the indexed sub-ledger transactions that match a criteria (the footers of
    /// the transaction lists, the receivable of matters): billed, cashed, balance, provision and
    /// trust amounts, each summed over the transactions of its kinds. A total over no
    /// transaction is null.
    /// </summary>
    public class IndexedSubLedgerTransactionAggregate : AggregateObject
    {
        public IndexedSubLedgerTransactionAggregate(Context context)
            : base(context)
        {
        }

        public IndexedSubLedgerTransactionAggregate(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        protected override DataAccessAggregation GetDAInstance()
        {
            return new DAIndexedSubLedgerTransactionAggregate(Context.Storage);
        }

        public decimal? SumBillable => Attributes[IndexedSubLedgerTransactionAggregateAttributes.SumBillable].CastTo<decimal?>();
        public decimal? SumCashing => Attributes[IndexedSubLedgerTransactionAggregateAttributes.SumCashing].CastTo<decimal?>();
        public decimal? SumBalance => Attributes[IndexedSubLedgerTransactionAggregateAttributes.SumBalance].CastTo<decimal?>();
        public decimal? SumProvision => Attributes[IndexedSubLedgerTransactionAggregateAttributes.SumProvision].CastTo<decimal?>();
        public decimal? SumThrustDeposit => Attributes[IndexedSubLedgerTransactionAggregateAttributes.SumThrustDeposit].CastTo<decimal?>();
        public decimal? SumThrustWithdrawal => Attributes[IndexedSubLedgerTransactionAggregateAttributes.SumThrustWithdrawal].CastTo<decimal?>();
        public decimal? SumThrustBalance => Attributes[IndexedSubLedgerTransactionAggregateAttributes.SumThrustBalance].CastTo<decimal?>();
    }
}
