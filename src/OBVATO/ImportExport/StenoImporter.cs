/*
 * Copies stenography entries into the target context. Each entry's actor is remapped through
 * ActorMapping, and entries whose actor has no mapped id are skipped. The code and the English and
 * French definitions are assigned explicitly after the copy. Saved entries are not recorded in any
 * mapping.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    public class StenoImporter : BaseImporter<Stenography, Stenography>
    {
        public StenoImporter(MigrationContext context)
            : base(context, "stenography", (x) => { var r = new StenographyCollection(x); r.SortDescriptor.Add(BusinessEntity.Stenography); return r; })
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(Stenography from)
        {
            var stenoImported = new Stenography(Context.ContextTo);

            // ActorId and StenographyLedgerSumTotal are passed to CopyFrom; the actor is set from
            // the mapping right after.
            stenoImported.CopyFrom(from, false, StenographyAttributes.ActorId, StenographyAttributes.StenographyLedgerSumTotal);
            stenoImported.ActorId = Context.Mappings.ActorMapping.Get(from.ActorId);
            // A 0 actor id means the owner was not imported, so the entry is dropped with Ok and
            // no log entry.
            if (stenoImported.ActorId == 0)
            {
                return Status.Ok;
            }

            stenoImported.Code = from.Code;
            stenoImported.DefinitionEnglish = from.DefinitionEnglish;
            stenoImported.DefinitionFrench = from.DefinitionFrench;

            var s = stenoImported.Save();

            if (s != Status.Ok)
            {
                Log.Error("Unable to import stenography id {0}.", from.Id);
                return s;
            }

            return s;
        }
    }
}
