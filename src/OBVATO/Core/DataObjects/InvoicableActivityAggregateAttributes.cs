/*
 * Names the single aggregate over invoicable activities: the summed amount.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoicableActivityAggregateAttributes
  {
    SumAmount
  }
}
