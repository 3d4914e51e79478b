/*
 * Columns of an incorporator row: the corporation, the actor and its rank.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IncorporatorAttributes
    {
        CorporateId,
        ActorId,
        Rank
    }
}
