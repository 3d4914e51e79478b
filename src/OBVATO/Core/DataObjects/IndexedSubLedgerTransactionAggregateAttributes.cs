/*
 * Names the sums aggregated over sub-ledger transactions, one for each summed amount.
 */
namespace OBVATO.Core.DataObjects
{
  public enum IndexedSubLedgerTransactionAggregateAttributes
  {
    SumBillable,
    SumCashing,
    SumBalance,
    SumProvision,
    SumThrustDeposit,
    SumThrustWithdrawal,
    SumThrustBalance
  }
}
