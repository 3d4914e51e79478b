/*
 * Report collection whose data-access object depends on the chosen report type: there is one for
 * by-employee, one for by-employee-and-matter, and a general one for every other type. Each
 * fetched attribute set becomes a report item that shares this context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class TECReport : BaseReport<TECReportItem>
    {
        public const string c_Prefix = "tecr";
        public const string c_NoteAlias = "n";

        private TECReportType m_Type;
        private Logger m_logger;

        public TECReport(Context context): base(context)
        {
        }

        public TECReportType ReportType 
        { 
            get => m_Type;
            set
            {
                // The instance is cleared only on a real change, so a new data-access object of
                // the matching kind must be made. Reassigning the same type keeps the existing
                // one.
                if (m_Type != value)
                {
                    m_Type = value;
                    DataAccessInstance = null;
                }
            } 
        }

        internal override DataAccessCollector GetDAInstance()
        {
            DATECReport instance = null;
            // Every value other than Employee and EmployeeMatter falls through to the plain
            // DATECReport.
            switch (m_Type)
            {
                case TECReportType.Employee:
                    instance = new DATECByEmployeeReport(Context.Storage);
                    break;
                case TECReportType.EmployeeMatter:
                    instance = new DATECByEmployeeMatterReport(Context.Storage);
                    break;
                default:
                    instance = new DATECReport(Context.Storage);
                    break;
            }
            return instance;
        }

        protected override TECReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new TECReportItem(attributes, Context);
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.TECReport")); 
    }
}
