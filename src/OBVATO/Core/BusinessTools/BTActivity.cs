/*
 * Builds query criteria and runs searches, counts, id lookups and filter synchronisation over
 * indexed activities and over the activity report and invoicable report views. It also holds the
 * rules for creating, editing, moving, deleting and re-assigning activities. Searches share one
 * pattern: a Build...Criteria method ANDs keyword groups, filter criteria and extra criteria, then
 * a collection Loads or Queries with the result. The Get...AdditionalCriteria methods supply those
 * extra criteria by joining restrictions from PermissionManager, BTMatter and BTRoleObjectLink.
 * Edit checks return a reason string and are reused by ChangeActivityMatter and
 * CanEditActivityTime, and the bulk transfers save inside a storage transaction; the static class
 * keeps no fields, so all state comes through the Context passed in.
 */
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.UserInterface;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessTools
{
    public static class BTActivity
    {

        /// <summary>
        /// Combines a matter filter and a completion filter with every access restriction that
        /// applies to the current user, for use as the additionalCriteria of the searches below. A
        /// null matterIds adds no matter filter. An empty array adds MatterId = 0, one id uses
        /// Equal and two or more use In. A null or empty join is reported as null, so callers can
        /// pass the result on unchanged.
        /// </summary>
        public static ICriteria GetIndexedActitiyAdditionalCriteria(int[] matterIds, bool? isComplete, Context context, ICriteria presetCriteria = null)
        {
            // When a preset is given, the conditions are appended to that same object rather than
            // to a copy, so the caller's criteria changes too.
            var criteria = presetCriteria == null ? new Criteria() : presetCriteria as Criteria;
            if (matterIds != null)
            {
                if (matterIds.Length == 0)
                {
                    // An empty id list becomes MatterId = 0 rather than no filter, so it narrows
                    // the result to activities whose matter id is 0 instead of opening it to every
                    // matter.
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, 0, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                }
                else if (matterIds.Length > 1)
                {
                    // For example, [4, 9] becomes MatterId In (4, 9), while [4] takes the Equal
                    // branch below.
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                }
                else
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterIds[0], Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                }
            }

            // Null leaves completion unfiltered; true keeps only completed activities and false
            // only open ones.
            if (isComplete != null)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, isComplete.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            // The restriction pieces are rebuilt on each call from the context's current user.
            // GetIndexedActivityAdditionalCriteria gathers the same five and joins them in the
            // same order.
            var matterCriteria = BTActivity.AppendMatterRestrictionCriteria(context);
            var employeeMatterCriteria = BTMatter.GetEmployeeMatterRestrictionCriteria(context);
            var indexedMatterExcludeCriteria = BTMatter.GetNotAllowedIndexedMatterTypeCriteria(context);
            var roleCriteria = BTActivity.GetActivityCodeRoleIdCriteria(context);
            var actorIdsCriteria = BTActivity.GetActorIdsRestriction(context);

            ICriteria joinCriteria = BTCriteria.JoinCriteria(new ICriteria[] { criteria, roleCriteria, actorIdsCriteria, matterCriteria, indexedMatterExcludeCriteria, employeeMatterCriteria });
            // JoinCriteria can hand back null or an empty object; both become null here, so no
            // empty condition reaches the query.
            if (joinCriteria == null)
            {
                return null;
            }
            else if (joinCriteria.IsEmpty)
            {
                return null;
            }
            return joinCriteria;
        }

        /// <summary>
        /// Builds the matter-level access restriction for activity queries. PermissionManager
        /// receives column references as strings of the form table name, a dot, then mapped column:
        /// the activity's MatterId column for the actor check and the matter's IsRestricted column
        /// beside it. The matter's InfoBureauId column feeds the bureau check. The actor part and
        /// the bureau part are then joined into one criteria.
        /// </summary>
        public static ICriteria AppendMatterRestrictionCriteria(Context context)
        {
            var activityMapper = context.Storage.GetAttributesMapping(IndexedDataEntity.Activity);
            var matterMapper = context.Storage.GetAttributesMapping(IndexedDataEntity.Matter);

            var authorizedActorActivityCriteria = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor(new Criteria(), context.Storage.TableName(IndexedDataEntity.Activity) + '.' + activityMapper.Get(IndexedActivityAttributes.MatterId),
                context.Storage.TableName(IndexedDataEntity.Matter) + '.' + matterMapper.Get(IndexedMatterAttributes.IsRestricted), context);

            var authorizedInfoBureauActivityCriteria = Singleton<PermissionManager>.Instance.
                GetBureauIdsRestriction(context, context.Storage.TableName(IndexedDataEntity.Matter) + '.' + matterMapper.Get(IndexedMatterAttributes.InfoBureauId));

            return BTCriteria.JoinCriteria(new ICriteria[] { authorizedActorActivityCriteria, authorizedInfoBureauActivityCriteria });
        }
        /// <summary>
        /// Limits activities to those whose AssigneeActorIds list is compared, with the Overlaps
        /// operator, against the actor ids that the user's activity restriction level allows. Under
        /// NoLimits an empty Criteria is returned rather than null, which the callers' IsEmpty
        /// handling treats as no restriction.
        /// </summary>
        public static ICriteria GetActorIdsRestriction(Context context)
        {
            Criteria actorRestrictionCriteria = new Criteria();
            var restrictionLevel = context.GetCurrentRestrictionActivity();
            if (restrictionLevel != RestrictionLevel.NoLimits)
            {
                var actorIds = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(restrictionLevel, context);
                actorRestrictionCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds,
                    actorIds.ToArray(), Criterion.Operators.Overlaps), Criteria.LogicalOperartors.And);
            }
            return actorRestrictionCriteria;
        }
        /// <summary>
        /// Builds the role-based criteria on activity definitions by handing BTRoleObjectLink the
        /// class id of ActivityDefinition and its event entity. Both additional-criteria builders
        /// join it, so the same role rules apply to every activity listing built from them.
        /// </summary>
        public static ICriteria GetActivityCodeRoleIdCriteria(Context context)
        {
            return BTRoleObjectLink.GetRoleObjectLinkPermissionCriteria(context, ClassIds.Get(typeof(ActivityDefinition)), EventEntity.ActivityDefinition);
        }
        /// <summary>
        /// Variant of the matter and completion builder that starts from a fresh Criteria and nests
        /// the preset inside it, so the caller's object is left unchanged. showFilterActive true
        /// keeps open activities (IsCompleted = false), false keeps completed ones and null keeps
        /// both. Unlike the other variant, the joined result is returned as it is, even when null
        /// or empty.
        /// </summary>
        public static ICriteria GetIndexedActivityAdditionalCriteria(ICriteria presetCriteria, bool? showFilterActive, Context context)
        {
            var criteria = new Criteria();
            if (presetCriteria != null)
            {
                criteria.Add(presetCriteria, Criteria.LogicalOperartors.And);
            }
            if (showFilterActive != null)
            {
                if (showFilterActive.Value)
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                }
                else
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                }
            }

            var matterCriteria = AppendMatterRestrictionCriteria(context);
            var employeeMatterCriteria = BTMatter.GetEmployeeMatterRestrictionCriteria(context);
            var indexedMatterExcludeCriteria = BTMatter.GetNotAllowedIndexedMatterTypeCriteria(context);
            var roleCriteria = GetActivityCodeRoleIdCriteria(context);
            var actorIdsCriteria = GetActorIdsRestriction(context);
            return BTCriteria.JoinCriteria(new ICriteria[] { criteria, roleCriteria, actorIdsCriteria, matterCriteria, indexedMatterExcludeCriteria, employeeMatterCriteria });
        }

        /// <summary>
        /// Get a collection of activity object containing all activity found using search parameters (search words, filters)
        /// </summary>
        /// <param name="context">application context currently used. Contain settings, logged user, locale, etc</param>
        /// <param name="sortDescriptor">Sort result</param>
        /// <param name="searchWords">full text research</param>
        /// <param name="filters">expression filters</param>
        /// <param name="additionalCriteria">Parameters the result must contain</param>
        /// <param name="attributes">Attributes the new object must be loaded</param>
        /// <returns>activity collection</returns>
        public static IndexedActivityCollection SearchActivities(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            // Runs one page of an indexed activity search. The search words are given both to the
            // collection and to BuildCriteria, and the sort descriptor is set before loading.
            // limit and offset are forwarded unchanged, with 0 as their default.
            var collection = new IndexedActivityCollection(context, searchWords);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;

            Status loadStatus = Status.Success;
            // Only the Query path receives the attribute list; the Load path takes the criteria
            // and paging alone.
            if (attributes != null)
            {
                loadStatus = collection.Query(attributes, criteria, offset: offset, limit: limit);
            }
            else
            {
                loadStatus = collection.Load(criteria, offset: offset, limit: limit);
            }

            // Any status other than Success discards the collection and returns null, so callers
            // must check for null instead of expecting an empty list.
            if (loadStatus != Status.Success)
            {
                collection = null;
            }
            return collection;
        }

        /// <summary>
        /// Get the ids of all activity found using search parameters (search words, filters)
        /// </summary>
        /// <param name="context">application context currently used. Contain settings, logged user, locale, etc</param>
        /// <param name="sortDescriptor">Sort result</param>
        /// <param name="searchWords">full text research</param>
        /// <param name="filters">expression filters</param>
        /// <param name="additionalCriteria">Parameters the result must contain</param>
        /// <param name="idAttribute">Attribute returned for each activity</param>
        /// <returns>activity id list</returns>
        public static List<int> SearchActivityIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            // Uses the same criteria as SearchActivities but reads only the idAttribute value of
            // each match. The sort descriptor is set before GetIds, and no limit or offset is
            // passed, so every match is returned.
            var collection = new IndexedActivityCollection(context, searchWords);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;

            return collection.GetIds(idAttribute, criteria);
        }

        public static long CountActivities(Context context, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCritria = null)
        {
            // Counts with the criteria that BuildCriteria produces for SearchActivities, so a
            // count and a search given the same words, filters and extra criteria describe the
            // same set. No sort or paging is involved.
            var collection = new IndexedActivityCollection(context, searchWords);
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);
            return collection.QueryCount(criteria);
        }

        public static IndexedActivityFilters CreateFilters(Context context)
        {
            // Initialize(true) is run before the filters are returned, so callers receive a ready
            // filter set.
            var filters = new IndexedActivityFilters(context);
            filters.Initialize(true);
            return filters;
        }

        /// <summary>
        /// Same restriction-level logic as GetActorIdsRestriction, but aimed at the
        /// ActivityAssignee entity: a single assignee row passes when its ActorId is In the allowed
        /// list, instead of an overlap test on the indexed id list. NoLimits yields an empty
        /// Criteria.
        /// </summary>
        public static ICriteria GetActorIdsRestrictionFromActivityAssignee(Context context)
        {
            Criteria actorRestrictionCriteria = new Criteria();
            var restrictionLevel = context.GetCurrentRestrictionActivity();
            if (restrictionLevel != RestrictionLevel.NoLimits)
            {
                var actorIds = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(restrictionLevel, context);
                actorRestrictionCriteria.Add(new Criterion(EventEntity.ActivityAssignee, ActivityAssigneeAttributes.ActorId,
                    actorIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }
            return actorRestrictionCriteria;
        }

        /// <summary>
        /// Refreshes the filter collection against indexed activity data only when the user could
        /// view IndexedActivity; otherwise the filters are left as they are. With
        /// syncWithSearchWordsOnly, the default, the filters' own conditions are left out of the
        /// criteria. Each filter is then synced against the search words and the extra criteria
        /// alone.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedActivity), AccessRight.View, context))
            {
                var dal = new DAIndexedActivity(context.Storage);
                var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(typeof(IndexedActivity), dal, criteria, filters, context);
            }
        }

        /// <summary>
        /// Builds the indexed search condition. Each non-blank word becomes a group matching the
        /// activity search string (Similar), the matter number (Like) or the definition code
        /// (Like). The groups are ANDed, so every word must hit at least one of the three. For
        /// words ["abc", " ", "12"] the blank word is dropped and two groups result. Filters and
        /// extra criteria are ANDed after the groups.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria wordCriteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string keyword in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var keywordCriteria = new Criteria();
                    // The first term opens the group with And and the next two join with Or,
                    // giving search string OR matter number OR code inside one group.
                    keywordCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardIndexedAttributes.SearchString, keyword, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    keywordCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, keyword, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    keywordCriteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, keyword, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    wordCriteria.Add(keywordCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                wordCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                wordCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty result is returned as null rather than as an empty Criteria.
            if (!wordCriteria.IsEmpty)
            {
                return wordCriteria;
            }
            return null;
        }
        /// <summary>
        /// Drop activity indexes
        /// </summary>
        /// <param name="context">application context currently used. Contain settings, logged user, locale, etc</param>
        /// <returns>a status instance</returns>
        /// <remarks>This function must be used carefully, only BJT wizard update shoud use this method.</remarks>
        public static Status DeleteActivityIndexes(Context context)
        {
            // FixIndexedActivities calls this before rebuilding the indexed rows and calls
            // CreateActivityIndexes once they are all resynced.
            var indexDao = new DAIndexedActivity(context.Storage);
            return indexDao.DeleteIndexes();
        }

        /// <summary>
        /// Initialize activity indexes
        /// </summary>
        /// <param name="context">application context currently used. Contain settings, logged user, locale, etc</param>
        /// <returns>a status instance</returns>
        /// <remarks>This function must be used carefully, only BJT wizard update shoud use this method.</remarks>
        public static Status CreateActivityIndexes(Context context)
        {

            // Counterpart of DeleteActivityIndexes, run through a new DAIndexedActivity on the
            // context's storage.
            var indexDao = new DAIndexedActivity(context.Storage);
            return indexDao.CreateIndexes();
        }

        public static ActivityReport GetActivityReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0, bool fetchSrcTransId = false)
        {
            // Uses the same page-or-null pattern as SearchActivities, but over the ActivityReport
            // view and with BuildActivityReportCriteria, so words also match addresses and actor
            // names. FetchSrcTransId is set before loading so the load sees it. limit and offset
            // are int here rather than uint.
            var collection = new ActivityReport(context);
            collection.FetchSrcTransId = fetchSrcTransId;
            var criteria = BuildActivityReportCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;

            Status loadStatus = Status.Success;
            if (attributes != null)
            {
                loadStatus = collection.Query(attributes, criteria, offset, limit);
            }
            else
            {
                loadStatus = collection.Load(criteria, offset, limit);
            }

            if (loadStatus != Status.Success)
            {
                collection = null;
            }
            return collection;
        }


        public static List<int> GetActivityReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum idAttribute = null, bool fetchSrcTransId = false)
        {
            // FetchSrcTransId is set in the initializer so the id query sees it as well. Ids are
            // read from the activity entity for idAttribute.
            var collection = new ActivityReport(context) { FetchSrcTransId = fetchSrcTransId };
            var criteria = BuildActivityReportCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;

            return collection.GetIds(IndexedDataEntity.Activity, idAttribute, criteria: criteria);
        }

        public static long GetActivityReportCount(Context context, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCritria = null, bool fetchSrcTransId = false)
        {
            // Uses the same criteria builder and flag as the report list, so the count matches
            // what GetActivityReportList would load without paging.
            var collection = new ActivityReport(context);
            collection.FetchSrcTransId = fetchSrcTransId;
            var criteria = BuildActivityReportCriteria(searchWords, filters, additionalCritria);
            return collection.QueryCount(criteria);
        }

        public static ActivityReportFilters CreateActivityReportFilters(Context context, int[] matterIds)
        {
            // matterIds are given to the filter set at construction, and Initialize(true) is run
            // before the set is returned.
            var filters = new ActivityReportFilters(context, matterIds);
            filters.Initialize(true);
            return filters;
        }

        public static void SyncActivityReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true, bool fetchSrcTransId = false)
        {
            // The view right is checked on Activity here, while SyncFilters checks
            // IndexedActivity. The DAO receives the same FetchSrcTransId setting as the report it
            // belongs to.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Activity), AccessRight.View, context))
            {
                var dao = new DAActivityReport(context.Storage);
                dao.FetchSrcTransId = fetchSrcTransId;
                var criteria = BuildActivityReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                // This SyncFilters overload takes the DAO alone, without the type argument that
                // the indexed activity version passes.
                BTFilter.SyncFilters(dao, criteria, filters, context);
            }
        }


        /// <summary>
        /// Extends the three-term keyword group of BuildCriteria with four more Or terms. Three
        /// match the North America address civic address, city and postal code, given the extra
        /// argument naaddress. The fourth matches the actor name, given addact. A word such as a
        /// postal code therefore also matches report rows through the address. Blank words,
        /// filters, extra criteria and the empty-to-null rule work as in BuildCriteria.
        /// </summary>
        public static Criteria BuildActivityReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria wordCriteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string keyword in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var keywordCriteria = new Criteria();
                    keywordCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardIndexedAttributes.SearchString, keyword, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    keywordCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, keyword, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    keywordCriteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, keyword, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    keywordCriteria.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.CivicAddress, keyword, Criterion.Operators.Like, "naaddress"),
                        Criteria.LogicalOperartors.Or);
                    keywordCriteria.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City, keyword, Criterion.Operators.Like, "naaddress"),
                        Criteria.LogicalOperartors.Or);
                    keywordCriteria.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode, keyword, Criterion.Operators.Like, "naaddress"),
                        Criteria.LogicalOperartors.Or);
                    keywordCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, keyword, Criterion.Operators.Like, "addact"), Criteria.LogicalOperartors.Or);
                    wordCriteria.Add(keywordCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                wordCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                wordCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            if (!wordCriteria.IsEmpty)
            {
                return wordCriteria;
            }
            return null;
        }

        public static InvoicableActivityReport GetInvoicableActivityReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0, decimal feeMajorationPercentage = 0)
        {
            // Same page-or-null pattern over InvoicableActivityReport. FeeMajorationPercentage is
            // set before the load and defaults to 0.
            var collection = new InvoicableActivityReport(context);
            collection.FeeMajorationPercentage = feeMajorationPercentage;
            var criteria = BuildInvoicableActivityReportCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;

            Status loadStatus = Status.Success;
            if (attributes != null)
            {
                loadStatus = collection.Query(attributes, criteria, offset, limit);
            }
            else
            {
                loadStatus = collection.Load(criteria, offset, limit);
            }

            if (loadStatus != Status.Success)
            {
                collection = null;
            }
            return collection;
        }


        public static List<int> GetInvoicableActivityReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum idAttribute = null, Enum entity = null)
        {
            // Unlike GetActivityReportIds, the entity the ids are read from is chosen by the
            // caller, and a null entity is passed on unchanged.
            var collection = new InvoicableActivityReport(context);
            var criteria = BuildInvoicableActivityReportCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;

            return collection.GetIds(entity, idAttribute, criteria: criteria);
        }

        public static long GetInvoicableActivityReportCount(Context context, string[] searchWords = null,
            FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            var collection = new InvoicableActivityReport(context);
            var criteria = BuildInvoicableActivityReportCriteria(searchWords, filters, additionalCritria);
            return collection.QueryCount(criteria);
        }

        public static InvoicableActivityAggregate GetInvoicableActivityAggregate(Context context, string[] searchWords = null,
            FilterCollection filters = null, ICriteria additionalCritria = null, decimal feeMajorationPercentage = 0)
        {
            // Loads the aggregate once, with no sort or paging, and returns null on failure. Its
            // criteria come from BuildCriteria, whose keyword terms are the same three that
            // BuildInvoicableActivityReportCriteria uses, so words match as they do in the
            // invoicable report.
            var collection = new InvoicableActivityAggregate(context);
            collection.FeeMajorationPercentage = feeMajorationPercentage;
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);
            if (collection.Load(criteria) != Status.Success)
            {
                collection = null;
            }
            return collection;
        }

        public static InvoicableActivityReportFilters CreateInvoicableActivityReportFilters(Context context, int[] matterIds)
        {
            // MatterIds is assigned through the initializer before Initialize(true) runs.
            var filters = new InvoicableActivityReportFilters(context)
            {
                MatterIds = matterIds
            };
            filters.Initialize(true);
            return filters;
        }

        public static void SyncInvoicableActivityReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Requires view rights on Activity, then syncs against the invoicable report DAO. With
            // syncWithSearchWordsOnly, the filters are left out of their own criteria.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Activity), AccessRight.View, context))
            {
                var dao = new DAInvoicableActivityReport(context.Storage);
                var criteria = BuildInvoicableActivityReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(dao, criteria, filters, context);
            }
        }

        /// <summary>
        /// Same shape as BuildCriteria: for each non-blank word, a group of search string OR matter
        /// number OR definition code. Filters and extra criteria are ANDed after the groups, and an
        /// empty result gives null.
        /// </summary>
        public static Criteria BuildInvoicableActivityReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria wordCriteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string keyword in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var keywordCriteria = new Criteria();
                    keywordCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardIndexedAttributes.SearchString, keyword, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    keywordCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, keyword, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    keywordCriteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, keyword, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    wordCriteria.Add(keywordCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                wordCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                wordCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            if (!wordCriteria.IsEmpty)
            {
                return wordCriteria;
            }

            return null;
        }

        /// <summary>
        /// Creates a new instance of Activity 
        /// </summary>
        /// <param name="matter">currently selected matter</param>
        /// <returns>A new activity instance</returns>
        /// <remarks>Returned activity will not be saved.</remarks>
        public static Activity CreateActivity(Matter matter, Context context)
        {
            // The context is validated through Preconditions before anything else, since the
            // activity and the status lookup both need it. The matter may be null.
            Preconditions.Create().Requires(context != null, "context is not defined!").Check();
            var activity = new Activity(context) { Matter = matter };

            // The start defaults to 08:00 local time today and the end to 15 minutes later, so an
            // activity created at 14:30 runs 08:00 to 08:15 that same day.
            activity.StartTime = DateTime.Now.Date.AddHours(8);
            activity.EndTime = activity.StartTime.AddMinutes(15);

            // The Scheduled status item is looked up; when it is not found, ActivityStateId keeps
            // its default.
            var defaultActivityStatus = GetDefaultStatusClassification(context, Classes.ActivityStatusIds.Scheduled);
            if (defaultActivityStatus != null)
            {
                activity.ActivityStateId = defaultActivityStatus.Id;
            }
            return activity;
        }

        /// <summary>
        /// Finds the classification item whose SystemId equals activityStatusId within any
        /// classification definition of the activity status system. It takes two queries: first the
        /// ids of those definitions, then one item matching both the definition ids and the system
        /// id. Returns null when the item load does not succeed.
        /// </summary>
        public static ClassificationItem GetDefaultStatusClassification(Context context, int activityStatusId)
        {
            ClassificationDefCollection collectionClassDef = new ClassificationDefCollection(context);
            List<int> AllActivityStatusClassificationDefsIds = collectionClassDef.GetIds(StandardAttributes.Id, new Criterion(ListEntity.ClassificationDef,
                ClassificationDefAttributes.SystemId, Classes.ClassificationSystemIds.ActivityStatus, Criterion.Operators.Equal), true);
            ClassificationItem defaultActivityState = new ClassificationItem(context);
            Criteria fetchActivityStateCriteria = new Criteria();
            fetchActivityStateCriteria.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, AllActivityStatusClassificationDefsIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            fetchActivityStateCriteria.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, activityStatusId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (defaultActivityState.Load(fetchActivityStateCriteria) != Status.Success)
            {
                return null;
            }
            return defaultActivityState;
        }

        /// <summary>
        /// Applies the activity's current definition to its description, pricing, quantity and
        /// amount. For a new activity it also adds the current user's default assignees for that
        /// definition type. An existing activity keeps its earlier amount unless the change makes
        /// it fixed-fee, and its TecDate is cleared.
        /// </summary>
        public static void SyncActivityDefinition(OBVATO.Core.DataObjects.Activity activity)
        {
            if (activity.Definition == null)
                return;
            if (activity.IsNew)
            {
                if (activity.Matter == null)
                {
                    activity.Description = activity.Definition.Description.Value;
                }
                else
                {
                    // The language is fr when the matter has none or its code lowercases to fr,
                    // and en for every other code: "FR" gives fr, "es" gives en. Without a matter,
                    // the definition's default Value is used.
                    var langCode = (activity.Matter.Language == null || activity.Matter.Language.Code.ToLower() == "fr") ? "fr" : "en";
                    activity.Description = activity.Definition.Description.Values[langCode];
                }
                // An outlay is never fixed-fee and takes its unit price from the definition and
                // its quantity from DefaultMinimumTime. A non-outlay gets unit price 0, quantity
                // equal to the summed elapsed time of its entries, and is fixed-fee whenever the
                // definition price is non-zero.
                if (activity.Definition.IsOutlay)
                {
                    activity.IsFixedFee = false;
                    activity.UnitPrice = activity.Definition.Price;
                    activity.Quantity = activity.Definition.DefaultMinimumTime;
                }
                else
                {
                    activity.UnitPrice = 0;
                    activity.IsFixedFee = activity.Definition.Price.AmountIsNotZero();
                    // With no time entries the quantity is 0. A fixed-fee activity takes the
                    // definition price as its amount; otherwise the amount is ComputedAmount.
                    activity.Quantity = activity.TimeEntries.Sum(x => x.ElapsedTime);
                    if (activity.IsFixedFee)
                        activity.Amount = activity.Definition.Price;
                    else
                        activity.Amount = activity.ComputedAmount;
                }

                Context context = activity.Context;
                // Default assignees come from the current user's employee metadata: the first
                // entry whose ActivityDefTypeId equals the definition's CodeTypeId, with 0 when
                // that is null. Each resolved actor is added once. Actors already assigned, or
                // that ActorCreator returns as null, are skipped.
                Employee user = context.GetCurrentUserEmployee();
                if (user != null)
                    if (user.EmployeeMetaData != null)
                    {
                        EmployeeBaseMetaData metaData = user.EmployeeMetaData.MetaDataObject as EmployeeBaseMetaData;
                        if (metaData != null)
                        {
                            var defaultAssignee = metaData.DefaultActivityAssignees.FirstOrDefault(x => x.ActivityDefTypeId == activity.Definition.CodeTypeId.GetValueOrDefault());
                            if (defaultAssignee != null)
                            {
                                var assigneeActorIds = GetAssigneeTypeActorIds(context, defaultAssignee.AssigneeType, defaultAssignee.IntervenorRoleId, defaultAssignee.ActorId, activity.Matter);
                                if (assigneeActorIds != null)
                                {
                                    foreach (var actorId in assigneeActorIds)
                                    {
                                        Actor actor = Singleton<ActorCreator>.Instance.Create(actorId, context);
                                        if (actor != null)
                                        {
                                            if (!activity.Assignees.Any(x => x.ActorId == actor.Id))
                                                activity.Assignees.Add(new ActivityAssignee(context) { Activity = activity, ActorId = actor.Id });
                                        }
                                    }
                                }
                            }
                        }
                    }
            }
            else
            {
                // The fixed-fee flag and amount from before the sync are kept, so the earlier
                // amount can be restored below instead of being recomputed.
                bool initialFixedFee = activity.IsFixedFee;
                decimal? initialAmount = activity.Amount;
                // Fixed-fee is recomputed: it is true only for a non-outlay definition with a
                // non-zero price.
                activity.IsFixedFee = (!activity.Definition.IsOutlay && activity.Definition.Price.AmountIsNotZero());
                if (activity.Definition.IsOutlay)
                {
                    activity.Quantity = activity.Definition.DefaultMinimumTime;
                    // With a zero outlay price the unit price and amount are left as they were.
                    // Otherwise the unit price is replaced and the amount is set back to its
                    // earlier value.
                    if (activity.Definition.Price != 0)
                    {
                        activity.UnitPrice = activity.Definition.Price;
                        activity.Amount = initialAmount;
                    }
                }
                else
                {
                    activity.UnitPrice = 0;
                    activity.Quantity = activity.TimeEntries.Sum(x => x.ElapsedTime);
                    // Only a switch from not fixed to fixed takes the definition price. Staying
                    // fixed, staying unfixed or leaving fixed keeps the prior amount. With price
                    // 200, a previously hourly activity at 150 becomes 200, while one already
                    // fixed at 180 stays at 180.
                    if (initialFixedFee == false && activity.IsFixedFee == true)
                    {
                        activity.Amount = activity.Definition.Price;
                    }
                    else
                        activity.Amount = initialAmount;
                }
                // TecDate is cleared every time an existing activity's definition is synced.
                activity.TecDate = null;
            }

        }
        /// <summary>
        /// Resolves an assignee rule to actor ids. actorId is used only by SpecificActor, and
        /// roleId only by Intervenor and the two colleague cases. Null results when the needed
        /// matter, role, intervenor, employee or assistant is missing, or when the type has no
        /// case. An empty array can result when no intervenor or colleague holds the role.
        /// CurrentUser and SpecificActor each yield exactly one id.
        /// </summary>
        public static int[] GetAssigneeTypeActorIds(Context context, AssigneeType assigneeType, int roleId, int actorId, Matter matter)
        {
            int[] assigneeActorIds = null;
            switch (assigneeType)
            {
                case AssigneeType.CurrentUser:
                    assigneeActorIds = new int[] { context.GetCurrentUserActorId() };
                    break;
                case AssigneeType.Intervenor:
                    if (roleId != 0 && matter != null)
                    {
                        // Distinct keeps an actor only once even when they hold the role more than
                        // once on the matter.
                        assigneeActorIds = BTIntervenor.GetIntervenorByRoleId(matter, roleId).Select(x => x.ActorId).Distinct().ToArray();
                    }
                    break;
                case AssigneeType.SpecificActor:
                    assigneeActorIds = new int[] { actorId };
                    break;
                case AssigneeType.ERCCollegue:
                    if (matter != null)
                    {
                        Intervenor erc = BTIntervenor.GetERC(matter);
                        if (erc != null && erc.Actor != null)
                        {

                            Employee ercEmployee = BTEmployee.GetEmployee(erc.Actor, context, false);
                            if (ercEmployee != null)
                            {
                                // roleId 0 selects the employee's assistant; any other value
                                // selects the employee's colleagues who hold that role and have an
                                // employee reference.
                                if (roleId == 0)
                                {
                                    var assistant = BTEmployee.GetAssistant(ercEmployee);
                                    if (assistant != null && assistant.EmployeeRef != null)
                                    {
                                        assigneeActorIds = new int[] { assistant.EmployeeRef.ActorId };
                                    }
                                }
                                else
                                {
                                    assigneeActorIds = ercEmployee.Colleagues.Where(x => x.RoleId == roleId && x.EmployeeRef != null).Select(x => x.EmployeeRef.ActorId).Distinct().ToArray();
                                }
                            }
                        }
                    }
                    break;
                case AssigneeType.ERDCollegue:
                    if (matter != null)
                    {
                        Intervenor erd = BTIntervenor.GetERD(matter);
                        if (erd != null && erd.Actor != null)
                        {
                            Employee erdEmployee = BTEmployee.GetEmployee(erd.Actor, context, false);
                            if (erdEmployee != null)
                            {
                                // Same rule as the GetERC case, applied to the employee found
                                // through GetERD.
                                if (roleId == 0)
                                {
                                    var assistant = BTEmployee.GetAssistant(erdEmployee);
                                    if (assistant != null && assistant.EmployeeRef != null)
                                    {
                                        assigneeActorIds = new int[] { assistant.EmployeeRef.ActorId };
                                    }
                                }
                                else
                                {
                                    assigneeActorIds = erdEmployee.Colleagues.Where(x => x.RoleId == roleId && x.EmployeeRef != null).Select(x => x.EmployeeRef.ActorId).Distinct().ToArray();
                                }
                            }
                        }
                    }
                    break;

            }
            return assigneeActorIds;
        }

        /// <summary>
        /// Computes a date from fromDate plus a delay, using the activity's ActivityDateCalculation
        /// metadata and a statutory holiday calendar. A passed delay or unit wins, and a missing
        /// one is taken from the metadata. Without a calendar id the result is null. Without
        /// metadata a date is computed only when dateCalcOverride is given; the delay then defaults
        /// to 0 and the units stay as passed.
        /// </summary>
        public static DateTime? GetActivityDateFromAgreedDelay(Activity activity, DateTime fromDate, decimal? delay = null, TimeUnits delayTimeUnits = TimeUnits.Unknown, DateCalculationMethods? dateCalcOverride = null)
        {
            if (activity == null)
            {
                return null;
            }
            int? statutoryHolidayId = null;
            var metaData = activity.MetaDataCollection.GetData<ActivityDateCalculation>();
            if (metaData != null)
            {
                if (statutoryHolidayId == null)
                {
                    statutoryHolidayId = metaData.StatutoryHolidaysId;
                }
                if (delayTimeUnits == TimeUnits.Unknown)
                {
                    delayTimeUnits = metaData.DelayUnit;
                }
                if (delay == null)
                {
                    delay = metaData.AdjustedDelay;
                }
            }
            // The planning's holiday id is consulted only when the metadata gave none.
            if (activity.Planning != null)
            {
                if (statutoryHolidayId == null)
                {
                    statutoryHolidayId = BTPlanning.GetStatutorityHolidayId(activity.Planning);
                }
            }
            if (statutoryHolidayId == null)
            {
                return null;
            }

            var statutoryHolidays = Singleton<StatutoryHolidaysCreator>.Instance.Create(statutoryHolidayId.Value, activity.Context);
            // When there is no metadata and no dateCalcOverride, no date can be computed.
            if (!dateCalcOverride.HasValue && metaData == null)
            {
                return null;
            }
            // When the override is present, its calculation method replaces the metadata's
            // DateCalculation.
            var adjustedEventDate = BTEventTemplate.Calculate(fromDate, delay.GetValueOrDefault(), delayTimeUnits,
                dateCalcOverride.HasValue ? dateCalcOverride.Value : metaData.DateCalculation, statutoryHolidays);
            return adjustedEventDate;
        }

        /// <summary>
        /// Shifts StartTime by delayAmount in delayType units. Date calculation metadata on the
        /// activity takes precedence, then the planning template's default calculation and
        /// holidays, and with neither a plain addition is used. Returns whether StartTime changed.
        /// EndTime is not touched.
        /// </summary>
        public static bool UpdateActivityStartDate(OBVATO.Utilities.Extensions.TimeUnits delayType, decimal delayAmount, OBVATO.Core.DataObjects.Activity activity)
        {
            var actDateCalc = activity.MetaDataCollection.GetData<OBVATO.Core.MetaData.ActivityDateCalculation>();
            DateTime newDate;
            if (actDateCalc != null)
            {
                StatutoryHolidays holidays = Singleton<StatutoryHolidaysCreator>.Instance.Create(actDateCalc.StatutoryHolidaysId, activity.Context);
                newDate = BTEventTemplate.Calculate(activity.StartTime, delayAmount, delayType, actDateCalc.DateCalculation, holidays);
            }
            else if (activity.Planning != null && activity.Planning.Template != null)
            {
                var timetableTemplate = activity.Planning.Template;
                newDate = BTEventTemplate.Calculate(activity.StartTime, delayAmount, delayType, timetableTemplate.DefaultDateCalculation, timetableTemplate.DefaultStatutoryHolidays);
            }
            else
            {
                newDate = activity.StartTime.Add(delayAmount, delayType);
            }

            return SetReminderStartDate(newDate, activity);
        }

        /// <summary>
        /// StartTime is assigned only when the date differs, and true is returned only in that
        /// case.
        /// </summary>
        public static bool SetReminderStartDate(DateTime newDate, OBVATO.Core.DataObjects.Activity activity)
        {
            if (activity.StartTime != newDate)
            {
                activity.StartTime = newDate;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Counts the matter's indexed activities whose TimeTableTemplateId equals timetable_id;
        /// any count above zero means the template is in use. No permission restriction is added,
        /// so the count covers every such activity whatever the user may see.
        /// </summary>
        public static bool TimetableAlreadyUsedInMatter(Context context, int matter_id, int timetable_id)
        {
            var activityCollection = new IndexedActivityCollection(context);
            Criteria searchCriteria = new Criteria();
            searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matter_id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.TimeTableTemplateId, timetable_id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            return (activityCollection.QueryCount(searchCriteria) != 0);
        }

        /// <summary>
        /// Builds an unsaved activity on the matter. When the matter's info bureau has an activity
        /// limit date and startTime falls before it, the start moves to one day after the limit, at
        /// the limit's time of day. A limit at midnight of day D therefore moves an earlier start
        /// to midnight of D+1. The end is computed from the adjusted start, so the duration in
        /// timeInMinutes is kept.
        /// </summary>
        public static Activity CreateActivity(Matter matter, int defSystemId, DateTime startTime, int stateIds, double timeInMinutes)
        {
            Preconditions.Create().Requires(matter != null, "matter is not defined!").Check();
            var limitApplyDate = (matter.InfoBureauRef == null) ? null : matter.InfoBureauRef.InfoBureauMetaData.ActivityLimitDate;
            if (limitApplyDate != null)
            {
                if (startTime < limitApplyDate)
                {
                    startTime = limitApplyDate.Value.AddDays(1);
                }
            }

            var activity = new Activity(matter.Context)
            {
                Matter = matter,
                StartTime = startTime,
                EndTime = startTime.AddMinutes(timeInMinutes),
            };

            // stateIds is a status system id, looked up as in the other CreateActivity; when
            // nothing is found the state stays unset.
            var defaultActivityState = GetDefaultStatusClassification(matter.Context, stateIds);
            if (defaultActivityState != null)
            {
                activity.ActivityStateId = defaultActivityState.Id;
            }

            // defSystemId 0 means no definition. With a definition, the description uses its
            // default Value rather than the matter's language as SyncActivityDefinition does. The
            // unit price is always copied, and the quantity is set only for outlays.
            var definition = defSystemId != 0 ? BTActivityDefinition.GetActivityDefinition(defSystemId, matter.Context) : null;
            if (definition != null)
            {
                activity.Definition = definition;
                activity.Description = definition.Description.Value;
                activity.UnitPrice = definition.Price;

                if (definition.IsOutlay)
                {
                    activity.Quantity = definition.DefaultMinimumTime;
                }
            }
            return activity;
        }

        /// <summary>
        /// Recreate all indexed activity. 
        /// </summary>
        /// <param name="context">application context currently used. Contain settings, logged user, locale, etc</param>
        /// <returns>a status instance</returns>
        /// <remarks>This function must be used carefully, only BJT wizard update shoud use this method. Do not call this manually. 
        /// This function can last many hours. You must inform the user that the applicaiton will be busy.</remarks>
        /// <seealso cref="DeleteActivityIndexes"/>
        public static Status FixIndexedActivities(Context context, IJCProgress progress)
        {
            // Drops the indexes, resyncs every activity into its indexed row page by page, then
            // recreates the indexes. A failure while dropping returns at once, before any row is
            // touched. The final status is the one from index creation.
            Status returnStatus = Status.Success;

            returnStatus = DeleteActivityIndexes(context);
            if (returnStatus != Status.Success)
            {
                return returnStatus;
            }

            uint chunck = 999;
            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des activités indexées..");
            }
            ActivityCollection activityCollection = new ActivityCollection(context);

            long activityCount = activityCollection.QueryCount();
            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = activityCount;
            }
            // The page count is count / 999 + 1 in integer math. 2000 activities give 3 pages
            // (0–998, 999–1997, 1998–1999); exactly 1998 also gives 3, the last one empty.
            int loop = (int)(activityCount / chunck) + 1;

            for (int i = 0; i < loop; i++)
            {
                // Sorting by id keeps the offset pages stable, so each activity lands in exactly
                // one page as long as no rows are added or removed during the run.
                var activityLoop = new ActivityCollection(context)
                {
                    SortDescriptor =
                    {
                        {EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default}
                    }
                };
                activityLoop.Load((uint)i * chunck, chunck);

                // Classifications, their items and their definitions are bulk-loaded for the page
                // and wired bottom-up: definitions into items, items into classifications, then
                // classifications into the activities. Assignees are loaded and attached next,
                // before each activity is synced.
                var classifications = activityLoop.LoadRelatedClassifications();
                var classificationItems = classifications.LoadRelatedClassificationItems();
                var classificationDefs = classificationItems.LoadRelatedClassificationDefs();
                classificationItems.AssignClassificationDefs(classificationDefs);
                classifications.AssignClassificationItems(classificationItems);
                activityLoop.AssignClassifications(classifications);

                var assignees = activityLoop.LoadAssignees();
                activityLoop.AssignAssignees(assignees);

                foreach (var activity in activityLoop)
                {
                    // get indexed activity if any, and resync it
                    var indexedActivity = Singleton<IndexedActivityCreator>.Instance.Create(activity.Id, context) ?? new IndexedActivity(context);
                    indexedActivity.SyncFrom(activity);
                    if (progress != null)
                    {
                        progress.Value++;
                    }
                }
            }

            returnStatus = CreateActivityIndexes(context);
            return returnStatus;
        }

        /// <summary>
        /// Loads the activity status classification definition and returns its selectable items,
        /// flattened through every level and ordered by PathValue. When the definition has no
        /// items, an empty list is returned.
        /// </summary>
        public static List<ClassificationItem> GetActivityStates(Context context)
        {
            List<ClassificationItem> activityStates = new List<ClassificationItem>();
            var classificationDef = new ClassificationDef(context);
            classificationDef.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, Classes.ClassificationSystemIds.ActivityStatus));
            if (classificationDef.Items.Count > 0)
            {
                activityStates.AddRange(classificationDef.Items.GetRecursiveList().Where(x => x.IsSelectable).OrderBy(x => x.PathValue));
            }
            return activityStates;
        }

        /// <summary>
        /// Loads the activity by id in the new matter's context and applies the full checks of the
        /// overload. A missing activity yields Success with nothing changed, since the overload
        /// skips null.
        /// </summary>
        public static Status ChangeActivityMatter(int activityId, Matter newMatter)
        {
            var activity = Singleton<ActivityCreator>.Instance.Create(activityId, newMatter.Context);
            return ChangeActivityMatter(activity, newMatter);
        }

        /// <summary>
        /// Moves an activity, then its children recursively, to another matter. A failed check
        /// throws an Exception carrying the reason: no edit right, an attached planning, a parent
        /// (checked only on the top activity) or an expired new matter. Each activity is saved
        /// before its children, and the first failing save stops the walk and returns its status,
        /// with earlier saves kept.
        /// </summary>
        public static Status ChangeActivityMatter(Activity activity, Matter newMatter, bool validateParentId = true)
        {
            var returnStatus = Status.Success;
            if (activity != null)
            {
                string reason;
                if (!BTActivity.CanEditActivity(activity, out reason, true, true))
                {
                    throw new Exception(reason);
                }

                if (activity.PlanningId != null)
                {
                    throw new Exception(CoreStrings.ErrorChangeActivityMatterWithPlanning);
                }
                // Children are moved with validateParentId false, since every child has a parent;
                // only the top call requires there to be none.
                if (validateParentId)
                {
                    if (activity.ParentId != null)
                    {
                        throw new Exception(CoreStrings.ErrorChangeActivityMatterWithParent);
                    }
                }
                if (newMatter.IsExpired)
                {
                    throw new Exception(CoreStrings.ErrorChangeActivityMatterClosedMatter);
                }
                activity.Matter = newMatter;
                returnStatus = activity.Save();
                if (returnStatus == Status.Success)
                {
                    if (activity.Children.Any())
                    {
                        foreach (var child in activity.Children)
                        {
                            returnStatus = ChangeActivityMatter(child, newMatter, false);
                            if (returnStatus != Status.Success)
                            {
                                return returnStatus;
                            }
                        }
                    }
                }
            }
            return returnStatus;
        }

        /// <summary>
        /// Checks run in order: the create right first, then whether the matter may be edited, then
        /// whether it is alive now. Any failure returns false with the matching reason, and reason
        /// is empty on success.
        /// </summary>
        public static bool CanCreateActivity(Context context, int matterId, out string reason)
        {
            reason = "";
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1001, AccessRight.Create, context))
            {
                reason = CoreStrings.ErrorStatusInvalidRight;
                return false;
            }
            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
            if (matter != null && !BTMatter.CanEditMatter(matter))
            {
                reason = CoreStrings.ErrorCantEditMatter;
                return false;
            }
            // Skipped when the matter could not be loaded.
            if (matter != null && !matter.IsAlive(System.DateTime.Now))
            {
                reason = CoreStrings.ErrorChangeActivityMatterClosedMatter;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false with a reason at the first failing rule, in this order: modify right,
        /// invoiced (InvoiceId above 0), matter not editable, matter closed (End set). Billable
        /// definitions add a fifth rule: the TecDate must fall after the info bureau limit, unless
        /// includeTECLimitPermission is set and the user holds the extra view right.
        /// </summary>
        public static bool CanEditActivity(Activity activity, out string reason, bool includeTECLimitPermission = true, bool includeSrcTrans = true)
        {
            reason = "";
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1001, AccessRight.Modify, activity.Context))
            {
                reason = CoreStrings.ErrorActivityNoEditRights;
                return false;
            }
            if (activity.InvoiceId > 0)
            {
                reason = CoreStrings.ErrorCantEditInvoicedActivity;
                return false;
            }
            if (activity.Matter != null && !BTMatter.CanEditMatter(activity.Matter))
            {
                reason = CoreStrings.ErrorCantEditMatter;
                return false;
            }
            if (activity.Matter != null)
            {
                if (activity.Matter.End != null)
                {
                    reason = CoreStrings.ErrorClosedMatter;
                    return false;
                }
            }

            // With the limit at day D, a TecDate on D is not after the limit, so the edit is
            // refused unless the override right applies; a TecDate on D+1 passes.
            if (activity.Definition != null && activity.Definition.IsFacturable)
            {
                if (!IsAfterActivityLimitDate(activity.TecDate, activity.Context))
                {
                    if (!(includeTECLimitPermission && Singleton<PermissionManager>.Instance.HasAccess(-1008, AccessRight.View, activity.Context)))
                    {
                        // GetActivityLimitDate cannot be null here, because
                        // IsAfterActivityLimitDate returns true whenever the limit is missing.
                        reason = string.Format(CoreStrings.ErrorActivityTecDateBeforeLimit, GetActivityLimitDate(activity.Context).Value.ToString(activity.Context.ApplicationSettings.DateFormat));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same checks as CanEditActivity without the invoice rule and the TecDate limit rule, so
        /// documents can still be managed on an invoiced activity or one before the limit.
        /// </summary>
        public static bool CanManageDocuments(Activity activity, out string reason, bool includeTECLimitPermission = true, bool includeSrcTrans = true)
        {
            reason = "";
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1001, AccessRight.Modify, activity.Context))
            {
                reason = CoreStrings.ErrorActivityNoEditRights;
                return false;
            }
            if (activity.Matter != null && !BTMatter.CanEditMatter(activity.Matter))
            {
                reason = CoreStrings.ErrorCantEditMatter;
                return false;
            }
            if (activity.Matter != null)
            {
                if (activity.Matter.End != null)
                {
                    reason = CoreStrings.ErrorClosedMatter;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs CanEditActivity on the parent first unless validateActivity is false. For time on a
        /// non-outlay definition, the user may edit their own entries, any entry under a NoLimits
        /// timesheet restriction, or entries of actors in the restriction's allowed list. Outlays,
        /// and activities without a definition, pass once the parent check passes. reason stays
        /// null on success here rather than empty.
        /// </summary>
        public static bool CanEditActivityTime(ActivityTime activityTime, out string reason, bool validateActivity = true)
        {
            reason = null;
            if (validateActivity && !CanEditActivity(activityTime.Activity, out reason))
            {
                return false;
            }
            if (activityTime.Activity.Definition != null && !activityTime.Activity.Definition.IsOutlay)
            {
                if (activityTime.ActorId == activityTime.Context.GetCurrentUserActorId())
                {
                    return true;
                }
                var currentRestriction = activityTime.Context.GetCurrentRestrictionTimesheet();
                if (currentRestriction == RestrictionLevel.NoLimits)
                {
                    return true;
                }
                var authorizedActorIds = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(currentRestriction, activityTime.Context);
                if (!authorizedActorIds.Contains(activityTime.ActorId))
                {
                    reason = CoreStrings.ErrorStatusInvalidRight;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stops at the first child that fails and wraps its reason in the child-activity message.
        /// Only direct children are checked, since CanEditActivity itself does not descend into
        /// children.
        /// </summary>
        public static bool CanEditActivityChildren(Activity activity, out string reason, bool includeTECLimitPermission = true)
        {
            reason = "";
            if (activity.Children.Any())
            {
                foreach (var child in activity.Children)
                {
                    if (!CanEditActivity(child, out reason, includeTECLimitPermission))
                    {
                        reason = string.Format(CoreStrings.ErrorCantEditChildActivity, reason);
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool IsAfterActivityLimitDate(Activity activity)
        {
            return IsAfterActivityLimitDate(activity.TecDate, activity.Context);
        }

        /// <summary>
        /// True when there is no date, no limit, or a limit still in the future. Otherwise the
        /// date's day must be strictly later than the limit. With the limit at midnight of day D, a
        /// date at 17:00 on D gives false, and any time on D+1 gives true.
        /// </summary>
        public static bool IsAfterActivityLimitDate(DateTime? date, Context context)
        {
            var limitDate = GetActivityLimitDate(context);
            if (date == null || limitDate == null || limitDate > DateTime.Now)
            {
                return true;
            }
            else
            {
                return date.Value.Date > limitDate;
            }
        }

        /// <summary>
        /// Builds the criteria for billable activities up to a deadline. It adds a matter filter,
        /// or without matters an exclusion of matter types 14 and 18, plus a TecDate bound and a
        /// billable definition. Unless allowInvoiced is set, only uninvoiced activities are kept.
        /// Canceled activities are dropped, the pricing-mode match is required, and with a deadline
        /// the EndTime bound is added.
        /// </summary>
        public static ICriteria GetTECIndexedActitiyAdditionalCriteria(int[] matterIds, DateTime? deadline, Context context, bool ignoreInvoiceDate = false, bool allowInvoiced = false)
        {
            var criteria = new Criteria();
            if (matterIds != null && matterIds.Length != 0)
            {
                if (matterIds.Length > 1)
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                }
                else
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterIds[0], Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                }
            }
            else
            {
                criteria.Add(BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, context,
                    new int[] { 14, 18 }),
                    Criteria.LogicalOperartors.And);
            }

            // AddDays(1) with LessThan includes the whole deadline day when the deadline is a
            // date. Its time is kept here, unlike in the EndTime check below, so a deadline at
            // 15:00 sets the TecDate bound to 15:00 the next day. A null deadline uses today at
            // midnight.
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, (deadline.HasValue ? deadline.Value : DateTime.Today).AddDays(1), Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            if (!allowInvoiced)
            {
                // With ignoreInvoiceDate, null is passed instead of the deadline, or today when
                // there is none, as the date for the not-invoiced condition.
                criteria.Add(BTTEC.GetNotInvoicedCriteria(ignoreInvoiceDate ? null : deadline.GetValueOrDefault(DateTime.Today)), Criteria.LogicalOperartors.And);
            }

            // The not-canceled condition is added only when the Canceled status item exists.
            var activityStatus = GetDefaultStatusClassification(context, Classes.ActivityStatusIds.Canceled);
            if (activityStatus != null)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.State, activityStatus.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }

            // An activity is kept when it is an outlay on a matter whose pricing mode is among the
            // outlay-including modes, or a non-outlay on a matter whose mode is among the
            // fee-including modes.
            Criteria valuizedBillCriteria = new Criteria();
            Criteria forLoseMonyCriteria = new Criteria();
            forLoseMonyCriteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            forLoseMonyCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, BTFinancial.PricingMode_IncludingOutlay, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            Criteria forLoseTimeCriteria = new Criteria();
            forLoseTimeCriteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            forLoseTimeCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, BTFinancial.PricingMode_IncludingFee, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            valuizedBillCriteria.Add(forLoseMonyCriteria, Criteria.LogicalOperartors.And);
            valuizedBillCriteria.Add(forLoseTimeCriteria, Criteria.LogicalOperartors.Or);

            criteria.Add(valuizedBillCriteria, Criteria.LogicalOperartors.And);

            if (deadline != null)
            {
                Criteria dateCriteria = new Criteria();
                var deadlineDate = deadline.Value.Date;
                // EndTime must fall before midnight after the deadline day, or be missing. A
                // deadline at any time on day D lets end times up to the end of D pass.
                dateCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime, deadlineDate.AddDays(1), Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
                dateCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(dateCriteria, Criteria.LogicalOperartors.And);
            }
            return criteria;
        }

        /// <summary>
        /// Defaults to the start day. When the matter's info bureau has a limit date on or after
        /// that day, an activity without a TecDate gets today instead and one with a TecDate keeps
        /// it. Without a matter, bureau, metadata or limit, the start day is returned.
        /// </summary>
        public static DateTime? GetNewTECDate(Activity activity)
        {
            var defaultTecDate = activity.StartTime.Date as DateTime?;

            // check info bureau limit
            var infoBureau = activity.Matter == null ? null : activity.Matter.InfoBureauRef;
            if (infoBureau != null)
            {
                var infoBureauMetaData = infoBureau.InfoBureauMetaData;
                if (infoBureauMetaData != null && infoBureauMetaData.ActivityLimitDate != null)
                {
                    if (activity.TecDate == null)
                    {
                        if (infoBureauMetaData.ActivityLimitDate.Value >= defaultTecDate)
                        {
                            defaultTecDate = DateTime.Now.Date;
                        }
                    }
                    else
                    {
                        if (infoBureauMetaData.ActivityLimitDate.Value >= defaultTecDate)
                        {
                            defaultTecDate = activity.TecDate;
                        }
                    }
                }
            }

            return defaultTecDate;
        }

        /// <summary>
        /// The limit comes from the current user's info bureau rather than an activity's matter,
        /// unlike GetNewTECDate. Null is returned when there is no bureau or no metadata.
        /// </summary>
        public static DateTime? GetActivityLimitDate(Context context)
        {
            // check in info bureau limit date is defined for current user
            var infoBureau = context.GetCurrentInfoBureau();
            if (infoBureau != null)
            {
                var infoBureauMetaData = infoBureau.InfoBureauMetaData;
                if (infoBureauMetaData != null)
                {
                    return infoBureauMetaData.ActivityLimitDate;
                }
            }
            return null;
        }

        /// <summary>
        /// Zero ids return false without a query. Otherwise at most one open activity of the matter
        /// whose assignees contain the actor is loaded, earliest start first, and the result is
        /// whether exactly one came back. A failed load also gives false.
        /// </summary>
        public static bool ActorHasNonCompletedActivity(int matterId, int actorId, Context context)
        {
            if (matterId == 0 || actorId == 0)
            {
                return false;
            }
            var activityCollection = new IndexedActivityCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, new int[] { actorId }, Criterion.Operators.Contains), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            activityCollection.SortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Ascending, SortNullOptions.Default);

            if (activityCollection.Load(criteria, 0, 1) != Status.Success)
            {
                return false;
            }
            return activityCollection.Count() == 1;
        }
        /// <summary>
        /// Picks a fee id for the actor's employee on the activity's matter, at occuredOn or now.
        /// With a definition fee level, it takes the first calculated fee of that level whose End
        /// is unset or after now, not after forDate. Otherwise the first imposition's code is
        /// matched among the available fees. With no impositions, BTFee.GetDefaultFee chooses. Null
        /// when nothing matches.
        /// </summary>
        public static int? GetActorDefaultFee(int actorId, Activity activity, DateTime? occuredOn, Context context)
        {
            var forDate = occuredOn.GetValueOrDefault(System.DateTime.Now);
            int? defaultFeeId = null;
            int employeeId = BTEmployee.GetEmployeeIdFromActorId(actorId, context);

            var availableFees = BTFee.GetCalculatedFees(context, null, employeeId, activity.MatterId, forDate);
            if (activity != null && activity.Definition != null && activity.Definition.FeeLevelId != null)
            {
                var feeLevel = availableFees.FirstOrDefault(x => x.LevelId == activity.Definition.FeeLevelId.Value && (x.End == null || x.End.Value > System.DateTime.Now));
                if (feeLevel != null)
                {
                    defaultFeeId = feeLevel.Id;
                }
            }
            else
            {
                var fees = BTFee.GetFeeImposition(context, activity.MatterId, employeeId, forDate);
                if (fees != null && fees.Count > 0)
                {
                    var feeImposed = fees.FirstOrDefault();
                    var favFee = availableFees.FirstOrDefault(x => x.Code == feeImposed.FeeCode);
                    if (favFee != null)
                    {
                        defaultFeeId = favFee.Id;
                    }
                }
                else
                {
                    var favFee = BTFee.GetDefaultFee(availableFees);
                    if (favFee != null)
                    {
                        defaultFeeId = favFee.Id;
                    }
                }
            }

            return defaultFeeId;
        }

        /// <summary>
        /// Refuses deletion when any chrono record points at one of the activity's time entries, or
        /// when the activity comes from an expense account transaction, final or draft. Any other
        /// source transaction does not block deletion. reason is empty on success.
        /// </summary>
        public static bool CanDeleteActivity(Activity activity, out string reason)
        {
            reason = string.Empty;
            if (activity.TimeEntries != null && activity.TimeEntries.Count > 0)
            {
                // fetch active chrono
                var chos = new ActivityChronoCollection(activity.Context);
                chos.Load(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.TimeEntryId,
                    activity.TimeEntries.Select(x => x.Id).ToArray(), Criterion.Operators.In));
                if (chos.Count > 0)
                {
                    reason = CoreStrings.CantDeleteActivityWithActiveChrono;
                    return false;
                }
            }
            if (activity.SrcTrans != null)
            {
                if (activity.SrcTrans.TransType == SubLedgerTransactionType.ExpenseAccount
                    || activity.SrcTrans.TransType == SubLedgerTransactionType.ExpenseAccountDraft)
                {
                    reason = CoreStrings.CantDeleteExpenseAccountActivity;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lists the definition's indexed activities that have assignees and are not referenced by
        /// any chrono, and that are in the given state when activityStatusId is non-zero. Every
        /// chrono with an activity id is loaded to build the exclusion list. When there is none,
        /// the NotIn term is left out.
        /// </summary>
        public static IndexedActivityCollection GetActivitiesForAppointment(int definitionId, int activityStatusId, Context context)
        {
            var chronoCollection = new ActivityChronoCollection(context);
            chronoCollection.Load(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.ActivityId, null, Criterion.Operators.IsNotNull));
            var idsToexclude = chronoCollection.Select(x => x.ActivityId).ToArray();

            var activityWithAssignees = new IndexedActivityCollection(context);
            var crit = new Criteria();
            crit.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, definitionId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (idsToexclude.Length > 0)
            {
                crit.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, idsToexclude, Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
            }
            if (activityStatusId != 0)
            {
                crit.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.State, activityStatusId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            activityWithAssignees.Load(crit);
            return activityWithAssignees;
        }

        /// <summary>
        /// Loads at most one of the given activities whose AssigneeActorIds is null; finding one
        /// means at least one activity has no assignee.
        /// </summary>
        public static bool OneOrMoreActivitesHasNoAssignee(int[] activityIds, Context context)
        {
            var activityWithoutAssignees = new IndexedActivityCollection(context);
            Criteria critAssignee = new Criteria();
            critAssignee.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            critAssignee.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, activityIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            activityWithoutAssignees.Load(critAssignee, 0, 1);
            return activityWithoutAssignees.Count == 1;
        }

        /// <summary>
        /// Tells whether a transfer would put someone on an activity who is not a reference person
        /// of its matter. Pairs are (old actor, new actor), and unchanged pairs are ignored. It is
        /// true when any new assignee is missing from a matter's reference persons, or when a
        /// changed pair maps a reference person to a non-reference one. A failed load or no matters
        /// gives false.
        /// </summary>
        public static bool AssigneetoTransferNotInvolvedInMatter(int[] activityIds, List<Tuple<int, int>> assigneesToTransfer, int[] newAssignees, Context context)
        {
            var assigneesChanged = assigneesToTransfer.Where(x => x.Item2 != x.Item1).ToList();
            BTIntervenor.GetReferencePersonRoles(context);
            var indexedActivities = new IndexedActivityCollection(context);

            if (indexedActivities.Load(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id,
                    activityIds, Criterion.Operators.In)) != Status.Success)
            {
                return false;
            }
            // Grouping by MatterId yields one id per distinct matter among the loaded activities.
            var matterIds = indexedActivities.GroupBy(x => x.CastTo<IndexedActivity>().MatterId).Select(y => y.First()).Select(x => x.CastTo<IndexedActivity>().MatterId);
            var matters = new MatterCollection(context);
            if (!matterIds.Any())
            {
                return false;
            }
            if ((matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds.ToArray(), Criterion.Operators.In))) != Status.Success)
            {
                return false;
            }
            foreach (var matter in matters)
            {
                var matterReferenceActors = BTIntervenor.GetReferencePersons(matter);
                // With reference persons {5, 7} and newAssignees [7, 9], 9 is missing, so the
                // answer is true at once. Each matter is checked in turn, and the first hit ends
                // the search.
                if (newAssignees.ToList().Any(x => !matterReferenceActors.Any(y => y.ActorId == x)))
                {
                    return true;
                }
                foreach (var assigneeToTransfer in assigneesChanged)
                {
                    var originalActorId = assigneeToTransfer.Item1;
                    var newActorId = assigneeToTransfer.Item2;
                    // With references {5, 7}, the pair 5→9 moves a reference person to a
                    // non-reference one, giving true; 8→9 is ignored because 8 is not a reference
                    // person.
                    if (matterReferenceActors.Any(x => x.ActorId == originalActorId) && !matterReferenceActors.Any(y => y.ActorId == newActorId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies an assignee transfer to at most the module's limit of activities, inside one
        /// transaction. An empty list, more ids than the limit, or a failed load returns false with
        /// nothing changed. Each non-invoiced activity goes through four steps: rewrite or drop
        /// changed actors, fill an empty assignee list, add the all-activities actors, and remove
        /// the listed actors. The activity is saved after these steps.
        /// </summary>
        public static bool TransferAssignees(int[] activityIds, TransferAssigneesOperation operation, Context context)
        {
            int tresholdLimit = CoreModule.GetCoreModule(context).GetTransferAssigneeActivitiesLimit();
            if (!activityIds.Any() || activityIds.Count() > tresholdLimit)
            {
                return false;
            }

            // Pairs are (from, to), and identical pairs are ignored. The query is deferred, so it
            // is evaluated again each time it is enumerated inside the loop.
            var assigneesChanged = operation.AssigneesToTransfer.Where(x => x.Item1 != x.Item2);
            var activities = new ActivityCollection(context);

            if (activities.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, activityIds, Criterion.Operators.In)) != Status.Success)
            {
                return false;
            }

            HashSet<int> assigneesIdsChanged = new HashSet<int>(assigneesChanged.Select(x => x.Item1));

            DbStorage.MethodInTransaction updateAssigneesMethod = () =>
            {
                Status status = Status.Success;
                // Invoiced activities (InvoiceId set and other than 0) are skipped and keep their
                // assignees.
                foreach (var activity in activities.Where(x => x.InvoiceId.GetValueOrDefault() == 0))
                {
                    List<ActivityAssignee> assigneesToBeRemoved = new List<ActivityAssignee>();
                    // ToList takes the matches up front. With pair 5→7 and assignees {5, 7}, 7 is
                    // already present, so assignee 5 is dropped rather than duplicating 7. With
                    // assignees {5, 8}, 5 is rewritten to 7.
                    foreach (var assignee in activity.Assignees.Where(x => assigneesIdsChanged.Contains(x.ActorId)).ToList())
                    {
                        // Each changed assignee is replaced by the target of its own pair.
                        var newActorId = assigneesChanged.First(x => x.Item1 == assignee.ActorId).Item2;
                        if (activity.Assignees.Any(x => x.ActorId == newActorId))
                        {
                            assigneesToBeRemoved.Add(assignee);
                        }
                        else if (assigneesChanged.Any(x => x.Item1 == assignee.ActorId))
                        {
                            assignee.ActorId = newActorId;
                        }
                    }
                    foreach (var assigneeToRemove in assigneesToBeRemoved)
                    {
                        activity.Assignees.Remove(assigneeToRemove);
                    }

                    // The no-recipient actors are added only when the list is empty at this point,
                    // after the rewrites and before the all-activities additions below.
                    if (activity.Assignees.Count() == 0 && operation.AssigneeToNoRecipientActivity.Any())
                    {
                        foreach (var assigneeToTransfer in operation.AssigneeToNoRecipientActivity)
                        {
                            activity.Assignees.Add(new ActivityAssignee(context) { ActorId = assigneeToTransfer });
                        }
                    }


                    if (operation.NewAssigneeToAllActivities.Any())
                    {
                        foreach (var assigneeActorId in operation.NewAssigneeToAllActivities)
                        {
                            if (!activity.Assignees.Any(x => x.ActorId == assigneeActorId))
                            {
                                activity.Assignees.Add(new ActivityAssignee(context) { ActorId = assigneeActorId });
                            }
                        }
                    }

                    // Removals run last, so an actor that is both added to all activities and
                    // listed for removal ends up removed.
                    var assigneesToRemove = activity.Assignees.Where(x => operation.AssigneesToRemove.Contains(x.ActorId)).ToList();
                    if (assigneesToRemove.Any())
                    {
                        foreach (var assigneeToRemove in assigneesToRemove)
                        {
                            activity.Assignees.Remove(assigneeToRemove);
                        }
                    }

                    status = activity.Save();
                    if (status != Status.Success)
                    {
                        return status;
                    }
                }
                return status;
            };
            // The lambda stops at the first save that fails and returns its status. Only a Success
            // result from the transaction gives true.
            return context.Storage.Transaction(updateAssigneesMethod, true, false) == Status.Success;
        }


        /// <summary>
        /// Loads every time entry of the activities and keeps the first entry for each distinct
        /// (FeeId, ActorId) pair. Entries (fee 3, actor 5) twice and (no fee, actor 5) once give
        /// two items. With no entries, an empty list is returned.
        /// </summary>
        public static List<ActivityTime> GetActivitiesFeeGroupedByCode(int[] activityIds, Context context)
        {
            ActivityTimeCollection times = new ActivityTimeCollection(context);

            Criteria activityCriteria = new Criteria();
            activityCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, activityIds,
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);
            times.Load(activityCriteria);
            if (times.Count == 0)
            {
                return times.ToList();
            }

            var grouped = times.GroupBy(g => new Tuple<int?, int>(g.FeeId, g.ActorId)).Select(g =>
                g.First()
            ).ToList();

            return grouped;
        }

        /// <summary>
        /// Each tuple is (actor, old fee, new fee). Tuples with equal fees are ignored, and nothing
        /// happens when none remain, while too many ids throw. Activities are selected through time
        /// entries whose fee is among the old fees or null. In one transaction, matching entries
        /// get the new fee and are validated, and changed activities are saved. A transaction that
        /// does not succeed throws ErrorTransferFeesFailed.
        /// </summary>
        public static void TransferFees(int[] activityIds, List<Tuple<int, int, int>> feesToTransfer, Context context)
        {
            var feesChanged = feesToTransfer.Where(x => x.Item2 != x.Item3);
            if (feesChanged == null || feesChanged.Count() == 0)
            {
                return;
            }

            int tresholdLimit = CoreModule.GetCoreModule(context).GetTransferAssigneeActivitiesLimit();
            if (activityIds.Count() > tresholdLimit)
            {
                throw new Exception(string.Format(CoreStrings.ErrorTransferAssigneeActivitiesLimitReached, tresholdLimit));
            }

            var activities = new ActivityCollection(context);
            var activityTimes = new ActivityTimeCollection(context);

            Criteria activityCriteria = new Criteria();
            activityCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, activityIds,
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);

            Criteria feeTransferredCriteria = new Criteria();
            feeTransferredCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, feesChanged.Select(x => x.Item2).ToArray(),
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);
            feeTransferredCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, null,
                    Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);

            activityCriteria.Add(feeTransferredCriteria, Criteria.LogicalOperartors.And);
            var activityIdsAffected = activityTimes.GetIds(ActivityTimeAttributes.ActivityId, activityCriteria, true);
            if (activityIdsAffected == null || activityIdsAffected.Count == 0)
            {
                return;
            }

            if (activities.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, activityIdsAffected.ToArray(), Criterion.Operators.In)) != Status.Success)
            {
                return;
            }

            List<int> feeIdsChanged = feesChanged.Select(x => x.Item2).ToList();

            DbStorage.MethodInTransaction transferMethod = () =>
            {
                Status status = Status.Success;
                foreach (var activity in (activities as IEnumerable<Activity>))
                {
                    bool feeTransferSucceed = false;
                    // Entries without a fee (null or 0) are visited too, but a tuple matches them
                    // only when its old fee is 0: (actor 5, 0, 12) gives fee 12 to actor 5's
                    // entries that have none.
                    foreach (var entry in activity.TimeEntries.Where(x => x.FeeId.GetValueOrDefault(0) == 0 || feeIdsChanged.Contains(x.FeeId.Value)))
                    {
                        var fee = feesChanged.FirstOrDefault(x => x.Item1 == entry.ActorId && x.Item2 == entry.FeeId.GetValueOrDefault(0));
                        if (fee != null)
                        {
                            entry.FeeId = fee.Item3;

                            int employeeId = BTEmployee.GetEmployeeIdFromActorId(entry.ActorId, context);

                            string fieldTransferError;
                            // Validation runs after the new fee id is set, using the impositions
                            // for the activity's matter and the entry's employee at its OccurredOn
                            // date, or now when unset. A failure throws with the validation
                            // message.
                            if (!ValidateFeeImposition(BTFee.GetFeeImposition(context, activity.MatterId, employeeId,
                                entry.OccurredOn.GetValueOrDefault(System.DateTime.Now)), activity, entry, out fieldTransferError))
                            {
                                throw new Exception(fieldTransferError);
                            }

                            feeTransferSucceed = true;
                        }
                    }

                    if (feeTransferSucceed)
                    {
                        // Only activities whose definition price is 0 get ComputedAmount as their
                        // new amount; others keep their amount but are still saved.
                        if (activity.Definition.Price == 0)
                        {
                            activity.Amount =  activity.ComputedAmount;
                        }
                        status = activity.Save();
                        if (status != Status.Success)
                        {
                            return status;
                        }
                    }
                }
                return status;
            };

            if (context.Storage.Transaction(transferMethod, true, true) != Status.Success)
            {
                throw new Exception(CoreStrings.ErrorTransferFeesFailed);
            }
        }

        /// <summary>
        /// Only non-outlay activities with a definition are checked. When impositions exist, the
        /// entry's fee code must be among them, and an entry without a fee fails. Impositions {A,
        /// B} with fee code C give false with ErrorTimeEntryFeeImposition. With no impositions, the
        /// entry fails only when the matter restricts fee imposition.
        /// </summary>
        public static bool ValidateFeeImposition(List<FeeImposition> feeImpositions, Activity activity, ActivityTime timeEntry, out string error)
        {
            error = "";
            if (activity != null && activity.Definition != null && !activity.Definition.IsOutlay)
            {
                if (feeImpositions != null && feeImpositions.Count > 0)
                {
                    if (timeEntry.Fee == null || !feeImpositions.Any(x => x.FeeCode == timeEntry.Fee.Code))
                    {
                        error = CoreStrings.ErrorTimeEntryFeeImposition;
                        return false;
                    }
                }
                else if (activity.Matter != null && activity.Matter.RestrictFeeImposition)
                {
                    error = CoreStrings.ErrorTimeEntryRestrictedFeeImposition;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts hours to the display unit. Minutes are rounded to whole numbers with decimal
        /// Math.Round's default to-even rule: 1.2575 h gives 75.45, then 75. Days are not rounded
        /// (12 h gives 0.5). Hour and every other unit return the hours unchanged.
        /// </summary>
        public static decimal FormatedTimeFromHourTime(TimeUnits timeFormat, decimal hourTime)
        {
            switch (timeFormat)
            {
                case TimeUnits.Minute:
                    return Math.Round(hourTime * 60);
                case TimeUnits.Day:
                    return (hourTime / 24);
                case TimeUnits.Hour:
                default:
                    return hourTime;
            }
        }

        /// <summary>
        /// Inverse of FormatedTimeFromHourTime. Minutes are first rounded up to the preference step
        /// and then divided by 60, so 50 minutes with step 15 gives 60 and then 1 hour. Days are
        /// multiplied by 24.
        /// </summary>
        public static decimal FormatedTimeToHourTime(TimeUnits timeFormat, decimal formatedTime, int timeRoundFormat)
        {
            switch (timeFormat)
            {
                case TimeUnits.Minute:
                    return (RoundTimeByPreferenceFormat(timeRoundFormat, formatedTime) / 60);
                case TimeUnits.Day:
                    return (formatedTime * 24);
                case TimeUnits.Hour:
                default:
                    return formatedTime;
            }
        }

        /// <summary>
        /// Rounds up to the next multiple of prefRoundingFormat: 22 with step 15 gives 30, while 30
        /// stays 30. A negative value has a modulo of 0 or less in C#, so it is returned unchanged.
        /// A step of 0 makes the decimal % throw DivideByZeroException.
        /// </summary>
        public static decimal RoundTimeByPreferenceFormat(int prefRoundingFormat, decimal minutes)
        {
            decimal timeValue = minutes;
            var modulo = minutes % prefRoundingFormat;
            if (modulo > 0)
            {
                timeValue = (minutes + (prefRoundingFormat - modulo));
            }
            return timeValue;
        }

        /// <summary>
        /// Get collection activities (as a-la-carte activity)
        /// </summary>
        /// <param name="excludeId">Activity to exclude from result</param>
        public static ActivityCollection GetCollectionActivities(int matterId, Context context, int excludeId)
        {
            // Works in two steps. It first gets the ids of the matter's indexed activities whose
            // classification item SystemId is 2, with the extra argument code_type_classification,
            // excluding excludeId. It then loads those activities in full. Completed activities
            // are included here, unlike in the open variants below. With no ids, an empty,
            // unloaded collection is returned.
            var openCollectionActivities = new ActivityCollection(context);
            var indexedActiviytCollection = new IndexedActivityCollection(context);

            Criteria searchCriteria = new Criteria();
            searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            searchCriteria.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, 2, Criterion.Operators.Equal, "code_type_classification"), Criteria.LogicalOperartors.And);
            searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, excludeId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);

            var openCollectionActivitiesIds = indexedActiviytCollection.GetIds(StandardAttributes.Id, searchCriteria, true);
            if (openCollectionActivitiesIds?.Count > 0)
            {
                openCollectionActivities.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, openCollectionActivitiesIds.ToArray(), Criterion.Operators.In));
            }
            return openCollectionActivities;
        }

        /// <summary>
        /// Uses the same classification filter, limited to activities that are not completed and
        /// ordered by latest start first, so the most recent open activity's id comes first.
        /// </summary>
        public static List<int> GetOpenCollectionActivityIdByMatter(int matterId, Context context)
        {
            var activityCollection = new ActivityCollection(context);
            var indexedActiviytCollection = new IndexedActivityCollection(context);

            Criteria searchCriteria = new Criteria();
            searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            searchCriteria.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, 2, Criterion.Operators.Equal, "code_type_classification"), Criteria.LogicalOperartors.And);
            searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            indexedActiviytCollection.SortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Descending, SortNullOptions.Default);

            return indexedActiviytCollection.GetIds(StandardAttributes.Id, searchCriteria, true);
        }

        /// <summary>
        /// Gets the client's matter from BTClient.GetOrCreateClientMatter with true, then runs the
        /// same open-activity id query as GetOpenCollectionActivityIdByMatter. Null results when no
        /// client matter is returned.
        /// </summary>
        public static List<int> GetOpenCollectionActivityIdByClient(int clientActorId, Context context)
        {
            var client = BTClient.GetOrCreateClientMatter(clientActorId, context, true);
            if (client != null)
            {
                var matterId = client.Id;

                new ActivityCollection(context);
                var indexedActiviytCollection = new IndexedActivityCollection(context);

                Criteria searchCriteria = new Criteria();
                searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                searchCriteria.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, 2, Criterion.Operators.Equal, "code_type_classification"), Criteria.LogicalOperartors.And);
                searchCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                indexedActiviytCollection.SortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Descending, SortNullOptions.Default);

                return indexedActiviytCollection.GetIds(StandardAttributes.Id, searchCriteria, true);
            }
            return null;
        }

        /// <summary>
        /// Matches rows where the activity or its time entry was modified in the range from to, to
        /// excluded. Each side gets ModifiedOn greater than or equal to from, and less than to when
        /// to is given. Without to, everything modified since from matches.
        /// </summary>
        public static ICriteria GetTimeSheetSynchroCriteria(DateTime from, DateTime? to = null)
        {
            Criteria activityTimeTimeSheetCriteria = new Criteria();
            Criteria actvityTimeModifiedOnCriteria = new Criteria();
            Criteria activityTimeModifiedOnCriteria = new Criteria();
            actvityTimeModifiedOnCriteria.Add(new Criterion(EventEntity.ActivityTime, TrackingAttributes.ModifiedOn, from,
                Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
            activityTimeModifiedOnCriteria.Add(new Criterion(EventEntity.Activity, TrackingAttributes.ModifiedOn, from,
                Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);

            if (to.HasValue)
            {
                actvityTimeModifiedOnCriteria.Add(new Criterion(EventEntity.ActivityTime, TrackingAttributes.ModifiedOn, to.Value,
                    Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
                activityTimeModifiedOnCriteria.Add(new Criterion(EventEntity.Activity, TrackingAttributes.ModifiedOn, to.Value,
                    Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
            }
            // Both groups are added with Or, so a change to either the activity or the time entry
            // qualifies on its own.
            activityTimeTimeSheetCriteria.Add(activityTimeModifiedOnCriteria, Criteria.LogicalOperartors.Or);
            activityTimeTimeSheetCriteria.Add(actvityTimeModifiedOnCriteria, Criteria.LogicalOperartors.Or);
            return activityTimeTimeSheetCriteria;
        }
    }
}
