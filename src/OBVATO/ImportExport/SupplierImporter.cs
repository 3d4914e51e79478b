/*
 * Copies supplier records into the destination context, reading the source ordered by ascending
 * ID. Each supplier's actor, address, email, tax group and currency references are rewritten
 * through the mappings filled by earlier importers. The number gets the migration prefix only when
 * UseSuppliersSourceNumbers is set. The supplier metadata is cloned, the GL account is cleared,
 * and classification links are transferred before the save.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    class SupplierImporter : BaseImporter<SupplierBO, SupplierBO>
    {
        public SupplierImporter(MigrationContext context)
            : base(context, "Suppliers", x =>
                {
                    var collection = new SupplierBOCollection(x);
                    collection.SortDescriptor.Add(MatterEntity.SupplierBO, StandardAttributes.ID, SortOrder.Ascending);
                    return collection;
                }, null, false)
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(SupplierBO from)
        {
            SupplierBO to = new SupplierBO(Context.ContextTo);
            to.CopyFrom(from, false, SupplierBOAttributes.AccountsReceivablePolicy, SupplierBOAttributes.AuditTrail,
                                                    SupplierBOAttributes.DiscussionId, SupplierBOAttributes.Supersedes, SupplierBOAttributes.SuppliersClientsRelationId);

            if (Context.UseSuppliersSourceNumbers) {
                    to.Number = Context.NumberPrefix + from.Number;
            }
            // The metadata is cloned, not shared with the source object, then cast to the supplier
            // metadata type.
            to.SupplierData = MigrationUtils.CloneBaseMetaData(from.SupplierData).CastTo<OBVATO.Core.MetaData.Supplier>();
            // ActorId is mapped unconditionally. The optional references below are mapped only
            // when the source has a value, otherwise they stay as CopyFrom left them.
            to.ActorId = Context.Mappings.ActorMapping.Get(from.ActorId);
            if(from.RespondentId != null)
                to.RespondentId = Context.Mappings.ActorMapping.Get(from.RespondentId.Value);
            if (from.ResponsibleId != null)
                to.ResponsibleId = Context.Mappings.ActorMapping.Get(from.ResponsibleId.Value);
            if (from.CorrespondingAddressId != null)
                to.CorrespondingAddressId = Context.Mappings.AddressMapping.Get(from.CorrespondingAddressId.Value);

            if (from.EmailIds != null)
            {
                // The email list is rebuilt with mapped IDs. When the source list is null, the
                // copied list is left as is.
                to.EmailIds.Clear();
                foreach (var fromId in from.EmailIds)
                {
                    // Unmapped emails are added as whatever Get returns, with no zero check.
                    to.EmailIds.Add(Context.Mappings.EmailMapping.Get(fromId));
                }
            }

            if (from.TaxGroupClassificationItemId != null)
                to.TaxGroupClassificationItemId = Context.Mappings.ClassificationItemMapping.Get(from.TaxGroupClassificationItemId.Value);

            if(from.CurrencyId != null)
                to.CurrencyId = Context.Mappings.CurrencyMapping.Get(from.CurrencyId.Value);

            // The GL account is always cleared and has to be set in the destination.
            to.GLAccountId = null;
            MigrationUtils.TransfertClassificationItemLink(to, from.Classifications, Context);

            var status = to.Save();
            if (status != Status.ok)
            {
                // The failure is logged by supplier number, and the save status is passed back.
                Log.Error("Client no {0} cannot be imported!", from.Number);
                return status;
            }

            return status;
        }
    }
}
