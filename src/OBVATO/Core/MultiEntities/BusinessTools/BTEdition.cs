/*
 * Queries edition reports for listing, ID retrieval, counting and filter syncing. All four build
 * their query with BuildEditionReportCriteria, which combines search words, filters and extra
 * criteria and always excludes deleted editions. The class also links editions to entities.
 * GetLicensingData finds the entity that shares an edition's licence external ID and returns that
 * entity's licensing data, and IsUsed reports whether any entity references the edition.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Licensing.LicensingSvc;
using OBVATO.Core.Filter.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public class BTEdition
    {
        public static EditionReport GetEditionReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, Filter.ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            EditionReport editions = new EditionReport(context);
            Filter.Criteria finalCriteria = BuildEditionReportCriteria(searchWords, filters, additionalCriteria);

            editions.SortDescriptor = sortDescriptor;

            Status status = Status.NA;

            // A non-null attributes array loads only those attributes through Query; otherwise
            // full records are loaded. Any non-OK status makes the method return null.
            if (attributes != null)
            {
                status = editions.Query(attributes, finalCriteria, offset, limit);
            }
            else
            {
                status = editions.Load(finalCriteria, offset, limit);
            }

            if (status != Status.OK)
            {
                editions = null;
            }

            return editions;
        }

        public static System.Collections.Generic.List<int> GetEditionReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, Filter.ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            EditionReport editions = new EditionReport(context);
            Filter.Criteria finalCriteria = BuildEditionReportCriteria(searchWords, filters, additionalCriteria);

            editions.SortDescriptor = sortDescriptor;

            return editions.GetIds(MultiEntitiesEnum.Edition, idAttribute, criteria: finalCriteria);
        }

        public static long GetEditionReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, Filter.ICriteria additionalCritria = null)
        {
            EditionReport editions = new EditionReport(context);
            Filter.Criteria finalCriteria = BuildEditionReportCriteria(searchWords, filters, additionalCritria);

            return editions.QueryCount(finalCriteria);
        }

        public static void SynEditionReportFilters(Context context, FilterCollection filters, string[] searchWords = null, Filter.ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Nothing is synced unless the caller could have read access to Edition.
            if (PermissionManager.Instance.CouldHaveAccess(typeof(Edition), (int)DataPermissionAccess.Read, context))
            {
                // The report manager's language is set to the context culture's two-letter code.
                var mgr = new DAEditionReport(context.Storage) { Language = context.Culture.TwoLetterISOLanguageName };
                // When syncWithSearchWordsOnly is true, the filters are left out of the criteria.
                // They are then synced against the search words and additional criteria alone.
                var criteria = BuildEditionReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(mgr, criteria, filters, context);
            }
        }

        internal static bool NameExists(string name, int id, Context context)
        {
            DAEdition editionMgr = new DAEdition(context.Storage);

            return editionMgr.CheckNameExists(name, id);
        }

        public static Filter.Criteria BuildEditionReportCriteria(string[] searchWords, FilterCollection filters, Filter.ICriteria additionalCritria)
        {
            Filter.Criteria finalCriteria = new Filter.Criteria();
            Filter.Criteria criteria;

            if (searchWords != null)
            {
                // Blank or whitespace words are skipped, and each remaining word becomes its own
                // group with a Name-contains criterion. For example, {"tax", " ", "annual"} yields
                // two groups plus the deleted-flag criterion.
                foreach (string word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    criteria = new Filter.Criteria();
                    criteria.Add(new Filter.Criterion(MultiEntitiesEnum.Edition, EditionAttributes.Name, word, Filter.Criterion.Operators.Contains), Filter.Criteria.LogicalOperartors.Or);
                    finalCriteria.Add(criteria);
                }
            }

            if (filters != null)
            {
                finalCriteria.Add(filters.ToCriteria());
            }

            if (additionalCritria != null)
            {
                finalCriteria.Add(additionalCritria);
            }

            // This criterion is added unconditionally, so every query built here excludes deleted
            // editions.
            finalCriteria.Add(new Filter.Criterion(MultiEntitiesEnum.Edition, TrackingAttributes.IsDeleted, false, Filter.Criterion.Operators.EqualsTo));

            Filter.Criteria result = finalCriteria.IsEmpty ? null : finalCriteria;

            return result;
        }

        public static DCLicensingData GetLicensingData(Edition edition, Context multidbcontext)
        {
            if (edition != null && edition.LicenceExternalId != null)
            {
                var appEnvMgr = new EntityCollection(multidbcontext);

                // Only the first entity whose LicenceExternalId equals the edition's is used. Null
                // is returned when the edition or its external ID is null, the load fails or
                // nothing matches.
                if (appEnvMgr.Load(new Filter.Criterion(MultiEntitiesEnum.Entity, EntityAttributes.LicenceExternalId, edition.LicenceExternalId.Value)) == Status.OK
                    && appEnvMgr.Count() > 0)
                {
                    return BTEntity.GetLicensingData(appEnvMgr.First().Key, false, multidbcontext);
                }
            }

            return null;
        }

        public static bool IsUsed(Edition edition)
        {
            // The edition must be non-null because its own Context is used for the query. An
            // edition counts as used when at least one entity has its Id as EditionId.
            EntityCollection entityService = new EntityCollection(edition.Context);
            Filter.Criterion criterion = new Filter.Criterion(MultiEntitiesEnum.Entity, EntityAttributes.EditionId, edition.Id, Filter.Criterion.Operators.EqualsTo);
            return entityService.QueryCount(criterion) > 0;
        }
    }
}
