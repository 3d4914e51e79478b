/*
 * Copies chat recipients into the target context. Each recipient is linked to its imported message
 * through ChatMessageMapping, filled by ChatMessageImporter, and to its actor through
 * ActorMapping. Recipients with either id unmapped are skipped.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.ImportExport
{
    public class ChatRecipientImporter : BaseImporter<ChatRecipient, ChatRecipient>
    {
        public ChatRecipientImporter(MigrationContext context)
            : base(context, "chat recipients", (x) => { var r = new ChatRecipientCollection(x); r.SortDescriptor.Add(BusinessEntity.ChatRecipient); return r; })
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(ChatRecipient chatFrom)
        {
            var importedChat = new ChatRecipient(0, Context.ContextTo);
            importedChat.CopyFrom(chatFrom, false);

            importedChat.ChatMessageId = Context.Mappings.ChatMessageMapping.Get(chatFrom.ChatMessageId);
            // A 0 here means the message was skipped or never imported, so the recipient is
            // dropped with Ok rather than saved pointing at no message.
            if (importedChat.ChatMessageId == 0)
            {
                return Status.Ok;
            }

            importedChat.ToId = Context.Mappings.ActorMapping.Get(chatFrom.ToId);
            if (importedChat.ToId == 0)
            {
                return Status.Ok;
            }

            // A save failure is logged and its status returned; no mapping is kept for recipients.
            var s = importedChat.Save();

            if (s != Status.Ok)
            {
                Log.Error("Unable to import chat recipient id {0}", chatFrom.Id);
                return s;
            }

            return s;
        }
    }
}
