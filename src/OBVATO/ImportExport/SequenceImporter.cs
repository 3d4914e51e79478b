/*
 * Copies numbering sequences so that imported records can keep their source numbers. The import
 * runs only when UseSourceNumbers is set. Before the base import walks the sequences by ascending
 * ID, sequence definitions are matched by name between the source and destination. Each sequence
 * is then saved under the mapped definition with a prefixed discriminator.
 */
using OBVATO.Core.DataObjects;
using System.Linq;

namespace OBVATO.ImportExport
{
    class SequenceImporter : BaseImporter<Sequence, Sequence>
    {
        public SequenceImporter(MigrationContext context)
            : base(context, "sequences", x =>
            {
                var collection = new SequenceCollection(x);
                collection.SortDescriptor.Add(BaseEntity.Sequence, StandardAttributes.ID, SortOrder.Ascending);
                return collection;
            }, null, false)
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status DoImport()
        {
            // Without source numbers the destination's own sequences stay untouched, and the step
            // succeeds with nothing imported.
            if (!Context.UseSourceNumbers)
                return Status.ok;

            // The definition mapping has to exist before base.DoImport, because Import skips any
            // sequence whose definition maps to 0.
            SetSequenceDefMappings();
            return base.DoImport();
        }

        protected override Status Import(Sequence from)
        {
            Sequence to = new Sequence(Context.ContextTo);
            to.CopyFrom(from, false, SequenceAttributes.Discriminator, SequenceAttributes.DefinitionId);
            // A sequence with a blank discriminator is skipped and still counts as success.
            if (string.IsNullOrWhiteSpace(from.Discriminator))
                return Status.ok;

            var id = Context.Mappings.SequenceDefMapping.Get(from.DefinitionId);
            if (id == 0)
                return Status.ok;

            to.DefinitionId = id;
            // For example, prefix "A" and discriminator "X" give "AX", which keeps imported
            // counters apart from the destination's own.
            to.Discriminator = Context.NumberPrefix + from.Discriminator;

            var status = to.Save();
            if (status != Status.ok)
            {
                Log.Error("Sequence id {0} cannot be imported!", from.Id);
                return status;
            }

            return status;
        }

        private void SetSequenceDefMappings()
        {
            var fromSequenceDefs = new SequenceDefCollection(Context.ContextFrom);
            var status = fromSequenceDefs.Load();
            // If either load fails, no definitions are mapped, so every later sequence is skipped
            // as unmapped without any error being logged.
            if (status != Status.ok)
                return;

            var toSequenceDefs = new SequenceDefCollection(Context.ContextTo);
            status = toSequenceDefs.Load();
            if (status != Status.ok)
                return;

            foreach (var fromSequenceDef in fromSequenceDefs)
            {
                // Names are compared exactly and case-sensitively. Where several destination
                // definitions share a name, the first one wins, and unmatched source definitions
                // are left unmapped.
                var toSequenceDef = toSequenceDefs.FirstOrDefault(x => x.Name.Equals(fromSequenceDef.Name));
                if (toSequenceDef != null)
                {
                    Context.Mappings.SequenceDefMapping.Add(fromSequenceDef.Id, toSequenceDef.Id);
                }
            }
        }
    }
}
