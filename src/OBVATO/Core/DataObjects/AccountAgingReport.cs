using System;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The aging of the receivables (or, with SupplierOnly, of the payables): one row per matter,
    /// client, responsible lawyer (ERC, ERD), payer or transaction as ReportType asks, with the
    /// balance of each aging interval of the ledger settings and the total, at LimitDate (today
    /// when unset). A change of ReportType, SupplierOnly, LimitDate or IncludeZero takes effect
    /// at the next load.
    /// </summary>
    public class AccountAgingReport : BaseReport<AccountAgingReportItem>
    {
        private AccountAgingReportType m_Type;
        private DateTime? m_LimitDate;
        private bool m_SupplierOnly;
        private bool m_IncludeZero = true;

        public AccountAgingReport(Context context) : base(context)
        {
        }

        public AccountAgingReportType ReportType
        {
            get { return m_Type; }
            set
            {
                if (m_Type != value)
                {
                    m_Type = value;
                    DataAccessInstance = null;
                }
            }
        }

        /// <summary>
        /// The supplier transactions (payables) instead of the client ones.
        /// </summary>
        public bool SupplierOnly
        {
            get { return m_SupplierOnly; }
            set
            {
                if (m_SupplierOnly != value)
                {
                    m_SupplierOnly = value;
                    DataAccessInstance = null;
                }
            }
        }

        /// <summary>
        /// The day the balances are aged at (today when null).
        /// </summary>
        public DateTime? LimitDate
        {
            get { return m_LimitDate; }
            set
            {
                if (m_LimitDate != value)
                {
                    m_LimitDate = value;
                    DataAccessInstance = null;
                }
            }
        }

        /// <summary>
        /// Whether the rows of a zero balance are read too (they are by default).
        /// </summary>
        public bool IncludeZero
        {
            get { return m_IncludeZero; }
            set
            {
                if (m_IncludeZero != value)
                {
                    m_IncludeZero = value;
                    DataAccessInstance = null;
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            string language = Context.Culture?.TwoLetterISOLanguageName;
            DAAccountAgingBaseReport dataAccessInstance;
            switch (m_Type)
            {
                case AccountAgingReportType.Client:
                    dataAccessInstance = new DAAccountClientReport(Context.Storage);
                    break;
                case AccountAgingReportType.ERC:
                    dataAccessInstance = new DAAccountERCReport(Context.Storage);
                    break;
                case AccountAgingReportType.ERD:
                    dataAccessInstance = new DAAccountERDReport(Context.Storage);
                    break;
                case AccountAgingReportType.Report:
                    dataAccessInstance = new DAAccountRPReport(Context.Storage) { Language = language };
                    break;
                case AccountAgingReportType.Detail:
                    dataAccessInstance = new DAAccountDetailReport(Context.Storage) { Language = language };
                    break;
                case AccountAgingReportType.Payer:
                    dataAccessInstance = new DAAccountPayerReport(Context.Storage) { Language = language };
                    break;
                case AccountAgingReportType.PayerMatter:
                    dataAccessInstance = new DAAccountPayerMatterReport(Context.Storage) { Language = language };
                    break;
                case AccountAgingReportType.PayerDetail:
                    dataAccessInstance = new DAAccountPayerDetailReport(Context.Storage) { Language = language };
                    break;
                default:
                    dataAccessInstance = new DAAccountMatterReport(Context.Storage) { Language = language };
                    break;
            }

            // The collection code type is the activity definition type of system id 2, as the
            // filters of the report use it (0 when the list has none).
            ClassificationItem collectionType = BTClassification.GetClassificationItemBySystemId((int)TimeClassesCodes.CollectionLegalFile, ClassificationSystemIds.ActivityDefTypes, Context);
            dataAccessInstance.CollectionCodeTypeId = collectionType == null ? 0 : collectionType.Id;
            dataAccessInstance.SupplierOnly = m_SupplierOnly;
            dataAccessInstance.LimitDate = m_LimitDate;
            dataAccessInstance.IncludeZero = m_IncludeZero;
            dataAccessInstance.Intervals = BTAccountAging.GetIntervals(Context);
            return dataAccessInstance;
        }

        protected override AccountAgingReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new AccountAgingReportItem(attributes, Context);
        }
    }
}
