using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Published once the move of an entity between the Assigned and Updating states is committed,
    /// so that the screens showing it can refresh. It carries the entity.
    /// </summary>
    public class EntityStateChangeEvent : BusinessObjectEvent
    {
        public EntityStateChangeEvent(Entity entity)
            : base(entity)
        {
        }
    }
}
