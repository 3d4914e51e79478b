/*
 * Copies chats from the source context into the target context and rewrites each chat's matter,
 * starter and activity ids through the shared migration mappings. Initialize limits the source
 * rows to the selected matters when any are given. Import then builds one new chat per source row
 * and skips it when the matter or starter has no mapped id. It saves the chat and records the
 * old-to-new chat id in ChatMapping, which the message and participant importers read.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    public class ChatImporter : BaseImporter<Chat, Chat>
    {
        public ChatImporter(MigrationContext context)
            : base(context, "chats", (x) => { var r = new ChatCollection(x); r.SortDescriptor.Add(BusinessEntity.Chat); return r; })
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Initialize()
        {
            // With MatterIds {3, 7} the filter becomes MatterId In (3, 7); a null or empty array
            // leaves Criteria unset and no matter filter is added.
            if (this.Context.MatterIds != null && this.Context.MatterIds.Length > 0)
            {
                Criteria = new Criteria();
                this.Criteria.CastTo<Criteria>().Add(new Criterion(BusinessEntity.Chat, ChatAttributes.MatterId, this.Context.MatterIds, Criterion.Operators.In), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
            }

            return base.Initialize();
        }

        protected override Status Import(Chat chatFrom)
        {
            var importedChat = new Chat(0, Context.ContextTo);
            importedChat.CopyFrom(chatFrom, false);

            importedChat.MatterId = Context.Mappings.MatterMapping.Get(chatFrom.MatterId);
            // A mapped matter id of 0 means the chat's matter has no target counterpart, so the
            // chat is dropped without saving or logging and still reports Ok.
            if (importedChat.MatterId == 0)
            {
                return Status.Ok;
            }

            importedChat.StartedById = Context.Mappings.ActorMapping.Get(chatFrom.StartedById);
            if (importedChat.StartedById == 0)
            {
                return Status.Ok;
            }

            // The activity link is optional: it is remapped only when set and non-zero, and a 0
            // from the mapping does not drop the chat.
            if ((chatFrom.ActivityId ?? 0) != 0)
            {
                importedChat.ActivityId = Context.Mappings.ActivityMapping.Get(chatFrom.ActivityId.Value);
            }

            var s = importedChat.Save();

            if (s != Status.Ok)
            {
                Log.Error("Unable to import chat id {0} from matter number {1}", chatFrom.Id, chatFrom.MatterRef.Number);
                return s;
            }

            // Recorded only after a successful save, so importedChat.Id is the new target id.
            Context.Mappings.ChatMapping.Add(chatFrom.Id, importedChat.Id);

            return s;
        }
    }
}
