/*
 * Numbers the pending access attributes: the login name and the target entity id.
 */
namespace OBVATO.Core.DataObjects
{
    public enum PendingAccessAttributes
    {
        LoginName = 0,
        EntityId = 1
    }
}
