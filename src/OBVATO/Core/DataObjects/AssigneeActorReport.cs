/*
 * Plugs assignee-actor data into the generic report: GetDAInstance gives the base report a
 * DAAssigneeActorReport over the context's storage, and CreateInstance wraps each attribute
 * collection it is handed in an AssigneeActorReportItem tied to the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Extensions;
using OBVATO.Core.Filter;
using OBVATO.Core.Order;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class AssigneeActorReport : BaseReport<AssigneeActorReportItem>
    {
        public const string c_Prefix = "ass_act";

        private Logger m_logger;

        public AssigneeActorReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAAssigneeActorReport(this.Context.Storage);
        }

        protected override AssigneeActorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new AssigneeActorReportItem(attributes, this.Context);
        }

        /// <summary>
        /// Builds the named logger on first read and keeps it in m_logger for every later read.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.AssigneeActorReport");
                }
                return m_logger;
            }
        }
    }
}
