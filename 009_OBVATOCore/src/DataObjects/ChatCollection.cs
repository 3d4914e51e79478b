using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatCollection : BusinessObjectCollection<Chat>
    {
        public ChatCollection(Context context = null) : base(context)
        {
        }

        public ChatCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Chat> InstanceCreator
        {
            get { return Singleton<ChatCreator>.Instance; }
        }

        protected override void InitializeInstance(Chat instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAChat(Context.Storage);
        }
    }
}
