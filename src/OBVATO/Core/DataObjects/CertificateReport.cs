/*
 * Builds certificate items straight from share transactions instead of through a data-access
 * collector. DoLoad loads the transactions whose ids were given to the constructor and adds one
 * CertificateReportItem per transaction. GetDAInstance returns null, so loading relies on DoLoad's
 * own query.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using OBVATO.Core.Corporate.DataObjects;

namespace OBVATO.Core.DataObjects
{
    public class CertificateReport : BaseReport<CertificateReportItem>
    {
        private string m_language;
        /// <summary>
        /// Ids of the share transactions to report; this list must not be null, since DoLoad calls
        /// ToArray on it.
        /// </summary>
        private List<int> m_TransactionId;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CertificateReport");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        public CertificateReport(List<int> transactionId, string language, Context context = null) : base(context)
        {
            m_TransactionId = transactionId;
            m_language = language;
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return null;
        }

        protected override CertificateReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new CertificateReportItem(attributes, Context);
        }

        internal override Status DoLoad(ICriteria criteria, int offset = 0, int limit = 0)
        {
            ShareTransactionCollection transactions = new ShareTransactionCollection(Context);
            Criteria filter = new Criteria();
            // A single In criterion on the share transaction Id attribute, so ids [3, 7] select
            // transactions 3 and 7 only.
            filter.Add(new Criterion(CorporateEntities.ShareTransaction, StandardAttributes.Id, m_TransactionId.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            transactions.Load(filter);
            foreach (ShareTransaction transaction in transactions)
            {
                // Items are built from the transaction objects rather than from attribute
                // collections, so CreateInstance is not used on this path.
                this.Add(new CertificateReportItem(transaction, Context));
            }

            return Status.Success;
        }
    }
}
