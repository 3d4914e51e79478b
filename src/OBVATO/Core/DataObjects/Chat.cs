using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Utils;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A conversation about a matter (or one of its activities): its subject, who started it,
    /// when it ended, its participants and its messages.
    /// </summary>
    public class Chat : BusinessObject
    {
        private LazyBusinessObjectCollection<ChatParticipantCollection> m_Participants;
        private LazyBusinessObjectCollection<ChatMessageCollection> m_Messages;
        private LazyBusinessObject<Matter> m_MatterRef;

        public Chat(Context context = null) : base(context)
        {
        }

        public Chat(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Chat(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Participants = CreateLazyDependency(Singleton<ChatParticipantCollectionCreator>.Instance, ChatParticipantAttributes.ChatId);
            m_Messages = CreateLazyDependency(Singleton<ChatMessageCollectionCreator>.Instance, ChatMessageAttributes.ChatId);
            m_MatterRef = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, ChatAttributes.MatterId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAChat(Context.Storage);
        }

        /// <summary>
        /// The chat lists read the search index: its entry follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
                SyncIndex();
            return saved;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the chat in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            new IndexSynchro<Chat>(Context, Singleton<ChatCreator>.Instance, Singleton<IndexedChatCreator>.Instance).Sync(this);
        }

        public override string ToString()
        {
            return TitleObject ?? string.Empty;
        }

        /// <summary>
        /// The participants read in bulk (ChatCollection.AssignParticipants) stand for those the
        /// chat would read itself.
        /// </summary>
        internal void AssignParticipants(ChatParticipantCollection participants)
        {
            m_Participants.Value = participants;
            NotifyPropertyChanged(nameof(Participants));
        }

        #region Properties

        public int MatterId
        {
            get { return Attributes[ChatAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(ChatAttributes.MatterId, value); }
        }

        /// <summary>
        /// The matter of the chat, loaded on first use.
        /// </summary>
        public Matter MatterRef
        {
            get { return m_MatterRef.Value; }
            set { SetObjectProperty(nameof(MatterRef), m_MatterRef, value); }
        }

        /// <summary>
        /// The actor who started the chat.
        /// </summary>
        public int StartedById
        {
            get { return Attributes[ChatAttributes.StartedById].CastTo<int>(); }
            set { SetAttribute(ChatAttributes.StartedById, value); }
        }

        public int? ActivityId
        {
            get { return Attributes[ChatAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(ChatAttributes.ActivityId, value); }
        }

        /// <summary>
        /// When the chat was closed (null: open).
        /// </summary>
        public DateTime? End
        {
            get { return Attributes[ChatAttributes.End].CastTo<DateTime?>(); }
            set { SetNullableAttribute(ChatAttributes.End, value); }
        }

        /// <summary>
        /// The subject of the chat.
        /// </summary>
        public string TitleObject
        {
            get { return Attributes[ChatAttributes.TitleObject] as string; }
            set { SetAttribute(ChatAttributes.TitleObject, value); }
        }

        public ChatParticipantCollection Participants
        {
            get { return m_Participants.Value; }
        }

        public ChatMessageCollection Messages
        {
            get { return m_Messages.Value; }
        }

        #endregion
    }
}
