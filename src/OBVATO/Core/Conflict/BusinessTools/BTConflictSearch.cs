/*
 * Counts, loads and filter-syncs conflict report rows that match a list of search names, or,
 * through the older actor-based methods, an actor id. Each entry point validates its inputs and
 * resolves the conflict entity id from the registration key when needed. It then builds a
 * ConflictReport for counting or loading, or a DAConflictReport for filter syncing. BuildCriteria
 * turns free-text words, a filter collection and extra criteria into one Criteria, or null when
 * nothing applies. The private LoadConflictReport applies sorting, paging and the attribute
 * choice.
 */
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictSearch
    {

        #region check

        public static long CountConflictReport(Context context
            , string[] searchNames
            , string[] textFilter
            , FilterCollection filters = null, ICriteria additionalCriteria = null
            , string conflictRegistrationKey = null
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null)
        {
            // Unlike the person search, a null or an empty searchNames both end the call, so a
            // name list is required here.
            if (searchNames == null || searchNames.Length == 0)
            {
                return 0;
            }

            var conflictEntityId = 0;
            // Only matter exclusions trigger the entity id lookup; excludeClientIds on its own
            // leaves conflictEntityId at 0.
            if (excludeMatterIds != null && excludeMatterIds.Length > 0)
            {
                conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
                // An unknown registration key resolves to 0 and ends the count with 0 rather than
                // running unscoped.
                if (conflictEntityId == 0)
                {
                    return 0;
                }
            }

            var conflictReport = new ConflictReport(context, searchNames, conflictEntityId, excludeMatterIds, excludeClientIds);
            var criteria = BuildCriteria(textFilter, filters, additionalCriteria);

            // criteria may be null when there is no text, no filter and no extra criteria.
            return conflictReport.QueryCount(criteria);
        }

        public static ConflictReport LoadConflictReport(Context context, string[] searchNames
            , string[] textFilter, SortDescriptor sortDescriptor = null
            , FilterCollection filters = null, ICriteria additionalCriteria = null
            , Enum[] attributes = null
            , int limit = 0, int offset = 0
            , string conflictRegistrationKey = null
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null)
        {
            // Same guard as CountConflictReport, but the early exits return null instead of 0.
            if (searchNames == null || searchNames.Length == 0)
            {
                return null;
            }

            var conflictEntityId = 0;
            if (excludeMatterIds != null && excludeMatterIds.Length > 0)
            {
                conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
                if (conflictEntityId == 0)
                {
                    return null;
                }
            }

            var conflictReport = new ConflictReport(context, searchNames, conflictEntityId, excludeMatterIds, excludeClientIds);
            // Calls the private overload, which takes the built report as its first argument.
            return LoadConflictReport(conflictReport, textFilter, sortDescriptor, filters, additionalCriteria, attributes, limit, offset);
        }

        public static void SyncFilters(Context context, string[] textFilter
            , FilterCollection filters, string[] searchNames
            , ICriteria additionalCriteria = null
            , bool syncWithSearchWordsOnly = true
            , string conflictRegistrationKey = null
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null)
        {
            // Without search names there is nothing to sync, so the method returns without
            // touching the filters.
            if (searchNames == null || searchNames.Length == 0)
            {
                return;
            }

            var conflictEntityId = 0;
            if (excludeMatterIds != null && excludeMatterIds.Length > 0)
            {
                conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
                if (conflictEntityId == 0)
                {
                    return;
                }
            }

            var daConflictReport = new DAConflictReport(context.Storage, searchNames, conflictEntityId, excludeMatterIds, excludeClientIds);
            // With syncWithSearchWordsOnly set, filters is left out of the query criteria but is
            // still passed on as the collection to sync, so only the text words and the additional
            // criteria narrow the sync query.
            var criteria = BuildCriteria(textFilter, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

            OBVATO.Core.BusinessTools.BTFilter.SyncFilters(daConflictReport, criteria, filters, context);
        }
        #endregion

        #region utility methods

        /// <summary>
        /// For each non-blank word, builds a group of Contains tests over seven report fields:
        /// Associate, Description, Entity, Number, Relation, Result and Source. The first test is
        /// added with And and the other six with Or. Each group is joined to the overall criteria
        /// with And, so ["smith", "", "acme"] yields two groups. The filter collection and
        /// additionalCritria follow, also with And.
        /// </summary>
        public static Criteria BuildCriteria(string[] textFilter
                , FilterCollection filters
                , ICriteria additionalCritria)
        {
            var criteria = new Criteria();
            if (textFilter != null)
            {
                var searchFilterWords = textFilter.Where(x => !string.IsNullOrWhiteSpace(x));
                foreach (var keyword in searchFilterWords)
                {
                    var fieldsCriteria = new Criteria();
                    fieldsCriteria.Add(new Criterion(null, ConflictReportAttributes.Associate, keyword, Criterion.Operators.Contains, null)
                        , Criteria.LogicalOperartors.And);
                    fieldsCriteria.Add(new Criterion(null, ConflictReportAttributes.Description, keyword, Criterion.Operators.Contains, null)
                          , Criteria.LogicalOperartors.Or);
                    fieldsCriteria.Add(new Criterion(null, ConflictReportAttributes.Entity, keyword, Criterion.Operators.Contains, null)
                          , Criteria.LogicalOperartors.Or);
                    fieldsCriteria.Add(new Criterion(null, ConflictReportAttributes.Number, keyword, Criterion.Operators.Contains, null)
                          , Criteria.LogicalOperartors.Or);
                    fieldsCriteria.Add(new Criterion(null, ConflictReportAttributes.Relation, keyword, Criterion.Operators.Contains, null)
                          , Criteria.LogicalOperartors.Or);
                    fieldsCriteria.Add(new Criterion(null, ConflictReportAttributes.Result, keyword, Criterion.Operators.Contains, null)
                        , Criteria.LogicalOperartors.Or);
                    fieldsCriteria.Add(new Criterion(null, ConflictReportAttributes.Source, keyword, Criterion.Operators.Contains, null)
                        , Criteria.LogicalOperartors.Or);


                    criteria.Add(fieldsCriteria, Criteria.LogicalOperartors.And);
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
            // Returns null rather than an empty Criteria, for example when every word is blank and
            // nothing else was given.
            if (!criteria.IsEmpty)
            {
                return criteria;
            }

            return null;
        }


        #endregion

        #region <<----- deprecated >>
        /// <summary>
        /// Try to avoid this method, generate entity list from actor id and pass to methods above
        /// </summary>
        /// <param name="context"></param>
        /// <param name="actorId"></param>
        /// <param name="conflictRegistrationKey"></param>
        /// <param name="textFilter"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <returns></returns>
        public static long CountConflictReportByActorID(Context context
            , int actorId
            , string conflictRegistrationKey
            , string[] textFilter
            , FilterCollection filters = null
            , ICriteria additionalCriteria = null
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null)
        {
            // Both a non-zero actorId and a non-blank registration key are required, unlike the
            // name-based count, which reads the key only for matter exclusions.
            if (actorId == 0
                || string.IsNullOrWhiteSpace(conflictRegistrationKey))
            {
                return 0;
            }

            // The entity id is always resolved here, and an unknown key yields a count of 0.
            var conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
            if (conflictEntityId == 0)
            {
                return 0;
            }

            // This ConflictReport constructor takes the actor id in place of a list of search
            // names.
            var conflictReport = new ConflictReport(context, actorId, conflictEntityId, excludeMatterIds, excludeClientIds);
            var criteria = BuildCriteria(textFilter, filters, additionalCriteria);
            return conflictReport.QueryCount(criteria);
        }
        /// <summary>
        /// Try to avoid this method, generate entity list from actor id and pass to methods above
        /// </summary>
        /// <param name="context"></param>
        /// <param name="actorId"></param>
        /// <param name="conflictRegistrationKey"></param>
        /// <param name="textFilter"></param>
        /// <param name="sortDescriptor"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="attributes"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static ConflictReport LoadConflictReportByActorId(Context context
            , int actorId, string conflictRegistrationKey
            , string[] textFilter, SortDescriptor sortDescriptor = null
            , FilterCollection filters = null, ICriteria additionalCriteria = null
            , Enum[] attributes = null, int limit = 0, int offset = 0
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null)
        {
            // The same guard as CountConflictReportByActorID, with null returned in place of 0.
            if (actorId == 0 || string.IsNullOrWhiteSpace(conflictRegistrationKey))
            {
                return null;
            }

            // A key that matches no entity gives 0, which turns into a null report.
            var conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
            if (conflictEntityId == 0)
            {
                return null;
            }

            // Shares the private loader with the name-based LoadConflictReport, so sorting, paging
            // and the attribute choice behave the same.
            var conflictReport = new ConflictReport(context, actorId, conflictEntityId, excludeMatterIds, excludeClientIds);
            return LoadConflictReport(conflictReport, textFilter, sortDescriptor, filters, additionalCriteria, attributes, limit, offset);
        }
        /// <summary>
        /// Try to avoid this method, generate entity list from actor id and pass to methods above
        /// </summary>
        /// <param name="context"></param>
        /// <param name="actorId"></param>
        /// <param name="conflictRegistrationKey"></param>
        /// <param name="textFilter"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="syncWithSearchWordsOnly"></param>
        public static void SyncFiltersByActorId(Context context, int actorId
            , string conflictRegistrationKey, string[] textFilter
            , FilterCollection filters, ICriteria additionalCriteria = null
            , bool syncWithSearchWordsOnly = true
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null)
        {
            // A zero actor or a blank key ends the sync silently, with nothing reported to the
            // caller.
            if (actorId == 0 || string.IsNullOrWhiteSpace(conflictRegistrationKey))
            {
                return;
            }

            // The registration key must resolve to an entity before any sync query is built.
            var conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
            if (conflictEntityId == 0)
            {
                return;
            }

            // This data access object is built from the actor id rather than from search names.
            var daConflictReport = new DAConflictReport(context.Storage,
                actorId, conflictEntityId, excludeMatterIds, excludeClientIds);
            // The same rule as SyncFilters: when syncWithSearchWordsOnly is true, filters is
            // synced but does not narrow the query.
            var criteria = BuildCriteria(textFilter, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
            OBVATO.Core.BusinessTools.BTFilter.SyncFilters(daConflictReport, criteria, filters, context);
        }

        #endregion

        #region utility methods
        /// <summary>
        /// Builds the criteria from the same inputs as the public methods, so counting and loading
        /// apply identical filtering.
        /// </summary>
        private static ConflictReport LoadConflictReport(ConflictReport conflictReport
            , string[] textFilter
            , SortDescriptor sortDescriptor = null
            , FilterCollection filters = null
            , ICriteria additionalCriteria = null
            , Enum[] attributes = null
            , int limit = 0
            , int offset = 0)
        {
            var criteria = BuildCriteria(textFilter, filters, additionalCriteria);
            // The sort must be set before Query or Load so that the fetched page follows it.
            conflictReport.SortDescriptor = sortDescriptor;
            var status = Status.NoError;
            // A non-null attributes array limits the query to those attributes; otherwise Load
            // fetches the full report with the same criteria, offset and limit.
            if (attributes != null)
            {
                status = conflictReport.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = conflictReport.Load(criteria, offset, limit);
            }


            // Any status other than NoError discards the partly loaded report and returns null.
            if (status != Status.NoError)
            {
                conflictReport = null;
            }

            return conflictReport;
        }
        #endregion
    }
}
