/*
 * Runs matter searches over a MatterSearchReport built from the given search names, in three ways:
 * counting results, loading a page of them, or refreshing filter values. Each path first merges
 * free-text terms, filters and extra criteria into one criteria tree with BuildCriteria.
 * GetFullCriteria then adds the current user's permission, bureau and matter type restrictions
 * before the query runs. With no search names the public entry points run no query and give 0,
 * null or nothing.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using OBVATO.Core.Filter.Interface;

namespace OBVATO.Core.BusinessTools
{
    public static class BTMatterSearch
    {


        #region public static methods

        /// <summary>
        /// Counts with the same criteria steps that LoadSearchReport uses, so a count and a loaded
        /// page agree for the same inputs.
        /// </summary>
        public static long CountSearchReport(Context context, string[] searchNames, string[] textFilter, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            if (searchNames == null || searchNames.Length == 0)
            {
                return 0;
            }

            var report = new MatterSearchReport(context, searchNames);


            ICriteria mainCrtieria = BuildCriteria(textFilter, filters, additionalCriteria);


            mainCrtieria = GetFullCriteria(mainCrtieria, report.DataAccessInstance, context);

            return report.QueryCount(mainCrtieria);


        }


        /// <summary>
        /// Load report
        /// </summary>
        /// <param name="context"></param>
        /// <param name="searchNames"></param>
        /// <param name="textFilter"></param>
        /// <param name="sortDescriptor"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="attributes"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static MatterSearchReport LoadSearchReport(Context context, string[] searchNames, string[] textFilter, SortDescriptor sortDescriptor = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            if (searchNames == null || searchNames.Length == 0)
            {
                return null;
            }

            var report = new MatterSearchReport(context, searchNames);


            ICriteria mainCrtieria = BuildCriteria(textFilter, filters, additionalCriteria);


            mainCrtieria = GetFullCriteria(mainCrtieria, report.DataAccessInstance, context);

            report.SortDescriptor = sortDescriptor;

            var status = Status.Success;

            // When attributes are given, only those columns are queried; otherwise the full report
            // is loaded.
            if (attributes != null)
            {
                status = report.Query(attributes, mainCrtieria, offset, limit);
            }
            else
            {
                status = report.Load(mainCrtieria, offset, limit);
            }


            // Any non-success status also yields null, the same result as missing search names.
            if (status != Status.Success)
            {
                report = null;
            }

            return report;
        }

        public static void SyncFilters(Context context, string[] textFilter, FilterCollection filters, string[] searchNames, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {

            if (searchNames == null || searchNames.Length == 0)
            {
                return;
            }


            var DataAccessInstance = new DAMatterSearchReport(context.Storage, searchNames);




            // With syncWithSearchWordsOnly, the default, the filters are left out of the criteria,
            // so filter values come from the text terms and additional criteria alone. The filters
            // are still handed to BTFilter.SyncFilters.
            ICriteria mainCrtieria = BuildCriteria(textFilter, syncWithSearchWordsOnly ? null : filters, additionalCriteria);



            mainCrtieria = GetFullCriteria(mainCrtieria, DataAccessInstance, context);

            BTFilter.SyncFilters(DataAccessInstance, mainCrtieria, filters, context);






        }


        #endregion

        #region private methods

        /// <summary>
        /// Each non-blank text term must match either the report Result (Like) or the matter's
        /// indexed search string (Similar), and the terms are ANDed. For example, ["smith",
        /// "lease"] gives (Result like smith or SearchString similar smith) and the same for lease.
        /// Filters and additional criteria are ANDed on, and null is returned instead of an empty
        /// Criteria.
        /// </summary>
        public static Criteria BuildCriteria(string[] textFilter, FilterCollection filters, ICriteria additionalCritria)
        {


            var mainCrtieria = new Criteria();


            if (textFilter != null)
            {

                foreach (var text in textFilter.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var textCrit = new Criteria();

                    textCrit.Add(new Criterion(null, MatterSearchReportAttributes.Result, text, Criterion.Operators.Like, null), Criteria.LogicalOperartors.Or);
                    textCrit.Add(new Criterion(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchString, text, Criterion.Operators.Similar, null), Criteria.LogicalOperartors.Or);

                    mainCrtieria.Add(textCrit, Criteria.LogicalOperartors.And);

                }
            }




            if (filters != null)
            {
                mainCrtieria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {

                mainCrtieria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }




            if (!mainCrtieria.IsEmpty)
            {
                return mainCrtieria;
            }

            return null;
        }


        /// <summary>
        /// The caller's criteria, possibly null from BuildCriteria, go into
        /// AppendAuthorizedMatterActor together with the matter Id and IsRestricted columns. The
        /// result is then joined with a bureau restriction on InfoBureauId and the matter type
        /// restriction.
        /// </summary>
        public static ICriteria GetFullCriteria(ICriteria criteria, DataAccessCollector DataAccessInstance, Context Context)
        {




            ICriteria authorizedCriteria = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor(criteria, DataAccessInstance.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true), DataAccessInstance.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted, true), Context);

            ICriteria bureauCriteria = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(Context, DataAccessInstance.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true));

            ICriteria notAllowedMatterTypeCriteria = null;

            // handle type restriction

            var notAllowedMatterType = BTMatter.GetNotAllowedMatterType(Context);

            // if this is the case, do the filter in the datasource
            if (notAllowedMatterType.Any())
            {
                // Matter types the user may not see are excluded in the query itself: a matter's
                // MatterTypeRestrictionIds must not overlap any of their ids. When there are no
                // such types, this criterion stays null.
                notAllowedMatterTypeCriteria = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds, notAllowedMatterType.Select(x => x.Id).ToArray(), Criterion.Operators.NotOverlaps);

            }


            return BTCriteria.JoinCriteria(authorizedCriteria, bureauCriteria, notAllowedMatterTypeCriteria);


        }



        #endregion
    }
}
