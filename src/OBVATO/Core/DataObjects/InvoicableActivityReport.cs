using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The activities not invoiced yet that an invoice can bill, with the amount each would
    /// bill (fees increased by FeeMajorationPercentage), as the invoicing screens list them.
    /// </summary>
    public class InvoicableActivityReport : BaseReport<InvoicableActivityReportItem>
    {
        private decimal m_FeeMajorationPercentage;

        public InvoicableActivityReport(Context context) : base(context)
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

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAInvoicableActivityReport(Context.Storage) { FeeMajorationPercentage = m_FeeMajorationPercentage };
        }

        protected override InvoicableActivityReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new InvoicableActivityReportItem(attributes, Context);
        }
    }
}
