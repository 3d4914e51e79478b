/*
 * Serves the time sheet report. Helpers build search, filter, default and selection criteria, and
 * the load, id, count and index methods pass them to a new TimeSheetReport on each call. Search
 * words, filters and extra criteria always go through BuildCriteria, which returns null when
 * nothing was added. GetTimeSheetDefaultCriteria narrows rows by completion, date range and the
 * actor ids from GetVisibleActorIds, then adds access restrictions. FixIndexedTimesheet rebuilds
 * the indexed timesheet data by dropping its indexes, resyncing every activity and activity time
 * page by page, and recreating the indexes; DeactivateAllChronos stops every active chrono.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Localization;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects.Reporting;

namespace OBVATO.Core.BusinessTools
{
    public static class BTTimeSheet
    {
        /// <summary>
        /// Search words, filters and extra criteria are merged by BuildCriteria first, so the
        /// criteria handed to the report may be null when none were given.
        /// </summary>
        public static TimeSheetReport GetTimeSheetReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
          ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            TimeSheetReport report = new TimeSheetReport(context);

            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            report.SortDescriptor = sortDescriptor;
            var result = Status.Success;

            // With attributes only those columns are queried; otherwise the whole report is
            // loaded. Any status other than Success returns null instead of the report.
            if (attributes != null)
            {
                result = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                result = report.Load(criteria, offset, limit);
            }

            if (result != Status.Success)
                report = null;

            return report;
        }
        public static List<int> GetTimeSheetReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
         ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            TimeSheetReport report = new TimeSheetReport(context);

            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            return report.GetIds(null, idAttribute, null, criteria, false, null);
        }
        public static long GetTimeSheetReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            TimeSheetReport report = new TimeSheetReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);
            return report.QueryCount(criteria);
        }
        /// <summary>
        /// selectionCriteria goes to GetIndexes as its own argument, apart from the criteria merged
        /// from search words, filters and extra criteria.
        /// </summary>
        public static List<int> GetTimeSheetReportIndexes(Context context, ICriteria selectionCriteria, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
         ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            TimeSheetReport report = new TimeSheetReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            report.SortDescriptor = sortDescriptor;

            return report.GetIndexes(selectionCriteria, criteria, null);
        }
        public static TimeSheetReportFilters CreateFilters(Context context)
        {
            var filters = new TimeSheetReportFilters(context);
            filters.Initialize(true);
            return filters;
        }
        /// <summary>
        /// By default syncWithSearchWordsOnly drops the filters from the criteria, so the filter
        /// collection is synced against only the search words and extra criteria. Pass false to
        /// include the filters' own criteria too. The data access object gets the current user's
        /// actor id before syncing.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            DATimeSheetReport dataAccess = new DATimeSheetReport(context.Storage);
            dataAccess.CurrentUserActorId = context.GetCurrentUserActorId();

            var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
            BTFilter.SyncFilters(dataAccess, criteria, filters, context);
        }
        /// <summary>
        /// Each non-blank search word becomes a group that matches the activity search string
        /// (Similar), the matter number (Like) or the activity definition code (Like). The groups
        /// are ANDed, so every word must match at least one of the three; for the words "abc" and
        /// "42" this gives (abc in any field) AND (42 in any field). Filters and additional
        /// criteria are ANDed after the groups. The method returns null, not an empty Criteria,
        /// when nothing was added, including when every word is blank.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();

            if (searchWords != null)
            {
                foreach (var searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria subCriteria = new Criteria();
                    subCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardIndexedAttributes.SearchString, searchWord, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    subCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    subCriteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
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

            if (!criteria.IsEmpty)
                return criteria;
            return null;
        }
        /// <summary>
        /// Returns the actor ids whose time entries are visible for the view type. All returns an
        /// empty array, which GetTimeSheetDefaultCriteria reads as no actor restriction. Every
        /// other type starts with the current user: Team adds the colleagues of the current
        /// employee, InfoBureau adds the employees of the current info bureau, and any other type
        /// yields only the current user. The HashSet drops duplicates, such as the current user
        /// listed among the colleagues.
        /// </summary>
        public static int[] GetVisibleActorIds(Context context, EmployeeViewType viewType)
        {
            HashSet<int> ids = new HashSet<int>();
            if (viewType == EmployeeViewType.All)
            {
                return ids.ToArray();
            }

            ids.Add(context.GetCurrentUserActorId());

            if (viewType == EmployeeViewType.Team)
            {
                var currentEmployeeId = context.GetCurrentUserEmployeeId();
                ColleagueCollection colleagues = new ColleagueCollection(context);

                colleagues.Load(new Criterion(BusinessEntity.Colleague, ColleagueAttributes.ColleagueOfId, currentEmployeeId), 0, 0);

                System.Enum[] attributes = new System.Enum[]
                {
                    StandardAttributes.Id,
                    EmployeeAttributes.ActorId,
                };

                // Employees are loaded with just Id and ActorId and assigned to the colleagues so
                // that EmployeeRef is filled before ActorId is read below.
                var employees = colleagues.LoadEmployees(attributes);
                colleagues.AssignEmployees(employees);

                foreach (var colleague in colleagues)
                {
                    ids.Add(colleague.EmployeeRef.ActorId);
                }
            }
            else if (viewType == EmployeeViewType.InfoBureau)
            {
                var currentIB = context.GetCurrentInfoBureau();
                // Without a current info bureau, only the current user's id is returned.
                if (currentIB != null)
                {
                    var employees = new EmployeeCollection(context);
                    var ibEmployeeIds = employees.GetIds(EmployeeAttributes.ActorId, new Criterion(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, currentIB.Id), true);

                    if (ibEmployeeIds != null && ibEmployeeIds.Any())
                    {
                        ids.AddRange(ibEmployeeIds);
                    }
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// A null isComplete adds no completion filter. A date range is added when either bound is
        /// set, and both bounds are passed to DateRange as given. An empty visible actor list (view
        /// type All) adds no actor filter. The result is joined with the same five access
        /// restrictions as BTDisponibilityReport.GetPrivateCriteria.
        /// </summary>
        public static ICriteria GetTimeSheetDefaultCriteria(System.DateTime? startDate, System.DateTime? endDate, EmployeeViewType viewType, bool? isComplete, DataObjects.Context context)
        {
            Criteria criteria = new Criteria();

            if (isComplete != null)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, isComplete.Value), Criteria.LogicalOperartors.And);
            }
            if (startDate != null || endDate != null)
            {
                criteria.AddDateRangeCriteria(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.OccuredOn, new Utilities.Helpers.DateRange(startDate, endDate));
            }
            var visibleActorIds = BTTimeSheet.GetVisibleActorIds(context, viewType);
            if (visibleActorIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActorId, visibleActorIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }

            var accessMatterRestriction = BTActivity.AppendMatterRestrictionCriteria(context);
            var matterRestriction = BTMatter.GetEmployeeMatterRestrictionCriteria(context);
            var notAllowedMattersCriteria = BTMatter.GetNotAllowedIndexedMatterTypeCriteria(context, false, false);

            var activityCodeRoleIdCriteria = BTActivity.GetActivityCodeRoleIdCriteria(context);
            var actorIdsRestriction = BTActivity.GetActorIdsRestriction(context);

            return BTCriteria.JoinCriteria(criteria, activityCodeRoleIdCriteria, actorIdsRestriction, accessMatterRestriction, notAllowedMattersCriteria, matterRestriction);
        }
        /// <summary>
        /// Time entries and outlays are ORed, so a row matches if it is in either list. With
        /// exclude each list becomes NotIn and the lists are ANDed; an outlay row's missing time entry
        /// then passes the time entry list. Null or empty lists add nothing, and the criteria may
        /// be returned empty.
        /// </summary>
        public static ICriteria GetTimeSheetSelectionCriteria(int[] selectedActivityTimeIds, int[] selectedOutlayIds, bool exclude, bool useReportAttributes = false)
        {
            Criteria criteria = new Criteria();

            if (selectedActivityTimeIds != null && selectedActivityTimeIds.Length > 0)
            {
                Criteria timeCriteria = new Criteria();
                // useReportAttributes picks the report's own TimeEntryId and ActivityId columns
                // with no entity; otherwise the ActivityTime and Activity entity ids are used.
                if (useReportAttributes)
                    timeCriteria.Add(new Criterion(null, TimeSheetReportAttributes.TimeEntryId, selectedActivityTimeIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In));
                else
                    timeCriteria.Add(new Criterion(EventEntity.ActivityTime, StandardAttributes.Id, selectedActivityTimeIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In));
                // Outlay rows have no time entry, so NOT IN alone would drop them all.
                if (exclude)
                    timeCriteria.Add(useReportAttributes ? new Criterion(null, TimeSheetReportAttributes.TimeEntryId, null, Criterion.Operators.IsNull) : new Criterion(EventEntity.ActivityTime, StandardAttributes.Id, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(timeCriteria, exclude ? Criteria.LogicalOperartors.And : Criteria.LogicalOperartors.Or);
            }
            // Example with exclude, time ids {5} and outlay ids {9}: (TimeEntryId NOT IN {5} OR
            // TimeEntryId IS NULL) AND ActivityId NOT IN {9}. Without exclude the same ids give
            // TimeEntryId IN {5} OR ActivityId IN {9}.
            if (selectedOutlayIds != null && selectedOutlayIds.Length > 0)
            {
                if (useReportAttributes)
                    criteria.Add(new Criterion(null, TimeSheetReportAttributes.ActivityId, selectedOutlayIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In), exclude ? Criteria.LogicalOperartors.And : Criteria.LogicalOperartors.Or);
                else
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, selectedOutlayIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In), exclude ? Criteria.LogicalOperartors.And : Criteria.LogicalOperartors.Or);
            }
            return criteria;
        }

        /// <summary>
        /// Drops the timesheet indexes, resyncs each activity and each activity time into
        /// IndexedTimesheet, then recreates the indexes. The returned status is that of index
        /// creation; if deletion fails, its status is returned and nothing is resynced. progress
        /// may be null.
        /// </summary>
        public static Status FixIndexedTimesheet(Context context, IJCProgress progress)
        {
            var result = Status.Success;

            result = DeleteTimesheetIndexes(context);

            if (result == Status.Success)
            {
                uint pageSize = 999;

                if (progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des feuilles de temps indexées..");
                }

                ActivityCollection activities = new ActivityCollection(context);
                // Both totals are counted up front so the progress maximum covers activities and
                // activity times together.
                long totalActivities = activities.QueryCount(null);

                ActivityTimeCollection activityTimes = new ActivityTimeCollection(context);
                long totalActivityTimes = activityTimes.QueryCount(null);

                if (progress != null)
                {
                    progress.Value = 0;
                    progress.Maximum = totalActivities + totalActivityTimes;
                }

                // Pages hold 999 rows. For 2500 activities, 2500 / 999 = 2, plus one more page,
                // gives 3 queries at offsets 0, 999 and 1998. Sorting by Id gives each page a
                // fixed order to offset into.
                int queryIndex = (int)(totalActivities / pageSize) + 1;
                for (int i = 0; i < queryIndex; i++)
                {
                    activities = new ActivityCollection(context);
                    activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
                    activities.Query(new System.Enum[] { StandardAttributes.Id, ActivityAttributes.StartTime }, null, (uint)i * pageSize, pageSize);

                    // Assignees are loaded and attached before SyncFrom reads each activity; only
                    // Id and StartTime are queried for the activity itself.
                    var assignees = activities.LoadAssignees(null);
                    activities.AssignAssignees(assignees);

                    foreach (var activity in activities)
                    {
                        IndexedTimesheet.SyncFrom(activity);
                        if (progress != null)
                            progress.Value++;
                    }
                }

                queryIndex = (int)(totalActivityTimes / pageSize) + 1;
                for (int i = 0; i < queryIndex; i++)
                {
                    activityTimes = new ActivityTimeCollection(context);
                    activityTimes.SortDescriptor.Add(EventEntity.ActivityTime, StandardAttributes.Id, SortOrder.Ascending);
                    activityTimes.Query(new System.Enum[] { StandardAttributes.Id, ActivityTimeAttributes.OccurredOn, ActivityTimeAttributes.ActivityId, ActivityTimeAttributes.ActorId }, null, (uint)i * pageSize, pageSize);

                    foreach (var activityTime in activityTimes)
                    {
                        IndexedTimesheet.SyncFrom(activityTime);
                        if (progress != null)
                            progress.Value++;
                    }
                }

                result = CreateTimesheetIndexes(context);
            }

            return result;
        }
        public static Status DeleteTimesheetIndexes(Context context)
        {
            DAIndexedTimesheet da = new DAIndexedTimesheet(context.Storage);
            return da.DeleteIndexes();
        }
        public static Status CreateTimesheetIndexes(Context context)
        {
            DAIndexedTimesheet da = new DAIndexedTimesheet(context.Storage);
            return da.CreateIndexes();
        }
        /// <summary>
        /// Finds the ids of all active chronos through the time sheet report and loads those
        /// chronos. For each one it clears Active and adds to TimeOffset the hours since
        /// LastActivation, measured against the database timestamp, then saves them together.
        /// Example: a chrono activated at 09:00 with a timestamp of 11:30 gains 2.5 hours.
        /// </summary>
        public static void DeactivateAllChronos(Context context, System.DateTime databaseTimeStamp)
        {
            ActivityChronoCollection chronos = new ActivityChronoCollection(context);
            TimeSheetReport report = new TimeSheetReport(context);

            var ids = report.GetIds(EventEntity.ActivityChrono, StandardAttributes.Id, null, new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.Active, true), true, null);
            if (ids != null && ids.Count > 0)
            {
                chronos.Load(new Criterion(EventEntity.ActivityChrono, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));
                foreach (var chrono in chronos)
                {
                    chrono.Active = false;
                    // A null LastActivation makes GetValueOrDefault yield DateTime.MinValue, so
                    // the span is measured from that value.
                    chrono.TimeOffset = chrono.TimeOffset + (decimal)(databaseTimeStamp - chrono.LastActivation.GetValueOrDefault()).TotalHours;
                }
                chronos.Save();
            }
        }
    }
}
