/*
 * Turns search words, a filter collection and extra criteria into one combined Criteria, then uses
 * it to list, count or fetch ids of request reports, or to sync filters against the request report
 * data. Each public query creates a fresh RequestReport on the caller's Context and sends it
 * through BuildRequestReportCriteria, so all of them match the same way. No state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.ThirdParty.DataAccess;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security;
using OBVATO.Core.Storage;

namespace OBVATO.Core.ThirdParty.BusinessTool
{
    public static class BTRequestReport
    {
        #region GetRequestReportList

        /// <summary>
        /// Returns a populated RequestReport, or null when loading does not end with Status.NA. The
        /// sort descriptor is set before querying so it applies to the load.
        /// </summary>
        public static RequestReport GetRequestReportList(
            Context context,
            SortDescriptor sortDescriptor = null,
            String[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum[] attributes = null,
            int limit = 0,
            int offset = 0)
        {
            RequestReport reqList = new RequestReport(context);

            var critria = BuildRequestReportCriteria(searchWords, filters, additionalCriteria);

            reqList.SortDescriptor = sortDescriptor;

            Status status = Status.NA;
            // With attributes, Query fetches only those attributes; without them, Load is used.
            // Both get the same criteria, offset and limit.
            if (attributes != null)
                status = reqList.Query(attributes, critria, offset, limit);
            else
                status = reqList.Load(critria, offset, limit);
            // Any status other than NA discards the report, so callers must check for null rather
            // than for an empty list.
            if (status != Status.NA)
                reqList = null;

            return reqList;
        }
        #endregion

        #region GetRequestReportIds
        /// <summary>
        /// Uses the same criteria and sort as the list call, but returns only ids of the Request
        /// entity, read through the given id attribute and alias.
        /// </summary>
        public static List<int> GetRequestReportIds(
            Context context,
            SortDescriptor sortDescriptor = null,
            String[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum idAttribute = null, String alias = null)
        {
            RequestReport reqReport = new RequestReport(context);

            var crit = BuildRequestReportCriteria(searchWords, filters, additionalCriteria);

            reqReport.SortDescriptor = sortDescriptor;
            return reqReport.GetIds(
                IndexedThirdPartyEntity.Request, idAttribute, alias, crit, false, null);
        }
        #endregion

        #region GetRequestReportCount

        public static Int64 GetRequestReportCount(
            Context context,
            String[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCritria = null)
        {
            RequestReport reqReport = new RequestReport(context);
            // No sort descriptor is taken because only a count is returned.
            var crit = BuildRequestReportCriteria(searchWords, filters, additionalCritria);

            return reqReport.QueryCount(crit);
        }
        #endregion

        #region CreateRequestReportFilters

        public static RequestReportFilters CreateRequestReportFilters(Context context)
        {
            RequestReportFilters filters = new RequestReportFilters(context);
            // The filters are returned already initialized, so callers do not need a separate
            // Initialize call.
            filters.Initialize(true);
            return filters;
        }
        #endregion

        #region SyncFilters
        public static void SyncFilters(
            Context context, FilterCollection filters, String[] searchWords = null,
            ICriteria additionalCriteria = null,
            bool syncWithSearchWordsOnly = true)
        {
            // When the permission check for reading IndexedRequest fails, the method returns
            // without touching the filters.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(
                typeof(IndexedRequest),
                (int)BTFeaturePermission.Actions.Read,
                context))
            {
                DARequestReport daRequestReport = new DARequestReport(context.Storage);

                // With syncWithSearchWordsOnly true (the default), the filters are left out of the
                // criteria but are still the collection being synced. Example: searchWords
                // {"lease"} with the default narrows the sync by "lease" alone, whatever filters
                // are set.
                ICriteria crit = BuildRequestReportCriteria(
                    searchWords,
                    syncWithSearchWordsOnly ? null : filters,
                    additionalCriteria);

                BTFilter.SyncFilters(
                    daRequestReport,
                    crit,
                    filters,
                    context);
            }
        }
        #endregion

        #region BuildRequestReportCriteria
        /// <summary>
        /// Each part is added only when present. The result is null rather than an empty Criteria
        /// when nothing applies, for example when every argument is null or every search word is
        /// blank.
        /// </summary>
        public static Criteria BuildRequestReportCriteria(String[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria crit = new Criteria();

            if (searchWords != null)
            {
                // Null, empty and whitespace-only words are skipped, so {"tax", " "} yields a
                // single group for "tax".
                foreach (var word in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    // A word matches when the request title contains it, or the matter title or
                    // the actor name is Like it. The three are OR-ed inside one group, and each
                    // group is then added to the outer criteria with NA.
                    Criteria searchCriteria = new Criteria();
                    searchCriteria.Add(
                        new Criterion(
                            IndexedThirdPartyEntity.Request,
                            StandardIndexedAttributes.Title,
                            word,
                            Criterion.Operators.Contains), Criteria.LogicalOperartors.NA);
                    searchCriteria.Add(
                        new Criterion(
                            IndexedDataEntity.Matter,
                            StandardIndexedAttributes.Title,
                            word,
                            Criterion.Operators.Like),
                            Criteria.LogicalOperartors.OR);
                    searchCriteria.Add(
                        new Criterion(
                            IndexedDataEntity.Actor,
                            IndexedActorAttributes.Name,
                            word,
                            Criterion.Operators.Like),
                            Criteria.LogicalOperartors.OR);
                    crit.Add(searchCriteria, Criteria.LogicalOperartors.NA);
                }
            }

            #region Filter Criteria

            if (filters != null)
            {
                // The filter collection is converted with ToCriteria and added as a single block.
                crit.Add(filters.ToCriteria(), Criteria.LogicalOperartors.NA);
            }
            #endregion

            if (additionalCritria != null)
            {
                crit.Add(additionalCritria, Criteria.LogicalOperartors.NA);
            }

            return crit.IsEmpty ? null : crit;
        }
        #endregion
    }
}
