using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A rate that charges its Value whatever the amount (a rate of 0 for "no tax").
    /// </summary>
    public class FixedTaxRate : TaxRate
    {
        public FixedTaxRate(Context context = null) : this(0, context)
        {
        }

        public FixedTaxRate(int internalId, Context context = null) : base(internalId, context)
        {
            if (internalId == 0)
                Type = TaxRateType.Fixed;
        }

        public FixedTaxRate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        public override decimal Compute(decimal amount, DateTime date)
        {
            return Value;
        }
    }
}
