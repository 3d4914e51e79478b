/*
 * Migration step that runs the base migration and then adjusts tax groups for the two divisions
 * found by the abbreviations NT and SK. For NT it creates two groups named TPS/GST that contain
 * only the GST tax. One has the NtGSTPSTTaxGroup system id and the GST-and-PST type; the other has
 * system id 0 and the GST-only type. For SK it loads the groups of the GST-and-PST type and, when
 * there are exactly two, gives the one with a single tax the PST-only type. The base status is
 * what gets returned.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using System;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    // [03.11.02 - 2021-05-03] Création de code de taxe, groupe de code de taxe et GLAccount
    public sealed class Data_JEAvocat_Schema_1_8 : Schema
    {
        public Data_JEAvocat_Schema_1_8() : base("data_je_avocat")
        {
            AddParent("Data_JEAvocat_Schema_1_7");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEAvocat_Schema_1_8(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var result = base.Migrate(storage, progress);
            var context = new Context()
            {
                Storage = storage,
                CurrentUserCode = "jctest",
                Mode = ContextMode.Migration
            };

            // Create the TPS IGMR tax group
            var taxGroupTypes = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TaxGroupTypes, false);
            // First throws when no division has this abbreviation (compared ignoring case), and
            // the SK lookup below does the same.
            var nvDiv = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("NT", StringComparison.InvariantCultureIgnoreCase));
            LedgerTestData.CreateTaxGroup("TPS", "GST", TaxGroupSystemId.NtGSTPSTTaxGroup, new[] { BTTax.GetBySystemId(TaxSystemId.GST, context) },
                taxGroupTypes.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes), nvDiv, context);
            // Create the TPS tax group
            LedgerTestData.CreateTaxGroup("TPS", "GST", 0, new[] { BTTax.GetBySystemId(TaxSystemId.GST, context) },
                taxGroupTypes.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTTaxOnly), nvDiv, context);

            // Update SK TPS tax group to change the type of taxgroup
            var skDiv = DivisionCollection.Get(context).First(x => x.Abbreviation.Equals("SK", StringComparison.InvariantCultureIgnoreCase));
            var gstPstType = taxGroupTypes.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            var coll = new TaxGroupCollection(context);
            // Both criteria are joined with And, so only groups that belong to SK and also have
            // the GST-and-PST type are loaded.
            Criteria crit = new Criteria();
            crit.Add(new Criterion(LedgerEntity.TaxGroup, TaxGroupAttributes.DivisionId, skDiv.Id), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(LedgerEntity.TaxGroup, TaxGroupAttributes.TypeId, gstPstType.Id), Criteria.LogicalOperartors.And);
            coll.Load(crit);
            // With any other count nothing changes. For example, given one group holding GST and
            // PST and one holding a single tax, only the single-tax group is switched to PST-only.
            if (coll.Count == 2)
            { // There should be only 2 tax groups in this case
                var taxGroup = coll.FirstOrDefault(x => x.Taxes.Count == 1);// The one with only the tax only
                if (taxGroup != null)
                {
                    taxGroup.Type = taxGroupTypes.Items.FirstOrDefault(x => x.SystemId == TaxGroupTypeId.PSTTaxOnly);
                    // The save status is not checked and does not affect the returned result.
                    taxGroup.Save();
                }
            }
            return result;
        }
    }
}
