/*
 * Copies chat participants into the target context, remapping each row's chat through ChatMapping
 * and its actor through ActorMapping. Rows with either id unmapped are skipped. No mapping is
 * recorded for participants. After the rows are processed, Terminate runs a single chat indexing
 * pass over the target context before the base teardown.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.ImportExport
{
    public class ChatParticipantImporter : BaseImporter<ChatParticipant, ChatParticipant>
    {
        public ChatParticipantImporter(MigrationContext context)
            : base(context, "chat participants", (x) => { var r = new ChatParticipantCollection(x); r.SortDescriptor.Add(BusinessEntity.ChatParticipant); return r; })
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(ChatParticipant chatFrom)
        {
            var importedChat = new ChatParticipant(0, Context.ContextTo);
            importedChat.CopyFrom(chatFrom, false);

            importedChat.ChatId = Context.Mappings.ChatMapping.Get(chatFrom.ChatId);
            // As with messages, a 0 chat id means the chat was not imported, and the participant
            // is skipped with Ok and no log entry.
            if (importedChat.ChatId == 0)
            {
                return Status.Ok;
            }

            importedChat.ActorId = Context.Mappings.ActorMapping.Get(chatFrom.ActorId);
            if (importedChat.ActorId == 0)
            {
                return Status.Ok;
            }

            // A failed save is logged with the source id and its status returned; nothing else
            // depends on participant ids, so no mapping is added.
            var s = importedChat.Save();

            if (s != Status.Ok)
            {
                Log.Error("Unable to import chat participant id {0}", chatFrom.Id);
                return s;
            }

            return s;
        }

        protected override void Terminate()
        {
            // We add the index to the chats and messages
            Context.ContextTo.Storage.Transaction(() => { return BTChat.FixIndexedChats(Context.ContextTo, null); }, rethrow: true);

            // Continue
            base.Terminate();
        }
    }
}
