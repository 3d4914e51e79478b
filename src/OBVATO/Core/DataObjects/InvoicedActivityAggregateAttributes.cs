/*
 * Names the sums aggregated over invoiced activities: quantity, outlay, fees and times.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoicedActivityAggregateAttributes
  {
    SumQuantity,
    SumOutlay,
    SumFeeBillableHourly,
    SumFeeBillableFixed,
    SumTimeBillable,
    SumTimeNonBillable,
    SumTimePB
  }
}
