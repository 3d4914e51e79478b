/*
 * Builds disponibility reports for a set of assignee actor ids. Each method creates a
 * DisponibilityReport with AssigneeActorIds set, then loads rows, fetches ids or counts them.
 * GetPrivateCriteria builds the access restrictions for activities and matters from BTActivity and
 * BTMatter.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.BusinessTools
{
    public static class BTDisponibilityReport
    {
        /// <summary>
        /// Joins five restriction criteria: activity code role, actor ids, matter access,
        /// disallowed indexed matter types and employee matter restriction.
        /// BTTimeSheet.GetTimeSheetDefaultCriteria joins the same five after its own criteria.
        /// </summary>
        public static ICriteria GetPrivateCriteria(Context context)
        {
            ICriteria accessMatterRestriction = BTActivity.AppendMatterRestrictionCriteria(context);
            ICriteria matterRestriction = BTMatter.GetEmployeeMatterRestrictionCriteria(context);
            ICriteria notAllowedMattersCriteria = BTMatter.GetNotAllowedIndexedMatterTypeCriteria(context, false, false);
            ICriteria activityCodeRoleIdCriteria = BTActivity.GetActivityCodeRoleIdCriteria(context);
            ICriteria actorIdsRestriction = BTActivity.GetActorIdsRestriction(context);
            return BTCriteria.JoinCriteria(activityCodeRoleIdCriteria, actorIdsRestriction, accessMatterRestriction, notAllowedMattersCriteria, matterRestriction);
        }
        public static DisponibilityReport GetDisponibilityReportList(Context context, int[] assigneeActorIds, SortDescriptor sortDescriptor = null, ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            DisponibilityReport report = new DisponibilityReport(context) { AssigneeActorIds = assigneeActorIds };
            report.SortDescriptor = sortDescriptor;
            var result = Status.Success;
            // A non-null attribute list queries just those attributes; otherwise the full report
            // is loaded. Query and Load take offset before limit, the reverse of this method's
            // parameters.
            if (attributes != null)
            {
                result = report.Query(attributes, additionalCriteria, offset, limit);
            }
            else
            {
                result = report.Load(additionalCriteria, offset, limit);
            }
            // Any status other than Success makes the method return null, so callers must check
            // for null rather than for an empty report.
            if (result != Status.Success)
                report = null;
            return report;
        }
        public static System.Collections.Generic.List<int> GetDisponibilityReportIds(Context context, int[] assigneeActorIds, SortDescriptor sortDescriptor = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            return new DisponibilityReport(context) { AssigneeActorIds = assigneeActorIds, SortDescriptor = sortDescriptor }.GetIds(IndexedDataEntity.Activity, idAttribute, null, additionalCriteria, false, null);
        }
        public static long GetDisponibilityReportCount(Context context, int[] assigneeActorIds, ICriteria additionalCritria = null)
        {
            var report = new DisponibilityReport(context) { AssigneeActorIds = assigneeActorIds };
            return report.QueryCount(additionalCritria);
        }
    }
}
