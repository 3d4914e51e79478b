using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A rate of a tax for a period (Start to End). Its type decides how the tax is computed:
    /// FixedTaxRate, VariableTaxRate or CompoundTaxRate, which TaxRateCreator builds.
    /// </summary>
    public abstract class TaxRate : LifetimeBusinessObject
    {
        private LazyBusinessObject<Tax> m_Tax;

        protected TaxRate(Context context = null) : base(context)
        {
        }

        protected TaxRate(int internalId, Context context = null) : base(internalId, context)
        {
        }

        protected TaxRate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Tax = new LazyBusinessObject<Tax>(Singleton<TaxCreator>.Instance, this, TaxRateAttributes.TaxId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DATaxRate(Context.Storage);
        }

        /// <summary>
        /// The tax on the amount at the date.
        /// </summary>
        public abstract decimal Compute(decimal amount, DateTime date);

        public int TaxId
        {
            get { return Convert.ToInt32(Attributes[TaxRateAttributes.TaxId]); }
            set
            {
                if (SetAttribute(TaxRateAttributes.TaxId, value))
                {
                    m_Tax.Reset();
                    NotifyPropertyChanged(nameof(Tax));
                }
            }
        }

        public Tax Tax
        {
            get { return m_Tax.Value; }
            set { SetObjectProperty(nameof(Tax), m_Tax, value); }
        }

        public TaxRateType Type
        {
            get { return (TaxRateType)Convert.ToInt32(Attributes[TaxRateAttributes.Type] ?? 0); }
            set { SetAttribute(TaxRateAttributes.Type, (int)value); }
        }

        /// <summary>
        /// The rate (0.05 for 5%), or the amount of a fixed rate.
        /// </summary>
        public decimal Value
        {
            get { return Convert.ToDecimal(Attributes[TaxRateAttributes.Value]); }
            set { SetAttribute(TaxRateAttributes.Value, value); }
        }
    }
}
