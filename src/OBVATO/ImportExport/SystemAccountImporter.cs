/*
 * Copies system accounts into the target context and remaps each account's general ledger account
 * id through GLAccountMapping. The save status is returned as is, with no logging and no mapping
 * entry.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    class SystemAccountImporter : BaseImporter<SystemAccount, SystemAccount>
    {
        public SystemAccountImporter(MigrationContext context)
            : base(context, "System accounts", (x) => { var r = new SystemAccountCollection(x); r.SortDescriptor.Add(LedgerEntity.SystemAccount); return r; })
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override OBVATO.Core.DataObjects.Status Import(SystemAccount from)
        {
            var imported = new SystemAccount(Context.ContextTo);
            imported.CopyFrom(from, false, SystemAccountAttributes.AccountId);
            // Null and 0 both mean no linked account, and in that case the remapping is skipped.
            if (from.AccountId != null && from.AccountId != 0)
            {
                imported.AccountId = Context.Mappings.GLAccountMapping.Get(from.AccountId.Value);
            }

            return imported.Save();
        }
    }
}
