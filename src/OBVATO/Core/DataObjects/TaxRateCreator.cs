using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds a tax rate of the class its type names.
    /// </summary>
    public class TaxRateCreator : Singleton<TaxRateCreator>, IBusinessObjectCreator<TaxRate>
    {
        /// <summary>
        /// The rate read by id; null when it cannot be read.
        /// </summary>
        public TaxRate Create(int id, Context context)
        {
            TaxRate rate = new VariableTaxRate(id, context);
            return rate.Load() == Status.Success ? Create(rate.Attributes, context) : null;
        }

        public TaxRate Create(JCAttributeCollection attributes, Context context)
        {
            switch ((TaxRateType)Convert.ToInt32(attributes[TaxRateAttributes.Type] ?? 0))
            {
                case TaxRateType.Fixed:
                    return new FixedTaxRate(attributes, context);
                case TaxRateType.Compound:
                    return new CompoundTaxRate(attributes, context);
                default:
                    return new VariableTaxRate(attributes, context);
            }
        }
    }
}
