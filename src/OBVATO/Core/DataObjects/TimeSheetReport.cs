/*
 * Supplies the base report with its data access collector and with the factory that wraps each
 * attribute collection in a TimeSheetReportItem bound to the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class TimeSheetReport : BaseReport<TimeSheetReportItem>
    {
        #region Constructors

        public TimeSheetReport(Context context): base(context)
        {
        }

        #endregion constructors

        #region prefixes

        /// <summary>
        /// These are short aliases for the report. c_TimeEntryActorAlias is also the table alias of
        /// the employee filter in TimeSheetReportFilters.
        /// </summary>
        public const string c_Prefix = "ts";
        public const string c_MatterClientActorAlias = "mca";
        public const string c_TimeEntryActorAlias = "tea";
        public const string c_NoteAlias = "n";
        #endregion
        private Logger m_logger;
        /// <summary>
        /// The logger is looked up on first use and then cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.TimeSheetReport"));

        #region Data Access Handling
        internal override DataAccessCollector GetDAInstance()
        {
            // The current user's actor id is read when the collector is created.
            return new DATimeSheetReport(Context.Storage)
            {
                CurrentUserActorId = Context.GetCurrentUserActorId()
            };
        }

        #endregion Data Access Handling

        #region Business Logic
        protected override TimeSheetReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new TimeSheetReportItem(attributes, Context);
        }
        #endregion business logic
    }
}
