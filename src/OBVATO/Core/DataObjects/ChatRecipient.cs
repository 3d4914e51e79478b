/*
 * Records, for each message and each addressed actor, when the message was read and whether the
 * actor was notified, and keeps a lazy reference to the message itself. The ChatMessageId
 * attribute feeds both the integer property and the lazy ChatMessageRef, which is resolved through
 * the ChatMessageCreator singleton. A ReadOn left null is what
 * ChatRecipientCollection.LoadUnreadChatRecipients selects.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An actor a chat message is sent to: when the actor read it and whether the actor was told of it.
    /// </summary>
    public class ChatRecipient : BusinessObject
    {
        /// <summary>
        /// Lazy holder of the message named by the ChatMessageId attribute, built in Initialize.
        /// </summary>
        private LazyBusinessObject<ChatMessage> m_ChatMessageRef;

        public ChatRecipient(Context context = null) : base(context)
        {
        }

        public ChatRecipient(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ChatRecipient(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            // The base is set up first, and the lazy reference is built only afterwards; none of
            // the constructors sets it.
            base.Initialize();
            m_ChatMessageRef = new LazyBusinessObject<ChatMessage>(Singleton<ChatMessageCreator>.Instance, this, ChatRecipientAttributes.ChatMessageId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAChatRecipient(Context.Storage);
        }

        #region Properties

        public int ChatMessageId
        {
            get { return Attributes[ChatRecipientAttributes.ChatMessageId].CastTo<int>(); }
            set { SetAttribute(ChatRecipientAttributes.ChatMessageId, value); }
        }

        /// <summary>
        /// The actor the message is sent to.
        /// </summary>
        public int ToId
        {
            get { return Attributes[ChatRecipientAttributes.ToId].CastTo<int>(); }
            set { SetAttribute(ChatRecipientAttributes.ToId, value); }
        }

        /// <summary>
        /// When the message was read (null: unread).
        /// </summary>
        public DateTime? ReadOn
        {
            get { return Attributes[ChatRecipientAttributes.ReadOn].CastTo<DateTime?>(); }
            // A null value is stored as such, which marks the message as unread and makes it match
            // the IsNull criterion of LoadUnreadChatRecipients.
            set { SetNullableAttribute(ChatRecipientAttributes.ReadOn, value); }
        }

        public bool IsNotified
        {
            get { return Attributes[ChatRecipientAttributes.IsNotified].CastTo<bool>(); }
            set { SetAttribute(ChatRecipientAttributes.IsNotified, value); }
        }

        public ChatMessage ChatMessageRef
        {
            get { return m_ChatMessageRef.Value; }
            // Assigning goes through SetObjectProperty with the lazy holder instead of writing the
            // id directly.
            set { SetObjectProperty(nameof(ChatMessageRef), m_ChatMessageRef, value); }
        }

        #endregion
    }
}
