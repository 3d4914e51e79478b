/*
 * Supplies the dashboard item report with its data source and row type. The data access collector
 * is built on the context's storage and is told the language of the current culture. Each fetched
 * attribute collection becomes a DashboardItemReportItem bound to the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging; // for Logger

namespace OBVATO.Core.DataObjects
{
    public class DashboardItemReport : BaseReport<DashboardItemReportItem>
    {
        private Logger m_logger;

        public DashboardItemReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            // Language takes the culture's two-letter ISO code, so a French culture gives "fr".
            return new DADashboardItemReport(Context.Storage)
            {
                Language = Context.Culture.TwoLetterISOLanguageName
            };
        }

        protected override DashboardItemReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new DashboardItemReportItem(attributes, Context);
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DashboardItemReport).FullName)); }
        }
    }
}
