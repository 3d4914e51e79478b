using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The total amount the activities that match a criteria would bill, their fees increased
    /// by FeeMajorationPercentage. A total over no activity is 0.
    /// </summary>
    public class InvoicableActivityAggregate : AggregateObject
    {
        private decimal m_FeeMajorationPercentage;

        public InvoicableActivityAggregate(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The percentage the fees are increased by (0: none); takes effect at the next load.
        /// </summary>
        public decimal FeeMajorationPercentage
        {
            get { return m_FeeMajorationPercentage; }
            set
            {
                if (m_FeeMajorationPercentage != value)
                {
                    m_FeeMajorationPercentage = value;
                    DataAccessInstance = null;
                }
            }
        }

        protected override DataAccessAggregation GetDAInstance()
        {
            return new DAInvoicableActivityAggregate(Context.Storage) { FeeMajorationPercentage = m_FeeMajorationPercentage };
        }

        public decimal SumAmount => Attributes[InvoicableActivityAggregateAttributes.SumAmount].CastTo<decimal>();
    }
}
