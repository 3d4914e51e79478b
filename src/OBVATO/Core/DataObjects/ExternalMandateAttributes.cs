/*
 * Attribute keys of an external mandate on a matter, with supplier and representative.
 */
namespace OBVATO.Core.DataObjects;

public enum ExternalMandateAttributes
{
	SupplierId,
	RepresentativeId,
	Description,
	MatterId,
	ReferenceNumber,				//GED
}
