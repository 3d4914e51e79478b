using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the actors: read by id (the id of the actor), or
    /// around attributes already read.
    /// </summary>
    public class IndexedActorCreator : Singleton<IndexedActorCreator>, IBusinessObjectCreator<IndexedObject<Actor>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedActor Create(int id, Context context)
        {
            IndexedActor result = new IndexedActor(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedActor Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedActor(attributes, context);
        }

        IndexedObject<Actor> IBusinessObjectCreator<IndexedObject<Actor>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<Actor> IBusinessObjectCreator<IndexedObject<Actor>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
