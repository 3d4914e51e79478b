/*
 * Stores an Inactive flag for one user and one chat, as integer and boolean attributes kept by the
 * business-object base and saved through DAChatUserSetting on the context's storage.
 * ChatUserSettingCollection fills ChatId from its Chat parent.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The setting of a chat for a user: whether the chat is inactive (hidden) for that user.
    /// </summary>
    public class ChatUserSetting : BusinessObject
    {
        public ChatUserSetting(Context context = null) : base(context)
        {
        }

        public ChatUserSetting(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ChatUserSetting(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAChatUserSetting(Context.Storage);
        }

        #region Properties

        public int ChatId
        {
            get { return Attributes[ChatUserSettingAttributes.ChatId].CastTo<int>(); }
            set { SetAttribute(ChatUserSettingAttributes.ChatId, value); }
        }

        /// <summary>
        /// UserId and ChatId are plain ids; no lazy reference resolves either one to an object.
        /// </summary>
        public int UserId
        {
            get { return Attributes[ChatUserSettingAttributes.UserId].CastTo<int>(); }
            set { SetAttribute(ChatUserSettingAttributes.UserId, value); }
        }

        /// <summary>
        /// True marks the chat inactive for UserId. The flag is stored as a plain boolean
        /// attribute.
        /// </summary>
        public bool Inactive
        {
            get { return Attributes[ChatUserSettingAttributes.Inactive].CastTo<bool>(); }
            set { SetAttribute(ChatUserSettingAttributes.Inactive, value); }
        }

        #endregion
    }
}
