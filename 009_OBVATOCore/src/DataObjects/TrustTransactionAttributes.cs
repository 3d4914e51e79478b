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
		WithdrawToSelf		
	}
}
