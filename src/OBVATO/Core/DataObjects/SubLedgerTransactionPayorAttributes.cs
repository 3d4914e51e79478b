/*
 * Names a payor of a sub-ledger transaction: the transaction, the actor and the amount.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SubLedgerTransactionPayorAttributes
	{
		TransactionId,
		ActorId,
		Amount,
	}
}
