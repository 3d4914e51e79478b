using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the actors, searched by the words of their name, address and city.
    /// </summary>
    public class IndexedActorCollection : IndexedObjectCollection<Actor>
    {
        public IndexedActorCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<Actor>> InstanceCreator
        {
            get { return Singleton<IndexedActorCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedActor(Context.Storage);
        }
    }
}
