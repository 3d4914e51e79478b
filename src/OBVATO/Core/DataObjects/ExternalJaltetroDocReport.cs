/*
 * Report over external Jaltetro documents. It ties a data-access collector built on the context's
 * storage to a row type that is built from each returned attribute collection together with the
 * context. A logger is created lazily under the report's full type name.
 */
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    //*************************************************************************************************
    public class ExternalJaltetroDocReport : BaseReport<ExternalJaltetroDocReportItem>
    {
        private Logger m_logger = null;

        //*************************************************************************************************
        public ExternalJaltetroDocReport(Context context) : base(context) { }

        //*************************************************************************************************
        internal override Core.DataAccess.DataAccessCollector GetDAInstance()
        {
            // Each call builds a new data-access collector on the current context storage.
            return new DataAccess.DAExternalJaltetroDocReport(Context.Storage);
        }

        //*************************************************************************************************
        protected override ExternalJaltetroDocReportItem CreateInstance(DataAccess.JCAttributeCollection attributes)
        {
            return new ExternalJaltetroDocReportItem(attributes, Context);
        }

        //*************************************************************************************************
        private Logger Log
        {
            get
            {
                // The logger is created on first access and then cached for the lifetime of this
                // report instance.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ExternalJaltetroDocReport");
                }

                return m_logger;
            }
        }
    }
}
