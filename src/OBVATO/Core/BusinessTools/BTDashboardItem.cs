/*
 * Counts and lists dashboard item reports and syncs their filter options, with every path building
 * its query through BuildCriteria. BuildCriteria joins search words, a filter collection and extra
 * criteria with AND, and returns null when none of them adds anything. GetDashboardItemReportCount
 * and GetDashboardItemReportList pass that criteria to a DashboardItemReport collection.
 * SyncFilters passes it to BTFilter.SyncFilters through a DADashboardItemReport, but only when the
 * permission manager says the context could have read access to DashboardItem.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public static class BTDashboardItem
    {
        public static long GetDashboardItemReportCount(Context context, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null)
        {
            var dashboardItemReportCollection = new DashboardItemReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            return dashboardItemReportCollection.QueryCount(criteria);
        }

        /// <summary>
        /// Query is used when specific attributes are requested and Load when they are not; both
        /// receive the same criteria, offset and limit. Any status other than Success makes the
        /// method return null instead of a partly filled collection, so callers must check for
        /// null.
        /// </summary>
        public static DashboardItemReport GetDashboardItemReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
            FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            var dashboardItemReportCollection = new DashboardItemReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            dashboardItemReportCollection.SortDescriptor = sortDescriptor;

            Status status = Status.Success;

            if (attributes != null)
            {
                status = dashboardItemReportCollection.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = dashboardItemReportCollection.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                dashboardItemReportCollection = null;
            }

            return dashboardItemReportCollection;
        }

        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null,
            ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            var permissionManager = Singleton<PermissionManager>.Instance;

            if (permissionManager.CouldHaveAccess(typeof(DashboardItem), (Int32)AccessType.Read, context))
            {
                var da = new DADashboardItemReport(context.Storage);
                // With syncWithSearchWordsOnly true, which is the default, the filters are left
                // out of the criteria. The filter options are then computed from the search words
                // and additional criteria only, while the same filters are still handed to
                // BTFilter.SyncFilters to be updated.
                var criteria = BuildCriteria(searchWords, !syncWithSearchWordsOnly ? filters : null, additionalCriteria);

                BTFilter.SyncFilters(da, criteria, filters, context);
            }
        }

        /// <summary>
        /// Each non-blank search word becomes its own nested group holding a Like criterion on the
        /// UserString value, and all groups are joined with AND, so a row must match every word.
        /// For example, ["tax", " ", "2020"] gives two groups, because the blank entry is skipped.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            var criteria = new Criteria();

            if (searchWords != null)
            { // single word should use the Criterion Contains
                foreach (string searchWord in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    var leftCriteria = new Criteria();
                    leftCriteria.Add(new Criterion(ListEntity.UserString, UserStringAttributes.Value, searchWord, Criterion.Operators.Like),
                        Criteria.LogicalOperartors.And);
                    criteria.Add(leftCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty criteria is turned into null, so callers pass "no condition" rather than an
            // empty criteria object to QueryCount, Load or SyncFilters.
            if (!criteria.IsEmpty)
            {
                return criteria;
            }
            return null;
        }
    }
}
