/*
 * Imports currencies by ISO code and records each source-to-destination ID pair in the currency
 * mapping for later importers. Initialize loads the destination's existing currencies once, and
 * Import then either reuses a match or saves a new copy. In both cases the mapping is filled, so
 * references from other records can still be resolved.
 */
using OBVATO.Core.DataObjects;
using System.Linq;

namespace OBVATO.ImportExport
{
    class CurrencyImporter : BaseImporter<Currency, Currency>
    {
        public CurrencyImporter(MigrationContext context)
            : base(context, "currencies", x =>
            {
                var collection = new CurrencyCollection(x);
                collection.SortDescriptor.Add(BusinessEntity.Currency, StandardAttributes.ID, SortOrder.Ascending);
                return collection;
            }, null, false)
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Initialize()
        {
            // The base initialization has to succeed before the destination currencies are loaded.
            var status = base.Initialize();
            if (status != Status.ok)
                return status;

            m_Currencies = new CurrencyCollection(Context.ContextTo);
            return m_Currencies.Load();
        }

        protected override Status Import(Currency from)
        {
            // check if the currency already exists
            var to = m_Currencies.FirstOrDefault(x => x.IsoCode.Equals(from.IsoCode, System.StringComparison.InvariantCultureIgnoreCase));
            if (to != null)
            {
                // An existing currency is mapped, not duplicated, and no save happens.
                Context.Mappings.CurrencyMapping.Add(from.Id, to.Id);
                return Status.ok;
            }
            
            to = new Currency(Context.ContextTo);
            to.CopyFrom(from, false, CurrencyAttributes.RateAuditTrail);
            // The name is rebuilt as a localizable string in the destination context under the
            // "currency_name" key.
            to.Name = MigrationUtils.CopyLocalizableString("currency_name", from.Name, Context.ContextTo);

            var status = to.Save();
            if (status != Status.ok)
            {
                Log.Error("Currency id {0} cannot be imported!", from.Id);
                return status;
            }

            // The mapping is added only after a successful save, so a failed currency leaves
            // source references unmapped.
            Context.Mappings.CurrencyMapping.Add(from.Id, to.Id);

            return status;
        }

        /// <summary>
        /// Holds only the currencies that existed in the destination when Initialize ran.
        /// </summary>
        private CurrencyCollection m_Currencies;
    }
}
