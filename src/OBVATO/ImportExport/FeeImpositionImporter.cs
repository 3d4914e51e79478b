/*
 * Copies fee impositions, each tied to an employee and a matter, into the target context.
 * Initialize limits the selection to the chosen matters when matter ids are set. Import translates
 * the employee and matter ids through the shared mappings and skips any imposition where either
 * one maps to zero.
 */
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
    public class FeeImpositionImporter : BaseImporter<FeeImposition, FeeImposition>
    {
        public FeeImpositionImporter(MigrationContext context)
            : base(context, "fee imposisiton", x =>
            {
                var coll = new FeeImpositionCollection(x);
                coll.SortDescriptor.Add(MatterEntity.FeeImposition, StandardAttributes.Id, SortOrder.Descending);

                return coll;
            })
        {
        }

        public override bool Validate() => true;

        protected override Status Initialize()
        {
            // A Criteria is created when fees were mapped or when matter ids are given. If fees
            // were mapped but no matter ids are set, it stays empty with no condition added.
            if (Context.Mappings.FeeMapping.Count > 0 || (Context.MatterIds != null && Context.MatterIds.Length > 0))
            {
                Criteria = new Criteria();
                if (Context.MatterIds != null && Context.MatterIds.Length > 0)
                    Criteria.CastTo<Criteria>().Add(MatterEntity.FeeImposition, FeeImpositionAttributes.MatterId, Context.MatterIds, Criterion.Operators.In);
            }

            return base.Initialize();
        }

        protected override Status Import(FeeImposition feeFrom)
        {
            var feeTo = new FeeImposition(0, Context.ContextTo);
            feeTo.CopyFrom(feeFrom, false, FeeImpositionAttributes.EmployeeId, FeeImpositionAttributes.MatterId, FeeImpositionAttributes.Total);

            if (feeFrom.EmployeeId != null)
                feeTo.EmployeeId = Context.Mappings.EmployeeMapping.Get(feeFrom.EmployeeId.Value);
            // An unmapped employee skips the imposition with OK, before the matter is looked up.
            if (feeTo.EmployeeId == 0)
                return Status.OK;

            if(feeFrom.MatterId != null)
                feeTo.MatterId = Context.Mappings.MatterMapping.Get(feeFrom.MatterId);
            // An unmapped matter also skips the imposition with OK.
            if (feeTo.MatterId == 0)
                return Status.OK;

            var status = feeTo.Save();
            if (status != Status.OK)
            {
                Log.Error("Unable to import fee imposition id {0}.", feeFrom.Id);

                return status;
            }

            return status;
        }
    }
}
