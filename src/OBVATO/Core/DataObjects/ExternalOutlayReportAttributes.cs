/*
 * Attribute keys of an external outlay report row; the first twelve share name and value with the
 * outlay's own keys, while ActorId and Inactive do not.
 */
namespace OBVATO.Core.DataObjects;

public enum ExternalOutlayReportAttributes
{
    ActivityId,
    MatterNumber,
    ExternalId,
    ActivityCode,
    ActivityDescription,
    OccurredOn,
    Quantity,
    Price,
    Amount,
    Note,
    Source,
    MatterId,
	ExistingMatterNumber,
    HasExistingMatter,
    ActorName,
	ActorId,
	Inactive,
}
