/*
 * Attribute key of the fee total over client statistics; its one member is 0.
 */
namespace OBVATO.Core.DataObjects;

public enum ClientStatsAggregatorAttributes
{
	FeeTotal,
}
