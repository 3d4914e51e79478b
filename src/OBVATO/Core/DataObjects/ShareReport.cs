using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataObjects
{

    /// <summary>
    /// Represent a line in ShareReport.
    /// A line represent a list of the owners and the number of shares they own.
    /// </summary>
    public class ShareReportItem : BaseReportItem
    {
        /// <summary>
        /// Instantiate a new instance of <see cref="ShareReportItem" />.
        /// </summary>
        /// <param name="attributes">The currrent line attribute.</param>
        /// <param name="context">The context of this report item.</param>
        public ShareReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
            // The Time attribute is derived from Date once, here; changing Date later does not
            // update Time.
            SetTime();
        }

        /// <summary>
        /// Represent the identifier of the owner of the shares.
        /// This is his business identifier.
        /// </summary>
        public int ActorId
        {
            get { return Attributes[ShareReportAttributes.PER_Id].CastTo<int>(); }
        }

        /// <summary>
        /// Represent the identifier of the corporation.
        /// </summary>
        public int CorporationId
        {
            get { return Attributes[ShareReportAttributes.CorporationId].CastTo<int>(); }
        }

        /// <summary>
        /// Represent the name of the owner of the shares.
        /// </summary>
        public string Name
        {
            get { return Attributes[ShareReportAttributes.Name].CastTo<string>(); }
        }

        /// <summary>
        /// Address of the owner as read from the report line.
        /// </summary>
        public string Address
        {
            get { return Attributes[ShareReportAttributes.Address].CastTo<string>(); }
        }
        /// <summary>
        /// Represent the category identifier of the shares.
        /// </summary>
        public int CategoryId
        {
            get { return Attributes[ShareReportAttributes.CategoryId].CastTo<int>(); }
        }
        
        /// <summary>
        /// Represent the category reference of the shares.
        /// </summary>
        public string Category
        {
            get { return Attributes[ShareReportAttributes.Category].CastTo<string>(); }
        }
        
        /// <summary>
        /// Series of the share category as read from the report line.
        /// </summary>
        public string Series
        {
            get { return Attributes[ShareReportAttributes.Series].CastTo<string>(); }
        }

        /// <summary>
        /// Represent the check date.
        /// </summary>
        public DateTime Date
        {
            get { return Attributes[ShareReportAttributes.Date].CastTo<DateTime>();}
        }

        /// <summary>
        /// Writes Time as a short time string only when Date carries an hour or minute; a midnight
        /// value gives an empty string, so date-only rows show no time. For example 14:30 gives the
        /// culture's short form of 14:30, and 00:00 gives "".
        /// </summary>
        public void SetTime()
        {
            DateTime dt = Date;
            // Seconds are ignored, so 00:00:45 counts as midnight and yields an empty Time.
            if (dt.Hour != 0 || dt.Minute != 0 )
            {
                Attributes[ShareReportAttributes.Time] = dt.ToString("t");
            }
            else
                Attributes[ShareReportAttributes.Time] = "";
        }

        /// <summary>
        /// Represent the time of the check date.
        /// </summary>
        public string Time
        {
            get { return Attributes[ShareReportAttributes.Time].CastTo<string>(); }
        }

        /// <summary>
        /// Represent the details describing this transaction
        /// </summary>
        public string Details
        {
            get { return Attributes[ShareReportAttributes.Details].CastTo<string>(); }
        }

        /// <summary>
        /// Represent the number of the transaction.
        /// </summary>
        public string TransfertNumber
        {
            get { return Attributes[ShareReportAttributes.TransfertNumber].CastTo<string>(); }
        }

        /// <summary>
        /// Represent the number of the certificate.
        /// </summary>
        public string CertificateNumber
        {
            get { return Attributes[ShareReportAttributes.CertificateNumber].CastTo<string>(); }
        }

        /// <summary>
        /// Reference of the certificate canceled by this line, as read from the attributes.
        /// </summary>
        public string CanceledCertificate
        {
            get { return Attributes[ShareReportAttributes.CanceledCertificate].CastTo<string>(); }
        }
        /// <summary>
        /// Represent the selling price per share in this transaction.
        /// </summary>
        public decimal? ConsiderationPerShare
        {
            get { return Attributes[ShareReportAttributes.ConsiderationPerShare].CastTo<decimal?>(); }
        }
        
        /// <summary>
        /// Represent the number of shares in this transaction.
        /// </summary>
        public decimal? NumberOfShare
        {
            get { return Attributes[ShareReportAttributes.NumberOfShare].CastTo<decimal?>(); }
        }

        /// <summary>
        /// Represent the Total price is this transation.
        /// </summary>
        public decimal? ConsiderationTotal
        {
            get { return Attributes[ShareReportAttributes.ConsiderationTotal].CastTo<decimal?>(); }
        }

        /// <summary>
        /// Represent the amount paid in this transation.
        /// </summary>
        public decimal? PaidTotal
        {
            get { return Attributes[ShareReportAttributes.PaidTotal].CastTo<decimal?>(); }
        }
        
        /// <summary>
        /// Represent the amount due in this transation.
        /// </summary>
        public decimal? DueTotal
        {
            get { return Attributes[ShareReportAttributes.DueTotal].CastTo<decimal?>(); }
        }

        /// <summary>
        /// Represent the owner balance after the transation.
        /// </summary>
        public decimal? Balance
        {
            get { return Attributes[ShareReportAttributes.Balance].CastTo<decimal?>(); }
        }

        /// <summary>
        /// Free text note attached to the line.
        /// </summary>
        public string Note
        {
            get { return Attributes[ShareReportAttributes.Note].CastTo<string>(); }
        }

        /// <summary>
        /// Represent the associated info detail to this transaction
        /// 
        /// if the transaction is a regitry then this property will be the folio number
        /// the request number for a FOA
        /// Seller & Assignor:percentage of the company for transaction between owner
        /// </summary>
        public string CustomDetails
        {
            get { return Attributes[ShareReportAttributes.CustomDetails].CastTo<string>(); }
        }

        /// <summary>
        /// Raw operation type code from the Type attribute; its values are interpreted by callers.
        /// </summary>
        public int OperationType
        {
            get { return Attributes[ShareReportAttributes.Type].CastTo<int>(); }
        }

        /// <summary>
        /// Identifier of a related transaction, or null when the line has none.
        /// </summary>
        public int? LinkedTransactionId
        {
            get { return Attributes[ShareReportAttributes.LinkedTransactionId].CastTo<int?>(); }
        }
    }

    /// <summary>
    /// Represent the share report object.
    /// </summary>
    public class ShareReport : BaseReport<ShareReportItem>
    {

        private string m_language;

        private Logger m_logger;

        private int m_corpoId;

        private DateTime m_reportDate;

        /// <summary>
        /// Instantiate a new instance of <see cref="ShareReport" />.
        /// </summary>
        /// <param name="corporationId">The corporation for the report.</param>
        /// <param name="reportDate">The date of the report.</param>
        /// <param name="language">The language of the report.</param>
        /// <param name="context">The context of execution for this report.</param>
        public ShareReport(int corporationId, DateTime reportDate, string language, Context context = null)
            : base(context)
        {
            m_corpoId = corporationId;
            m_reportDate = reportDate;
            m_language = language;
        }

        /// <summary>
        /// Builds the data access object from the values captured in the constructor, so the report
        /// reads the corporation, date and language given at construction.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {            
            return new DAShareReport(Context.Storage, m_corpoId, m_reportDate, m_language);
        }

        /// <summary>
        /// Each loaded row becomes an item sharing this report's context, which also fills its Time
        /// attribute.
        /// </summary>
        protected override ShareReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ShareReportItem(attributes, Context);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ShareReport");
                }
                return m_logger;
            }
        }
    }
}
