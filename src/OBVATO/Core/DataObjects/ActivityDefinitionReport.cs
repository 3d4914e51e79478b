/*
 * Supplies the activity definition report with its data source and its row type. GetDAInstance
 * builds a DAActivityDefinitionReport collector on the context's storage. CreateInstance wraps
 * each fetched attribute collection in an ActivityDefinitionReportItem bound to the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class ActivityDefinitionReport : BaseReport<ActivityDefinitionReportItem>
    {
        private Logger m_logger;

        public ActivityDefinitionReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAActivityDefinitionReport(Context.Storage);
        }

        protected override ActivityDefinitionReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ActivityDefinitionReportItem(attributes, Context);
        }

        /// <summary>
        /// Created on first read and then cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(ActivityDefinitionReport).FullName)); }
        }
    }
}
