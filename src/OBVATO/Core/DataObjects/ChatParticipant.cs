/*
 * Stores which actor takes part in which chat as two integer attributes, read and written through
 * the business-object base and saved through DAChatParticipant on the context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An actor taking part in a chat.
    /// </summary>
    public class ChatParticipant : BusinessObject
    {
        public ChatParticipant(Context context = null) : base(context)
        {
        }

        public ChatParticipant(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ChatParticipant(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAChatParticipant(Context.Storage);
        }

        #region Properties

        /// <summary>
        /// CastTo converts the stored attribute value. ChatParticipantCollection sets this id from
        /// its Chat parent.
        /// </summary>
        public int ChatId
        {
            get { return Attributes[ChatParticipantAttributes.ChatId].CastTo<int>(); }
            set { SetAttribute(ChatParticipantAttributes.ChatId, value); }
        }

        /// <summary>
        /// Holds only the id of the actor. No lazy reference to the actor object is kept, so
        /// callers must read the actor themselves.
        /// </summary>
        public int ActorId
        {
            get { return Attributes[ChatParticipantAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(ChatParticipantAttributes.ActorId, value); }
        }

        #endregion
    }
}
