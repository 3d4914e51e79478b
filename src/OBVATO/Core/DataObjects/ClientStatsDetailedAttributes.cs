/*
 * Attribute keys of a detailed client statistics row, grouped as client, matter, then totals;
 * numbering runs on across the blank lines, so MatterId is 10.
 */
namespace OBVATO.Core.DataObjects;

public enum ClientStatsDetailedAttributes
{
	ClientId,
	ClientName,
	ClientNumber,
	ClientStart,
	ClientClassificationItemIds,
	ClientClassificationDefIds,
	ERCId,
	ERCName,
	ERDId,
	ERDName,

	MatterId,
	MatterNumber,
	MatterDescription,
	MatterStart,
	MatterEnd,
	MatterClassificationItemIds,
	MatterClassificationDefIds,
	InfoBureauId,
	InfoBureauIdentifiant,

	NbrMatter,
	NbrClient,
	Fee,
}
