/*
 * Copies document records from the source to the destination, limited by status and optionally by
 * the migration's matter list. `Import` reattaches each document to the destination id of its
 * owner, choosing the chat message, activity or matter mapping from the owner's class id. It also
 * remaps the folder through `FolderMapping`, which `JaltetroFolderImporter` fills. Documents whose
 * owner has no mapping are skipped with OK, and saved ones are recorded in `JaltetroDocMapping`.
 */
using System.Collections.Generic;

using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    /*
     * This imports only the JaltetroDoc objects.
     */

    /// <summary>
    /// Import class to import documents.
    /// </summary>
    public class JaltetroDocImporter : BaseImporter<JaltetroDoc, JaltetroDoc>
    {
        /// <summary>
        /// Constructor of <see cref="JaltetroDocImporter"/>
        /// </summary>
        /// <param name="context">The context of the migration</param>
        public JaltetroDocImporter(MigrationContext context)
            : base(context, "JaltetroDoc", x =>
            {
                var collection = new JaltetroDocCollection(x);
                collection.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                return collection;
            }, null)
        {
        }

        /// <summary>
        /// Return TRUE if the validation of this element to migrate is OK otherwise FALSE
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        protected override Status Initialize()
        {
            // `Criteria` is always replaced. The status list is "TOBEUPLOADED" plus one more
            // value: for a web source it becomes {"TOBEUPLOADED", "WEB"}, and otherwise
            // {"TOBEUPLOADED", "PHYSICAL"}.
            Criteria = new Criteria();
            var statuses = new List<string>(new string[] { "TOBEUPLOADED" });
            if (Context.IsSourceWeb)
            {
                statuses.Add("WEB");
            }
            else
            {
                statuses.Add("PHYSICAL");
            }
            Criteria.CastTo<Criteria>().Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.Status, statuses.ToArray(), Criterion.Operators.In));

            // With a matter list, a group matching matter-derived class ids and the listed matter
            // ids is joined with And. A `NotIn` on matter class ids is then joined with Or, so a
            // document attached to a non-matter object can pass without matching `MatterIds`.
            if (Context.MatterIds?.Length > 0)
            {
                var critMatter = new Criteria();
                critMatter.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, OBVATO.Classes.ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.In));
                critMatter.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, Context.MatterIds, Criterion.Operators.In), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

                Criteria.CastTo<Criteria>().Add(critMatter, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
                Criteria.CastTo<Criteria>().Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, OBVATO.Classes.ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.NotIn), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
            }

            return base.Initialize();
        }

        /// <param name="from">Object to migrate</param>
        protected override Status Import(JaltetroDoc from)
        {
            // Documents with no owner class or no owner id are skipped with OK.
            if (from.ObjectClassId == 0 || from.ObjectId == 0)
            {
                return Status.OK;
            }

            JaltetroDoc to = new JaltetroDoc(Context.ContextTo);
            // `ObjectId` and `JaltetroPathId` are kept out of the copy, and `ObjectId` is
            // reassigned from a mapping below.
            to.CopyFrom(from, false, JaltetroDocAttributes.ObjectId, JaltetroDocAttributes.JaltetroPathId);

            // Example: a chat-message document with `ObjectId` 42 takes
            // `ChatMessageMapping.Get(42)`. Any class other than chat message or activity falls
            // through to `MatterMapping`.
            if (from.ObjectClassId == OBVATO.Classes.ClassIds.Get(typeof(ChatMessage)))
            {
                to.ObjectId = Context.Mappings.ChatMessageMapping.Get(from.ObjectId);
            }
            else if (from.ObjectClassId == OBVATO.Classes.ClassIds.Get(typeof(Activity)))
            {
                to.ObjectId = Context.Mappings.ActivityMapping.Get(from.ObjectId);
            }
            else //All documents associated with matter and foreign matters
            {
                to.ObjectId = Context.Mappings.MatterMapping.Get(from.ObjectId);
            }

            //The object is not yet migrated.
            if (to.ObjectId == 0)
            {
                return Status.OK;
            }

            //Folder is not nessecary migrated
            if (from.FolderId != null)
            {
                // `FolderMapping` is filled by `JaltetroFolderImporter.Import`, so a folder that
                // was not imported resolves to whatever that mapping returns for an unknown id.
                to.FolderId = Context.Mappings.FolderMapping.Get(from.FolderId.Value);
            }

            MigrationUtils.TransfertClassificationItemLink(to, from.Classifications, Context);

            var status = to.Save();
            if (status != Status.OK)
            {
                Log.Error("JaltetroDoc id {0} cannot be imported!", from.Id);
                return status;
            }

            // The mapping is added only after a successful save, keyed by source id.
            Context.Mappings.JaltetroDocMapping.Add(from.Id, to.Id);

            return status;
        }
    }
}
