using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// A NUANS name reservation used by a filing: the report number and date, the name searched and the name search request it came from.
    /// </summary>
    public class JCESCNUANSReport : JCESCObject
    {
        private long m_NUANSNumber;
        private string m_CorporationName;
        private DateTime? m_ReportDate;
        private int m_CorpoRequestId;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("ReportDate", ValidateReportDate);
        }

        /// <summary>
        /// A reserved name carries the date of its report.
        /// </summary>
        private void ValidateReportDate(ValidationResult result)
        {
            if (NUANSNumber > 0 && !ReportDate.HasValue)
                result.ErrorMessage = "NUANS Report Date " + RENBEDORStrings.IsMandatory;
        }

        /// <summary>
        /// Number of the name reservation report; 0 when no name is reserved.
        /// </summary>
        public long NUANSNumber
        {
            get { return m_NUANSNumber; }
            set
            {
                if (m_NUANSNumber != value)
                {
                    m_NUANSNumber = value;
                    NotifyPropertyChanged("NUANSNumber");
                }
            }
        }
        public string CorporationName
        {
            get { return m_CorporationName; }
            set
            {
                if (m_CorporationName != value)
                {
                    m_CorporationName = value;
                    NotifyPropertyChanged("CorporationName");
                }
            }
        }
        public DateTime? ReportDate
        {
            get { return m_ReportDate; }
            set
            {
                if (m_ReportDate != value)
                {
                    m_ReportDate = value;
                    NotifyPropertyChanged("ReportDate");
                }
            }
        }
        /// <summary>
        /// Id of the name search request that gave the report; 0 when none.
        /// </summary>
        public int CorpoRequestId
        {
            get { return m_CorpoRequestId; }
            set
            {
                if (m_CorpoRequestId != value)
                {
                    m_CorpoRequestId = value;
                    NotifyPropertyChanged("CorpoRequestId");
                }
            }
        }
    }
}
