/*
 * Reuses the template guide report with a different data source: only GetDAInstance is overridden,
 * returning a DAFormItemGuideReport over the context's storage, and the rest of the behavior is
 * inherited from TemplateGuideReport unchanged.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Order;
using OBVATO.Core.Range;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class FormItemGuideReport : TemplateGuideReport
    {
        private Logger m_logger;

        public FormItemGuideReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAFormItemGuideReport(this.Context.Storage);
        }

        /// <summary>
        /// Created on first read, then reused from m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.FormItemGuideReport");
                }
                return m_logger;
            }
        }
    }
}
