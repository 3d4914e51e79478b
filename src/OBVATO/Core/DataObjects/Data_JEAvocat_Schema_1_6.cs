/*
 * Migration step for the data_je_avocat schema that runs after Data_JEAvocat_Schema_1_5 and adds
 * tax groups. Migrate loads every tax group first. It then creates one PST-only group with no
 * taxes and no division. After that, for each division that had exactly one group in the loaded
 * snapshot, it creates a GST-only copy with that group's French and English names and its taxes.
 * It does not call the base migration, and since result is never reassigned, it returns success
 * whatever the create calls do.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    // [03.11.02 - 2021-04-04] Création de code de taxe, groupe de code de taxe et GLAccount
    public sealed class Data_JEAvocat_Schema_1_6 : Schema
    {
        public Data_JEAvocat_Schema_1_6() : base("data_je_avocat")
        {
            AddParent("Data_JEAvocat_Schema_1_5");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEAvocat_Schema_1_6(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context()
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration
            };
            var result = Status.Success;

            var taxGroupColl = new TaxGroupCollection(context);
            // The snapshot is taken before any group is created here, so the grouping below only
            // sees groups that existed before this migration.
            taxGroupColl.Load();

            var taxGroupTypes = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TaxGroupTypes, false);
            LedgerTestData.CreateTaxGroup("TVP seulement", "PST only", TaxGroupSystemId.GSTTaxGroup, new Tax[] { },
                taxGroupTypes.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.PSTTaxOnly), null, context);

            // Create a GST only tax group for each division that has a single tax group
            foreach (var diviGroup in taxGroupColl.Where(x => x.DivisionId > 0).GroupBy(x => x.DivisionId))
            {
                // For example, a division with one existing group gets a GST-only twin and a
                // division with two groups is left unchanged. The copies are created with system
                // id 0 rather than a named system id.
                if (diviGroup.Count() == 1)
                {
                    var taxGroup = diviGroup.First();
                    LedgerTestData.CreateTaxGroup(taxGroup.Name["fr"], taxGroup.Name["en"], 0, taxGroup.Taxes.Select(x => x.Tax),
                        taxGroupTypes.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTTaxOnly), taxGroup.Division, context);
                }
            }

            return result;
        }
    }
}
