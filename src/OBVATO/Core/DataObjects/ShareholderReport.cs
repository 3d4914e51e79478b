/*
 * Builds a report of shareholder items for one corporation and language, optionally limited to the
 * given title system ids. GetDAInstance creates a DAShareholderReport over the context's storage
 * that carries the current StartDate and EndDate. CreateInstance turns each attribute collection
 * into a ShareholderReportItem.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataObjects
{
    public class ShareholderReport : BaseReport<ShareholderReportItem>
    {
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ShareholderReport");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        private string m_language;
        private int m_corpoId;
        private int[] m_titleSystemIds;

        /// <summary>
        /// Both dates start out null and are read only when GetDAInstance builds the collector, so
        /// set them before that call.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public ShareholderReport(int corporationId, string language, Context context = null, int[] titleSystemIds = null) : base(context)
        {
            m_corpoId = corporationId;
            m_language = language;
            m_titleSystemIds = titleSystemIds;
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAShareholderReport(Context.Storage, m_corpoId, m_language, m_titleSystemIds) { StartDate = StartDate, EndDate = EndDate };
        }

        protected override ShareholderReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ShareholderReportItem(attributes, Context);
        }
    }
}
