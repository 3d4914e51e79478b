/*
 * Tax rate whose amount is a plain percentage of the taxed amount, with no dependence on the date.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A rate that charges a percentage of the amount: 0.05 gives 5.00 on 100.00.
    /// </summary>
    public class VariableTaxRate : TaxRate
    {
        public VariableTaxRate(Context context = null) : this(0, context)
        {
        }

        public VariableTaxRate(int internalId, Context context = null) : base(internalId, context)
        {
            // Only a new rate (id 0, which the parameterless constructor also passes) gets its
            // Type set; rates read by id or from attributes keep their stored type.
            if (internalId == 0)
                Type = TaxRateType.Variable;
        }

        public VariableTaxRate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        public override decimal Compute(decimal amount, DateTime date)
        {
            // The date is not used. Example: 250.00 with Value 0.2 gives 50.000, and a negative
            // amount gives a negative result.
            return amount * Value;
        }
    }
}
