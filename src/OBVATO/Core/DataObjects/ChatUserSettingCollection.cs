/*
 * Lists per-user chat settings, building them through the ChatUserSettingCreator singleton and
 * reaching storage through DAChatUserSetting. Under a Chat parent, each new setting gets that
 * chat's id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatUserSettingCollection : BusinessObjectCollection<ChatUserSetting>
    {
        public ChatUserSettingCollection(Context context = null) : base(context)
        {
        }

        public ChatUserSettingCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ChatUserSetting> InstanceCreator
        {
            get { return Singleton<ChatUserSettingCreator>.Instance; }
        }

        protected override void InitializeInstance(ChatUserSetting instance)
        {
            // Only a Chat parent supplies the id. UserId is never set here, so the caller must set
            // it.
            if (Parent is Chat)
                instance.ChatId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAChatUserSetting(Context.Storage);
        }
    }
}
