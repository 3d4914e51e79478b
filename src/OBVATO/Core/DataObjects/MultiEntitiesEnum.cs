/*
 * Numbers the object types named first in criteria and sorts, such as MultiEntitiesEnum.Host in
 * the BTHost filters.
 */
namespace OBVATO.Core.DataObjects
{
    public enum MultiEntitiesEnum
    {
        Entity = 0,
        Host = 1,
        PendingAccess = 2,
        AppEnvironment = 3,
        ScheduledUpdate = 4,
        Edition = 5,
        Infra = 6,
        ApiKey = 7,
        EntityTemplate = 8
    }
}
