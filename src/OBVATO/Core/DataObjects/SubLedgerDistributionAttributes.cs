/*
 * Names sub-ledger distribution attributes: the transaction, the actor, billed hours and amounts,
 * the adjustment and the total.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SubLedgerDistributionAttributes
	{
		TransactionId,
		ActorId,
		BilledHour,
		BilledHourMnt,
		BilledAjustementMnt,
		TotalMnt,
	}
}
