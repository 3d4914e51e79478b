/*
 * Copies client assets, and the transactions under each one, from the source context into the
 * target context. The base importer gets a collection factory that sorts assets by id, descending,
 * and Initialize limits the selection to the chosen matters when any are set. For each asset,
 * Import translates the matter, type and actor ids through the shared migration mappings, so the
 * importers that fill those mappings have to run earlier. An asset whose matter maps to zero is
 * skipped. The asset is saved before its transactions, because each transaction needs the new
 * asset id.
 */
using System;
using System.Linq;
using OBVATO.BusinessEntities;
using OBVATO.BusinessEntities.Fees;
using OBVATO.BusinessEntities.Ledger;
using OBVATO.BusinessEntities.Management;
using OBVATO.Core.BusinessTools.Billing;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Management;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    public class ClientAssetImporter : BaseImporter<ClientAsset, ClientAsset>
    {
        public ClientAssetImporter(MigrationContext context)
            : base(context, "assets", x =>
            {
                var coll = new ClientAssetCollection(x);
                coll.SortDescriptor.Add(LedgerEntity.ClientAsset, StandardAttributes.Id, SortOrder.Descending);

                return coll;
            })
        {
        }

        public override bool Validate() => true;

        protected override Status Initialize()
        {
            // Without matter ids, Criteria is not set here and stays as the base importer has it.
            if (Context.MatterIds != null && Context.MatterIds.Any())
            {
                Criteria = new Criteria();
                Criteria.CastTo<Criteria>().Add(LedgerEntity.ClientAsset, ClientAssetAttributes.MatterId, Context.MatterIds, Criterion.Operators.In);
            }

            return base.Initialize();
        }

        protected override Status Import(ClientAsset assetFrom)
        {
            var to = new ClientAsset(0, Context.ContextTo);
            to.CopyFrom(assetFrom, false, ClientAssetAttributes.TrustBalance);

            to.MatterId = Context.Mappings.MatterMapping.Get(assetFrom.MatterId);
            // The type id is only replaced when its mapping is non-zero. Otherwise to.TypeId is
            // not touched here, and the check below decides it.
            if (assetFrom.TypeId != null)
            {
                var typeId = Context.Mappings.ClassificationItemMapping.Get(assetFrom.TypeId.Value);
                if (typeId != 0)
                    to.TypeId = typeId;
            }

            // An asset whose matter has no mapping is skipped and reported as OK rather than as a
            // failure.
            if (to.MatterId == 0)
                return Status.OK;

            // A positive source type with no mapping clears the target type. For example, if type
            // 12 maps to 0, to.TypeId ends up null.
            if (assetFrom.TypeId > 0)
            {
                var typeId = Context.Mappings.ClassificationItemMapping.Get(assetFrom.TypeId.Value);
                if (typeId == 0)
                    to.TypeId = null;
            }

            var status = to.Save();
            if(status != Status.OK)
            {
                Log.Error("Unable to import client asset id {0} from matter number {1}", assetFrom.Id, assetFrom.Matter.Number);

                return status;
            }

            foreach (var t in assetFrom.Transactions)
            {
                var tot = new ClientAssetTransaction(Context.ContextTo);
                tot.CopyFrom(t, false, StandardAttributes.Id, TrackingAttributes.CreatedBy, TrackingAttributes.CreatedOn);

                // The new asset id only exists after the save above.
                tot.ClientAssetId = to.Id;
                tot.Type = t.Type;
                // Each actor id is only set when its mapping is non-zero. An unmapped actor is not
                // set here.
                if (t.FromActorId != null)
                {
                    var fromId = Context.Mappings.ActorMapping.Get(t.FromActorId.Value);
                    if (fromId != 0)
                        tot.FromActorId = fromId;
                }
                if(t.ToActorId != null)
                {
                    var toId = Context.Mappings.ActorMapping.Get(t.ToActorId.Value);
                    if (toId != 0)
                        tot.ToActorId = toId;
                }

                // A failed transaction save is logged and makes the returned status a failure;
                // the remaining transactions are still saved.
                var s = tot.Save();
                if (s != Status.OK)
                {
                    Log.Error("Unable to import a transaction of client asset id {0} from matter number {1}", assetFrom.Id, assetFrom.Matter.Number);
                    status = s;
                }
            }

            // Returns OK, or the status of the last transaction save that failed.
            return status;
        }
    }
}
