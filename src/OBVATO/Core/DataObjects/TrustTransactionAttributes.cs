namespace OBVATO.Core.DataObjects
{
	public enum TrustTransactionAttributes
	{
		// mandatory
		MntFee,
		MntSettlement,
		MntBalanceFee,
		MntBalanceSettlement,

		// optional
		MainTransactionId,
		DisponibilityDate,
		WithdrawToSelf,

		// Other names callers give the link to the main (sub-ledger) transaction.
		MainTransaction = MainTransactionId,
		SubLedgerTransactionId = MainTransactionId,
	}
}
