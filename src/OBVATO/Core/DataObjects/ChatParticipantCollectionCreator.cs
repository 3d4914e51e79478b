using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatParticipantCollectionCreator : Singleton<ChatParticipantCollectionCreator>, IBOCollectionCreator<ChatParticipantCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public ChatParticipantCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ChatParticipantCollection collection = new ChatParticipantCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
