using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataObjects
{

    /// <summary>
    /// Represent a line in ShareTransfertReport.
    /// A line represent a transfert of shares between a transferor and an assignee.
    /// </summary>
    public class ShareTransfertReportItem : BaseReportItem
    {
        /// <summary>
        /// Instantiate a new instance of <see cref="ShareTransfertReportItem" />.
        /// </summary>
        /// <param name="attributes">The currrent line attribute.</param>
        /// <param name="context">The context of this report item.</param>
        public ShareTransfertReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
            // Time is computed from Date at construction, so Date must already be present in the
            // attributes.
            SetTime();
        }
        
        /// <summary>
        /// Represent the category reference of the shares.
        /// </summary>
        public string Category
        {
            get { return Attributes[ShareTransfertReportAttributes.Category].CastTo<string>(); }
        }
        
        /// <summary>
        /// Series of the share category for this transfer.
        /// </summary>
        public string Series
        {
            get { return Attributes[ShareTransfertReportAttributes.Series].CastTo<string>(); }
        }
        /// <summary>
        /// Description of the share category for this transfer.
        /// </summary>
        public string CategoryDescription
        {
            get { return Attributes[ShareTransfertReportAttributes.CategoryDescription].CastTo<string>(); }
        }
        /// <summary>
        /// Represent the category identifier of the shares.
        /// </summary>
        public int CategoryId
        {
            get { return Attributes[ShareTransfertReportAttributes.CategoryId].CastTo<int>(); }
        }
        
        /// <summary>
        /// Represent the reference of the Transaction
        /// </summary>
        public string Number
        {
            get { return Attributes[ShareTransfertReportAttributes.Number].CastTo<string>(); }
        }
        
        /// <summary>
        /// Represent the transfert date.
        /// </summary>
        public DateTime Date
        {
            get { return Attributes[ShareTransfertReportAttributes.Date].CastTo<DateTime>(); }
        }
        
        /// <summary>
        /// Same rule as the share report line: an empty Time at midnight, otherwise the short time
        /// of Date; seconds are ignored.
        /// </summary>
        public void SetTime()
        {
            DateTime dt = Date;
            if (dt.Hour != 0 || dt.Minute != 0 )
            {
                Attributes[ShareTransfertReportAttributes.Time] = dt.ToString("t");
            }
            else
                Attributes[ShareTransfertReportAttributes.Time] = "";
        }

        /// <summary>
        /// Represent the name of the transferor.
        /// </summary>
        public string Transferor
        {
            get { return Attributes[ShareTransfertReportAttributes.Transferor].CastTo<string>(); }
        }
        
        /// <summary>
        /// Represent the name of the assignee.
        /// </summary>
        public string Assignee
        {
            get { return Attributes[ShareTransfertReportAttributes.Assignee].CastTo<string>(); }
        }
        
        /// <summary>
        /// Represent the number of shares transfered to the assignee.
        /// </summary>
        public decimal? NumberOfShares
        {
            get { return Attributes[ShareTransfertReportAttributes.NumberOfShares].CastTo<decimal?>(); }
        }
        
        /// <summary>
        /// Represent the reference the canceled certificate.
        /// </summary>
        public string CanceledCertificate
        {
            get { return Attributes[ShareTransfertReportAttributes.CanceledCertificate].CastTo<string>(); }
        }
        
        /// <summary>
        /// Represent the reference the issued certificate.
        /// </summary>
        public string IssuedCertificate
        {
            get { return Attributes[ShareTransfertReportAttributes.IssuedCertificate].CastTo<string>(); }
        }

        /// <summary>
        /// Read from the CanceledQuantity attribute; the property name differs from the attribute
        /// name.
        /// </summary>
        public decimal? NumberOfCanceledShares
        {
            get { return Attributes[ShareTransfertReportAttributes.CanceledQuantity].CastTo<decimal?>(); }
        }
    }

    /// <summary>
    /// Represent the share transfert report object.
    /// </summary>
    public class ShareTransfertReport : BaseReport<ShareTransfertReportItem>
    {

        private string m_language;

        private Logger m_logger;

        private int m_corpoId;

        private DateTime m_reportDate;
        /// <summary>
        /// Instantiate a new instance of <see cref="ShareTransfertReport" />.
        /// </summary>
        /// <param name="corporationId">The corporation for the report.</param>
        /// <param name="reportDate">The date of the report.</param>
        /// <param name="language">The language of the report.</param>
        /// <param name="context">The context of execution for this report.</param>
        public ShareTransfertReport(int corporationId, DateTime reportDate, string language, Context context = null)
            : base(context)
        {
            m_corpoId = corporationId;
            m_reportDate = reportDate;
            m_language = language;
        }

        /// <summary>
        /// Uses the corporation, date and language captured at construction.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {            
            return new DAShareTransfertReport(Context.Storage, m_corpoId, m_reportDate, m_language);
        }

        /// <summary>
        /// Each row becomes an item bound to this report's context.
        /// </summary>
        protected override ShareTransfertReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ShareTransfertReportItem(attributes, Context);
        }

      
        /// <summary>
        /// Gets the logger instance to be used for logging purpose.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ShareTransfertReport");
                }
                return m_logger;
            }
        }
    }
}
