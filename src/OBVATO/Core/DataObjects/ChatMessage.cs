/*
 * Stores one chat message: its chat, its author's actor id, and its text. ChatRef is read lazily
 * from ChatId. Recipients is a lazily loaded collection of ChatRecipient rows, linked to this
 * message by their ChatMessageId. ToString gives the message text and never null.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A message of a chat: who wrote it, its text, and the actors it is sent to (Recipients,
    /// each with when it was read).
    /// </summary>
    public class ChatMessage : BusinessObject
    {
        private LazyBusinessObject<Chat> m_ChatRef;
        private LazyBusinessObjectCollection<ChatRecipientCollection> m_Recipients;

        public ChatMessage(Context context = null) : base(context)
        {
        }

        public ChatMessage(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ChatMessage(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // ChatRef follows the ChatId attribute, yet ChatId's setter does not reset it.
            m_ChatRef = new LazyBusinessObject<Chat>(Singleton<ChatCreator>.Instance, this, ChatMessageAttributes.ChatId, false, Context);
            // The recipients are read only on first use, filtered by their ChatMessageId against
            // this message.
            m_Recipients = CreateLazyDependency(Singleton<ChatRecipientCollectionCreator>.Instance, ChatRecipientAttributes.ChatMessageId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAChatMessage(Context.Storage);
        }

        public override string ToString()
        {
            // A message with no content prints as an empty string rather than null.
            return Content ?? string.Empty;
        }

        #region Properties

        public int ChatId
        {
            get { return Attributes[ChatMessageAttributes.ChatId].CastTo<int>(); }
            set { SetAttribute(ChatMessageAttributes.ChatId, value); }
        }

        public Chat ChatRef
        {
            get { return m_ChatRef.Value; }
            set { SetObjectProperty(nameof(ChatRef), m_ChatRef, value); }
        }

        /// <summary>
        /// The actor who wrote the message.
        /// </summary>
        public int FromId
        {
            get { return Attributes[ChatMessageAttributes.FromId].CastTo<int>(); }
            set { SetAttribute(ChatMessageAttributes.FromId, value); }
        }

        public string Content
        {
            get { return Attributes[ChatMessageAttributes.Content] as string; }
            set { SetAttribute(ChatMessageAttributes.Content, value); }
        }

        public ChatRecipientCollection Recipients
        {
            // There is no setter. Recipients are changed through the collection itself.
            get { return m_Recipients.Value; }
        }

        #endregion
    }
}
