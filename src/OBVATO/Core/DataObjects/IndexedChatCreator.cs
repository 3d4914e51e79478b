using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the chats: read by id (the id of the chat), or around
    /// attributes already read.
    /// </summary>
    public class IndexedChatCreator : Singleton<IndexedChatCreator>, IBusinessObjectCreator<IndexedObject<Chat>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedChat Create(int id, Context context)
        {
            IndexedChat result = new IndexedChat(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedChat Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedChat(attributes, context);
        }

        IndexedObject<Chat> IBusinessObjectCreator<IndexedObject<Chat>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<Chat> IBusinessObjectCreator<IndexedObject<Chat>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
