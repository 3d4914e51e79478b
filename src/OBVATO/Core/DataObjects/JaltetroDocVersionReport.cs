/*
 * Version report built directly on BaseReport rather than JaltetroDocBaseReport, so no login id,
 * permission flag or restricted actor list reaches its DAJaltetroDocVersionReport collector;
 * CreateInstance wraps each attribute collection in a JaltetroDocVersionReportItem bound to the
 * context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Order;
using OBVATO.Core.Range;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocVersionReport : BaseReport<JaltetroDocVersionReportItem>
    {
        public JaltetroDocVersionReport(Context context)
            : base(context)
        {
        }

        public const string c_ActorAlias = "act";

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAJaltetroDocVersionReport(this.Context.Storage);
        }

        protected override JaltetroDocVersionReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocVersionReportItem(attributes, this.Context);
        }

        private Logger m_logger;

        /// <summary>
        /// Logger is created on first read and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocVersionReport");
                }
                return m_logger;
            }
        }

    }

}
