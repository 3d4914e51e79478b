/*
 * Migration step that runs the base migration and then sets the paid and received GL accounts of
 * taxes. It loads the taxes whose system id is not GST and picks the first loaded tax with a paid
 * account and the first with a received account. It then writes those two accounts onto every
 * loaded tax and saves each one. The first save that fails ends the migration with its status.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    // [03.11.02 - 2021-04-19] Création de code de taxe, groupe de code de taxe et GLAccount
    public sealed class Data_JEAvocat_Schema_1_7 : Schema
    {
        public Data_JEAvocat_Schema_1_7() : base("data_je_avocat")
        {
            AddParent("Data_JEAvocat_Schema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEAvocat_Schema_1_7(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The base status is not checked here; it is returned unchanged only if no tax gets
            // saved below.
            var result = base.Migrate(storage, progress);
            var context = new Context()
            {
                Storage = storage,
                CurrentUserCode = "jctest",
                Mode = ContextMode.Migration
            };

            // Generate the Tax.PaidGLAccountId and ReceivedGLAccountId
            var taxColl = new TaxCollection(context);
            // The whole update is gated on the value returned by Load being 0.
            if (taxColl.Load(new Criterion(LedgerEntity.Tax, TaxAttributes.SystemId, TaxSystemId.GST, Criterion.Operators.NotEqual)) == 0)
            {
                var paidCheck = taxColl.FirstOrDefault(x => x.PaidGLAccount != null);
                var recvCheck = taxColl.FirstOrDefault(x => x.ReceivedGLAccount != null);
                foreach (var tax in taxColl)
                {
                    // If no loaded tax had a paid account, paidCheck is null and the
                    // null-conditional writes null into every tax's paid account; the received
                    // account works the same way.
                    tax.PaidGLAccount = paidCheck?.PaidGLAccount;
                    tax.ReceivedGLAccount = recvCheck?.ReceivedGLAccount;
                    result = tax.Save();
                    if (result != Status.Success)
                    {
                        return result;
                    }
                }
            }

            return result;
        }
    }
}
