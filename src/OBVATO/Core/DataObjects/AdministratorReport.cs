/*
 * Builds a report of administrator items for one corporation and language, optionally narrowed to
 * the given function system ids. Callers set GroupByDate and the date range on the report.
 * GetDAInstance copies them into a new DAAdministratorReport, and CreateInstance wraps each
 * attribute collection in an AdministratorReportItem.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataObjects
{
    public class AdministratorReport : BaseReport<AdministratorReportItem>
    {
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.AdministratorReport");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        private string m_language;
        private int m_corpoId;
        private int[] m_FunctionSystemIds;
        public bool GroupByDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public AdministratorReport(int corporationId, string language, Context context = null, int[] functionSystemIds = null) : base(context)
        {
            m_corpoId = corporationId;
            m_language = language;
            GroupByDate = true;
            m_FunctionSystemIds = functionSystemIds;
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // Each call builds a fresh collector from the current property values, so GroupByDate
            // and the dates must be set before this call; null dates are passed through as they
            // are.
            return new DAAdministratorReport(Context.Storage, m_corpoId, m_language, m_FunctionSystemIds) { GroupByDate = GroupByDate, StartDate = StartDate, EndDate = EndDate };
        }

        protected override AdministratorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new AdministratorReportItem(attributes, Context);
        }
    }
}
