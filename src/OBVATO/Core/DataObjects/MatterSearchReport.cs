/*
 * Produces the matter search report. The data-access collector is built for the given search names
 * and receives one combined activity-permission criterion. Each row it returns is wrapped in a
 * MatterSearchReportItem bound to the same Context.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    public class MatterSearchReport : BaseReport<MatterSearchReportItem>
    {
        public MatterSearchReport(Context context, IEnumerable<string> searchNames) : base(context)
        {
            // SearchNames is stored as given and is handed to the collector each time
            // GetDAInstance runs.
            SearchNames = searchNames;
        }

        public IEnumerable<string> SearchNames { get; set; }

        internal override DataAccessCollector GetDAInstance()
        {
            
            var dataCollector = new DAMatterSearchReport(this.Context.Storage, SearchNames);

            // Five restrictions are computed from the current Context: the activity matter
            // restriction, employee matter restriction, disallowed matter types, activity code
            // role ids and actor ids.
            var activityRestrictionCriteria = BTActivity.AppendMatterRestrictionCriteria(Context);
            var employeeRestrictionCriteria = BTMatter.GetEmployeeMatterRestrictionCriteria(Context);
            var matterTypeRestrictionCriteria = BTMatter.GetNotAllowedIndexedMatterTypeCriteria(Context, false, true);
            var activityCodeRoleIdCriteria = BTActivity.GetActivityCodeRoleIdCriteria(Context);

            var indexedActivityActorIdCriteria = BTActivity.GetActorIdsRestriction(Context);

            var criteriaList = new ICriteria[] { activityCodeRoleIdCriteria, indexedActivityActorIdCriteria, activityRestrictionCriteria, matterTypeRestrictionCriteria, employeeRestrictionCriteria };

            // JoinCriteria merges the five criteria of the array into the single criterion set on
            // the collector.
            dataCollector.ActivitiesPermissionsCriteria = BTCriteria.JoinCriteria(criteriaList);

            return dataCollector;
        }

        protected override MatterSearchReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new MatterSearchReportItem(attributes, Context);
        }

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSearchReport");
                }
                return m_logger;
            }
        }
    }
}
