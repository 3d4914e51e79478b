using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatRecipientCollectionCreator : Singleton<ChatRecipientCollectionCreator>, IBOCollectionCreator<ChatRecipientCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public ChatRecipientCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ChatRecipientCollection collection = new ChatRecipientCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
