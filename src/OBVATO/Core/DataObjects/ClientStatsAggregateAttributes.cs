/*
 * Attribute keys of one grouped row of client statistics, with its counts and fee.
 */
namespace OBVATO.Core.DataObjects;

public enum ClientStatsAggregateAttributes
{
	GroupId,
	GroupName,
	NbrClient,
	NbrMatter,
	Fee,
}
