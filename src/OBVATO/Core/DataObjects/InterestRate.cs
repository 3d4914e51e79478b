using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A yearly interest rate in force from Start to End (the rate of the interest calculator).
    /// </summary>
    public class InterestRate : LifetimeBusinessObject
    {
        public InterestRate(Context context = null) : base(context)
        {
        }

        public InterestRate(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public InterestRate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAInterestRate(Context.Storage);
        }

        public override string ToString()
        {
            return Reference ?? string.Empty;
        }

        /// <summary>
        /// The rate in percent a year.
        /// </summary>
        public decimal YearlyRate
        {
            get { return Convert.ToDecimal(Attributes[InterestRateAttributes.YearlyRate]); }
            set { SetAttribute(InterestRateAttributes.YearlyRate, value); }
        }

        public string Reference
        {
            get { return Attributes[InterestRateAttributes.Reference] as string; }
            set { SetAttribute(InterestRateAttributes.Reference, value); }
        }
    }
}
