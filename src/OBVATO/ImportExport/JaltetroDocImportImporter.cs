/*
 * Copies JaltetroImport rows into the target context and remaps three references. The object id
 * goes through the matter mapping and the document id through the shared JaltetroDocMapping. The
 * parent id goes through a mapping local to this importer. Unlike the chat importers, an unmapped
 * reference does not skip the row; the row is saved with whatever id the lookup returned.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    class JaltetroDocImportImporter : BaseImporter<JaltetroImport, JaltetroImport>
    {
        /// <summary>
        /// Holds old-to-new ids of rows saved by this importer instance only, so a parent must be
        /// imported earlier in the same run for its children's ParentId lookups to find it.
        /// </summary>
        MigrationMapping<int, int> JaltetroImportMapping = new MigrationMapping<int, int>();

        public JaltetroDocImportImporter(MigrationContext context)
            : base(context, "JaltetroImport", (x) => { var r = new JaltetroImportCollection(x); r.SortDescriptor.Add(MappingEntity.JaltetroImport); return r; })
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Initialize()
        {
            return base.Initialize();
        }

        protected override Status Import(JaltetroImport from)
        {
            var imported = new JaltetroImport(Context.ContextTo);
            // The three id attributes are passed to CopyFrom and then set below only when the
            // source has a value, so a null ParentId or JaltetroDocId, or an ObjectId of 0, is not
            // remapped.
            imported.CopyFrom(from, false, JaltetroImportAttributes.ObjectId, HierarchicalAttributes.ParentId, JaltetroImportAttributes.JaltetroDocId);
            if (from.ObjectId != 0)
            {
                imported.ObjectId = Context.Mappings.MatterMapping.Get(from.ObjectId);
            }

            if (from.ParentId != null)
            {
                imported.ParentId = JaltetroImportMapping.Get(from.ParentId.Value);
            }

            if (from.JaltetroDocId != null)
            {
                imported.JaltetroDocId = Context.Mappings.JaltetroDocMapping.Get(from.JaltetroDocId.Value);
            }

            var s = imported.Save();
            if (s != Status.Ok)
            {
                Log.Error("JaltetroImport id {0} cannot be imported!", from.Id);
                return s;
            }

            // Added after a successful save so later child rows can resolve this row as their
            // parent.
            JaltetroImportMapping.Add(from.Id, imported.Id);

            return s;
        }
    }
}
