using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a chat (table indexed_data.chat, same id as the chat): its
    /// matter, activity, starter, start and end, subject and the actor ids of its participants,
    /// which the chat lists and the document reports read and filter on. SyncFrom copies them from
    /// the chat; the searched texts are the subject and the matter number.
    /// </summary>
    public class IndexedChat : IndexedObject<Chat>
    {
        private const int c_NumberOfPredeterminedColumns = 2;

        public IndexedChat(Context context = null)
            : this(0, context)
        {
        }

        public IndexedChat(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedChat(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedChat(Context.Storage);
        }

        protected override IBusinessObjectCreator<Chat> InstanceCreator
        {
            get { return Singleton<ChatCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the chat and saves it; a deleted chat removes its entry.
        /// The start of the chat is its creation time.
        /// </summary>
        public override void SyncFrom(Chat chat)
        {
            if (chat.IsDeleted)
            {
                if (chat.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = chat.Id;
            MatterId = chat.MatterId;
            StartedById = chat.StartedById;
            ActivityId = chat.ActivityId;
            Start = chat.CreatedOn;
            End = chat.End;
            TitleObject = chat.TitleObject;

            int[] participants = chat.Participants.Where(x => !x.IsDeleted).Select(x => x.ActorId).Distinct().ToArray();
            ParticipantActorIds = participants.Length > 0 ? participants : null;

            AddToSearchParts(TitleObject, true);
            AddToSearchParts(chat.MatterId != 0 ? chat.MatterRef?.Number : null, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public int MatterId
        {
            get { return Attributes[IndexedChatAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(IndexedChatAttributes.MatterId, value); }
        }

        /// <summary>
        /// The actor who started the chat.
        /// </summary>
        public int StartedById
        {
            get { return Attributes[IndexedChatAttributes.StartedById].CastTo<int>(); }
            set { SetAttribute(IndexedChatAttributes.StartedById, value); }
        }

        public int? ActivityId
        {
            get { return Attributes[IndexedChatAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedChatAttributes.ActivityId, value); }
        }

        public DateTime? Start
        {
            get { return Attributes[IndexedChatAttributes.Start].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedChatAttributes.Start, value); }
        }

        public DateTime? End
        {
            get { return Attributes[IndexedChatAttributes.End].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedChatAttributes.End, value); }
        }

        public string TitleObject
        {
            get { return Attributes[IndexedChatAttributes.TitleObject] as string; }
            set { SetAttribute(IndexedChatAttributes.TitleObject, value); }
        }

        public int[] ParticipantActorIds
        {
            get { return Attributes[IndexedChatAttributes.ParticipantActorIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedChatAttributes.ParticipantActorIds, value); }
        }

        #endregion
    }
}
