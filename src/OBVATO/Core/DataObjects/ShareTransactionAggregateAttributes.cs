/*
 * Names the share transaction aggregates. For example, transactions debiting 10 shares at 2.50 and
 * 4 shares at 1.00 give SumAmountPerAction 29, TotalAction 2 and SumAction 14.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ShareTransactionAggregateAttributes
	{
		SumAmountPerAction,//SUM(shareTransaction.ConsiderationPerShare * shareTransaction.DebitedQuantity)
		TotalAction,//COUNT(*)
		SumAction//SUM(shareTransaction.DebitedQuantity)
	}
}
