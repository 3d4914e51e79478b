/*
 * Report over invoice trust withdrawals. GetDAInstance supplies the data access object over the
 * context's storage, and CreateInstance turns each attribute collection into a report item.
 */
using OBVATO.Core.CoreContext;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceTrustWithdrawalReport : BaseReport<InvoiceTrustWithdrawalReportItem>
    {
        private Logger m_logger;

        public InvoiceTrustWithdrawalReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAInvoiceTrustWithdrawalReport(this.Context.Storage);
        }

        /// <summary>
        /// Each item receives the report's Context along with its attributes.
        /// </summary>
        protected override InvoiceTrustWithdrawalReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new InvoiceTrustWithdrawalReportItem(attributes, Context);
        }

        /// <summary>
        /// The named logger is created on first access and reused afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.InvoiceTrustWithdrawalReport");
                }
                return m_logger;
            }
        }
    }
}
