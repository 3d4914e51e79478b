/*
 * Computes a tax rate that compounds on another tax. Compute adds the linked tax's amount for the
 * same date to the base amount, then multiplies the sum by this rate's Value. The linked tax is
 * loaded lazily through a LazyBusinessObject keyed on the CompoundToId attribute, which is built
 * in Initialize. Changing the id resets that reference so the next read loads the new tax.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class CompoundTaxRate : TaxRate
    {
        private LazyBusinessObject<Tax> m_CompoundTo = null;

        public CompoundTaxRate(Context context = null)
            : this(0, context)
        {

        }

        public CompoundTaxRate(int internalId, Context context = null)
            : base(internalId, context)
        {
            // The parameterless constructor chains here with id 0, so it also gets the Compound
            // type.
            this.Type = TaxRateType.Compound;
        }

        public CompoundTaxRate(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {

        }

        public override decimal Compute(decimal amount, DateTime date)
        {
            // Example: amount 100, linked tax 10, Value 0.05 gives (100 + 10) * 0.05 = 5.5.
            return (amount + this.CompoundTo.Compute(amount, date)) * this.Value;
        }

        #region PROPERTIES

            public Tax CompoundTo
            {
                get
                {
                    return this.m_CompoundTo.Value;
                }

                set
                {
                    this.SetObjectProperty("CompoundTo", m_CompoundTo, value);
                }
            }

            public int CompoundToId
            {
                get
                {
                    return Attributes[TaxRateAttributes.CompoundToId].CastTo<int>();
                }

                set
                {
                    // The cached tax is dropped and CompoundTo change is raised only when
                    // SetAttribute returns true.
                    if (SetAttribute(TaxRateAttributes.CompoundToId, value, "CompoundToId"))
                    {
                        m_CompoundTo.Reset();

                        this.NotifyPropertyChanged("CompoundTo");
                    }
                }
            }

        #endregion

        protected override void Initialize()
        {
            base.Initialize();

            // CompoundTo reads m_CompoundTo.Value, so this must run before any access to that
            // property.
            this.m_CompoundTo = new LazyBusinessObject<Tax>(Singleton<TaxCreator>.Instance, this, TaxRateAttributes.CompoundToId, false, this.Context);
        }
    }
}
