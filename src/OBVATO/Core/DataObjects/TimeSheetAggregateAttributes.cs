/*
 * Names the time sheet totals: time and amount, then outlay, fee and time, each split into
 * billable and non-billable.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TimeSheetAggregateAttributes
	{
		TotalTime,
		TotalAmount,
		TotalOutlayBillable,
		TotalOutlayNonBillable,
		TotalFeeBillable,
		TotalFeeNonBillable,
		TotalTimeBillable,
		TotalTimeNonBillable
	}
}
