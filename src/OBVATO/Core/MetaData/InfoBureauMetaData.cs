/*
 * Stores office-level settings as change-notifying properties: contact ids, civil and penal codes,
 * obsolete financial-year dates, a credit limit object, invoice and account statement template
 * choices, an activity limit and a judicial district code. Every setter assigns and raises a
 * change only when the new value differs. This applies to value comparison for strings and
 * nullables, and to reference comparison for CreditLimitInfo. The credit limit object is created
 * on first read, and its own property changes are re-raised as a change of CreditLimitInfo. The
 * factory registers a parameterless constructor with MetaDataFactoryRegister.
 */
using OBVATO.Core.DataObjects;
using System;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Properties;

namespace OBVATO.Core.MetaData
{
    public class InfoBureauMetaData : BaseMetaData
    {
        /// <summary>
        /// Contact ids are plain integers, so an unset contact reads as 0 rather than null.
        /// </summary>
        private Int32 m_PhoneId;

        private Int32 m_FaxId;

        private Int32 m_EmailId;

        private String m_CodeCivil;
        private String m_CodePenal;
        private DateTime? m_FinancialYearStart;
        private DateTime? m_FinancialYearEnd;
        private DateTime? m_FinancialYearConversion;

        private CreditLimitInfo m_CreditLimitInfo;

        /// <summary>
        /// Nullable template ids distinguish "no template chosen" from any stored id.
        /// </summary>
        private Int32? m_InvoiceTemplateId;
        private String m_InvoiceAccountStatementHeader;
        private Int32? m_AccountStatementTemplateId;
        private Boolean m_ManageAccountStatement;
        private Int32? m_InvoiceProjectReportTemplateId;
        private DateTime? m_ActivityLimitDate;
        private Boolean m_ActivityLimitForbidded;
        private String m_JudicialDistrictCode;

        public Int32 PhoneId
        {
            get { return m_PhoneId; }
            // Assigning the current value again raises no notification.
            set { if (m_PhoneId != value)
            {
                m_PhoneId = value;
                NotifyPropertyChanged(nameof(PhoneId));
            } }
        }

        public Int32 FaxId
        {
            get { return m_FaxId; }
            set { if (m_FaxId != value) { m_FaxId = value; NotifyPropertyChanged(nameof(FaxId)); } }
        }

        public Int32 EmailId
        {
            get { return m_EmailId; }
            set
            {
                if (m_EmailId != value)
                {
                    m_EmailId = value;
                    NotifyPropertyChanged(nameof(EmailId));
                }
            }
        }

        public String CodeCivil
        {
            get { return m_CodeCivil; }
            set { if (m_CodeCivil != value) { m_CodeCivil = value; NotifyPropertyChanged(nameof(CodeCivil)); } }
        }

        public String CodePenal
        {
            get { return m_CodePenal; }
            set { if (m_CodePenal != value) { m_CodePenal = value; NotifyPropertyChanged(nameof(CodePenal)); } }
        }

        /// <summary>
        /// Still notifies on change despite being obsolete, so existing bindings keep working.
        /// </summary>
        [System.Obsolete]
        public DateTime? FinancialYearStart
        {
            get { return m_FinancialYearStart; }
            set { if (m_FinancialYearStart != value) { m_FinancialYearStart = value; NotifyPropertyChanged(nameof(FinancialYearStart)); } }
        }

        [System.Obsolete]
        public DateTime? FinancialYearEnd
        {
            get { return m_FinancialYearEnd; }
            set { if (m_FinancialYearEnd != value) { m_FinancialYearEnd = value; NotifyPropertyChanged(nameof(FinancialYearEnd)); } }
        }

        [System.Obsolete]
        public DateTime? FinancialYearConversion
        {
            get { return m_FinancialYearConversion; }
            set { if (m_FinancialYearConversion != value) { m_FinancialYearConversion = value; NotifyPropertyChanged(nameof(FinancialYearConversion)); } }
        }

        public CreditLimitInfo CreditLimitInfo
        {
            get
            {
                // Lazily created so callers can read and edit limits without a null check.
                // Creating the object itself raises no notification.
                if (m_CreditLimitInfo == null)
                {
                    m_CreditLimitInfo = new CreditLimitInfo();
                    m_CreditLimitInfo.PropertyChanged += m_CreditLimitInfo_PropertyChanged;
                }
                return m_CreditLimitInfo;
            }
            set { if (m_CreditLimitInfo != value){
                    // Detaches from the replaced object so its later edits no longer notify this
                    // instance.
                    if (m_CreditLimitInfo!=null)
                    {
                        m_CreditLimitInfo.PropertyChanged -= m_CreditLimitInfo_PropertyChanged;
                    }
                    // Null may be assigned; the next read then creates and hooks a new default
                    // object.
                    m_CreditLimitInfo = value;
                    if (m_CreditLimitInfo != null)
                    {
                        m_CreditLimitInfo.PropertyChanged += m_CreditLimitInfo_PropertyChanged;
                    }
                    NotifyPropertyChanged(nameof(CreditLimitInfo));
                } }
        }

        public Int32? InvoiceTemplateId
        {
            get { return m_InvoiceTemplateId; }
            set { if (m_InvoiceTemplateId != value) { m_InvoiceTemplateId = value; NotifyPropertyChanged(nameof(InvoiceTemplateId)); } }
        }

        public String InvoiceAccountStatementHeader
        {
            get { return m_InvoiceAccountStatementHeader; }
            set { if (m_InvoiceAccountStatementHeader!= value) { m_InvoiceAccountStatementHeader = value; NotifyPropertyChanged(nameof(InvoiceAccountStatementHeader)); } }
        }

        public Int32? AccountStatementTemplateId
        {
            get { return m_AccountStatementTemplateId; }
            set { if (m_AccountStatementTemplateId != value) { m_AccountStatementTemplateId = value; NotifyPropertyChanged(nameof(AccountStatementTemplateId)); } }
        }

        public Boolean ManageAccountStatement
        {
            get { return m_ManageAccountStatement; }
            set { if (m_ManageAccountStatement != value) { m_ManageAccountStatement = value; NotifyPropertyChanged(nameof(ManageAccountStatement)); } }
        }

        public Int32? InvoiceProjectReportTemplateId
        {
            get { return m_InvoiceProjectReportTemplateId; }
            set { if (m_InvoiceProjectReportTemplateId != value) { m_InvoiceProjectReportTemplateId = value; NotifyPropertyChanged(nameof(InvoiceProjectReportTemplateId)); } }
        }

        public DateTime? ActivityLimitDate
        {
            get { return m_ActivityLimitDate; }
            set { if (m_ActivityLimitDate != value) { m_ActivityLimitDate = value; NotifyPropertyChanged(nameof(ActivityLimitDate)); } }
        }

        public Boolean ActivityLimitForbidded
        {
            get { return m_ActivityLimitForbidded; }
            set { if (m_ActivityLimitForbidded != value) { m_ActivityLimitForbidded = value; NotifyPropertyChanged(nameof(ActivityLimitForbidded)); } }
        }

        public String JudicialDistrictCode
        {
            get { return m_JudicialDistrictCode; }
            set { if (m_JudicialDistrictCode!=value) { m_JudicialDistrictCode = value; NotifyPropertyChanged(nameof(JudicialDistrictCode)); } }
        }

        /// <summary>
        /// Collapses any change inside the credit limit into a single CreditLimitInfo change,
        /// whatever the inner property name was.
        /// </summary>
        private void m_CreditLimitInfo_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.NotifyPropertyChanged(nameof(CreditLimitInfo));
        }
    }

    public class InfoBureauMetaDataFactory : MetaDataFactoryRegister<InfoBureauMetaData>
    {
        public InfoBureauMetaDataFactory() 
            : base(() => new InfoBureauMetaData())
        { }
    }
}
