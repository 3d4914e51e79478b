/*
 * Activity report collection built on the generic report base: it supplies a data-access object
 * bound to the context's storage, and it wraps each fetched attribute set in an activity report
 * item sharing the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class ActivityReport : BaseReport<ActivityReportItem>
    {
        public const string c_Prefix = "actr";
        public const string c_NoteAlias = "n";

        private Logger m_logger;

        public ActivityReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // FetchSrcTransId is copied into the new object when it is built, so a later change to
            // the flag only reaches objects created after it.
            return new DAActivityReport(Context.Storage)
            {
                FetchSrcTransId = FetchSrcTransId
            };
        }

        protected override ActivityReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ActivityReportItem(attributes, Context);
        }

        public bool FetchSrcTransId { get; set; }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ActivityReport"));
    }
}
