/*
 * Copies document folders that belong to matters, along with folders that have no owning object,
 * into the destination. Folders are read flat, with null-parent folders first, then by ascending
 * parent id and id. `Import` remaps each folder's owner through `MatterMapping` and its parent
 * through `FolderMapping`. This importer fills `FolderMapping` itself, and `JaltetroDocImporter`
 * also reads it.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    internal class JaltetroFolderImporter : BaseImporter<JaltetroFolder, JaltetroFolder>
    {
        public JaltetroFolderImporter(MigrationContext context)
            : base(context, "JaltetroFolder", x =>
            {
                var collection = new JaltetroFolderCollection(x);
                // `NullsFirst` places root folders, whose `ParentId` is null, ahead of the rest,
                // so their `FolderMapping` entries exist before any folder that names them as
                // parent.
                collection.SortDescriptor.Add(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, SortOrder.Ascending, SortNullOptions.NullsFirst);
                collection.SortDescriptor.Add(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                collection.LoadFlat = true;
                return collection;
            }, null)
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Initialize()
        {
            // With a matter list, the filter keeps folders whose owner is a listed matter, or
            // whose class id and object id are both null. Without a list, `Criteria` is left
            // unchanged.
            if (Context.MatterIds?.Length > 0)
            {
                var critMatter = new Criteria();
                critMatter.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, OBVATO.Classes.ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.In));
                critMatter.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, Context.MatterIds, Criterion.Operators.In), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

                var critFolder = new Criteria();
                critFolder.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, null, Criterion.Operators.IsNull));
                critFolder.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

                Criteria = new Criteria();
                Criteria.CastTo<Criteria>().Add(critMatter, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
                Criteria.CastTo<Criteria>().Add(critFolder, OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
            }

            return base.Initialize();
        }

        protected override Status Import(JaltetroFolder from)
        {
            // A folder owned by a non-matter class is skipped, while a class id of 0 passes this
            // check.
            if (from.ObjectClassId != 0 && !OBVATO.Core.BusinessTools.BTMatter.IsMatterClassId(from.ObjectClassId))
            {
                return Status.OK;
            }

            JaltetroFolder to = new JaltetroFolder(Context.ContextTo);
            to.CopyFrom(from, false, JaltetroFolderAttributes.ObjectId);

            // `ObjectId` is excluded from the copy and is mapped only when the source has one.
            // Whatever it holds afterwards, a value of 0 skips the folder below.
            if (from.ObjectId != 0)
            {
                to.ObjectId = Context.Mappings.MatterMapping.Get(from.ObjectId);
            }

            if (to.ObjectId == 0)
            {
                return Status.OK;
            }

            // A parent that was not imported yields the mapping's value for an unknown id.
            if (from.ParentId != null)
            {
                to.ParentId = Context.Mappings.FolderMapping.Get(from.ParentId.Value);
            }

            var status = to.Save();
            if (status != Status.OK)
            {
                Log.Error("JaltetroFolder id {0} cannot be imported!", from.Id);
                return status;
            }

            // Recorded after the save, so child folders and documents processed later can resolve
            // this folder's destination id.
            Context.Mappings.FolderMapping.Add(from.Id, to.Id);

            return status;
        }
    }
}
