/*
 * Columns of the index of outlays that come from an external source, each with its activity,
 * matter, quantity, price, amount, note and actor.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedExternalOutlayAttributes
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
        Inactive,       // Sortie parmi les outlays
        ActorId
    }
}
