/*
 * Turns an id or a ready attribute collection into a ConflictMatterActor, and the one shared
 * instance serves ConflictMatterActorCollection.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMatterActorCreator : Singleton<ConflictMatterActorCreator>, IBusinessObjectCreator<ConflictMatterActor>
    {
        /// <summary>
        /// The ConflictMatterActor read by id; null when it cannot be read.
        /// </summary>
        public ConflictMatterActor Create(int id, Context context)
        {
            ConflictMatterActor item = new ConflictMatterActor(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// No Load here, so the returned object is never null and holds just the given attributes.
        /// </summary>
        public ConflictMatterActor Create(JCAttributeCollection attributes, Context context)
        {
            return new ConflictMatterActor(attributes, context);
        }
    }
}
