/*
 * Supplies the external outlay report with its data source and row type. GetDAInstance builds a
 * DAExternalOutlayReport collector on the context's storage, and CreateInstance wraps each fetched
 * attribute collection in an ExternalOutlayReportItem tied to the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class ExternalOutlayReport : BaseReport<ExternalOutlayReportItem>
    {
        public const string c_Prefix = "eor";
        
        private Logger m_logger;

        public ExternalOutlayReport(Context context)
            : base(context)
        {
            
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAExternalOutlayReport(Context.Storage);
        }

        protected override ExternalOutlayReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ExternalOutlayReportItem(attributes, Context);
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(ExternalOutlayReport).FullName)); }
        }
    }
}
