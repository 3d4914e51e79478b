using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatMessageCollectionCreator : Singleton<ChatMessageCollectionCreator>, IBOCollectionCreator<ChatMessageCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public ChatMessageCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ChatMessageCollection collection = new ChatMessageCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
