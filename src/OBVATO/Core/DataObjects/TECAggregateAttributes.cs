/*
 * Names the TEC aggregate sums; the explicit int base changes nothing, because int is already the
 * default.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TECAggregateAttributes : int
	{
		SumPlanifiedTime,
		SumRealTime,
		SumHonoraires, // SumUnitPrice
		SumQuantity,
		SumDebours, // SumOutlay
	}
}
