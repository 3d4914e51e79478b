/*
 * Serves the disponibility report, whose data source depends on two inputs: the caller's
 * AssigneeActorIds and the private criteria computed from the context. Changing the assignee list
 * discards the cached data access instance, so the next build picks up the new ids.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class DisponibilityReport : BaseReport<DisponibilityReportItem>
    {
        public const string c_Prefix = "disr";

        private int[] m_AssigneeActorIds;
        private Logger m_logger;

        public DisponibilityReport(Context context) : base(context) { }

        /// <summary>
        /// The comparison is by reference. Assigning a different array resets DataAccessInstance,
        /// while editing the current array in place or reassigning the same one does not.
        /// </summary>
        public int[] AssigneeActorIds
        {
            get { return m_AssigneeActorIds; }
            set
            {
                if (m_AssigneeActorIds != value)
                {
                    m_AssigneeActorIds = value;
                    DataAccessInstance = null;
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // The criteria are recomputed from the context each time a data access instance is
            // built.
            ICriteria criteria = BusinessTools.BTDisponibilityReport.GetPrivateCriteria(Context);
            return new DADisponibilityReport(Context.Storage)
            {
                PrivateCriteria = criteria,
                AssigneeActorIds = AssigneeActorIds
            };
        }

        protected override DisponibilityReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new DisponibilityReportItem(attributes, Context);
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DisponibilityReport).FullName)); }
        }
    }
}
