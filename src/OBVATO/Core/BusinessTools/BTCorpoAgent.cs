/*
 * Provides the report, id, count and filter-sync entry points for corporate agents, all sharing
 * the criteria made by BuildCriteria. BuildCriteria turns each search word into Like criteria on
 * actor names under two aliases, plus a SQL literal from GetCorpoAgentClassificationLitteral that
 * compares the agent's function text case- and accent-insensitively. Filters and additional
 * criteria are ANDed onto that search group. GetFunctionList returns the whole CorpoAgentFunction
 * classification.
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
using CPA = OBVATO.Core.DataObjects.CorpoAgentAttributes;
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
using System.Collections;
using System.Linq;
namespace OBVATO.Core.BusinessTools
{


    public static class BTCorpoAgent
    {

       

        #region Public Methods

        public static CorpoAgentReport GetCorpoAgentReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                                  FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null,
                                                                  int limit = 0, int offset = 0)
        {
            CorpoAgentReport report = new CorpoAgentReport(context);

            // BuildCriteria may return null; the report receives it unchanged.
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            Status status = Status.Success;
            // An attribute list selects Query over those attributes; null loads the whole report.
            if (attributes != null)
            {
                status = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = report.Load(criteria, offset, limit);
            }

            // A non-success status gives null rather than a partial report.
            if (status != Status.Success)
            {
                report = null;
            }

            return report;

        }//eof method
        public static List<int> GetCorpoAgentReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                         FilterCollection filters = null, ICriteria additionalCriteria = null, Enum entity = null,
                                                         Enum idAttribute = null, string alias = null)
        {

            CorpoAgentReport report = new CorpoAgentReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            // No offset or limit is passed here; ids are requested with the given entity, id
            // attribute and alias.
            return report.GetIds(entity, idAttribute, alias, criteria);

        }
        public static long GetCorpoAgentReportCount(Context context, string[] searchWords = null,
                                                    FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            CorpoAgentReport report = new CorpoAgentReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCritria);

            // Only the criteria matter for the count, so sorting is not set.
            return report.QueryCount(criteria);
        }
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null,
                                        ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Does nothing unless the context could have read access to CorpoAgent.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(CorpoAgent), BTFeaturePermission.Actions.Read, context))
            {
                DACorpoAgentReport report = new DACorpoAgentReport(context.Storage, context.Culture.TwoLetterISOLanguageName);

                // With syncWithSearchWordsOnly true, the filters are excluded from the criteria
                // used to sync them; with false, they are included.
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
                    // The actor-name Like is added twice, once under alias AGACT and once under
                    // alias AGRSP, so a name match under either alias counts.
                    searchCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, "AGACT"), Criteria.LogicalOperartors.Or);


                    searchCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, "AGRSP"), Criteria.LogicalOperartors.Or);

                    // The third alternative is the agent's function text containing the word, via
                    // the literal SQL fragment.
                    searchCriteria.Add(new Criterion(null, null, GetCorpoAgentClassificationLitteral(searchWord, DataObjects.CorpoAgentAttributes.FunctionId, context), Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);

                }

                // Unlike BTCorpoActor, every criterion of every word sits in one OR group. So
                // ["acme", "paris"] matches a row where any of the six alternatives holds; both
                // words do not need to match.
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

            // An empty Criteria becomes null, so callers pass no criteria at all.
            if (!mainCriteria.IsEmpty)
            {
                return mainCriteria;
            }

            return null;
        }



        public static Litteral GetCorpoAgentClassificationLitteral(string searchString, CorpoAgentAttributes CorpoAgentAttribute, Context context)
        {
            DbStorage storage = context.Storage;

            DACorpoAgentReport report = new DACorpoAgentReport(storage, context.Culture.TwoLetterISOLanguageName);

            QueryBuilder queryBuilder = storage.CreateQueryBuilder();
            queryBuilder += "lower(unaccent(";
            report.AppendClassificationValueQuery(queryBuilder, CorpoAgentAttribute);
            // Case- and accent-insensitive substring test: the word is wrapped in % and passed
            // through FormatParam, and a % or _ in the word acts as a wildcard.
            queryBuilder += ")) ILIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchString + "%") + "))";

            // Trailing semicolons are removed so the fragment can sit inside a larger condition.
            Litteral litteral = new Litteral(queryBuilder.CommandText.TrimEnd(new char[] { ';' }));

            return litteral;
        }
        public static IEnumerable<DataObjects.ClassificationItem> GetFunctionList(Context context)
        {
            List<ClassificationItem> functionItemList = new List<ClassificationItem>();

            // Always the full CorpoAgentFunction definition; no corporation or title narrows the
            // list.
            ClassificationDef corpoAgentFunctionDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.CorpoAgentFunction, false);
            functionItemList.AddRange(corpoAgentFunctionDef.Items);

            return functionItemList;
        }

        #endregion
    }   // end class
}
