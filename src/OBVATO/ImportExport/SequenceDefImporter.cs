/*
 * Copies sequence definitions into the destination context in ascending id order, rewriting the
 * info bureau id as the only reference to earlier-imported data.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.ImportExport
{
    class SequenceDefImporter : BaseImporter<SequenceDef, SequenceDef>
    {
        public SequenceDefImporter(MigrationContext context)
            : base(context, "sequence defintions", x =>
            {
                var collection = new SequenceDefCollection(x);
                collection.SortDescriptor.Add(BaseEntity.SequenceDef, StandardAttributes.ID, SortOrder.Ascending);
                return collection;
            }, null, false)
        {
        }

        /// <summary>
        /// Nothing is checked here, so validation always succeeds.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(SequenceDef from)
        {
            SequenceDef to = new SequenceDef(Context.ContextTo);
            to.CopyFrom(from, false, SequenceDefAttributes.InfoBureauId);
            // The info bureau id is left out of CopyFrom and set here, so the destination row
            // points at the already-imported bureau instead of the source id.
            to.InfoBureauId = Context.Mappings.InfoBurreauMapping.Get(from.InfoBureauId);
            
            var status = to.Save();
            if (status != Status.ok)
            {
                Log.Error("SequenceDef id {0} cannot be imported!", from.Id);
                return status;
            }

            // Recorded only after a successful save, so failed definitions stay unmapped.
            Context.Mappings.SequenceDefMapping.Add(from.Id, to.Id);

            return status;
        }
    }
}
