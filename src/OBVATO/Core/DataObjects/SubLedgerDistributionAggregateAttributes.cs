/*
 * Names the one aggregate over sub-ledger distributions.
 */
namespace OBVATO.Core.DataObjects
{
	public enum SubLedgerDistributionAggregateAttributes
	{
		// SUM(BilledHour)
		SumBilledHour,
	}
}
