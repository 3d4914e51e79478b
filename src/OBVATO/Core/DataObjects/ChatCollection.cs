/*
 * Holds Chat objects and can read the participants of many chats in one query. LoadParticipants
 * collects the ids of the saved chats and reads every matching ChatParticipant with one In
 * criterion. AssignParticipants then splits that result by ChatId and hands each chat a ready,
 * already loaded participant collection. Called in that order, the two methods avoid one read per
 * chat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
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

        /// <summary>
        /// Reads at once the participants of the saved chats of the collection.
        /// </summary>
        public ChatParticipantCollection LoadParticipants()
        {
            ChatParticipantCollection participants = new ChatParticipantCollection(Context);
            // New chats are skipped, as they have nothing stored yet, and Distinct removes
            // repeated ids. For example, chats with ids 4, 4, 9 and one new chat give [4, 9].
            int[] ids = this.Where(x => !x.IsNew).Select(x => x.Id).Distinct().ToArray();
            // When there is no saved chat, no query is run and an empty collection is returned.
            if (ids.Length > 0)
                participants.Load(new Criterion(BusinessEntity.ChatParticipant, ChatParticipantAttributes.ChatId, ids, Criterion.Operators.In));
            return participants;
        }

        /// <summary>
        /// Gives each chat its participants out of those read in bulk (LoadParticipants), in place
        /// of those it would read itself.
        /// </summary>
        public void AssignParticipants(IEnumerable<ChatParticipant> participants)
        {
            // The input is copied to a list once, so it is not enumerated again for every chat.
            List<ChatParticipant> list = participants.ToList();
            foreach (Chat chat in this)
            {
                // The chat is the parent, linked by ChatId, with its tracker assigned.
                ChatParticipantCollection chatParticipants = new ChatParticipantCollection(chat, ChatParticipantAttributes.ChatId, true, Context);
                // Tracking is stopped while the participants that were already read are added, so
                // the adds are not recorded as changes. It is started again afterwards.
                chatParticipants.Tracker.Stop();
                foreach (ChatParticipant participant in list.Where(x => x.ChatId == chat.Id))
                    chatParticipants.Add(participant);
                // Marked as loaded so the collection does not read its participants again from
                // storage.
                chatParticipants.NeedsToBeLoaded = false;
                chatParticipants.Tracker.Start();
                chat.AssignParticipants(chatParticipants);
            }
        }
    }
}
