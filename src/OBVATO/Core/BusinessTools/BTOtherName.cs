/*
 * Provides report, id, count and filter-sync entry points for other-name records, all driven by
 * criteria from BuildCriteria. Each search word can match the name, the reference number, or the
 * localized text of the Type attribute. GetOtherNameClassificationLitteral compares that localized
 * text case- and accent-insensitively as raw SQL. Filters and additional criteria are ANDed onto
 * the search group, and an empty result is returned as null.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Corporate.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Core.BotInterface.Messages.Tasks;
using ONA = OBVATO.Core.DataObjects.OtherNameAttributes;
using OBVATO.Classes;
using OBVATO.Classes.AssertOrAssume;
using OBVATO.Classes.AssertOrAssume.Templates;
using OBVATO.Classes.Formating;
using OBVATO.Classes.BotInterface;
using OBVATO.Core.Storage;
using OBVATO.Core.Translation;
using OBVATO.Core.MetaData;
using OBVATO.Core.MetaDataCache.DataObject;
using OBVATO.Core.MetaDataCache.BusinessTools;
using System.Linq;
namespace OBVATO.Core.BusinessTools
{
    public static class BTOtherName
    {

       

        #region Public Methods

        public static OtherNameReport GetOtherNameReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                                  FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null,
                                                                  int limit = 0, int offset = 0)
        {

            OtherNameReport report = new OtherNameReport(context);

            // May be null when no search word, filter or additional criterion applies.
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            Status status = Status.Success;
            // An attribute list selects Query over those attributes; otherwise the whole report is
            // loaded.
            if (attributes != null)
            {
                status = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = report.Load(criteria, offset, limit);
            }

            // Failure returns null instead of the report.
            if (status != Status.Success)
            {
                report = null;
            }

            return report;

        }//eof method
        public static List<int> GetOtherNameReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                         FilterCollection filters = null, ICriteria additionalCriteria = null, Enum entity = null,
                                                         Enum idAttribute = null, string alias = null)
        {

            OtherNameReport report = new OtherNameReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            // Ids are fetched without paging, using the given entity, id attribute and alias.
            return report.GetIds(entity, idAttribute, alias, criteria);

        }
        public static long GetOtherNameReportCount(Context context, string[] searchWords = null,
                                                    FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            OtherNameReport report = new OtherNameReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCritria);

            // The count uses only the criteria; no sort is set.
            return report.QueryCount(criteria);
        }
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null,
                                        ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Skipped entirely when read access to OtherName is ruled out for this context.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(OtherName), BTFeaturePermission.Actions.Read, context))
            {

                DAOtherNameReport report = new DAOtherNameReport(context.Storage, context.Culture.TwoLetterISOLanguageName);

                // When syncWithSearchWordsOnly is true, the filters being synced are not part of
                // the criteria.
                ICriteria criteria = BuildCriteria(context, searchWords, (syncWithSearchWordsOnly == true ? null : filters), additionalCriteria);

                BTFilter.SyncFilters(report, criteria, filters, context);
            }
        }

        public static Criteria BuildCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria mainCriteria = new Criteria();


            if (searchWords != null)
            {
                Criteria searchCriteria = new Criteria();

                // Null, empty and whitespace-only words are skipped.
                foreach (string searchWord in (searchWords.Where(x => !string.IsNullOrWhiteSpace(x))))
                {
                    // The name and reference number are matched with Like on the OtherName entity
                    // itself.
                    searchCriteria.Add(new Criterion(CorporateEntities.OtherName, OtherNameAttributes.Name, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    searchCriteria.Add(new Criterion(CorporateEntities.OtherName, OtherNameAttributes.ReferenceNumber, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    // Type is matched on its localized text through a literal SQL criterion.
                    searchCriteria.Add(new Criterion(null, null, GetOtherNameClassificationLitteral(searchWord, DataObjects.OtherNameAttributes.Type, context), Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);

                }

                // All words and fields share one OR group, so one word matching one field is
                // enough. For example, ["ltd", "abc"] matches a row whose reference number
                // contains abc even when no field contains ltd.
                mainCriteria.Add(searchCriteria, Criteria.LogicalOperartors.And);
            }
            if (filters != null)
            {
                mainCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                mainCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty Criteria becomes null.
            if (!mainCriteria.IsEmpty)
            {
                return mainCriteria;
            }

            return null;
        }



        public static Litteral GetOtherNameClassificationLitteral(string searchString, OtherNameAttributes otherNameAttribute, Context context)
        {
            DbStorage storage = context.Storage;

            DAOtherNameReport report = new DAOtherNameReport(storage, context.Culture.TwoLetterISOLanguageName);

            QueryBuilder queryBuilder = storage.CreateQueryBuilder();
            queryBuilder += "lower(unaccent(";
            // Unlike the corporate-actor and agent helpers, the value comes from
            // AppendLocalizableStringValueQuery, so Type is compared as a localizable string in
            // the report's language.
            report.AppendLocalizableStringValueQuery(queryBuilder, otherNameAttribute);
            // The word is wrapped in % for a substring match through ILIKE on lowercased,
            // unaccented text; a % or _ typed in the word acts as a wildcard.
            queryBuilder += ")) ILIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchString + "%") + "))";

            // Trailing semicolons are trimmed so the fragment can be embedded in the surrounding
            // condition.
            Litteral litteral = new Litteral(queryBuilder.CommandText.TrimEnd(new char[] { ';' }));

            return litteral;
        }

        #endregion
    }   // end class
}
