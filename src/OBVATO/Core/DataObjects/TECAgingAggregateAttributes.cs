/*
 * Names ten aging buckets, Aging_0 to Aging_9, followed by the aging, fee and outlay totals.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TECAgingAggregateAttributes
	{
		Aging_0,
		Aging_1,
		Aging_2,
		Aging_3,
		Aging_4,
		Aging_5,
		Aging_6,
		Aging_7,
		Aging_8,
		Aging_9,
		AgingTotal,
		FeeTotal,
		OutlayTotal,
	}
}
