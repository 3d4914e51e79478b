/*
 * Names the share category id and its SumAmountPerAction aggregate.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ShareCategoryAggregateAttributes
	{
		ShareCategoryId,
		SumAmountPerAction,
	}
}
