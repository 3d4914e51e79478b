/*
 * Creates ConflictMappedActor objects for ConflictMappedActorCollection through one shared
 * instance, either by id with a Load or from attributes with no read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMappedActorCreator : Singleton<ConflictMappedActorCreator>, IBusinessObjectCreator<ConflictMappedActor>
    {
        /// <summary>
        /// The ConflictMappedActor read by id; null when it cannot be read.
        /// </summary>
        public ConflictMappedActor Create(int id, Context context)
        {
            ConflictMappedActor item = new ConflictMappedActor(id, context);
            // Only Status.Success yields the object, so a caller must handle null for any other
            // status.
            return item.Load() == Status.Success ? item : null;
        }

        public ConflictMappedActor Create(JCAttributeCollection attributes, Context context)
        {
            return new ConflictMappedActor(attributes, context);
        }
    }
}
