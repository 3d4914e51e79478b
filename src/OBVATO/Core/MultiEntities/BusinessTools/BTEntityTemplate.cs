/*
 * Builds and runs the entity template report queries: a list, an id list, a count and a filter
 * sync. Each entry point first merges search words, filters and extra criteria into one Criteria
 * through BuildEntityTemplateReportCriteria, so all of them apply the same search rules. The list,
 * id and count helpers each create a new EntityTemplateReport for the given context. The filter
 * sync checks permission first and then works on the data access object directly. The class holds
 * no fields, so calls share no state and need no particular order.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    /// <summary>
    /// Static helpers that build and run entity template report queries.
    /// </summary>
    public class BTEntityTemplate
    {

        #region Report

        /// <summary>
        /// Returns null when the query fails. With attributes, only those columns are queried;
        /// otherwise full rows are loaded.
        /// </summary>
        public static EntityTemplateReport GetEntityTemplateReportList(
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum[] attributes = null,
            int limit = 0,
            int offset = 0)
        {
            EntityTemplateReport reports = new EntityTemplateReport(context);
            // The criteria is null when no word, filter or extra criteria applies, and the report
            // receives that null as is.
            Criteria criteria = BuildEntityTemplateReportCriteria(searchWords, filters, additionalCriteria);
            reports.SortDescriptor = sortDescriptor;
            // This OK value is always replaced, since exactly one of the two branches below runs.
            Status status = Status.OK;
            if (attributes != null)
            {
                // Offset comes before limit here, as in Load below, and both are passed through
                // unchanged.
                status = reports.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = reports.Load(criteria, offset, limit);
            }
            // The non-OK status itself is not returned, so callers only see a null report and must
            // check for it.
            if (status != Status.OK)
                reports = null;
            return reports;
        }

        /// <summary>
        /// The idAttribute may be null and is passed straight to GetIds.
        /// </summary>
        public static List<int> GetEntityTemplateReportIds(
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum idAttribute = null)
        {
            EntityTemplateReport reports = new EntityTemplateReport(context);
            Criteria criteria = BuildEntityTemplateReportCriteria(searchWords, filters, additionalCriteria);
            reports.SortDescriptor = sortDescriptor;
            // The ids are taken from the Entity table, not the EntityTemplate table.
            return reports.GetIds(MultiEntitiesEnum.Entity, idAttribute, null, criteria);
        }

        /// <summary>
        /// Sort and paging are not taken here, since only a count is needed.
        /// </summary>
        public static long GetEntityTemplateReportCount(
            Context context,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCritria = null)
        {
            EntityTemplateReport reports = new EntityTemplateReport(context);
            Criteria criteria = BuildEntityTemplateReportCriteria(searchWords, filters, additionalCritria);
            // The criteria are built the same way as for the list, so the same inputs count the
            // rows the list pages through.
            return reports.QueryCount(criteria);
        }

        /// <summary>
        /// Does nothing unless the user could list entities. By default, filters do not restrict
        /// each other's available values.
        /// </summary>
        public static void SyncEntityTemplateReportFilters(
            Context context,
            FilterCollection filters,
            string[] searchWords = null,
            ICriteria additionalCriteria = null,
            bool syncWithSearchWordsOnly = true)
        {
            if (!Singleton<PermissionManager>.Instance.CouldHaveAccess(
                typeof(Entity),
                OBVATO.Classes.PermissionActionIds.View,
                context))
            {
                return;
            }

            OBVATO.Core.DataAccess.DAEntityTemplateReport daEntityTemplateReport = new OBVATO.Core.DataAccess.DAEntityTemplateReport(context.Storage);
            // When syncWithSearchWordsOnly is false, the current filter selections also narrow
            // each filter's choices.
            ICriteria criteria = BuildEntityTemplateReportCriteria(
                searchWords,
                syncWithSearchWordsOnly ? null : filters,
                additionalCriteria);
            BTFilter.SyncFilters(daEntityTemplateReport, criteria, filters, context);
        }

        /// <summary>
        /// Each non-blank word must match at least one of the entity name, internal name or key, or
        /// the template name or partner entity id; words are ANDed. Returns null when nothing
        /// applies.
        /// </summary>
        public static Criteria BuildEntityTemplateReportCriteria(
            string[] searchWords,
            FilterCollection filters,
            ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();
            Criteria tempCriteria;
            if (searchWords != null)
            {
                // Null, empty or whitespace-only words are skipped, so an array of blanks adds no
                // search group.
                foreach (var search in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    // A new group for each word keeps its five alternatives ORed inside that group
                    // while the groups are ANDed together. For "acme 42", a row must match "acme"
                    // in one of the five fields and "42" in one of them.
                    tempCriteria = new Criteria();
                    tempCriteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.Name, search, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    tempCriteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.InternalName, search, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    tempCriteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.Key, search, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    tempCriteria.Add(new Criterion(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.Name, search, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    tempCriteria.Add(new Criterion(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.PartnerEntityId, search, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    criteria.Add(tempCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                // The filters are joined as one more ANDed group after the search groups.
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // For example, null words, null filters and null extra criteria leave the criteria
            // empty, so null is returned.
            return criteria.IsEmpty ? null : criteria;
        }
        #endregion
    }
}
