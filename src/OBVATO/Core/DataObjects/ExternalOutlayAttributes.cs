/*
 * Attribute keys of an outlay received from an external source, valued 0 to 13 in order.
 */
namespace OBVATO.Core.DataObjects;

public enum ExternalOutlayAttributes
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
    Inactive,
	ActorId,
}
