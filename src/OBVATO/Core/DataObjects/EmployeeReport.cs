/*
 * Supplies the employee report with its data source and row type. GetDAInstance builds a
 * DAEmployeeReport collector on the context's storage, and CreateInstance wraps each fetched
 * attribute collection in an EmployeeReportItem for the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class EmployeeReport : BaseReport<EmployeeReportItem>
    {
        private Logger m_logger;

        public EmployeeReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAEmployeeReport(Context.Storage);
        }

        protected override EmployeeReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new EmployeeReportItem(attributes, Context);
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(EmployeeReport).FullName)); }
        }
    }
}
