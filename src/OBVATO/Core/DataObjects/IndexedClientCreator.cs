using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the clients: read by id (the id of the client), or
    /// around attributes already read.
    /// </summary>
    public class IndexedClientCreator : Singleton<IndexedClientCreator>, IBusinessObjectCreator<IndexedObject<ClientBO>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedClient Create(int id, Context context)
        {
            IndexedClient result = new IndexedClient(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedClient Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedClient(attributes, context);
        }

        IndexedObject<ClientBO> IBusinessObjectCreator<IndexedObject<ClientBO>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<ClientBO> IBusinessObjectCreator<IndexedObject<ClientBO>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
