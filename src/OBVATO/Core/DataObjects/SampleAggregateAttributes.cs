/*
 * Names two aggregate results: a summed amount and a summed quantity.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SampleAggregateAttributes
	{
	  SumAmount,
	  SumQuantity,
	}
}
