/*
 * Turns an id or an attribute collection into a ConflictActor, and one shared instance serves
 * every ConflictActorCollection.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictActorCreator : Singleton<ConflictActorCreator>, IBusinessObjectCreator<ConflictActor>
    {
        /// <summary>
        /// The ConflictActor read by id; null when it cannot be read.
        /// </summary>
        public ConflictActor Create(int id, Context context)
        {
            ConflictActor item = new ConflictActor(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ConflictActor Create(JCAttributeCollection attributes, Context context)
        {
            // No Load call here: the object takes the given attributes as they are, and the result
            // is never null.
            return new ConflictActor(attributes, context);
        }
    }
}
