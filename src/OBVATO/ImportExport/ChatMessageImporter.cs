/*
 * Copies chat messages into the target context and reattaches each one to its imported chat and
 * sender. It expects ChatMapping to hold the ids filled by ChatImporter. Each saved message's
 * old-to-new id goes into ChatMessageMapping, which ChatRecipientImporter reads.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.ImportExport
{
    public class ChatMessageImporter : BaseImporter<ChatMessage, ChatMessage>
    {
        public ChatMessageImporter(MigrationContext context)
            : base(context, "chat messages", (x) => { var r = new ChatMessageCollection(x); r.SortDescriptor.Add(BusinessEntity.ChatMessage); return r; })
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(ChatMessage chatFrom)
        {
            var importedChat = new ChatMessage(0, Context.ContextTo);
            importedChat.CopyFrom(chatFrom, false);

            importedChat.ChatId = Context.Mappings.ChatMapping.Get(chatFrom.ChatId);
            // A message whose chat or sender maps to 0 is skipped silently with Ok, so messages of
            // filtered-out chats are not imported.
            if (importedChat.ChatId == 0)
            {
                return Status.Ok;
            }

            importedChat.FromId = Context.Mappings.ActorMapping.Get(chatFrom.FromId);
            if (importedChat.FromId == 0)
            {
                return Status.Ok;
            }

            var s = importedChat.Save();

            if (s != Status.Ok)
            {
                Log.Error("Unable to import chat message id {0}", chatFrom.Id);
                return s;
            }

            // Only successfully saved messages get a mapping entry.
            Context.Mappings.ChatMessageMapping.Add(chatFrom.Id, importedChat.Id);

            return s;
        }
    }
}
