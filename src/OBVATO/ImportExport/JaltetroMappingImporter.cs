/*
 * Records no objects in the destination. For each source mapping row that belongs to a migrated
 * matter, it adds the row's `Path` to a set kept per destination matter id in
 * `Context.Mappings.MatterIdToPathMappingMapper`. With a matter list, `Initialize` restricts the
 * rows to matter-class owners among the listed ids.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.ImportExport
{
    internal class JaltetroMappingImporter : BaseImporter<JaltetroMapping, JaltetroMapping>
    {
        public JaltetroMappingImporter(MigrationContext context)
            : base(context, "JaltetroMapping", x =>
            {
                var collection = new JaltetroMappingCollection(x);
                collection.SortDescriptor.Add(JaltetroEntity.JaltetroMapping, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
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
            if (Context.MatterIds?.Length > 0)
            {
                var critMapping = new Criteria();
                critMapping.Add(new Criterion(JaltetroEntity.JaltetroMapping, JaltetroMappingAttributes.ObjectClassId, OBVATO.Classes.ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.In));
                critMapping.Add(new Criterion(JaltetroEntity.JaltetroMapping, JaltetroMappingAttributes.ObjectId, Context.MatterIds, Criterion.Operators.In), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

                Criteria = critMapping;
            }

            return base.Initialize();
        }

        protected override Status Import(JaltetroMapping from)
        {
            // Rows owned by anything other than a matter class are ignored with OK.
            if (!OBVATO.Core.BusinessTools.BTMatter.IsMatterClassId(from.ObjectClassId))
            {
                return Status.OK;
            }

            var matterId = Context.Mappings.MatterMapping.Get(from.ObjectId);
            //On ignore le mapping des matters déjà supprimé, question de performance
            if (matterId == 0)
            {
                return Status.OK;
            }

            // The set is created on first use for each matter. Because it is a `HashSet`, two
            // source rows with the same path for matter 12 leave a single entry.
            var dicPath = Context.Mappings.MatterIdToPathMappingMapper.Get(matterId);
            if (dicPath == null)
            {
                dicPath = new System.Collections.Generic.HashSet<string>();
                Context.Mappings.MatterIdToPathMappingMapper.Add(matterId, dicPath);
            }

            dicPath.Add(from.Path);

            // Every path row returns OK, so no row can fail the import.
            return Status.OK;
        }
    }
}
