/*
 * Counts, loads and filter-syncs person conflict report rows for an actor and a set of search
 * names. Each public entry point applies the same input guard. It resolves the conflict entity id
 * from the registration key only when matter exclusions or conflict actor ids are supplied, then
 * builds a ConflictPersonReport or DAConflictPersonReport. Free-text words, a filter collection
 * and extra criteria are merged into one Criteria by BuildCriteria, which returns null when
 * nothing was added.
 */
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictPersonSearch
    {

        #region check

        public static long CountConflictReport(Context context
            , int actorId
            , string[] searchNames
            , string[] textFilter
            , FilterCollection filters = null
            , ICriteria additionalCriteria = null
            , string conflictRegistrationKey = null
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null
            , int[] ConflictActorIds = null)
        {
            // Stops only when searchNames is an empty array and ConflictActorIds is null. A null
            // searchNames, or an empty ConflictActorIds array, still runs the query; for example
            // searchNames = [] with ConflictActorIds = [7] carries on.
            if (searchNames != null
                && searchNames.Length == 0
                && ConflictActorIds == null)
            {
                return 0;
            }

            var conflictEntityId = 0;
            // The entity id is needed only alongside matter exclusions or actor ids. Otherwise it
            // stays 0 and conflictRegistrationKey is never read. An unknown key resolves to 0, and
            // the count is then 0.
            if ((excludeMatterIds != null && excludeMatterIds.Length > 0)
                || (ConflictActorIds != null && ConflictActorIds.Length > 0))
            {
                conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
                if (conflictEntityId == 0)
                {
                    return 0;
                }
            }

            var conflictReport = new ConflictPersonReport(context, actorId, searchNames, conflictEntityId, excludeMatterIds, excludeClientIds, ConflictActorIds);
            var criteria = BuildCriteria(textFilter, filters, additionalCriteria);

            // criteria is null when no text words, filters or extra criteria were given.
            return conflictReport.QueryCount(criteria);
        }

        public static ConflictPersonReport LoadConflictReport(Context context
            , int actorId
            , string[] searchNames
            , string[] textFilter
            , SortDescriptor sortDescriptor = null
            , FilterCollection filters = null
            , ICriteria additionalCriteria = null
            , Enum[] attributes = null
            , int limit = 0
            , int offset = 0
            , string conflictRegistrationKey = null
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null
            , int[] ConflictActorIds = null)
        {
            // Same guard as CountConflictReport, but every early exit here returns null instead of
            // 0.
            if (searchNames != null
                && searchNames.Length == 0
                && ConflictActorIds == null)
            {
                return null;
            }

            var conflictEntityId = 0;
            // The same rule as in CountConflictReport: only matter exclusions or non-empty
            // conflict actor ids require a resolvable registration key.
            if (excludeMatterIds != null && excludeMatterIds.Length > 0
                || (ConflictActorIds != null && ConflictActorIds.Length > 0))
            {
                conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
                if (conflictEntityId == 0)
                {
                    return null;
                }
            }

            var conflictReport = new ConflictPersonReport(context, actorId, searchNames, conflictEntityId, excludeMatterIds, excludeClientIds, ConflictActorIds);
            // Hands off to the private overload, which applies sorting, paging and the attribute
            // choice.
            return LoadConflictReport(conflictReport, textFilter, sortDescriptor, filters, additionalCriteria, attributes, limit, offset);
        }

        public static void SyncFilters(Context context
            , string[] textFilter
            , FilterCollection filters
            , int actorId
            , string[] searchNames
            , ICriteria additionalCriteria = null
            , bool syncWithSearchWordsOnly = true
            , string conflictRegistrationKey = null
            , int[] excludeMatterIds = null
            , int[] excludeClientIds = null
            , int[] ConflictActorIds = null)
        {
            if (searchNames != null
                && searchNames.Length == 0
                && ConflictActorIds == null)
            {
                return;
            }

            var conflictEntityId = 0;
            // An unresolved key ends the sync without calling BTFilter at all.
            if ((excludeMatterIds != null && excludeMatterIds.Length > 0)
                || (ConflictActorIds != null && ConflictActorIds.Length > 0))
            {
                conflictEntityId = BTConflictEntity.GetIdFromKey(conflictRegistrationKey, context);
                if (conflictEntityId == 0)
                {
                    return;
                }
            }

            var daConflictReport = new DAConflictPersonReport(context.Storage, actorId, searchNames, conflictEntityId, excludeMatterIds, excludeClientIds, ConflictActorIds);
            // With syncWithSearchWordsOnly set, filters is left out of the query criteria but is
            // still passed to BTFilter.SyncFilters as the collection to sync. The sync query is
            // then narrowed only by the text words and the additional criteria.
            var criteria = BuildCriteria(textFilter, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

            OBVATO.Core.BusinessTools.BTFilter.SyncFilters(daConflictReport, criteria, filters, context);
        }
        #endregion

        #region utility methods
        /// <summary>
        /// For each non-blank word, adds a group of Contains tests on Entity, Result and Source
        /// joined by Or, and joins each group to the others with And. For example, ["smith", " ",
        /// "acme"] gives two groups because " " is skipped. The filter collection and
        /// additionalCritria are then added with And.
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
                    fieldsCriteria.Add(new Criterion(null, ConflictPersonReportAttributes.Entity, keyword, Criterion.Operators.Contains, null)
                        , Criteria.LogicalOperartors.Or);
                    fieldsCriteria.Add(new Criterion(null, ConflictPersonReportAttributes.Result, keyword, Criterion.Operators.Contains, null)
                        , Criteria.LogicalOperartors.Or);
                    fieldsCriteria.Add(new Criterion(null, ConflictPersonReportAttributes.Source, keyword, Criterion.Operators.Contains, null)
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
            // An empty result becomes null, for example when textFilter is all blank and there are
            // no filters or extra criteria.
            if (!criteria.IsEmpty)
            {
                    return criteria;
            }

            return null;
        }
        /// <summary>
        /// Sets the sort before querying. When attributes is given, only those attributes are
        /// queried; otherwise the full report is loaded. Any status other than NoError turns the
        /// result into null.
        /// </summary>
        private static ConflictPersonReport LoadConflictReport(ConflictPersonReport conflictReport
            , string[] textFilter
            , SortDescriptor sortDescriptor = null
            , FilterCollection filters = null
            , ICriteria additionalCriteria = null
            , Enum[] attributes = null
            , int limit = 0
            , int offset = 0)
        {
            var criteria = BuildCriteria(textFilter, filters, additionalCriteria);
            conflictReport.SortDescriptor = sortDescriptor;
            var status = Status.NoError;
            if (attributes != null)
            {
                status = conflictReport.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = conflictReport.Load(criteria, offset, limit);
            }


            if (status != Status.NoError)
            {
                conflictReport = null;
            }

            return conflictReport;
        }
        #endregion
    }
}
