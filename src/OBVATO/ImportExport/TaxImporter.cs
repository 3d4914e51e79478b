/*
 * Updates existing taxes in the target instead of creating new ones. Each source tax is matched by
 * SystemId, and only its paid and received GL account ids are rewritten through GLAccountMapping.
 */
using System.Collections.Generic;
using OBVATO.BusinessEntities.Ledger;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
        internal class TaxImporter : BaseImporter<Tax, Tax>
        {
                public TaxImporter(MigrationContext context)
                    : base(context, "Taxes", x =>
                    {
                            var coll = new TaxCollection(x);
                            coll.SortDescriptor.Add(LedgerEntity.Tax, StandardAttributes.Id, SortOrder.Descending);

                            return coll;
                    })
                {
                }

                protected override Status Import(Tax from)
                {
                        var to =  BTTax.GetBySystemId(from.SystemId, Context.ContextTo);
                        // A source tax with no target tax of the same SystemId is skipped with OK.
                        if (to == null)
                                return Status.OK;

                        // Each account id is only changed when the source value is non-zero and
                        // present in the mapping. Otherwise the target tax keeps the account it
                        // already has.
                        if (from.PaidGLAccountId.GetValueOrDefault() != 0 && Context.Mappings.GLAccountMapping.ContainsKey(from.PaidGLAccountId.Value))
                                to.PaidGLAccountId = Context.Mappings.GLAccountMapping.Get(from.PaidGLAccountId.Value);
                        if (from.ReceivedGLAccountId.GetValueOrDefault() != 0 && Context.Mappings.GLAccountMapping.ContainsKey(from.ReceivedGLAccountId.Value))
                                to.ReceivedGLAccountId = Context.Mappings.GLAccountMapping.Get(from.ReceivedGLAccountId.Value);

                        var status = to.Save();
                        if (status != Status.OK)
                        {
                                return status;
                        }

                        return status;
                }

        }
}
